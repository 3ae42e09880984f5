using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DAEIOBoard;
using EIOBoardLibrary.Forms;
using HelperLibrary;
using Microsoft.Win32;

namespace EIOBoardLibrary
{
    /// <summary>
    /// The board's client state: settings, the database connection, the logged-in user, the
    /// manager thread and the board control.
    /// </summary>
    public static class EIOBoardData
    {
        private static TextWriterTraceListener logListener;
        private static string logFileName;
        private static bool powerModeSubscribed;

        public static IEIOBoardOutlookAddin Actions { get; set; }
        public static DASettings DASettings { get; private set; }
        public static DABoard DABoard { get { return DABoard.CurrentObject; } }
        public static ManagerThread ManagerThread { get; } = new ManagerThread();
        public static BoardUC BoardUC { get; set; }
        public static bool IsClosing { get; private set; }

        /// <summary>
        /// SystemEvents.PowerModeChanged, raised on the UI thread.
        /// </summary>
        public static event PowerModeChangedEventHandler PowerModeChanged;

        /// <summary>
        /// Called on the UI thread: loads the settings, opens the log, connects and logs in with
        /// the settings' user name and password. A failure is shown and leaves the user logged out.
        /// </summary>
        public static void Init(int interfaceSys)
        {
            DASettings = new DASettings(DASettings.DefaultFileName);
            if (logListener == null)
            {
                logFileName = Path.Combine(Path.GetDirectoryName(DASettings.DefaultFileName), "EIOBoard.log");
                logListener = new TextWriterTraceListener(logFileName);
                Trace.Listeners.Add(logListener);
                Trace.AutoFlush = true;
            }
            Trace.WriteLine(string.Format("[EIOBoardData]: Init interface {0} ({1}) at {2}", interfaceSys, (EIOBoardApplicationType)interfaceSys, DateTime.Now));
            ManagerThread.Init();
            if (!powerModeSubscribed)
            {
                SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
                powerModeSubscribed = true;
            }

            try
            {
                DABoard.Connect(DASettings.ConnectionString);
                if (!DABoard.Login(DASettings.UserName, DASettings.Password))
                    throw new PException(string.Format("Login failed for user '{0}': wrong user name or password.", DASettings.UserName));
                Trace.WriteLine(string.Format("[EIOBoardData]: Logged in as '{0}'", DASettings.UserName));
            }
            catch (Exception ex)
            {
                if (DABoard.IsLoggedIn)
                    DABoard.LogOut();
                AdvMessageBoxExt.Show(ex, "EIOBoard Login");
            }
        }

        /// <summary>
        /// Starts the manager thread.
        /// </summary>
        public static void StartRunning()
        {
            ManagerThread.Start();
        }

        public static bool IsLoggedIn()
        {
            return DABoard.IsLoggedIn;
        }

        public static void LogOut(LoggedOutMode mode)
        {
            Trace.WriteLine("[EIOBoardData]: LogOut " + mode);
            DABoard.LogOut();
            ManagerThread.StatusInfo.StatusSys = 0;
        }

        /// <summary>
        /// Runs once when the host closes: saves the settings, logs out, stops the manager thread
        /// and removes the tray icon.
        /// </summary>
        public static void ApplicationClosing()
        {
            if (IsClosing)
                return;
            IsClosing = true;
            Trace.WriteLine("[EIOBoardData]: ApplicationClosing");
            if (DASettings != null)
                DASettings.Save();
            if (Actions != null)
                Actions.Close();
            else
                LogOut(LoggedOutMode.SystemShutdown);
            ManagerThread.Stop();
            NotifyIconForm.CloseForm();
            if (powerModeSubscribed)
                SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
            if (logListener != null)
            {
                Trace.Listeners.Remove(logListener);
                logListener.Close();
            }
        }

        public static void ClearFiltersBoardUC()
        {
            if (BoardUC != null && !BoardUC.IsDisposed)
                BoardUC.ClearFilter();
        }

        /// <summary>
        /// Sets the user's status to statusSys, then refreshes the status menu, the toolbar and
        /// the board. showForm: show the board instead of setting a status. force: write the status
        /// even when it is the current one (which restarts its since-time). autoDetectStatusFields:
        /// read the status back from the database rather than take statusSys as set.
        /// sender is passed on to the toolbar refresh.
        /// </summary>
        public static void SetStatusOrShowForm(object sender, bool showForm, bool force, int statusSys, bool autoDetectStatusFields = false)
        {
            if (!IsLoggedIn())
                return;
            if (showForm)
            {
                Actions.OnEIOBoardButtonClicked(true);
                return;
            }
            if (!force && statusSys == DABoard.GetStatus())
                return;

            lock (ManagerThread.StatusInfo)
            {
                DABoard.SetStatus(statusSys);
                Trace.WriteLine(string.Format("[EIOBoardData]: Status set to {0}", statusSys));
                if (autoDetectStatusFields)
                    statusSys = DABoard.GetStatus();
                ManagerThread.ShowStatus(sender, statusSys);
            }
        }

        /// <summary>
        /// Refreshes the board's list of the user's future statuses.
        /// </summary>
        public static void InvokeAppointmentsChanged()
        {
            ManagerThread.AddItemChanged(ThreadManagerItemChanged.AppointmentList);
        }

        /// <summary>
        /// The time as the number yyyyMMddHHmm.
        /// </summary>
        public static long ToSystemTimeValue(DateTime value)
        {
            return long.Parse(value.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Opens the trace log file.
        /// </summary>
        public static void OpenViewLog()
        {
            Trace.Flush();
            Process.Start(logFileName);
        }

        public static string GetAPIPublicID()
        {
            return DASettings.APIPublicID;
        }

        public static string GetUserName()
        {
            return DASettings.UserName;
        }

        public static string GetPassword()
        {
            return DASettings.Password;
        }

        private static void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            Trace.WriteLine("[EIOBoardData]: PowerModeChanged " + e.Mode);
            ManagerThread.EnqueueEventUsingTimer(delegate
            {
                PowerModeChanged?.Invoke(sender, e);
            }, e);
        }
    }
}
