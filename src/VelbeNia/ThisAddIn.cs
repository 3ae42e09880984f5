using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Security.Permissions;
using System.Windows.Forms;
using EIOBoardLibrary;
using EIOBoardLibrary.Forms;
using HelperLibrary;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using CustomTaskPane = Microsoft.Office.Tools.CustomTaskPane;
using Exception = System.Exception;

namespace VelbeNia
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        public Dictionary<Inspector, InspectorWrapper> InspectorWrappers
        {
            get { return inspectorWrappersValue; }
        }

        #region License Check

        static private bool ISBatchSignInLicensed
        {
            get { return !string.IsNullOrEmpty(EIOBoardData.GetAPIPublicID()); }
        }

        static private string WebviewErrorMessage = string.Empty;
        static private readonly string WebView2RuntimeInstallLink = "Kindly install it using the following link 'https://go.microsoft.com/fwlink/p/?LinkId=2124703' and restart Outlook to take effect.";
        static private bool IsWebViewInstalled
        {
            get
            {
                string version = string.Empty;
                Version installedVersion = null;
                Version requiredVersion = null;
                bool ready = false;
                WebviewErrorMessage = string.Empty;

                try
                {
                    version = CoreWebView2Environment.GetAvailableBrowserVersionString();
                    if (!string.IsNullOrEmpty(version))
                    {
                        version = version.Replace("beta", "").Replace("canary", "").Replace("dev", "")?.Trim();
                        if (Version.TryParse(version, out installedVersion))
                        {
                            requiredVersion = typeof(CoreWebView2Environment).Assembly.GetName().Version;
                            if (installedVersion.Build >= requiredVersion.Build)
                                ready = true;
                        }
                    }
                    if (!ready)
                    {
                        WebviewErrorMessage = $"The Microsoft Edge WebView2 Runtime is {(!string.IsNullOrEmpty(version) ? $"out of date" +
                                $"{Environment.NewLine}Current Build: [{installedVersion.Build}] - Required Build: [{requiredVersion.Build}]" : $"not installed")}." +
                                Environment.NewLine + WebView2RuntimeInstallLink;

                    }
                }
                catch (Exception ex)
                {
                    WebviewErrorMessage = $"Unable to check Microsoft Edge WebView2 Runtime version compatability." +
                        $"{Environment.NewLine}Error: {ex.ToStringRecursive()}";
                }

                return ready;
            }
        }
        public static bool PregRegGuestsAllowed
        {
            get => ISBatchSignInLicensed && IsWebViewInstalled;
        }

        public static List<string> GetAttendees(string mailIDs)
        {
            List<string> attendees = new List<string>();

            if (!string.IsNullOrEmpty(mailIDs))
            {
                int semicolonIndex = mailIDs.IndexOf(';');
                if (!semicolonIndex.Equals(-1))
                {
                    string[] semicolonSeparatedAttendees = mailIDs.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if ((semicolonSeparatedAttendees?.Length ?? 0) > 0)
                    {
                        foreach (string attendee in semicolonSeparatedAttendees)
                        {
                            var attendee1 = attendee.Trim();
                            if (!attendees.Contains(attendee1))
                                attendees.Add(attendee1);
                        }
                    }
                }
                else
                {
                    attendees.Add(mailIDs);
                }
            }
            return attendees;
        }

        public static string GetAttendees(AppointmentItem appointment, OlMailRecipientType recType = OlMailRecipientType.olTo)
        {
            string attendees = string.Empty;
            if (appointment != null)
            {
                if (recType.Equals(OlMailRecipientType.olTo))
                {
                    if (appointment.RequiredAttendees != null)
                        attendees = GetAttendees(appointment.RequiredAttendees).ToString(";");
                }
                else
                {
                    if (appointment.OptionalAttendees != null)
                        attendees = GetAttendees(appointment.OptionalAttendees).ToString(";");
                }
                if (attendees.Equals(string.Empty))
                {
                    if (appointment.Recipients.Count > 0)
                    {
                        List<string> attendeeNames = new List<string>();
                        foreach (Microsoft.Office.Interop.Outlook.Recipient recipient in appointment.Recipients)
                        {
                            if (!recipient.Resolved) continue;
                            if (recipient.Type.Equals((int)recType))
                            {
                                var name = recipient.Name.Trim();
                                if (!attendeeNames.Contains(name))
                                    attendeeNames.Add(name);
                            }
                        }
                        if (attendeeNames.Count > 0)
                        {
                            attendees = attendeeNames.ToString(";");
                        }
                    }
                }
            }
            return attendees;
        }

        public static List<string> CombineAllAttendees(string requiredAttendees, string optionalAttendees)
        {
            List<string> allAttendees = new List<string>();

            string required = (requiredAttendees ?? string.Empty).Trim();
            string optional = (optionalAttendees ?? string.Empty).Trim();

            allAttendees.AddRange(GetAttendees(required));
            allAttendees.AddRange(GetAttendees(optional));

            if (allAttendees.Count > 0)
                allAttendees.Sort();

            return allAttendees.Distinct().ToList();
        }

        #endregion License Check

        private void Inspectors_NewInspector(Inspector Inspector)
        {
            if (Inspector.CurrentItem is AppointmentItem || Inspector.CurrentItem is MeetingItem)
            {
                if (ISBatchSignInLicensed)
                {
                    if (IsWebViewInstalled)
                    {
                        inspectorWrappersValue.Add(Inspector, new InspectorWrapper(Inspector));
                    }
                    else
                    {
                        if (!WebviewErrorMessage.Equals(string.Empty) && !webviewErrorMsgDisplayed)
                        {
                            EIOBoardLibrary.AdvMessageBoxExt.Show(WebviewErrorMessage, "Batch PreRegistration");
                            webviewErrorMsgDisplayed = true;
                        }
                    }
                }
            }
        }

        internal Explorer MainExplorer;
        private bool webviewErrorMsgDisplayed = false;
        private int visibleCount = 0;

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            MainExplorer = Application.ActiveExplorer();
            Application.Inspectors.NewInspector += Inspectors_NewInspector;
            Application.Explorers.NewExplorer += Explorers_NewExplorer;
            ((ApplicationEvents_11_Event)Application).Quit += ThisAddIn_Close;
            Init();
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            ThisAddIn_Close();
        }

        private void Explorers_NewExplorer(Explorer Explorer)
        {
            Trace.WriteLine($"[MainExplorer]: Explorers_NewExplorer= {Convert.ToString(MainExplorer != null)}");
        }

        private void Init()
        {
            if (MainExplorer == null) return;

            EIOBoardData.ManagerThread.EnqueueEventUsingTimer((s, e) =>
           {
               try
               {
                   NotifyIconForm.ShowForm();
                   MainRibbon.AppointmentMonitor.Init();
               }
               catch (Exception ex)
               {
                   Trace.WriteLine(ex.ToStringRecursive());
               }
           }, EventArgs.Empty);

            EIOBoardData.StartRunning();
        }

        private MainRibbon mainRibbon = null;
        public MainRibbon MainRibbon
        {
            get
            {
                if (mainRibbon == null)
                {
                    mainRibbon = Globals.Ribbons.MainRibbon;
                }

                return mainRibbon;
            }
        }

        public object BoardPane
        {
            get
            {
                return MainRibbon.BoardPane;
            }
            set
            {
                MainRibbon.BoardPane = value;
            }
        }

        void boardPane_DockPositionChanged(object sender, EventArgs e)
        {
            try
            {
                if (BoardPane != null)
                {
                    EIOBoardData.DASettings.BoardDockPosition = ((CustomTaskPane)BoardPane).DockPosition;
                }
                if ((BoardPane != null) && (EIOBoardData.IsLoggedIn()) && (EIOBoardData.BoardUC != null) && (!EIOBoardData.BoardUC.IsDisposed))
                {
                    EIOBoardData.BoardUC.ShowSearchPane(false, (((CustomTaskPane)BoardPane).DockPosition.Equals(MsoCTPDockPosition.msoCTPDockPositionBottom) ||
                                                                    ((CustomTaskPane)BoardPane).DockPosition.Equals(MsoCTPDockPosition.msoCTPDockPositionTop)) ?
                                                                        Orientation.Vertical : Orientation.Horizontal);
                }
            }
            catch (Exception ex)
            {
                AdvMessageBoxExt.Show(ex, "Workplace Error");
            }
        }

        internal int AddinReady
        {
            get
            {
                return MainExplorer != null ? 1 : 0;
            }
        }

        void BoardPane_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                if (BoardPane == null) return;

#pragma warning disable IDE0038 // Use pattern matching
                if (BoardPane is CustomTaskPane)
                {
                    if ((((CustomTaskPane)BoardPane).DockPosition != MsoCTPDockPosition.msoCTPDockPositionLeft) &&
                            ((CustomTaskPane)BoardPane).DockPosition != MsoCTPDockPosition.msoCTPDockPositionRight)
                    {
                        EIOBoardData.DASettings.PaneHeight = ((CustomTaskPane)BoardPane).Height;
                    }
                    if ((((CustomTaskPane)BoardPane).DockPosition != MsoCTPDockPosition.msoCTPDockPositionBottom) &&
                            ((CustomTaskPane)BoardPane).DockPosition != MsoCTPDockPosition.msoCTPDockPositionTop)
                    {
                        EIOBoardData.DASettings.PaneWidth = ((CustomTaskPane)BoardPane).Width;
                    }
                }
                else if (BoardPane is PaneForm)
                {
                    EIOBoardData.DASettings.PaneWidth = ((PaneForm)BoardPane).Width;
                    EIOBoardData.DASettings.PaneHeight = ((PaneForm)BoardPane).Height;
                }
            }
            catch (Exception ex)
            {
                AdvMessageBoxExt.Show(ex);
            }
        }

        public bool isPaneVisible = false;
        public void boardPane_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                bool visible = false;
                if (BoardPane != null)
                {
                    BoardPane_SizeChanged(this, EventArgs.Empty);

                    if (BoardPane is CustomTaskPane)
                    {
                        visible = (BoardPane as CustomTaskPane).Visible;
                    }
                    else if (BoardPane is PaneForm)
                    {
                        visible = (BoardPane as PaneForm).Visible;
                    }

                    if (EIOBoardData.IsLoggedIn())
                    {
                        isPaneVisible = visible;
                    }

                    if (!visible)
                    {
                        EIOBoardData.ClearFiltersBoardUC();
                    }
                    else
                    {
                        EIOBoardData.ManagerThread.AddItemChanged(ThreadManagerItemChanged.Board);
                    }
                }
                if ((BoardPane != null) && (EIOBoardData.IsLoggedIn()) && (EIOBoardData.BoardUC != null) && (!EIOBoardData.BoardUC.IsDisposed) && (BoardPane is CustomTaskPane))
                {
                    EIOBoardData.BoardUC.ShowSearchPane(false, (((CustomTaskPane)BoardPane).DockPosition.Equals(MsoCTPDockPosition.msoCTPDockPositionBottom) ||
                                                                     ((CustomTaskPane)BoardPane).DockPosition.Equals(MsoCTPDockPosition.msoCTPDockPositionTop)) ?
                                                                         Orientation.Vertical : Orientation.Horizontal);
                }

                ToolStripItemClass.RefreshList();

                if (EIOBoardData.Actions.IsBoardVisible && (BoardPane is CustomTaskPane))
                {
                    if (visibleCount != int.MaxValue) { visibleCount++; }
                    if (visibleCount == 1 && (BoardPane as CustomTaskPane).DockPosition == MsoCTPDockPosition.msoCTPDockPositionFloating)
                    {
                        var toggleFloatingPane = ToolStripItemClass.GetItem(ToolStripItemType.ToggleFloatingPane);
                        toggleFloatingPane?.PerformClick(false);
                        toggleFloatingPane?.PerformClick(false);
                    }
                }
            }
            catch (AccessViolationException)
            {
                ;//NOTHING
            }
            catch (Exception ex)
            {
                AdvMessageBoxExt.Show(ex, "Workplace Error");
            }
        }

        private void PaneForm_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                ToolStripItemClass.RefreshList(true);
            }
            catch (Exception ex)
            {
                AdvMessageBoxExt.Show(ex, "Workplace Error");
            }
        }

        public void ActivateMainForm()
        {
            if (!MainRibbon.IsBoardVisible)
                return;

            if (BoardPane is CustomTaskPane)
            {
                try
                {
                    if ((!EIOBoardData.IsClosing) && (MainExplorer != null))
                    {
                        MainExplorer.Activate();
                    }
                }
                catch (System.Runtime.InteropServices.COMException e) { Trace.WriteLine(AdvMessageBox.PrintExceptionRec(e)); }
            }
            else if (BoardPane is PaneForm)
            {
                (BoardPane as PaneForm).Activate();
                if ((BoardPane as PaneForm).WindowState == FormWindowState.Minimized)
                    User32.ShowWindow((BoardPane as PaneForm).Handle, User32.ShowWindowFlags.Restore);
            }
        }

        public int CompareOutlookVersion(int version)
        {
            return Convert.ToInt32(Application.Version.Split('.')[0]).CompareTo(version);
        }

        public void OnEIOBoardButtonClicked(bool enforceShow)
        {
            try
            {
                if (!EIOBoardData.IsLoggedIn())
                {
                    return;
                }

                bool visible = MainRibbon.IsBoardVisible;

                if (BoardPane == null)
                {
                    if ((EIOBoardData.BoardUC == null) || (EIOBoardData.BoardUC.IsDisposed))
                    {
                        EIOBoardData.BoardUC = new BoardUC();
                    }
                    if (CompareOutlookVersion(12) >= 0)
                    {
                        while (this.CustomTaskPanes.Count > 0)
                        {
                            this.CustomTaskPanes.RemoveAt(0);
                        }
                        BoardPane = this.CustomTaskPanes.Add(EIOBoardData.BoardUC, "EIOBoard");

                        (BoardPane as CustomTaskPane).VisibleChanged += boardPane_VisibleChanged;
                        (BoardPane as CustomTaskPane).DockPositionChanged += boardPane_DockPositionChanged;
                    }
                    else
                    {
                        BoardPane = new PaneForm();
                        (BoardPane as PaneForm).VisibleChanged += PaneForm_VisibleChanged;
                        (BoardPane as PaneForm).SizeChanged += BoardPane_SizeChanged;
                        
                        if (EIOBoardData.DASettings.PaneHeight > 0)
                            (BoardPane as PaneForm).Height = EIOBoardData.DASettings.PaneHeight;
                        
                        if(EIOBoardData.DASettings.PaneWidth > 0)
                            (BoardPane as PaneForm).Width = EIOBoardData.DASettings.PaneWidth;
                    }
                }
                if (BoardPane != null)
                {
                    if (!visible || enforceShow)
                    {
#pragma warning disable IDE0038 // Use pattern matching
                        if (BoardPane is CustomTaskPane)
                        {
                            if ((BoardPane as CustomTaskPane).DockPosition != EIOBoardData.DASettings.BoardDockPosition)
                            {
                                (BoardPane as CustomTaskPane).DockPosition = EIOBoardData.DASettings.BoardDockPosition;
                            }
                            if ((EIOBoardData.DASettings.PaneHeight > 0 && (((CustomTaskPane)BoardPane).DockPosition != MsoCTPDockPosition.msoCTPDockPositionLeft) &&
                                ((CustomTaskPane)BoardPane).DockPosition != MsoCTPDockPosition.msoCTPDockPositionRight))
                            {
                                (BoardPane as CustomTaskPane).Height = EIOBoardData.DASettings.PaneHeight;
                            }
                            if ((EIOBoardData.DASettings.PaneWidth > 0 && (((CustomTaskPane)BoardPane).DockPosition != MsoCTPDockPosition.msoCTPDockPositionBottom) &&
                                ((CustomTaskPane)BoardPane).DockPosition != MsoCTPDockPosition.msoCTPDockPositionTop))
                            {
                                (BoardPane as CustomTaskPane).Width = EIOBoardData.DASettings.PaneWidth;
                            }
                            (BoardPane as CustomTaskPane).Visible = true;
                        }
                        else if (BoardPane is PaneForm)
                        {
                            var panelForm = BoardPane as PaneForm;
                            PaneForm.Show(ref panelForm, EIOBoardData.BoardUC, "EIOBoard", boardPane_VisibleChanged);
                            BoardPane = panelForm;
                        }
                        if (!visible)
                            EIOBoardData.BoardUC.Init();
                    }
                    else
                    {
                        if (BoardPane is CustomTaskPane)
                        {
                            (BoardPane as CustomTaskPane).Visible = false;
                        }
                        else if (BoardPane is PaneForm)
                        {
                            (BoardPane as PaneForm).Close();
                        }
                    }
                    if ((EIOBoardData.BoardUC != null) && (!EIOBoardData.BoardUC.IsDisposed) && (BoardPane is CustomTaskPane))
                    {
                        EIOBoardData.BoardUC.ShowSearchPane(false, (((CustomTaskPane)BoardPane).DockPosition.Equals(MsoCTPDockPosition.msoCTPDockPositionBottom) ||
                                                                            ((CustomTaskPane)BoardPane).DockPosition.Equals(MsoCTPDockPosition.msoCTPDockPositionTop)) ?
                                                                                Orientation.Vertical : Orientation.Horizontal);
                    }
                }

                if (EIOBoardData.ManagerThread.Progress != 0)
                {
                    EIOBoardData.ManagerThread.Progress = 0;
                }
                else
                {
                    EIOBoardData.ManagerThread.AddItemChanged(EIOBoardLibrary.ThreadManagerItemChanged.AppointmentList);
                }

                ActivateMainForm();

                ToolStripItemClass.RefreshList();
            }
            catch (Exception ex)
            {
                AdvMessageBoxExt.Show(ex, "Workplace Error");
            }
        }

        private void ThisAddIn_Close()
        {
            try
            {
                EIOBoardData.ApplicationClosing();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBoxExt.PrintExceptionRec(ex));
            }
        }

        protected override object RequestComAddInAutomationService()
        {
            return this;
        }

        #region VSTO generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion VSTO generated code

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory, IServiceProvider serviceProvider) : 
                base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            this.inspectorWrappersValue = new Dictionary<Microsoft.Office.Interop.Outlook.Inspector, VelbeNia.InspectorWrapper>();
            this.missing = System.Type.Missing;
            VelbeNia.Globals.Factory = factory;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = base.GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");
            VelbeNia.Globals.ThisAddIn = this;
            global::System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            if ((this.DataHost == null))
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeData()
        {
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void BindToData()
        {
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            this.CustomTaskPanes = VelbeNia.Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }
    }
}
