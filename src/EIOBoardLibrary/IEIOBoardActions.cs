using System;
using DAEIOBoard.BasicData;

namespace EIOBoardLibrary
{
    /// <summary>
    /// What the library asks of the program hosting the board.
    /// </summary>
    public interface IEIOBoardActions
    {
        int InterfaceSys { get; }
        bool IsBoardVisible { get; }
        object BoardPane { get; }
        void ValidateDropDownStatus(int statusSys);
        void RefreshToolBar(object sender, EventArgs e);
        void OnEIOBoardButtonClicked(bool enforceShow);
        void Close();
    }

    /// <summary>
    /// The Outlook add-in's entry point, used by the library and by the appointment ribbon.
    /// </summary>
    public interface IEIOBoardOutlookAddin : IEIOBoardActions
    {
        Microsoft.Office.Interop.Outlook.Application OutlookApplication { get; }
        void IncOutlookApplicationRefCount();
        void DecOutlookApplicationRefCount();
        int AddinReady();
        void GetStatus(out BDStatus[] result);
        void GetEBRibbonData(string EntryID, int recState, DateTime start, out bool IsSync, out bool IsAutoReturn, out int Status, out int ReturnStatus, out bool IsPreregGuests);
        void SetEBRibbonData(string EntryID, int recState, DateTime start, bool IsSync, bool IsAutoReturn, int Status, int ReturnStatus, bool IsPreregGuests);
        bool EnableAppointmentRibbon();
        bool AllowAutoFutureStatusUpdate();
        int GetInStatusSys();
        int GetOutStatusSys();
    }
}
