/*
 * Hosts a WebView2 browser inside a Windows Forms user control, points it at the batch
 * pre-registration page under the configured web address, and drives that page through JavaScript
 * calls. The constructor builds the browser form and starts environment creation. Once the core is
 * ready the control navigates to Url. Every completed navigation injects cookie helper scripts
 * once, syncs the API key cookie, and calls the page's login function with the stored credentials
 * and the invitees of the active appointment. Invitee addresses and CalendarEventSys come from the
 * active Outlook inspector, and the event number is looked up once per control by the
 * appointment's global id. A single static instance is shared through CurrentObject, and NewObject
 * replaces it.
 */
using HelperLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using DAEIOBoard;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using EIOBoardLibrary;
using VelbeNia.Properties;
using Newtonsoft.Json;
using Outlook = Microsoft.Office.Interop.Outlook;  

namespace VelbeNia
{
    /// <summary>
    /// App embeddable control in Outlook
    /// </summary>
    public partial class AttendeesUC : UserControl
    {
        #region Members
        /// <summary>
        /// Constructor
        /// </summary>
        public AttendeesUC()
        {
            // InitializeComponent must run first because InitializeAttendeesRegion adds the
            // browser form into tblContent, which the designer code creates.
            InitializeComponent();
            // create webview
            InitializeAttendeesRegion();
        }
        /// <summary>
        /// Embedded web address
        /// </summary>
        private string url;
        /// <summary>
        /// API public id used by the embedded web application
        /// </summary>
        private string apiPublicID;
        /// <summary>
        /// Set once the cookie helper functions are registered, so later navigations don't register
        /// them again; registered scripts apply to every document created afterwards.
        /// </summary>
        private bool scriptsLoaded = false;
        /// <summary>
        /// Determine if WebView's first loaded event has already occurred.
        /// </summary>
        private bool webviewNavigated = false;
        /// <summary>
        /// Async task for configuring WebView
        /// </summary>
        private Task WebViewInitializeTask;
        /// <summary>
        /// The control member of the top docked pane
        /// </summary>
        private Form attendeesRegion;
        /// <summary>
        /// The only control for this class, stored statically
        /// </summary>
        private static AttendeesUC currentObject;
        /// <summary>
        /// WebView environment
        /// </summary>
        private CoreWebView2Environment _environment;
        /// <summary>
        /// Relative address of the batch pre-registration web application
        /// </summary>
        private static string BatchPreRegistrationAngularAppURL = "VMSuite/BatchPreRegistration/#";
        /// <summary>
        /// The attendees of the current appointment
        /// </summary>
        public List<string> attendeesList = new List<string>();
        #endregion

        #region Events
        /// <summary>
        /// Signature of the one-shot notification raised after the first completed navigation, once
        /// the scripts and login have run.
        /// </summary>
        public delegate void WebviewNavigatedDelegate();
        /// <summary>
        /// Raised once the first page has been loaded into the WebView
        /// </summary>
        public event WebviewNavigatedDelegate WebviewNavigated;
        #endregion

        #region Public Static Properties
        /// <summary>
        /// This control's web environment embedded in Outlook
        /// </summary>
        public static AttendeesUC CurrentObject
        {
            get
            {
                // Creates the shared instance lazily on first access; afterwards it returns
                // whatever instance NewObject last stored.
                if (currentObject == null)
                {
                    currentObject = new AttendeesUC();
                }
                return currentObject;
            }
        }
        /// <summary>
        /// Alternative to the CurrentObject. This will create a new AttendeesUC and replace the CurrentObject
        /// </summary>
        public static AttendeesUC NewObject
        {
            get
            {
                // Overwrites the shared instance unconditionally, so an earlier control stays
                // alive only through references held elsewhere.
                currentObject = new AttendeesUC();
                return currentObject;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// This control's web environment embedded in Outlook
        /// </summary>
        public WebView2 WebView { get;set; }
        /// <summary>
        /// Calendar Event Sys of the current appointment
        /// </summary>
        public int? CalendarEventSys { get; set; }
        /// <summary>
        /// Returns true if the control has been created
        /// </summary>
        public bool IsAttendeesPaneLoaded
        {
            get
            {
                // Checks the static field, so it reports whether any instance has been created,
                // not whether this particular instance is loaded.
                return currentObject != null;
            }
        }
        /// <summary>
        /// Returns true if the control is a member of the top docked pane
        /// </summary>
        public bool IsAttendeesRegionLoaded
        {
            get
            {
                // attendeesRegion is assigned only inside InitializeAttendeesRegion, so this turns
                // true after the first call reaches that assignment, and later calls become a
                // refresh.
                return attendeesRegion != null;
            }
        }
        /// <summary>
        /// Returns true if the WebView's core has been initialized
        /// </summary>
        public bool IsWebViewLoaded
        {
            get
            {
                var result = false;
                // Any exception raised while reading CoreWebView2 counts as not loaded, so callers
                // can test this without their own try block.
                try
                {
                    result = WebView?.CoreWebView2 != null;
                }
                catch (Exception)
                {
                }
                return result;
            }
        }
        /// <summary>
        /// Read-only, gets username stored in this EvtaRio program's settings.
        /// </summary>
        public string UserName
        {
            get
            {
                return EIOBoardData.GetUserName();
            }
        }
        /// <summary>
        /// Read-only, gets password stored in this EvtaRio program's settings.
        /// </summary>
        public string Password
        {
            get
            {
                return EIOBoardData.GetPassword();
            }
        }
        /// <summary>
        /// Gets apiPublicID stored in this EvtaRio program's settings.
        /// </summary>
        public string APIPublicID
        {
            get
            {
                // The key is cached after the first non-empty read from settings; an empty result
                // is read again on the next get.
                if (string.IsNullOrEmpty(apiPublicID))
                {
                    apiPublicID = EIOBoardData.GetAPIPublicID();
                }
                if (string.IsNullOrEmpty(apiPublicID))
                {
                    // Nothing is cached while the key is empty, so each get made in that state
                    // shows this dialog again; LoginCheckAsync can read the property more than
                    // once per navigation.
                    MessageBox.Show("Could not obtain an API key for EvtaRio. Please ensure this product is licensed and an API user has been created for this organization.",
                        "Batch Preregistration", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return apiPublicID;
            }
            set
            {
                apiPublicID = value;
            }
        }
        /// <summary>
        /// Read-only, gets webAddress stored in this EvtaRio program's settings.
        /// </summary>
        public string WebAddress
        {
            get
            {
                return EIOBoardData.DASettings?.WebAddress;
            }
        }
        /// <summary>
        /// Read-only, gets <see cref="WebAddress"/> formatted for loading to the embedded browser
        /// </summary>
        public Uri Url
        {
            get
            {
                // Reads the setting afresh on every get and keeps it in the url field; a null or
                // empty address falls through to about:blank.
                url = EIOBoardData.DASettings?.WebAddress;
                if (!string.IsNullOrEmpty(url))
                {
                    // A trailing slash is added so the relative app path is appended as a child
                    // path, e.g. a base ending in /app becomes
                    // /app/VMSuite/BatchPreRegistration/#.
                    if (!url.EndsWith("/"))
                    {
                        url = url + "/";
                    }
                    // If the address can't be parsed as a Uri, the getter falls through to
                    // about:blank.
                    if(Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out Uri uri))
                    {
                        // For this one host, any /portal/ segment is removed and a single portal/
                        // is added back before the app path. A base ending in /portal/ and one
                        // without it therefore both end in /portal/VMSuite/BatchPreRegistration/#.
                        if (uri.Host.Equals("hosted-service.example"))
                        {
                            uri = new Uri(uri.AbsoluteUri.Replace("/portal/", "/") + @"portal/" + BatchPreRegistrationAngularAppURL);
                        }
                        else
                        {
                            uri = new Uri(uri.AbsoluteUri + BatchPreRegistrationAngularAppURL);
                        }
                        return uri;
                    }
                }
                // Returned for a missing or unparsable address, so the WebView always gets a valid
                // Source.
                return new Uri("about:blank");
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Creates the hidden Attendees pane
        /// </summary>
        public void InitializeAttendeesRegion()
        {
            try
            {
                // The first call builds the browser form; later calls, including those through
                // LoadAttendeesRegion, only push the current invitees to the page.
                if (!IsAttendeesRegionLoaded)
                {
                    // The WebView sits inside a borderless Form placed in row 1 of tblContent,
                    // below the header buttons in row 0.
                    WebView = new WebView2();
                    attendeesRegion = new Form();
                    attendeesRegion.SuspendLayout();
                    //
                    // webView
                    //
                    WebView.BackColor = System.Drawing.Color.WhiteSmoke;
                    WebView.Dock = DockStyle.Fill;
                    WebView.Location = new Point(0, 0);
                    WebView.Name = "webView";
                    WebView.Size = new System.Drawing.Size(376, 426);
                    WebView.TabIndex = 7;
                    WebView.ZoomFactor = 1D;
                    attendeesRegion.AutoScaleDimensions = new SizeF(8F, 16F);
                    attendeesRegion.AutoScaleMode = AutoScaleMode.Font;
                    attendeesRegion.ClientSize = new Size(376, 426);
                    attendeesRegion.ControlBox = false;
                    attendeesRegion.Controls.Add(WebView);
                    attendeesRegion.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                    attendeesRegion.Name = "ShowAttendees";
                    attendeesRegion.ShowIcon = false;
                    attendeesRegion.ShowInTaskbar = false;
                    attendeesRegion.Text = "ShowAttendees";
                    attendeesRegion.TopMost = true;
                    // TopLevel false lets the Form be added to another control's Controls
                    // collection; WinForms rejects adding a top-level control.
                    attendeesRegion.TopLevel = false;
                    attendeesRegion.Visible = true;
                    attendeesRegion.Dock = System.Windows.Forms.DockStyle.Fill;
                    attendeesRegion.ResumeLayout(false);
                    tblContent.Controls.Add(attendeesRegion, 0, 1);
                    // Starts WebView2 environment creation; navigation happens later, from
                    // WebView_CoreWebView2Ready.
                    ConfigureWebView();
                }
                else
                {
                    // Refresh attendees list
                    RefreshAttendeesList();
                }
            }
            catch (Exception ex)
            {
                // Failures while building the pane, including those rethrown by ConfigureWebView,
                // are reported to the user rather than propagated, so the constructor still
                // completes.
                AdvMessageBox.Show(ex, "Unable to create environment for Webview2", AdvMessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Configures the WebView2 environment
        /// </summary>
        private void ConfigureWebView()
        {
            try
            {
                // Subscribed before initialization starts so the completion event can't be missed;
                // the handler is what navigates to Url.
                WebView.CoreWebView2InitializationCompleted += WebView_CoreWebView2Ready;
                // Every instance uses the same user data folder under local application data, so
                // cookies and localStorage such as tokenJWT persist across controls and sessions.
                string userDataFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    @"WindowsFormsWebView2");
                // Environment creation finishes later, so the delegate below runs on this thread
                // once it has, and reports a failure itself as InitializeAttendeesRegion would.
                var task = CoreWebView2Environment.CreateAsync(null, userDataFolder, null);

                task.ContinueWith(t =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        try
                        {
                            _environment = task.Result;
                            // WebView_CoreWebView2Ready continues from this stored task before it
                            // sets Source.
                            WebViewInitializeTask = WebView.EnsureCoreWebView2Async(_environment);
                        }
                        catch (Exception ex)
                        {
                            AdvMessageBox.Show(ex, "Unable to create environment for Webview2", AdvMessageBoxIcon.Warning);
                        }
                    }
                    else if (task.IsFaulted)
                    {
                        AdvMessageBox.Show(task.Exception, "Unable to create environment for Webview2", AdvMessageBoxIcon.Warning);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// If the attendees pane is not already loaded in the current Inspector, load it
        /// </summary>
        public void LoadAttendeesRegion()
        {
            // Behaves the same as InitializeAttendeesRegion: it builds the pane once and refreshes
            // the invitees afterwards.
            InitializeAttendeesRegion();
        }

        /// <summary>
        /// Loads all of the attendees
        /// </summary>
        public void RefreshAttendeesList()
        {
            // Does nothing until the core exists; the refresh runs without being awaited, so this
            // method returns as soon as the refresh starts.
            if (IsWebViewLoaded)
            {
                LoadAttendeesAsync().ConfigureAwait(true);
            }
        }
        /// <summary>
        /// Opens a Dev Tools window from the current embedded browser
        /// </summary>
        public void ShowDevTools()
        {
            if (IsWebViewLoaded)
            {
                WebView.CoreWebView2.OpenDevToolsWindow();
            }
        }
        /// <summary>
        /// Attempts to log into Angular with current <see cref="UserName"/> and <see cref="Password"/> properties.
        /// </summary>
        public async Task LoginAsync()
        {
            // att stays null when there are no invitees, so the page receives Attendees as null
            // rather than an empty list.
            Attendees att = null;
            // GetAttendees also fills CalendarEventSys on first use, so it must run before the
            // event number is read below.
            string[] attendees = GetAttendees();
            if (attendees?.Length > 0)
            {
                // A missing event number is sent as 0 here.
                att = new Attendees
                {
                    emails = attendees,
                    calendarEventSys = CalendarEventSys.GetValueOrDefault()
                };
            }
            var login = new LoginObj
            {
                UserName = UserName,
                Password = Password,
                Attendees = att
            };
            // Property names are serialized as declared, e.g.
            // {"UserName":...,"Password":...,"Attendees":{"emails":[...],"calendarEventSys":12}},
            // and the JSON text becomes the JavaScript argument object verbatim.
            string parameter = JsonConvert.SerializeObject(login);
            // Whatever angularLogin returns is ignored.
            await CallFunctionAsync("angularLogin", parameter);
        }
        /// <summary>
        /// Updates the attendee's in Angular
        /// </summary>
        public async Task UpdateAttendeesAsync(string[] emails)
        {
            // Unlike LoginAsync, this sends a missing event number as JSON null, not 0.
            var send = new {
                calendarEventSys = CalendarEventSys,
                emails
            };
            string parameter = JsonConvert.SerializeObject(send);
            await CallFunctionAsync("angularUpdateAttendees", parameter);
        }
        /// <summary>
        /// Triggers submission in Angular
        /// </summary>
        /// <param name="calendarEventId">INT, Requred. The calendarEventId refers to the primary key in the calendarEvent database</param>
        /// <param name="startUTC">DATETIME Requred. Should be synced with start event time</param>
        /// <param name="endUTC">DATETIME Optional. Useful for recurring events - should be set to the latest series instance</param>
        public async Task SubmitAsync(int calendarEventId, DateTime startUTC, DateTime? endUTC = null)
        {
            // endUTC serializes as null when omitted; the DateTime values use Json.NET's default
            // ISO 8601 format.
            var submit = new
            {
                calendarEventId,
                startUTC,
                endUTC
            };
            string parameter = JsonConvert.SerializeObject(submit);
            await CallFunctionAsync("angularSubmit", parameter);
        }
        /// <summary>
        /// Asks Angular whether the attendees are ready to be preregistered
        /// </summary>
        public async Task<bool> GetAttendeesReadyToPreregisterAsync()
        {
            bool isReady = false;
            // ExecuteScriptAsync returns the JSON text of the script's result, so a JavaScript
            // true arrives as the string "true".
            string attendStr = await CallFunctionAsync("angularGetAttendeesReadyToPreregister");
            if (attendStr != null)
            {
                // bool.TryParse accepts true or false in any case; anything else, including the
                // text null when the function returns nothing, leaves isReady false.
                bool.TryParse(attendStr, out isReady);
            }
            return isReady;
        }
        /// <summary>
        /// Gets all of the attendees
        /// </summary>
        /// <returns></returns>
        private string[] GetAttendees()
        {
            // Stays null when there is no active inspector, the current item isn't an appointment,
            // or no invitees were found.
            string[] attArr = null;
            Outlook.AppointmentItem currentItem = null;
            Outlook.Inspector currentInspector = null;
            try
            {          
                // Uses whichever inspector is active at call time, not one tied to this control.
                currentInspector = Globals.ThisAddIn.Application.ActiveInspector();
                if (currentInspector != null)
                {
                    currentItem = currentInspector.CurrentItem as Outlook.AppointmentItem;
                    if (currentItem != null)
                    {
                        // The To and CC recipients are read separately, then passed to
                        // CombineAllAttendees, whose result replaces attendeesList.
                        string toStr = ThisAddIn.GetAttendees(currentItem, Outlook.OlMailRecipientType.olTo);
                        string ccStr = ThisAddIn.GetAttendees(currentItem, Outlook.OlMailRecipientType.olCC);                      
                        attendeesList = ThisAddIn.CombineAllAttendees(toStr, ccStr);
                        if (attendeesList?.Count > 0)
                        {
                            attArr = attendeesList.ToArray();
                        }
                        // The event number is looked up only while it has no value; once set, even
                        // to 0, it isn't looked up again for this control.
                        if (!CalendarEventSys.HasValue)
                        {
                            SetCalendarEventId(currentItem);
                        }                      
                    }
                }
                // The finally block still releases both COM objects after this return.
                return attArr;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
            finally
            {
                if (currentItem != null)
                {
                    // Releases the runtime-callable wrappers right away instead of leaving the
                    // references to garbage collection.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(currentItem);
                    currentItem = null;
                }
                if (currentInspector != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(currentInspector);
                    currentInspector = null;
                }
            }
            return attArr;
        }
        /// <summary>
        /// Sets the CalendarEventSys property by obtaining the current appointment's GlobalAppointmentID 
        /// which is then used to find the CalendarEventSys.
        /// </summary>
        /// <param name="currentItem"></param>
        private void SetCalendarEventId(Outlook.AppointmentItem currentItem)
        {
            bool calStrFound = false;
            // Looks the appointment up by its GlobalAppointmentID; only the first row of the first
            // table is used.
            DataSet ds = DABoard.CurrentObject.GetCalendarEvent(currentItem.GlobalAppointmentID);
            if (ds?.Tables?.Count > 0)
            {
                if (ds.Tables[0].Rows?.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    // Unboxing a DBNull column value throws InvalidCastException here.
                    // GetAttendees' catch then traces it and still returns the invitee array it
                    // built before the lookup.
                    CalendarEventSys = (int?)dr["CalendarEventSys"];
                    calStrFound = true;
                }
            }
            if(!calStrFound)
            {
                // 0 marks a lookup that found nothing, and it keeps GetAttendees from querying
                // again.
                CalendarEventSys = 0;
            }
        }
        /// <summary>
        /// Reloads the current page in the embedded browser
        /// </summary>
        private void ReloadPage()
        {
            if (IsWebViewLoaded)
            {
                WebView.Reload();
            }
        }
        /// <summary>
        /// Loads various script functions to the DOM
        /// </summary>
        /// <returns></returns>
        private async Task LoadScriptsAsync()
        {
            // The pattern matches name=value at the start or after a semicolon and optional space,
            // so getCookie('a') on x=1; a=2 returns 2.
            string getCookieFn =
                                @"function getCookie(name) 
                                        {
                                            var v = document.cookie.match('(^|;) ?' + name + '=([^;]*)(;|$)');
                                            return v ? v[2] : null;
                                        }";
            // The expiry is now plus days times 86,400,000 ms; deleteCookie passes -1, which puts
            // the expiry a day in the past so the browser drops the cookie.
            string setCookieFn = 
                                @"function setCookie(name, value, days) 
                                        {
                                            var d = new Date;
                                            d.setTime(d.getTime() + 24*60*60*1000*days);
                                            document.cookie = name + '=' + value + ';path=/;expires=' + d.toGMTString();
                                        }";
            string deleteCookieFn =
                                @"function deleteCookie(name) 
                                           {
                                               setCookie(name, '', -1); 
                                           }";
            // Scripts added this way run in each document created after registration, not in the
            // page already loaded.
            await WebView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(getCookieFn);
            await WebView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(setCookieFn);
            await WebView.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(deleteCookieFn);
            scriptsLoaded = true;
        }
        /// <summary>
        /// Stores the item in one of the Angular stored types. Does not yet support SessionStorage
        /// </summary>
        /// <param name="storageType"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private async Task SetValueAsync(StorageType storageType, string key, string value)
        {
            if (IsWebViewLoaded)
            {
                // Backslashes are escaped before quotes so the added escape characters aren't
                // doubled again, keeping the value intact inside a single-quoted JavaScript
                // string: it's becomes it\'s.
                value = value?.Replace("\\", "\\\\").Replace("'", "\\'");
                // For a storage type with no case below, cmd stays empty and an empty script is
                // executed.
                string cmd = string.Empty;
                switch (storageType)
                {
                    case StorageType.Cookies:
                        // Written without an expiry, so it is a session cookie for path /.
                        cmd = $"document.cookie='{key}={value}; path=/'";
                        break;
                    case StorageType.LocalStorage:
                        cmd = $"localStorage.setItem('{key}', '{value}');";
                        break;
                }
                await WebView.CoreWebView2.ExecuteScriptAsync(cmd);
            }
        }
        /// <summary>
        /// Retrieves the item from one of the Angular stored types. Does not yet support SessionStorage
        /// </summary>
        /// <param name="storageType"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private async Task<string> GetValueAsync(StorageType storageType, string key)
        {
            string result = null;
            if (IsWebViewLoaded)
            {
                string cmd = string.Empty;
                switch (storageType)
                {
                    case StorageType.Cookies:
                        cmd = $"window.getCookie('{key}');";
                        break;
                    case StorageType.LocalStorage:
                        cmd = $"localStorage.getItem('{key}');";
                        break;
                }
                // The result is JSON text: a found string comes back quoted, e.g. "abc", and a
                // missing item comes back as the text null.
                result = await WebView.CoreWebView2.ExecuteScriptAsync(cmd);
            }
            return result;
        }
        /// <summary>
        /// Calls a function and returns a string (if any) returned from the event.
        /// </summary>
        /// <param name="functionName"></param>
        /// <param name="args">JSON data is accepted</param>
        /// <returns></returns>
        private async Task<string> CallFunctionAsync(string functionName, string args = null)
        {
            try
            {
               if (IsWebViewLoaded)
               {
                    // args is inserted verbatim, so it must already be valid JavaScript such as
                    // serialized JSON; with no args the call becomes window.name().
                    return await WebView.CoreWebView2.ExecuteScriptAsync($"window.{functionName}({args});");
               }
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Gets a property from the window
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private async Task<string> GetPropertyAsync(string propertyName)
        {
            try
            {
                if (IsWebViewLoaded)
                {
                    return await WebView.CoreWebView2.ExecuteScriptAsync($"window.{propertyName};");
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Locates various low-level items to conclude where the browser is: logged-in, logged-out, needs password, etc.
        /// </summary>
        private async Task LoginCheckAsync()
        {
            string tokenJWT = await GetValueAsync(StorageType.LocalStorage, "tokenJWT");
            string tokenRefresh = await GetValueAsync(StorageType.LocalStorage, "tokenRefresh"); 
            string apiPublicKey = await GetValueAsync(StorageType.Cookies, "apiPublicKey");
            // The key cookie is rewritten when it is missing, including the JSON text null, or
            // when it differs from a non-empty APIPublicID.
            if(string.IsNullOrEmpty(apiPublicKey) || apiPublicKey.Equals("null") ||
                (!string.IsNullOrEmpty(APIPublicID) && !APIPublicID.Equals(apiPublicKey)))
            {
                // Written before LoginAsync runs, so the cookie is already set when angularLogin
                // is called.
                await SetValueAsync(StorageType.Cookies, "apiPublicKey", APIPublicID).ConfigureAwait(true);
            }
            // Login runs after every completed navigation, including reloads.
            await LoginAsync().ConfigureAwait(true);
        }
        /// <summary>
        /// Loads all attendees and sends them to Angular. Angular stores them in a collection and updates the UI
        /// </summary>
        private async Task LoadAttendeesAsync()
        {
            // When there are no invitees the page isn't called, so it keeps whatever list it last
            // received.
            string[] attendees = GetAttendees();
            if (attendees?.Length > 0)
            {
                await UpdateAttendeesAsync(attendees);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles the CoreWebView2 initialization and navigates to <see cref="Url"/>
        /// </summary>
        private void WebView_CoreWebView2Ready(object sender, EventArgs e)
        {
            // By default the continuation runs on a thread-pool thread, which is why setting
            // Source is marshalled back to the control's thread with Invoke.
            WebViewInitializeTask.ContinueWith((t) =>
            {
                // Attached before Source is set so that the first navigation's completion is
                // handled.
                WebView.NavigationCompleted += WebView_NavigationCompleted;
                WebView.Invoke(new Action(() =>
                 {
                     WebView.Source = Url;
                 }));
            });
        }
        /// <summary>
        /// Raised whenever a page has loaded into this application.
        /// On the first load signals webviewNavigated to begin loading information procedure
        /// </summary>
        private async void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Runs for every navigation: it injects the helpers once, syncs the API key cookie and
            // logs in, then raises WebviewNavigated only the first time.
            if (IsWebViewLoaded)
            {
                if (!scriptsLoaded)
                {
                    await LoadScriptsAsync().ConfigureAwait(true);
                }
                await LoginCheckAsync().ConfigureAwait(true);
                if (!webviewNavigated)
                {
                    webviewNavigated = true;
                    // Both branches raise the event on the UI thread; because the awaits resume on
                    // the captured context, the else branch is the usual one.
                    if(InvokeRequired)
                    {
                        Invoke(new Action(() =>
                        {
                            WebviewNavigated?.Invoke();
                        }));
                    }
                    else
                    {
                        WebView.Invoke(new Action(() =>
                        {
                            WebviewNavigated?.Invoke();
                        }));
                    }
                }
            }
        }      
        /// <summary>
        /// Redirects to <see cref="RefreshAttendeesList">
        /// RefreshAttendeesList</see> method
        /// </summary>
        private void BtnLoad_Click(object sender, EventArgs e)
        {
            RefreshAttendeesList();
        }
        /// <summary>
        /// Redirects to <see cref="ShowDevTools"> ShowDevTools</see> method
        /// </summary>
        private void BtnDevTools_Click(object sender, EventArgs e)
        {
            ShowDevTools();
        }
        #endregion

        #region Attendee
        /// <summary>
        /// Invitee payload; the lowercase property names are the JSON keys the page receives.
        /// </summary>
        public class Attendees
        {
            public string[] emails { get; set; }
            public int calendarEventSys { get; set; }
        }
        #endregion
        #region LoginObj
        /// <summary>
        /// Payload for angularLogin; it is serialized with these exact names, so renaming a
        /// property changes the JSON the page reads.
        /// </summary>
        public class LoginObj
        {
            public string UserName { get; set; }
            public string Password { get; set; }
            public Attendees Attendees { get; set; }
        }
        #endregion
        #region StorageType
        /// <summary>
        /// Selects which browser store SetValueAsync and GetValueAsync write to or read from.
        /// </summary>
        public enum StorageType
        {
            Cookies = 1,
            LocalStorage = 2
        }
        #endregion
    }
}
