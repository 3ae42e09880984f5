/*
 * Stands in for the Outlook add-in that EIOBoardData calls back through IEIOBoardOutlookAddin. It
 * supplies its own in-memory Outlook application, shows the board in a task pane, and records
 * status-menu validations and toolbar refreshes for tests to assert on. Ribbon data is one shared
 * record that SetEBRibbonData replaces and GetEBRibbonData returns for any appointment. Settings
 * and in/out status values are read straight from EIOBoardData and the data layer.
 */
using System;
using System.Collections.Generic;
using DAEIOBoard.BasicData;
using DAEIOBoard.DataAccess;
using EIOBoardLibrary;
using EIOBoardLibrary.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Outlook;

namespace EIOBoardLibrary.Tests
{
    /// <summary>
    /// Test double of the add-in's entry point (MainRibbon): an in-memory Outlook, the board in a
    /// task pane of the VSTO stand-in, and a record of the library's calls.
    /// </summary>
    public class TestAddin : IEIOBoardOutlookAddin
    {
        /// <summary>
        /// Task-pane collection built by the Factory with null host and owner arguments.
        /// </summary>
        public readonly CustomTaskPaneCollection TaskPanes = new Factory().CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", null);
        /// <summary>
        /// Every status passed to ValidateDropDownStatus, in call order; tests read its last entry.
        /// </summary>
        public readonly List<int> ValidatedStatuses = new List<int>();
        public int RefreshToolBarCount, OutlookRefCount;
        public EbRibbonData RibbonData = new EbRibbonData();

        /// <summary>
        /// ApplicationClass gives each TestAddin a separate Outlook, so each SyncTests instance
        /// works on empty folders of its own.
        /// </summary>
        public Application OutlookApplication { get; } = new ApplicationClass();
        public void IncOutlookApplicationRefCount() { OutlookRefCount++; }
        public void DecOutlookApplicationRefCount() { OutlookRefCount--; }
        public int InterfaceSys => (int)EIOBoardApplicationType.Outlook;
        public object BoardPane { get; set; }
        /// <summary>
        /// False when no pane exists yet or BoardPane holds something other than a CustomTaskPane.
        /// </summary>
        public bool IsBoardVisible => BoardPane is CustomTaskPane pane && pane.Visible;
        public int AddinReady() => 1;

        public void ValidateDropDownStatus(int statusSys)
        {
            // The lock serialises adds that may arrive from more than one thread.
            lock (ValidatedStatuses)
                ValidatedStatuses.Add(statusSys);
        }

        public void RefreshToolBar(object sender, EventArgs e)
        {
            RefreshToolBarCount++;
            ToolStripItemClass.RefreshList();
        }

        /// <summary>Shows the board in a task pane, or hides it when shown and not enforceShow.</summary>
        public void OnEIOBoardButtonClicked(bool enforceShow)
        {
            // The board control and its pane are created on the first click only and reused
            // afterwards.
            if (BoardPane == null)
            {
                EIOBoardData.BoardUC = new BoardUC();
                BoardPane = TaskPanes.Add(EIOBoardData.BoardUC, "EIOBoard");
            }
            // With the pane visible and enforceShow false, show is false, so the pane is hidden
            // and Init is skipped; enforceShow true always shows the pane and reinitialises the
            // board.
            bool show = enforceShow || !IsBoardVisible;
            ((CustomTaskPane)BoardPane).Visible = show;
            if (show)
                EIOBoardData.BoardUC.Init();
        }

        public void Close()
        {
            EIOBoardData.LogOut(LoggedOutMode.SystemShutdown);
        }

        public void GetStatus(out BDStatus[] result)
        {
            // A null from FilterList becomes an empty array.
            result = (DAStatus.FilterList() ?? new List<BDStatus>()).ToArray();
        }

        /// <summary>
        /// Ignores the appointment arguments and hands back the stored record.
        /// </summary>
        public void GetEBRibbonData(string EntryID, int recState, DateTime start, out bool IsSync, out bool IsAutoReturn, out int Status, out int ReturnStatus, out bool IsPreregGuests)
        {
            IsSync = RibbonData.IsSync;
            IsAutoReturn = RibbonData.IsAutoReturn;
            Status = RibbonData.Status;
            ReturnStatus = RibbonData.ReturnStatus;
            IsPreregGuests = RibbonData.IsPreregGuests;
        }

        public void SetEBRibbonData(string EntryID, int recState, DateTime start, bool IsSync, bool IsAutoReturn, int Status, int ReturnStatus, bool IsPreregGuests)
        {
            // Replaces the whole record; RecState and Start are kept but GetEBRibbonData never
            // returns them.
            RibbonData = new EbRibbonData { IsSync = IsSync, IsAutoReturn = IsAutoReturn, Status = Status, ReturnStatus = ReturnStatus,
                RecState = (OlRecurrenceState)recState, Start = start, IsPreregGuests = IsPreregGuests };
        }

        public bool EnableAppointmentRibbon() => EIOBoardData.DASettings.EnableAppointmentRibbon;
        public bool AllowAutoFutureStatusUpdate() => DACompanySettings.Settings.AllowAutoFutureStatusUpdate;
        public int GetInStatusSys() => EIOBoardData.DABoard.InStatusSys;
        public int GetOutStatusSys() => EIOBoardData.DABoard.OutStatusSys;
    }
}
