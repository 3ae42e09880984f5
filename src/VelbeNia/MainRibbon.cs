/*
 * Connects an Outlook Explorer ribbon to the shared EIOBoardData layer and serves as the add-in's
 * action and entry-point object. On construction it registers itself as EIOBoardData.Actions,
 * builds ribbon controls for each ToolStripItemClass item as that item initialises, and starts
 * watching the default calendar for added, changed and removed appointments. Appointment events
 * and calls from the appointment ribbon go through currentActiveAppointment, a sorted map keyed by
 * entry id that holds per-appointment EbRibbonData. Each appointment event starts a background
 * SyncAppointments run over a computed date window. Board-pane visibility, foreground checks,
 * power-mode handling and trace forwarding are also exposed to the shared library through this
 * object.
 */
#region Using Directives

using DAEIOBoard;
using DAEIOBoard.BasicData;
using DAEIOBoard.DataAccess;
using EIOBoard_Outlook_Addin;
using EIOBoardLibrary;
using EIOBoardLibrary.Sync;
using HelperLibrary;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using EIOBoardLibrary.Properties;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using Marshal = System.Runtime.InteropServices.Marshal;
using Color = System.Drawing.Color;
using Application = Microsoft.Office.Interop.Outlook.Application;
using Exception = System.Exception;
using CustomTaskPane = Microsoft.Office.Tools.CustomTaskPane;

#endregion

namespace VelbeNia
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class MainRibbon : RibbonBase, IEIOBoardOutlookAddin
    {
        /// <summary>
        /// Despite its name, this keeps no count: it only checks that the caller runs on a
        /// single-threaded apartment thread, and throws InvalidOperationException otherwise, so
        /// Outlook COM calls that follow it are made from an STA thread.
        /// </summary>
        public void IncOutlookApplicationRefCount()
        {
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
                throw new InvalidOperationException(String.Format("[Warning]: Thread[{0}] '{1}' should be STA, current: {2}", Thread.CurrentThread.ManagedThreadId, Thread.CurrentThread.Name, Thread.CurrentThread.GetApartmentState()));
        }
        /// <summary>
        /// Paired with IncOutlookApplicationRefCount in finally blocks; it has no body, so the
        /// pairing has no effect beyond keeping calls symmetric.
        /// </summary>
        public void DecOutlookApplicationRefCount()
        {

        }

        /// <summary>
        /// Reads the host Application through Globals.ThisAddIn with no null check, unlike the
        /// Application property further down, which returns null when the add-in object is absent.
        /// </summary>
        public Application OutlookApplication
        {
            [DebuggerStepThrough()]
            get
            {
                return Globals.ThisAddIn.Application;
            }
        }

        /// <summary>
        /// Event-handler-shaped wrapper so the refresh can be attached directly to an event.
        /// </summary>
        public void RefreshToolBar(object sender, EventArgs e)
        {
            this.RefreshCommandBarButtons();
        }

        public void EnableDisableSearchButton(bool enable)
        {

        }

        public void DisplayMyStatus(string caption, string toolTip)
        {

        }

        /// <summary>
        /// The statusSys argument is not used; the whole status drop-down is rebuilt from the
        /// current filtered status list and the current status instead.
        /// </summary>
        public void ValidateDropDownStatus(int statusSys)
        {
            this.QuickStatus();
        }

        /// <summary>
        /// The enable flag is ignored; the toolbar item list is refreshed, which re-evaluates every
        /// item together.
        /// </summary>
        public void EnableChattingButtons(bool enable)
        {
            ToolStripItemClass.RefreshList();
        }
        public CustomTaskPaneCollection CustomTaskPanes
        {
            get
            {
                return Globals.ThisAddIn.CustomTaskPanes;
            }
        }
        /// <summary>
        /// Both this and ActivateMainForm do nothing when the add-in object does not exist yet.
        /// </summary>
        public void OnEIOBoardButtonClicked(bool enforceShow)
        {
            if (Globals.ThisAddIn == null)
                return;
            Globals.ThisAddIn.OnEIOBoardButtonClicked(enforceShow);
        }
        public void ActivateMainForm()
        {
            if (Globals.ThisAddIn == null)
                return;
            Globals.ThisAddIn.ActivateMainForm();
        }
       
        /// <summary>
        /// Names a per-user registry root as a full hive-qualified path string rather than an
        /// opened key.
        /// </summary>
        public string RootResgitryKey
        {
            get
            {
                return @"HKEY_CURRENT_USER\Software\Sytaria\Eioboard Outlook Addin";
            }
        }

        public EIOBoardApplicationType ApplicationType
        {
            get
            {
                return EIOBoardApplicationType.Outlook;
            }
        }

        /// <summary>
        /// Chooses between the native and the Wow6432Node view of the machine key: if the native
        /// key exists and has a TARGETDIR value, its path is returned; otherwise the Wow6432Node
        /// path is returned without checking that it exists.
        /// </summary>
        public string RootMachineResgitryKey
        {
            get
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\Sytaria\Eioboard Outlook Addin"))
                {
                    if (regKey != null && regKey.GetValue("TARGETDIR") != null)
                        return @"HKEY_LOCAL_MACHINE\Software\Sytaria\Eioboard Outlook Addin";
                    else
                        return @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\Sytaria\Eioboard Outlook Addin";
                }
            }
        }

        /// <summary>
        /// Cache for HelpFile; filled on first read from the install directory in settings and
        /// never recomputed after that.
        /// </summary>
        private string helpFile;
        public string HelpFile
        {
            get
            {
                if (helpFile == null)
                    helpFile = Path.Combine(EIOBoardData.DASettings.EBBoardOutlookAddInTargetDir, "EIOBoard Outlook Addin.chm");
                return helpFile;
            }
        }

        /// <summary>
        /// The numeric value of ApplicationType; Init passes it to EIOBoardData.Init to identify
        /// this host.
        /// </summary>
        public int InterfaceSys
        {
            get { return (int)ApplicationType; }
        }

        public string ApplicationName
        {
            get { return @"EIOBoard Outlook Add-in"; }
        }

        /// <summary>
        /// Explicit interface implementation, so Close is reachable only through IEIOBoardActions;
        /// it logs the user out with the SystemShutdown mode.
        /// </summary>
        void IEIOBoardActions.Close()
        {
            EIOBoardData.LogOut(LoggedOutMode.SystemShutdown);
        }

        public void OpenWarningSysTray()
        {
        }

        /// <summary>
        /// Saving and loading main-form state is not supported in this host; both methods always
        /// throw.
        /// </summary>
        public void MainFormSaveState()
        {
            throw new Exception("Can not save/load state in outlook");
        }

        public void MainFormLoadState()
        {
            throw new Exception("Can not save/load state in outlook");
        }

        /// <summary>
        /// Returns the sign of comparing the host's Outlook major version with the argument, so
        /// callers test against zero: for example CompareOutlookVersion(12) &gt;= 0 means version
        /// 12 or later.
        /// </summary>
        public int CompareOutlookVersion(int version)
        {
            // Without the add-in object the version is taken as 14, so 14.CompareTo(12) returns 1
            // and such checks pass.
            if (Globals.ThisAddIn == null)
                //Hardcoded to Outlook 2010
                return 14.CompareTo(version);
            else
                return Globals.ThisAddIn.CompareOutlookVersion(version);
        }

        #region IEIOBoardOutlookAddIn Members

        /// <summary>
        /// Guards reads of BoardPane in the IsBoardVisible getter, which may clear the field when
        /// the pane is found disposed.
        /// </summary>
        readonly object boardPaneSyncObject = new object();

        /// <summary>
        /// The getter never throws: every failure path returns false, and a pane found dead is set
        /// to null so later calls skip it.
        /// </summary>
        public bool IsBoardVisible
        {
            [DebuggerStepThrough()]
            get
            {
                // Fast exit without taking the lock.
                if (BoardPane == null)
                    return false;

                bool result = false;
                try
                {
                    // BoardPane holds either a VSTO CustomTaskPane or a PaneForm; any other object
                    // counts as not visible.
                    if (BoardPane is CustomTaskPane)
                    {
                        // Waits at most one second for the lock; if it cannot be taken, result
                        // stays false and the getter reports the board hidden instead of blocking.
                        if (Monitor.TryEnter(boardPaneSyncObject, 1000))
                        {
                            // Checked again under the lock because another thread may have cleared
                            // the field since the first check.
                            if (BoardPane == null)
                            {
                                result = false;
                            }
                            else if (((CustomTaskPane)BoardPane).Control.IsDisposed == true)
                            {
                                // A task pane whose hosted control is disposed can no longer be
                                // used, so the reference is dropped.
                                BoardPane = null;
                                result = false;
                            }
                            else
                            {
                                try
                                {
                                    result = ((CustomTaskPane)BoardPane).Visible == true;
                                }
                                catch (COMException ex)
                                {
                                    // One specific COM error code clears BoardPane silently; any
                                    // other COM error is traced and the pane is kept. Both cases
                                    // report the board as not visible.
                                    if (ex.ErrorCode != -2146827864)
                                        Trace.WriteLine(@"[Unhandled Exception]: " + AdvMessageBoxExt.PrintExceptionRec(ex));
                                    else
                                        BoardPane = null;

                                    result = false;
                                }
                            }
                            // Reached only when TryEnter succeeded, so each entry is matched by
                            // exactly one exit on this path.
                            Monitor.Exit(boardPaneSyncObject);
                        }
                        return result;

                    }
                    else if (BoardPane is PaneForm)
                        return ((PaneForm)BoardPane).Visible == true;
                    else
                        return false;
                }
                catch (Exception ex)
                {
                    // Releases the lock if an exception escaped while it was held, so a later call
                    // can still take it.
                    if (Monitor.IsEntered(boardPaneSyncObject))
                        Monitor.Exit(boardPaneSyncObject);
                    Trace.WriteLine(@"[Unhandled Exception]: " + AdvMessageBoxExt.PrintExceptionRec(ex));
                    return false;
                }
            }

            // Setting visibility forwards to the concrete pane type; with no pane or an unknown
            // type it throws PException.
            [DebuggerStepThrough()]
            set
            {
                if (BoardPane is CustomTaskPane)
                {
                    ((CustomTaskPane)BoardPane).Visible = value;
                }
                else if (BoardPane is PaneForm)
                    ((PaneForm)BoardPane).Visible = value;
                else
                {
                    if (Monitor.IsEntered(boardPaneSyncObject))
                        Monitor.Exit(boardPaneSyncObject);
                    throw new PException("Invalid Board type.");
                }
            }
        }

        /// <summary>
        /// On version 12 and later the board counts as in the foreground when it is visible and
        /// Outlook's main window is the foreground window; on older versions only a PaneForm board
        /// whose own handle is the foreground window counts.
        /// </summary>
        public bool IsBoardInForegound
        {
            get
            {
                if (IsBoardVisible)
                {
                    if (CompareOutlookVersion(12) >= 0) //Outlook 2007+
                    {
                        if (IsApplicationInForegound)
                            return true;
                    }
                    else //Outlook 2003                        
                    {
                        if (BoardPane is PaneForm)
                            if (User32.GetForegroundWindow() == ((PaneForm)BoardPane).Handle)
                                return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Compares the Win32 foreground window with this process's main window handle.
        /// </summary>
        public bool IsApplicationInForegound
        {
            get
            {
                if (User32.GetForegroundWindow() == MainWindowHandle)
                    return true;
                else
                    return false;
            }
        }


        /// <summary>
        /// Search is visible only when the board is visible, the shared board control exists and is
        /// not disposed, and the ShowPane setting is on.
        /// </summary>
        public bool IsSearchVisible
        {
            get
            {
                return IsBoardVisible &&
                       EIOBoardData.BoardUC != null &&
                       !EIOBoardData.BoardUC.IsDisposed &&
                       EIOBoardData.DASettings.ShowPane;
            }
        }

        public void SendEmail(string toAddress, string subject, string body, string fileName)
        {
            SyncController.ISync.SendEmail(toAddress, subject, body, fileName);
        }

        /// <summary>
        /// Set elsewhere to the pane that hosts the board; see the IsBoardVisible getter for the
        /// types it may hold.
        /// </summary>
        public object BoardPane { get; set; }

        /// <summary>
        /// Sorted by entry id and searched with BinarySearch, so entries must be added only through
        /// BinaryAdd to keep order. An empty-string key is a placeholder used while the appointment
        /// being edited has no entry id yet.
        /// </summary>
        MapArrayList<string, EbRibbonData> currentActiveAppointment = new MapArrayList<string, EbRibbonData>();

        /// <summary>
        /// Rebuilds the My Status drop-down from DAStatus.FilterList(): buttons are created on
        /// demand but never removed, surplus buttons are hidden, and labels and images are filled
        /// only while logged in.
        /// </summary>
        public void QuickStatus()
        {
            try
            {
                // Touching ribbon controls during shutdown can fail, so nothing is done once
                // closing has started.
                if (EIOBoardData.IsClosing)
                    return;

                // The drop-down belongs to the MyStatus toolbar item; this cast assumes that item
                // has been initialised with a RibbonMenu drop-down.
                RibbonMenu ribbonMenu = (RibbonMenu)ToolStripItemClass.GetItem(ToolStripItemType.MyStatus).ToolStripButton.DropDownControl;

                RibbonButton ribbonButton = null;
                // A null list leaves the menu unchanged.
                List<BDStatus> list = DAStatus.FilterList();
                if (list != null)
                {
                    // Grows the menu until it has a button per status: with 5 statuses and 3
                    // buttons, 2 buttons are added, each wired to btnStatusItem_Click.
                    while (ribbonMenu.Items.Count < list.Count)
                    {
                        ribbonButton = this.Factory.CreateRibbonButton();
                        ribbonButton.ControlSize = RibbonControlSize.RibbonControlSizeRegular;
                        ribbonButton.ShowImage = true;
                        ribbonButton.Click += btnStatusItem_Click;
                        ribbonMenu.Items.Add(ribbonButton);
                    }

                    // Buttons beyond the status count are hidden here; the next loop hides every
                    // button anyway.
                    for (int i = list.Count; i < ribbonMenu.Items.Count; i++)
                        ribbonMenu.Items[i].Visible = false;

                    // Everything starts hidden so that, when logged out, the menu shows no
                    // statuses.
                    for (int i = 0; i < ribbonMenu.Items.Count; i++)
                    {
                        ribbonButton = (RibbonButton)ribbonMenu.Items[i];
                        ribbonButton.Visible = false;
                    }

                    // With 3 statuses and 5 buttons, only buttons 0 to 2 are filled and shown; 3
                    // and 4 stay hidden.
                    if (EIOBoardData.IsLoggedIn())
                    {
                        for (int i = 0; i < ribbonMenu.Items.Count && i < list.Count; i++)
                        {
                            ribbonButton = (RibbonButton)ribbonMenu.Items[i];

                            BDStatus curStatus = list[i];
                            // The button whose status matches the current status gets the selected
                            // image.
                            bool isSelected = EIOBoardData.ManagerThread.StatusInfo.StatusSys == curStatus.StatusSys;

                            ribbonButton.Label = curStatus.Name;
                            ribbonButton.Image = curStatus.GetImage(isSelected);

                            // The Tag carries the status id that btnStatusItem_Click reads back.
                            ribbonButton.Tag = curStatus.StatusSys;
                            ribbonButton.Visible = true;
                        }
                    }
                }
            }
            catch (COMException ex)
            {
                // COM failures during shutdown are ignored; at other times they are traced only,
                // while non-COM errors are shown to the user.
                if (EIOBoardData.IsClosing)
                {
                    //do not display message, because addin is already closed.
                }
                else
                {
                    Trace.WriteLine(AdvMessageBoxExt.PrintExceptionRec(ex));
                }
            }
            catch (Exception ex)
            {
                AdvMessageBoxExt.Show(ex, "Workplace Error");
            }
        }

        #endregion

        #region IEIOBoardOutlookAddin Members
        /// <summary>
        /// Returns this same object as the entry point.
        /// </summary>
        public IEIOBoardOutlookAddin EntryPoint
        {
            get { return this; }
        }

        /// <summary>
        /// Disposes the Process object after reading the handle; the handle stays valid because it
        /// belongs to the window, not to the Process wrapper.
        /// </summary>
        public IntPtr MainWindowHandle
        {
            [DebuggerStepThrough()]
            get
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    return process.MainWindowHandle;
                }
            }

        }

        /// <summary>
        /// Returns 0 when the add-in object is absent; otherwise passes on the add-in's own value.
        /// </summary>
        public int AddinReady
        {
            get
            {
                if (Globals.ThisAddIn == null)
                    return 0;
                else
                    return Globals.ThisAddIn.AddinReady;
            }
        }

        /// <summary>
        /// Null-safe counterpart of OutlookApplication.
        /// </summary>
        public Application Application
        {
            get
            {
                if (Globals.ThisAddIn != null)
                    return Globals.ThisAddIn.Application;
                else
                    return null;
            }

        }

        /// <summary>
        /// Writes a .NET 4 startup configuration with useLegacyV2RuntimeActivationPolicy enabled to
        /// the given path. An existing file is left untouched, and a blank path does nothing.
        /// </summary>
        private void EnforceLoadingAssembliesWithCLR2(string exePath)
        {
            if (string.IsNullOrWhiteSpace(exePath))
                return;

            if (!File.Exists(exePath))
            {
                using (StreamWriter writer = File.CreateText(exePath))
                {
                    writer.WriteLine("<?xml version=\"1.0\"?>");
                    writer.WriteLine("<configuration>");
                    writer.WriteLine("  <startup useLegacyV2RuntimeActivationPolicy=\"true\">");
                    writer.WriteLine("    <supportedRuntime version=\"v4.0\" sku=\".NETFramework,Version=v4.0\"/>");
                    writer.WriteLine("  </startup>");
                    writer.WriteLine("</configuration>");
                }
            }
        }

        /// <summary>
        /// Collects Office install folders from the Uninstall keys in up to four registry views:
        /// 32-bit local machine and current user always, and 64-bit local machine and current user
        /// on a 64-bit OS. Each view is tried separately, so a failure in one is traced and the
        /// rest are still searched.
        /// </summary>
        private List<string> GetOfficeInstallationDirectories()
        {
            string uninstallRootKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            List<string> result = new List<string>();
            try
            {
                // A missing Uninstall key yields null and is skipped.
                using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (RegistryKey uninstallKey = localKey.OpenSubKey(uninstallRootKey))
                    {
                        if (uninstallKey != null)
                            this.GetOfficeInstallationDirectories(uninstallKey, ref result);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }

            // The shared result list and the duplicate check in the helper mean a folder listed in
            // several views is returned once.
            try
            {
                using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
                {
                    using (RegistryKey uninstallKey = localKey.OpenSubKey(uninstallRootKey))
                    {
                        if (uninstallKey != null)
                            this.GetOfficeInstallationDirectories(uninstallKey, ref result);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }

            // The 64-bit view exists only on a 64-bit OS, so it is queried only there.
            if (Environment.Is64BitOperatingSystem == true)
            {
                try
                {
                    using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    {
                        using (RegistryKey uninstallKey = localKey.OpenSubKey(uninstallRootKey))
                        {
                            if (uninstallKey != null)
                                this.GetOfficeInstallationDirectories(uninstallKey, ref result);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }

                try
                {
                    using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
                    {
                        using (RegistryKey uninstallKey = localKey.OpenSubKey(uninstallRootKey))
                        {
                            if (uninstallKey != null)
                                this.GetOfficeInstallationDirectories(uninstallKey, ref result);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Adds InstallLocation plus "Office" and the major version for each uninstall entry whose
        /// DisplayName contains "microsoft office" and whose version is 14 or later.
        /// </summary>
        private void GetOfficeInstallationDirectories(RegistryKey uninstallKey, ref List<string> paths)
        {
            string[] subKeyNames = uninstallKey.GetSubKeyNames();
            // An empty or null key list leaves paths unchanged.
            if (subKeyNames == null || subKeyNames.Length == 0)
                return;

            foreach (string subKeyName in subKeyNames)
            {
                // Opened per entry and disposed in finally, whether or not reading its values
                // fails.
                RegistryKey programKey = uninstallKey.OpenSubKey(subKeyName);
                try
                {
                    // Convert.ToString turns a missing value into an empty string, so the checks
                    // below simply reject entries without a name, location or version.
                    string displayName = Convert.ToString(programKey.GetValue("DisplayName"));

                    string path = Convert.ToString(programKey.GetValue("InstallLocation"));
                    string version = Convert.ToString(programKey.GetValue("DisplayVersion"));
                    if (displayName.ToLower().Contains("microsoft office") && !string.IsNullOrWhiteSpace(path) && !string.IsNullOrWhiteSpace(version))
                    {
                        // The Version constructor needs at least major.minor; a value such as "16"
                        // throws, and that entry is traced and skipped.
                        Version ver = new Version(version);
                        if (ver.Major >= 14)
                        {
                            // For DisplayVersion "16.0.4266.1001" and InstallLocation X, this
                            // gives X\Office16.
                            string officePath = Path.Combine(path, "Office" + ver.Major.ToString());
                            // Several Office products can share a location and version, so a
                            // folder is added only once.
                            if (!paths.Contains(officePath))
                                paths.Add(officePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A bad entry is traced and skipped without stopping the scan of the remaining
                    // entries.
                    Trace.WriteLine(ex.ToString());
                }
                finally
                {
                    if (programKey != null)
                        programKey.Dispose();
                }
            }
        }
        #endregion

        /// <summary>
        /// Called once from InitializeMyComponent. Actions must be set before EIOBoardData.Init
        /// because the argument is read back through EIOBoardData.Actions.
        /// </summary>
        private void Init()
        {
            EIOBoardData.Actions = this;
            EIOBoardData.Init(EIOBoardData.Actions.InterfaceSys);

            // OnInit creates the ribbon controls for each toolbar item as it initialises; the
            // OnRefresh handler below has no body.
            ToolStripItemClass.OnInit += new EventHandler<EventArgs<ToolStripItemClass>>(this.ToolStripItemClass_OnInit);
            ToolStripItemClass.OnRefresh += new EventHandler<EventArgs<ToolStripItemClass>>(this.ToolStripItemClass_OnRefresh);

            // Watches the default calendar folder; additions and changes go to
            // AppointmentMonitorHandler, and removals delete future statuses by entry id.
            AppointmentMonitor = new MonitorOutlookItems<AppointmentItem>(OlDefaultFolders.olFolderCalendar);
            AppointmentMonitor.ItemAdded += new EventHandler<EventArgs<AppointmentItem>>(AppointmentMonitor_ItemAdded);
            AppointmentMonitor.ItemChanged += new EventHandler<EventArgs<AppointmentItem>>(AppointmentMonitor_ItemChanged);
            AppointmentMonitor.ItemsRemoved += new EventHandler<EventArgs<ArrayList<string>>>(AppointmentMonitor_ItemsRemoved);
            // Subscribed last, so suspend and resume handling starts only after the ribbon wiring
            // above is in place.
            EIOBoardData.PowerModeChanged += EIOBoardData_PowerModeChanged;
        }

        /// <summary>
        /// Set on suspend when the board was visible and ShowBoard was clicked; consumed on resume
        /// to click ShowBoard again.
        /// </summary>
        bool shouldReopenBoard = false;

        /// <summary>
        /// On version 12 and later, a visible board on suspend clicks ShowBoard and remembers it;
        /// on resume, if the board is not visible, ShowBoard is clicked again. Failures are traced
        /// only.
        /// </summary>
        void EIOBoardData_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            try
            {
                switch (e.Mode)
                {
                    // The flag is cleared only when the version check passes and the click is
                    // about to happen.
                    case PowerModes.Resume:
                        if (shouldReopenBoard && (IsBoardVisible == false))
                        {
                            //Do not display window in Outlook 2003 or older                            
                            if (CompareOutlookVersion(12) >= 0) //Outlook 2007+
                            {
                                // Cleared before clicking, so a failing click does not cause
                                // another attempt on a later resume.
                                shouldReopenBoard = false;
                                if (ToolStripItemClass.GetItem(ToolStripItemType.ShowBoard) != null)
                                    ToolStripItemClass.GetItem(ToolStripItemType.ShowBoard).PerformClick();
                            }
                        }
                        break;

                    // Checked through EIOBoardData.Actions, which Init set to this object.
                    case PowerModes.Suspend:
                        if (EIOBoardData.IsLoggedIn() && EIOBoardData.Actions.IsBoardVisible)
                        {
                            //Do not display window in Outlook 2003 or older                            
                            if (CompareOutlookVersion(12) >= 0) //Outlook 2007+
                            {
                                shouldReopenBoard = true;
                                if (ToolStripItemClass.GetItem(ToolStripItemType.ShowBoard) != null)
                                    ToolStripItemClass.GetItem(ToolStripItemType.ShowBoard).PerformClick();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
        }

        #region Toolbar Actions

        /// <summary>
        /// The clicked button's Tag holds the StatusSys stored by QuickStatus; the status is
        /// applied, or a form is shown, with status fields detected automatically.
        /// </summary>
        private void btnStatusItem_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                RibbonButton button = sender as RibbonButton;
                if (button != null)
                {
                    EIOBoardData.SetStatusOrShowForm(null, false, false, Convert.ToInt32(button.Tag), autoDetectStatusFields: true);
                }
            }
            catch (Exception ex)
            {
                AdvMessageBoxExt.Show(ex, "Workplace Error");
            }
        }

        /// <summary>
        /// Re-checks board security, refreshes every toolbar item, then sets the More menu's
        /// visibility.
        /// </summary>
        public void RefreshCommandBarButtons()
        {
            try
            {
                if (EIOBoardData.IsClosing)
                    return;

                // Runs before the refresh; an exception from it skips the refresh and is shown to
                // the user, while COM errors are only traced.
                EIOBoardData.DABoard.CheckSecurityObject(SecurityObject.Board);

                ToolStripItemClass.RefreshList();
                bool hasMoreMenuItems = false;
                // Reached through Globals.Ribbons rather than this, so the More menu is always the
                // registered instance.
                if ((Globals.Ribbons.MainRibbon != null) && (Globals.Ribbons.MainRibbon.menuMore != null))
                {
                    foreach (RibbonControl item in Globals.Ribbons.MainRibbon.menuMore.Items)
                    {
                        if (item.Visible)
                        {
                            hasMoreMenuItems = true;
                            break;
                        }
                    }

                    // When logged out the More menu always shows; when logged in it shows only if
                    // at least one item in it is visible.
                    Globals.Ribbons.MainRibbon.menuMore.Visible = EIOBoardData.IsLoggedIn() ? hasMoreMenuItems : true;
                }
            }
            catch (COMException ex)
            {
                Trace.WriteLine(AdvMessageBoxExt.PrintExceptionRec(ex));
            }
            catch (Exception ex)
            {
                AdvMessageBoxExt.Show(ex, "Workplace Error");
            }
        }

        #endregion

        #region MonitorAppointment

        /// <summary>
        /// Shared by the add and change events and by AppointmentSaved. It finds or creates the
        /// appointment's EbRibbonData, computes a sync window and starts a background
        /// SyncAppointments run in Full mode. Nothing happens if calendar sync, future status or
        /// the appointment ribbon is off.
        /// </summary>
        public void AppointmentMonitorHandler(object sender, EventArgs<AppointmentItem> e, bool isAdd)
        {
            // All three settings must allow calendar work; otherwise the event is ignored.
            if ((DACompanySettings.Settings.DisableCalendarSync == false) &&
                (DACompanySettings.Settings.FutureStatusDisabled == false) &&
                (EIOBoardData.DASettings.EnableAppointmentRibbon == true))
            {
                string entryID;
                bool isRecurring;
                DateTime appStart, appEnd;

                // The item's COM properties are read once up front; if Outlook rejects the read,
                // the event is traced and dropped.
                try
                {
                    entryID = e.Tag.EntryID;
                    isRecurring = e.Tag.IsRecurring;
                    appStart = e.Tag.Start;
                    appEnd = e.Tag.End;
                }
                catch (COMException ex)
                {
                    Trace.WriteLine("[Handled Exception]: " + AdvMessageBox.PrintExceptionRec(ex));
                    return;
                }

                // Looks for ribbon data that SetEBRibbonData or GetPreRegGuests stored under this
                // id.
                int itemIdx = this.currentActiveAppointment.BinarySearch(entryID);

                if (itemIdx < 0)
                {
                    // A newly added item may match data stored under the empty-id placeholder
                    // while it was being created without an id, so that entry is reused.
                    if (isAdd)
                    {
                        itemIdx = this.currentActiveAppointment.BinarySearch(String.Empty);
                    }

                    // With no stored data, a default EbRibbonData is inserted in sorted position
                    // and its index used.
                    if (itemIdx < 0)
                        itemIdx = this.currentActiveAppointment.BinaryAdd(new MapItem<string, EbRibbonData>(entryID, new EbRibbonData()));
                }

                // A failed insert yields a negative index and ends the handler.
                if (itemIdx < 0)
                    return;

                // A new appointment whose ribbon choice was not to sync only has its change flag
                // cleared; no sync starts.
                if ((isAdd == true) && (this.currentActiveAppointment[itemIdx].Value.IsSync == false))
                {
                    this.currentActiveAppointment[itemIdx].Value.IsChanged = false;

                    return;
                }

                // Sync window, with AppointmentSyncDays = N: recurring series end at 23:59:59 N
                // days after today; single appointments run from their start date to 23:59:59 N
                // days after their end date.
                DateTime start, end;
                if (isRecurring == true)
                {
                    // With DontSyncOldAppoint, past occurrences of a series are skipped by
                    // starting from today.
                    if (EIOBoardData.DASettings.DontSyncOldAppoint == true)
                    {
                        start = DateTime.Today;
                        // With N = 7 and today as day 0, end is the start of day 8 minus one
                        // second, that is 23:59:59 on day 7.
                        end = DateTime.Today.AddDays(EIOBoardData.DASettings.AppointmentSyncDays + 1).AddSeconds(-1);
                    }
                    else
                    {
                        start = appStart.Date;
                        end = DateTime.Today.AddDays(EIOBoardData.DASettings.AppointmentSyncDays + 1).AddSeconds(-1);
                    }
                }
                else
                {
                    start = appStart.Date;
                    try
                    {
                        // Adding days beyond DateTime.MaxValue throws, which leads to the fallback
                        // below.
                        end = appEnd.Date.AddDays(EIOBoardData.DASettings.AppointmentSyncDays + 1).AddSeconds(-1);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(AdvMessageBoxExt.PrintExceptionRec(ex));
                        // Fallback: the window is counted from the start date instead of the end
                        // date.
                        end = start.AddDays(EIOBoardData.DASettings.AppointmentSyncDays + 1).AddSeconds(-1);
                    }
                }

                // Only the first start seen is kept, so repeated events do not move the stored
                // start forward.
                if (this.currentActiveAppointment[itemIdx].Value.Start == DateTime.MinValue)
                    this.currentActiveAppointment[itemIdx].Value.Start = start;

                this.currentActiveAppointment[itemIdx].Value.IsEventAdd = isAdd;
                // A changed single occurrence or exception of a series is synced alone, keyed by
                // the series id plus a time value built from the stored start date.
                if ((isRecurring == true) &&
                    (this.currentActiveAppointment[itemIdx].Value != null) &&
                    (this.currentActiveAppointment[itemIdx].Value.IsChanged == true) &&
                    ((this.currentActiveAppointment[itemIdx].Value.RecState == OlRecurrenceState.olApptOccurrence) ||
                    (this.currentActiveAppointment[itemIdx].Value.RecState == OlRecurrenceState.olApptException)))
                {
                    // This key has the same form GetAppointmentFutureStatus builds for
                    // occurrences, series id followed by a time value.
                    SyncAppointments sync = new SyncAppointments(SyncEngineMode.EnforceApply, this.currentActiveAppointment[itemIdx].Value.Start, end, entryID + EIOBoardData.ToSystemTimeValue(EIOBoardData.DABoard.DateOffset(this.currentActiveAppointment[itemIdx].Value.Start)));
                    sync.RibbonData = this.currentActiveAppointment[itemIdx].Value;
                    sync.RunWorkerAsync(SyncEngineWorkerMode.Full);
                }
                else
                {
                    // Other cases sync under the plain entry id.
                    SyncAppointments sync = new SyncAppointments(SyncEngineMode.EnforceApply, start, end, entryID);
                    sync.RibbonData = this.currentActiveAppointment[itemIdx].Value;
                    // For single appointments the item itself is placed in the sync list, so the
                    // worker can use it without searching the calendar.
                    if (isRecurring == false)
                    {
                        sync.AppointmentList.BinaryAdd(entryID, new MapAppointmentItem(e.Tag));
                    }
                    sync.RunWorkerAsync(SyncEngineWorkerMode.Full);
                }
            }
        }

        /// <summary>
        /// Deletes future statuses for each removed non-empty entry id while logged in, then raises
        /// the appointments-changed notification once if anything was deleted.
        /// </summary>
        void AppointmentMonitor_ItemsRemoved(object sender, EventArgs<ArrayList<string>> e)
        {
            try
            {
                bool boardInvalidated = false;

                if ((DACompanySettings.Settings.DisableCalendarSync == true) ||
                    (DACompanySettings.Settings.FutureStatusDisabled == true) ||
                    (EIOBoardData.DASettings.EnableAppointmentRibbon == false))
                    return;

                if (EIOBoardData.IsLoggedIn())
                {
                    // The list may hold empty ids; those are skipped.
                    foreach (String removeIDs in e.Tag)
                    {
                        if (!string.IsNullOrEmpty(removeIDs))
                        {
                            // Each id is passed with a "%" suffix, the same form used when
                            // querying a whole recurring series, whose occurrence keys are the
                            // series id followed by a time value.
                            EIOBoardData.DABoard.RemoveFutureStatusAsync(removeIDs + "%");
                            boardInvalidated = true;
                        }
                    }
                }

                // Raised once per batch, not once per id.
                if (boardInvalidated)
                {
                    EIOBoardData.InvokeAppointmentsChanged();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
        }

        /// <summary>
        /// Releases the COM item after the handler returns and clears Tag so no later handler uses
        /// the released object. Failures are traced only.
        /// </summary>
        void AppointmentMonitor_ItemChanged(object sender, EventArgs<AppointmentItem> e)
        {
            try
            {
                AppointmentMonitorHandler(sender, e, false);
                // The release is skipped if the handler throws.
                Marshal.ReleaseComObject(e.Tag);
                e.Tag = null;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
        }

        /// <summary>
        /// Same handling as ItemChanged, but with isAdd set, which allows reuse of the placeholder
        /// entry and honours a no-sync choice.
        /// </summary>
        void AppointmentMonitor_ItemAdded(object sender, EventArgs<AppointmentItem> e)
        {
            try
            {
                this.AppointmentMonitorHandler(sender, e, true);
                Marshal.ReleaseComObject(e.Tag);
                e.Tag = null;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
        }


        /// <summary>
        /// Replaces the default ribbon values passed in by reference with the stored future status
        /// for the appointment, when there is one; if none is found, the values are left as they
        /// came in.
        /// </summary>
        private void GetAppointmentFutureStatus(AppointmentItem app, OlRecurrenceState recState, DateTime appStart, ref bool IsSync, ref bool IsAutoReturn, ref int Status, ref int ReturnStatus)
        {
            DataSet futureStatuses;
            string entryID = string.Empty;
            DateTime start, end;
            ArrayList<FutureStatusItem> list;
            int presetIndex = 0;

            // Window for occurrence lookup: a single appointment covers its start day only; a
            // series, or a null item, covers start date plus N days up to 23:59:59.
            start = appStart.Date;
            // The single-day window is set for non-recurring items, but the occurrence lookup
            // below runs only for recurring ones.
            if (app != null && app.IsRecurring == false)
                end = start.AddDays(1);
            else
                end = start.AddDays(EIOBoardData.DASettings.AppointmentSyncDays + 1).AddSeconds(-1);

            if (app != null)
            {
                // For a series, the key is built from the first occurrence on or after today; if
                // none falls in the window, entryID stays empty and nothing is looked up.
                if (app.IsRecurring == true)
                {
                    foreach (MapItem<string, MapAppointmentItem> item in SyncController.ISync.GetAppointments(app.EntryID, start, end, true))
                    {
                        // Occurrences are taken in the order returned; the first one not before
                        // today wins.
                        if (item.Value.OccurenceDate >= DateTime.Now.Date)
                        {
                            // Key form: series entry id followed by the time value of that
                            // occurrence's offset date.
                            entryID = app.EntryID + EIOBoardData.ToSystemTimeValue(EIOBoardData.DABoard.DateOffset(item.Value.OccurenceDate)).ToString();
                            break;
                        }
                    }
                }
                else
                {
                    entryID = app.EntryID;
                }
            }

            // A non-empty entryID means app was not null, so app.IsRecurring in the next check can
            // be read.
            if (!string.IsNullOrEmpty(entryID) && EIOBoardData.IsLoggedIn())
            {
                futureStatuses = EIOBoardData.DABoard.CheckFutureStatus(entryID);

                // When the exact key has no status and the item is the series itself, not a single
                // occurrence or exception, statuses for any occurrence of the series from today
                // through N days are queried with the id-plus-"%" form.
                if (futureStatuses == null && recState != OlRecurrenceState.olApptOccurrence && recState != OlRecurrenceState.olApptException && app.IsRecurring)
                {
                    futureStatuses = EIOBoardData.DABoard.GetFutureStatuses(EIOBoardData.DABoard.CurrentUser.ContactSys, DateTime.Today, DateTime.Today.AddDays(EIOBoardData.DASettings.AppointmentSyncDays + 1).AddSeconds(-1), app.EntryID + "%");
                }

                if (futureStatuses != null)
                {
                    list = FutureStatusItem.Create(futureStatuses);

                    // presetIndex ends at the last position whose StartDate is earlier than the
                    // one before it. Start dates 10, 12, 11 give index 2; ascending dates keep
                    // index 0.
                    if (list.Count > 1)
                    {
                        for (int i = 1; i < list.Count; i++)
                        {
                            if (list[i].StartDate < list[i - 1].StartDate)
                            {
                                presetIndex = i;
                            }
                        }
                    }

                    // Finding stored statuses turns sync on for the appointment.
                    IsSync = true;
                    Status = list[presetIndex].StatusSys;
                    // Auto-return and its status are overwritten only when the chosen item has
                    // auto-return; otherwise the incoming defaults stay.
                    if (list[presetIndex].AutoReturnStatus == true)
                    {
                        IsAutoReturn = list[presetIndex].AutoReturnStatus;
                        ReturnStatus = list[presetIndex].ReturnStatusSys;
                    }
                }

            }
        }
        #endregion

        #region Toolbar Control Events

        /// <summary>
        /// Opens the log view and wraps any failure in a general load-or-save error message.
        /// </summary>
        private void btnViewLog_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                EIOBoardData.OpenViewLog();
            }
            catch (Exception ex)
            {
                AdvMessageBoxExt.Show(new Exception("Error when loading or saving data.  Click 'Details' for more information.", ex), "Workplace Error");
            }
        }
        #endregion

        #region ToolStripItemClass methods
        /// <summary>
        /// Subscribed in Init, but it has no body.
        /// </summary>
        private void ToolStripItemClass_OnRefresh(object sender, EventArgs<ToolStripItemClass> e)
        {
        }

        /// <summary>
        /// Called as each ToolStripItemClass item initialises; builds that item's toolbar control
        /// and its More-menu control in the ribbon. Ribbons without a valid instance flag do
        /// nothing.
        /// </summary>
        private void ToolStripItemClass_OnInit(object sender, EventArgs<ToolStripItemClass> e)
        {
            if (validOutlookInstance == false)
                return;

            IList<RibbonControl> toolBar = null;
            IList<RibbonControl> menu = null;
            ToolStripItemClass parentItem = null;
            // Child items are placed under a parent item: note items under Notes, client items
            // under Appointments, contact items under Contacts.
            switch (e.Tag.Type)
            {
                case ToolStripItemType.AddNotes:
                case ToolStripItemType.ViewNotes:
                    parentItem = (ToolStripItemClass.GetItem(ToolStripItemType.Notes));
                    break;

                case ToolStripItemType.CreateNewClient:
                case ToolStripItemType.ViewExistingClient:
                    parentItem = (ToolStripItemClass.GetItem(ToolStripItemType.Appointments));
                    break;

                case ToolStripItemType.CreateNewContact:
                case ToolStripItemType.ViewExistingContact:
                    parentItem = (ToolStripItemClass.GetItem(ToolStripItemType.Contacts));
                    break;
            }
            ToolStripItemType type = e.Tag.Type;
            // Child items go into their parent's drop-down menus, which means the parent must
            // already be initialised and shown in the toolbar; all other items go into the main
            // group and the More menu.
            switch (type)
            {
                case ToolStripItemType.CreateNewClient:
                case ToolStripItemType.ViewExistingClient:
                case ToolStripItemType.CreateNewContact:
                case ToolStripItemType.ViewExistingContact:
                case ToolStripItemType.AddNotes:
                case ToolStripItemType.ViewNotes:
                    // Items not shown in the toolbar get no containers and, below, no controls.
                    if (e.Tag.ShowInToolBar)
                    {
                        toolBar = ((RibbonMenu)parentItem.ToolStripButton.DropDownControl).Items;
                        menu = ((RibbonMenu)parentItem.ToolStripMoreMenuItem.DropDownControl).Items;
                    }
                    break;

                default:
                    if (e.Tag.ShowInToolBar)
                    {
                        toolBar = this.groupEIOBoard.Items;
                        menu = this.menuMore.Items;
                    }
                    break;
            }

            // The toolbar control and the More-menu control are created together from the factory.
            if (e.Tag.ShowInToolBar)
            {
                e.Tag.ToolStripButton = new ToolStripControlAddinItem(this.Factory,e.Tag.HasChildren,toolBar,ToolStripControlAddinItem.ControlPosition.ToolBar);
                // In the More menu, MyStatus is built as a plain control even if it has children;
                // the status list lives only in its toolbar drop-down, which QuickStatus fills.
                e.Tag.ToolStripMoreMenuItem = new ToolStripControlAddinItem(this.Factory, e.Tag.Type != ToolStripItemType.MyStatus && e.Tag.HasChildren ,menu,ToolStripControlAddinItem.ControlPosition.MoreMenu);
            }
        }
    

        #endregion

        #region Constructor & Other Constructor Methods

        /// <summary>
        /// InitializeComponent must run first because InitializeMyComponent uses the tab, group and
        /// menu it creates.
        /// </summary>
        public MainRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
            InitializeMyComponent();
        }

        /// <summary>
        /// Created in InitializeComponent; the group's items are cleared and rebuilt in
        /// InitializeMyComponent.
        /// </summary>
        internal RibbonTab tabEIOBoard;
        internal RibbonGroup groupEIOBoard;
        internal RibbonMenu menuMore;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set when InitializeMyComponent runs; ToolStripItemClass_OnInit builds ribbon controls
        /// only while it is true.
        /// </summary>
        private bool validOutlookInstance = false;
        /// <summary>
        /// Static, so it counts every live instance of this class; MainRibbon_Close starts
        /// application shutdown when it drops to zero.
        /// </summary>
        private static int outlookInstanceCount = 0;
        /// <summary>
        /// Created in Init for the default calendar; its events drive the appointment sync.
        /// </summary>
        public MonitorOutlookItems<AppointmentItem> AppointmentMonitor;

        /// <summary>
        /// Counts this instance, wires the shared data layer and event handlers, and rebuilds the
        /// group so it holds only the More menu, or hides the tab when there are no toolbar items.
        /// Exceptions are shown to the user.
        /// </summary>
        internal void InitializeMyComponent()
        {
            try
            {
                this.validOutlookInstance = true;
                // Incremented before Init so the count is already raised if Init throws;
                // MainRibbon_Close decrements it.
                outlookInstanceCount++;
                Init();

                // Clears the designer-added controls so the toolbar controls created in
                // ToolStripItemClass_OnInit and the More menu are the group's only contents.
                this.groupEIOBoard.Items.Clear();

                if (EIOBoardLibrary.ToolStripItemClass.Items.Count > 0)
                {
                    this.menuMore.Visible = true;
                    this.groupEIOBoard.Items.Add(this.menuMore);
                }
                else
                {
                    // Without items the whole tab is hidden instead of showing an empty group.
                    tabEIOBoard.Visible = false;
                }

                // The More-menu image is set later through the manager thread's timer queue
                // instead of during construction; a failure there is traced only.
                EIOBoardData.ManagerThread.EnqueueEventUsingTimer(delegate(object s, EventArgs e)
                {
                    try
                    {
                        if (EIOBoardLibrary.ToolStripItemClass.Items.Count > 0)
                            this.menuMore.Image = ebColors.InvertImage(ResourcesEx.DownArrow32, true);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ExceptionEx.ToStringRecursive(ex));
                    }
                }, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                AdvMessageBoxExt.Show(ex);
            }

        }


        /// <summary>
        /// Forwards a ribbon click to the MyStatus toolbar item, if it exists.
        /// </summary>
        private void tbtnMyStatus_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                if (ToolStripItemClass.GetItem(ToolStripItemType.MyStatus) != null)
                    ToolStripItemClass.GetItem(ToolStripItemType.MyStatus).PerformClick();
            }
            catch (Exception ex)
            {
                AdvMessageBoxExt.Show(ex);
            }
        }

        /// <summary>
        /// Decrements the shared instance count; closing the last ribbon starts application
        /// shutdown. Failures are traced only.
        /// </summary>
        private void MainRibbon_Close(object sender, EventArgs e)
        {
            try
            {
                outlookInstanceCount--;

                // Only the instance that brings the count to zero triggers shutdown, so closing
                // one of several ribbons leaves the data layer running.
                if (outlookInstanceCount == 0)
                    EIOBoardData.ApplicationClosing();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBoxExt.PrintExceptionRec(ex));
            }
        }

        #endregion

        #region Overidden Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary> 
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Designer setup: one tab holding one group with a large, dynamic More menu, bound to the
        /// Outlook Explorer ribbon type, with Close and Load handlers attached.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabEIOBoard = this.Factory.CreateRibbonTab();
            this.groupEIOBoard = this.Factory.CreateRibbonGroup();
            this.menuMore = this.Factory.CreateRibbonMenu();
            this.tabEIOBoard.SuspendLayout();
            this.groupEIOBoard.SuspendLayout();

            this.tabEIOBoard.Groups.Add(this.groupEIOBoard);
            this.tabEIOBoard.Label = "EIOBoard";
            this.tabEIOBoard.Name = "tabEIOBoard";

            this.groupEIOBoard.Items.Add(this.menuMore);
            this.groupEIOBoard.Label = "EIOBoard";
            this.groupEIOBoard.Name = "groupEIOBoard";

            this.menuMore.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            this.menuMore.Dynamic = true;
            this.menuMore.Label = "More";
            this.menuMore.Name = "menuMore";
            this.menuMore.ShowImage = true;

            this.Name = "MainRibbon";
            this.RibbonType = "Microsoft.Outlook.Explorer";
            this.Tabs.Add(this.tabEIOBoard);
            this.Close += new EventHandler(this.MainRibbon_Close);
            this.Load += new RibbonUIEventHandler(this.MainRibbon_Load);
            this.tabEIOBoard.ResumeLayout(false);
            this.tabEIOBoard.PerformLayout();
            this.groupEIOBoard.ResumeLayout(false);
            this.groupEIOBoard.PerformLayout();
        }

        #endregion

        #region IWin32Window Members

        /// <summary>
        /// Both Show overloads trace the content with an EntryPoint prefix before showing the
        /// message box.
        /// </summary>
        public void Show(Exception Ex, string Title, AdvMessageBoxIcon Icon)
        {
            Trace.WriteLine(string.Format("[EntryPoint]: Exception>> {0}", AdvMessageBox.PrintExceptionRec(Ex)));
            AdvMessageBoxExt.Show(Ex, Title, Icon);
        }

        public void Show(string Message, string Title, AdvMessageBoxIcon Icon)
        {
            Trace.WriteLine(string.Format("[EntryPoint]: Message>> {0}", Message));
            AdvMessageBoxExt.Show(Message, Title, Icon);
        }

        #endregion

        #region IEIOBoardOutlookAddIn

        /// <summary>
        /// Returns the stored pre-registered-guests flag for the id, creating a default entry if
        /// none exists. A null id becomes the empty-string placeholder key.
        /// </summary>
        private bool GetPreRegGuests(string EntryID)
        {
            // Null is normalised so BinarySearch always gets a string key.
            EntryID = EntryID ?? string.Empty;

            // Once a real id arrives, the placeholder from an unsaved appointment is dropped so
            // stale values do not leak into the next new appointment.
            if (!string.IsNullOrEmpty(EntryID))
            {
                int tempItemIdx = this.currentActiveAppointment.BinarySearch(string.Empty);
                if (tempItemIdx >= 0)
                    this.currentActiveAppointment.RemoveAt(tempItemIdx);
            }

            // Finds the id after any placeholder has been removed; a removal shifts indexes, so
            // searching earlier would be unsafe.
            int itemIdx = this.currentActiveAppointment.BinarySearch(EntryID);
            MapItem<string, EbRibbonData> mapItem;
            if (itemIdx < 0)
            {
                mapItem = new MapItem<string, EbRibbonData>(EntryID, new EbRibbonData());
                this.currentActiveAppointment.BinaryAdd(mapItem);
            }
            else
            {
                mapItem = this.currentActiveAppointment[itemIdx];
            }

            // For a new entry this is the default value of a fresh EbRibbonData.
            return mapItem.Value.IsPreregGuests;
        }

        /// <summary>
        /// Stores the ribbon choices for one appointment in currentActiveAppointment, creating the
        /// entry if needed, so AppointmentMonitorHandler can use them when the item is saved. An
        /// empty id stores the values under the placeholder key.
        /// </summary>
        public void SetEBRibbonData(string EntryID, int recState, DateTime start, bool IsSync, bool IsAutoReturn, int Status, int ReturnStatus, bool IsPreregGuests)
        {
            EntryID = EntryID ?? string.Empty;

            // Same placeholder cleanup as GetPreRegGuests, done before the lookup so indexes stay
            // valid.
            if (!string.IsNullOrEmpty(EntryID))
            {
                int tempItemIdx = this.currentActiveAppointment.BinarySearch(string.Empty);
                if (tempItemIdx >= 0)
                    this.currentActiveAppointment.RemoveAt(tempItemIdx);
            }

            int itemIdx = this.currentActiveAppointment.BinarySearch(EntryID);
            MapItem<string, EbRibbonData> mapItem;
            if (itemIdx < 0)
            {
                mapItem = new MapItem<string, EbRibbonData>(EntryID, new EbRibbonData());
                this.currentActiveAppointment.BinaryAdd(mapItem);
            }
            else
            {
                mapItem = this.currentActiveAppointment[itemIdx];
            }

            // Every field is overwritten; earlier values for the id are not merged.
            mapItem.Value.IsSync = IsSync;
            mapItem.Value.IsAutoReturn = IsAutoReturn;
            mapItem.Value.Status = Status;
            mapItem.Value.ReturnStatus = ReturnStatus;
            // recState arrives as an int and is cast to Outlook's OlRecurrenceState values.
            mapItem.Value.RecState = (OlRecurrenceState)recState;
            mapItem.Value.Start = start;
            mapItem.Value.IsPreregGuests = IsPreregGuests;

            Trace.WriteLine(string.Format("[EntryPoint]: SetEBRibbonData>> EntryID= {0}, IsSync={1}, IsAutoReturn={2}, Status={3}, ReturnStatus={4}, RecState={5}, Start={6}", EntryID, IsSync, IsAutoReturn, Status, ReturnStatus, (OlRecurrenceState)recState, start));
        }

        /// <summary>
        /// Called with the id of a saved appointment: finds it in the default calendar and runs the
        /// change handler on it. An empty id does nothing.
        /// </summary>
        public void AppointmentSaved(string entryID)
        {
            // An unsaved item has no id, so it cannot be looked up.
            if (string.IsNullOrEmpty(entryID))
                return;

            NameSpace NS = null;
            MAPIFolder calendar = null;
            AppointmentItem app = null;
            try
            {
                // Thread check first; a non-STA caller gets an exception before any COM object is
                // touched.
                EIOBoardData.Actions.IncOutlookApplicationRefCount();
                NS = EIOBoardData.Actions.OutlookApplication.GetNamespace("MAPI");
                try
                {
                    calendar = NS.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
                }
                catch (COMException ex)
                {
                    // This COM error code is rethrown with a message that Outlook is busy; other
                    // COM errors are rewrapped with their own message.
                    if (ex.ErrorCode == -2147417846)
                        throw new COMException("The Outlook is currently busy, please try again later.", ex);
                    else
                        throw new COMException(ex.Message, ex);
                }

                // A null result means the id is not in the calendar, and the handler is skipped.
                app = SyncOutlook.GetItem<AppointmentItem>(entryID, calendar);
                if (app != null)
                {
                    this.AppointmentMonitorHandler(this, new EventArgs<AppointmentItem>(app), false);
                }
            }
            finally
            {
                // The item, folder and namespace are fully released in reverse order of
                // acquisition, whether or not an exception occurred.
                if (app != null) { Marshal.FinalReleaseComObject(app); app = null; }
                if (calendar != null) { Marshal.FinalReleaseComObject(calendar); calendar = null; }
                if (NS != null) { Marshal.FinalReleaseComObject(NS); NS = null; }

                EIOBoardData.Actions.DecOutlookApplicationRefCount();
            }
        }

        /// <summary>
        /// A null filtered list becomes an empty array rather than null.
        /// </summary>
        public void GetStatus(out BDStatus[] result)
        {
            List<BDStatus> list = DAStatus.FilterList() ?? new List<BDStatus>();
            result = list.ToArray();
            Trace.WriteLine("[EntryPoint]: GetStatus");
        }

        /// <summary>
        /// Explicit interface method that traces the readiness value and returns the same value as
        /// the AddinReady property.
        /// </summary>
        int IEIOBoardOutlookAddin.AddinReady()
        {
            Trace.WriteLine(string.Format("[EntryPoint]: AddinReady= {0}", AddinReady));
            return AddinReady;
        }


        public bool IsLoggedIn()
        {
            return EIOBoardData.IsLoggedIn();
        }

        /// <summary>
        /// GetInStatusSys and GetOutStatusSys supply the fallback return status and sync status
        /// used by GetEBRibbonData.
        /// </summary>
        public int GetInStatusSys()
        {
            return EIOBoardData.DABoard.InStatusSys;
        }

        public int GetOutStatusSys()
        {
            return EIOBoardData.DABoard.OutStatusSys;
        }

        /// <summary>
        /// Same three conditions that gate AppointmentMonitorHandler.
        /// </summary>
        public bool EnableAppointmentRibbon()
        {
            return EIOBoardData.DASettings.EnableAppointmentRibbon && (DACompanySettings.Settings.DisableCalendarSync == false)
                    && (DACompanySettings.Settings.FutureStatusDisabled == false);
        }

        /// <summary>
        /// Passes on the company-wide setting unchanged.
        /// </summary>
        public bool AllowAutoFutureStatusUpdate()
        {
            return (DACompanySettings.Settings.AllowAutoFutureStatusUpdate);
        }


        public int GetNextSyncDateDay()
        {
            return EIOBoardData.DASettings.NextSyncDateDay;
        }


        /// <summary>
        /// Fills the ribbon fields for an appointment: defaults come from user settings, the
        /// pre-registered-guests flag comes from stored ribbon data, and a stored future status, if
        /// any, overrides the status fields.
        /// </summary>
        public void GetEBRibbonData(string EntryID, int recState, DateTime start, out bool IsSync, out bool IsAutoReturn, out int Status, out int ReturnStatus, out bool IsPreregGuests)
        {
            NameSpace NS = null;
            MAPIFolder calendar = null;
            AppointmentItem app = null;

            try
            {
                EIOBoardData.Actions.IncOutlookApplicationRefCount();
                // Sync and auto-return start from the user's automatic defaults.
                IsSync = EIOBoardData.DASettings.AutoDefaultSync;
                IsAutoReturn = EIOBoardData.DASettings.AutoDefaultReturn;

                Status = EIOBoardData.DASettings.AutoDefaultSyncStatus;
                // A status of 0 or less means none was configured, and the out status is used; for
                // example, a setting of 0 yields GetOutStatusSys().
                if (Status <= 0)
                    Status = this.GetOutStatusSys();

                ReturnStatus = EIOBoardData.DASettings.AutoDefaultReturnStatus;
                // For the return status only -1 or less falls back to the in status, so 0 is kept
                // as a configured value.
                if (ReturnStatus <= -1)
                    ReturnStatus = GetInStatusSys();

                // Also creates the entry for the id and drops the empty placeholder when the id is
                // real.
                IsPreregGuests = GetPreRegGuests(EntryID);
                // With an empty id, app stays null and GetAppointmentFutureStatus leaves the
                // defaults as they are.
                if (string.IsNullOrEmpty(EntryID) == false)
                {
                    NS = EIOBoardData.Actions.OutlookApplication.GetNamespace("MAPI");
                    try
                    {
                        calendar = NS.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
                    }
                    catch (COMException ex)
                    {
                        if (ex.ErrorCode == -2147417846)
                            throw new COMException("The Outlook is currently busy, please try again later.", ex);
                        else
                            throw new COMException(ex.Message, ex);
                    }
                    app = SyncOutlook.GetItem<AppointmentItem>(EntryID, calendar);
                }

                // The out parameters are all assigned above, so they can be passed on by reference
                // here.
                GetAppointmentFutureStatus(app, (OlRecurrenceState)recState, start, ref IsSync, ref IsAutoReturn, ref Status, ref ReturnStatus);
            }
            finally
            {
                // Same reverse-order full release as in AppointmentSaved.
                if (app != null) { Marshal.FinalReleaseComObject(app); app = null; }
                if (calendar != null) { Marshal.FinalReleaseComObject(calendar); calendar = null; }
                if (NS != null) { Marshal.FinalReleaseComObject(NS); NS = null; }

                EIOBoardData.Actions.DecOutlookApplicationRefCount();
            }
        }

        #endregion

        #region ITraceEx Members

        /// <summary>
        /// Each Write, WriteIf, WriteLine and WriteLineIf overload below passes its arguments
        /// unchanged to the matching System.Diagnostics.Trace method, so output goes to the
        /// process's configured trace listeners.
        /// </summary>
        public void Write(object value)
        {
            Trace.Write(value);
        }

        public void Write(string message)
        {
            Trace.Write(message);
        }

        public void Write(object value, string category)
        {
            Trace.Write(value, category);
        }

        public void Write(string message, string category)
        {
            Trace.Write(message, category);
        }

        public void WriteIf(bool condition, object value)
        {
            Trace.WriteIf(condition, value);
        }

        public void WriteIf(bool condition, string message)
        {
            Trace.WriteIf(condition, message);
        }

        public void WriteIf(bool condition, object value, string category)
        {
            Trace.WriteIf(condition, value, category);
        }

        public void WriteIf(bool condition, string message, string category)
        {
            Trace.WriteIf(condition, message, category);
        }

        public void WriteLine(object value)
        {
            Trace.WriteLine(value);
        }

        public void WriteLine(string message)
        {
            Trace.WriteLine(message);
        }

        public void WriteLine(object value, string category)
        {
            Trace.WriteLine(value, category);
        }

        public void WriteLine(string message, string category)
        {
            Trace.WriteLine(message, category);
        }

        public void WriteLineIf(bool condition, object value)
        {
            Trace.WriteLineIf(condition, value);
        }

        public void WriteLineIf(bool condition, string message)
        {
            Trace.WriteLineIf(condition, message);
        }

        public void WriteLineIf(bool condition, object value, string category)
        {
            Trace.WriteLineIf(condition, value, category);
        }

        public void WriteLineIf(bool condition, string message, string category)
        {
            Trace.WriteLineIf(condition, message, category);
        }

        #endregion

        /// <summary>
        /// Only traces whether the add-in has a main explorer; no ribbon state is changed here.
        /// </summary>
        private void MainRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            if (this.Application != null && Globals.ThisAddIn != null)
                Trace.WriteLine(string.Format("[MainExplorer]: MainRibbon_Load= {0}", Globals.ThisAddIn.MainExplorer != null));
        }

    }
}
