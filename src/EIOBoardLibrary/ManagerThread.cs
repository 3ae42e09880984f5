using System;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using EIOBoardLibrary.Forms;

namespace EIOBoardLibrary
{
    /// <summary>
    /// The user's current status as last read from the database.
    /// </summary>
    public class StatusInfo
    {
        public int StatusSys { get; internal set; }
    }

    /// <summary>
    /// Runs work on the UI thread and, on a background thread, keeps the user's status and the
    /// board up to date.
    /// </summary>
    public class ManagerThread
    {
        private const int RefreshInterval = 3000;

        private SynchronizationContext uiContext;
        private Thread thread;
        private volatile bool running;
        private readonly AutoResetEvent wakeUp = new AutoResetEvent(false);
        private int itemsChanged;

        public StatusInfo StatusInfo { get; } = new StatusInfo();

        /// <summary>
        /// Non-zero while the thread loads board data that is not shown yet.
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// Takes the calling thread, the UI thread, as the one that runs queued events.
        /// </summary>
        internal void Init()
        {
            uiContext = SynchronizationContext.Current as WindowsFormsSynchronizationContext ?? new WindowsFormsSynchronizationContext();
        }

        /// <summary>
        /// Runs the handler once, shortly, on the UI thread.
        /// </summary>
        public void EnqueueEventUsingTimer(EventHandler handler, EventArgs e)
        {
            uiContext.Post(delegate
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("[ManagerThread]: " + AdvMessageBoxExt.PrintExceptionRec(ex));
                }
            }, null);
        }

        /// <summary>
        /// Queues a refresh of that part of the board.
        /// </summary>
        public void AddItemChanged(ThreadManagerItemChanged item)
        {
            lock (wakeUp)
                itemsChanged |= (int)item;
            wakeUp.Set();
        }

        internal void Start()
        {
            if (thread != null)
                return;
            running = true;
            thread = new Thread(Run) { IsBackground = true, Name = "EIOBoard ManagerThread" };
            thread.Start();
        }

        internal void Stop()
        {
            running = false;
            wakeUp.Set();
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join(5000);
            thread = null;
        }

        /// <summary>
        /// Sets the status and, on the UI thread, refreshes the status menu, the toolbar, the tray
        /// icon and the board.
        /// </summary>
        internal void OnStatusChanged(int statusSys)
        {
            StatusInfo.StatusSys = statusSys;
            EnqueueEventUsingTimer(delegate
            {
                if (!EIOBoardData.IsClosing)
                    ShowStatus(this, StatusInfo.StatusSys);
            }, EventArgs.Empty);
        }

        /// <summary>
        /// On the UI thread: sets the status and refreshes the status menu, the toolbar (sender
        /// passed on), the tray icon and the board.
        /// </summary>
        internal void ShowStatus(object sender, int statusSys)
        {
            StatusInfo.StatusSys = statusSys;
            EIOBoardData.Actions.ValidateDropDownStatus(statusSys);
            EIOBoardData.Actions.RefreshToolBar(sender, EventArgs.Empty);
            NotifyIconForm.RefreshText();
            AddItemChanged(ThreadManagerItemChanged.Board);
        }

        private void Run()
        {
            bool firstPass = true;
            while (running)
            {
                try
                {
                    if (EIOBoardData.IsLoggedIn() && (!firstPass || EIOBoardData.Actions.AddinReady() != 0))
                    {
                        if (firstPass)
                        {
                            firstPass = false;
                            EnqueueEventUsingTimer(EIOBoardData.Actions.RefreshToolBar, EventArgs.Empty);
                        }
                        // Under the lock SetStatusOrShowForm takes, so a status read before its change is not shown after it.
                        lock (StatusInfo)
                        {
                            int statusSys = EIOBoardData.DABoard.GetStatus();
                            if (statusSys != StatusInfo.StatusSys)
                                OnStatusChanged(statusSys);
                        }
                        RefreshBoard();
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("[ManagerThread]: " + AdvMessageBoxExt.PrintExceptionRec(ex));
                }
                wakeUp.WaitOne(RefreshInterval);
            }
        }

        /// <summary>
        /// Loads the queued parts of the board here and shows them on the UI thread.
        /// </summary>
        private void RefreshBoard()
        {
            ThreadManagerItemChanged items;
            lock (wakeUp)
            {
                items = (ThreadManagerItemChanged)itemsChanged;
                itemsChanged = 0;
            }
            BoardUC board = EIOBoardData.BoardUC;
            if (items == 0 || board == null || board.IsDisposed)
                return;

            Progress = 1;
            DataTable boardData = items.HasFlag(ThreadManagerItemChanged.Board) ? EIOBoardData.DABoard.GetBoard() : null;
            DataSet futureStatuses = items.HasFlag(ThreadManagerItemChanged.AppointmentList) ? BoardUC.LoadFutureStatuses() : null;
            EnqueueEventUsingTimer(delegate
            {
                Progress = 0;
                if (!board.IsDisposed)
                    board.ShowData(boardData, futureStatuses, items.HasFlag(ThreadManagerItemChanged.AppointmentList));
            }, EventArgs.Empty);
        }
    }
}
