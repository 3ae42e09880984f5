using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using DAEIOBoard;
using HelperLibrary;

namespace EIOBoardLibrary.Sync
{
    public enum SyncEngineMode
    {
        /// <summary>Overwrites the future statuses of the same external ID.</summary>
        EnforceApply
    }

    public enum SyncEngineWorkerMode
    {
        Full
    }

    /// <summary>
    /// Writes (RibbonData.IsSync) or removes the current user's future statuses of the appointments
    /// and occurrences of a range, then refreshes the board's list of them.
    /// </summary>
    public class SyncAppointments : BackgroundWorker
    {
        private readonly DateTime start, end;
        private readonly string id;

        /// <param name="mode">EnforceApply, the only mode: SaveFutureStatus replaces the rows of an external ID.</param>
        public SyncAppointments(SyncEngineMode mode, DateTime start, DateTime end, string id)
        {
            this.start = start;
            this.end = end;
            this.id = id;
        }

        public EbRibbonData RibbonData { get; set; }

        public MapArrayList<string, MapAppointmentItem> AppointmentList { get; } = new MapArrayList<string, MapAppointmentItem>();

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            Work(this, e);
        }

        private void Work(object sender, DoWorkEventArgs e)
        {
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                ExecuteMethod.Run(ApartmentState.STA, new DoWorkEventHandler(Work), sender, e);
                return; //Outlook requires STA Thread!!
            }

            try
            {
                if (!EIOBoardData.IsLoggedIn())
                    return;

                MapArrayList<string, MapAppointmentItem> list = AppointmentList.Count > 0 ? AppointmentList : SyncController.ISync.GetAppointments(id, start, end, true);
                foreach (MapItem<string, MapAppointmentItem> item in list)
                {
                    if (RibbonData.IsSync)
                        EIOBoardData.DABoard.SaveFutureStatus(item.Key, item.Value.OccurenceDate, item.Value.End, RibbonData.Status, RibbonData.IsAutoReturn, RibbonData.ReturnStatus);
                    else
                        EIOBoardData.DABoard.RemoveFutureStatus(item.Key);
                }
                Trace.WriteLine(string.Format("[SyncAppointments]: {0} {1} item(s) of '{2}' from {3} to {4}", RibbonData.IsSync ? "saved" : "removed", list.Count, id, start, end));

                EIOBoardData.InvokeAppointmentsChanged();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
                throw;
            }
        }
    }
}
