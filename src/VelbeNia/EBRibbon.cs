/*
 * Adds an EIOBoard group to Outlook's appointment ribbon. The group ties a status, and optionally
 * an auto-return status, to the appointment and can pre-register its attendees as guests. On load,
 * a BackgroundWorker reads the status list and the saved per-appointment settings through
 * MainRibbon.EntryPoint. The completion handler then fills both drop-downs and applies the enable
 * rules, and each later checkbox or drop-down change writes the settings back through
 * SaveEBRibbonData. Appointment events drive the rest: Read loads an existing calendar-event
 * record, PropertyChange refreshes cached attendees, Write and BeforeDelete save calendar-event
 * records, and ItemSend may hold the send until the task pane's web page reports a successful
 * submit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using Newtonsoft.Json;
using Microsoft.CSharp;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Web.WebView2.Core;
using DAEIOBoard;
using DAEIOBoard.DataAccess;
using HelperLibrary;
using DAEIOBoard.BasicData;
using EIOBoard_Outlook_Addin;
using Exception = System.Exception;

namespace VelbeNia
{
    public partial class EBRibbon : RibbonBase
    {
        /// <summary>
        /// Result of CanCallSubmitAsync, which the ItemSend handler uses to decide whether to let
        /// the send go on, hold it for a submit, or hold it and show the attendees pane.
        /// </summary>
        private enum AngularSubmitAction
        {
            /// <summary>
            /// No pre-registration step: the ItemSend handler saves the appointment and leaves the
            /// send uncancelled.
            /// </summary>
            Cancel,
            /// <summary>
            /// The send is cancelled and CallSubmitAsync saves and submits, and the item is sent
            /// later by RaiseEvent.
            /// </summary>
            Proceed,
            /// <summary>
            /// The user agreed to update the changed attendee list, so the send is cancelled and
            /// only the attendees pane is opened.
            /// </summary>
            UpdateRequired,
            Duplicate
        }
        /// <summary>
        /// Takes the ribbon factory from Globals so that Factory is available inside
        /// InitializeComponent, which creates every control from it.
        /// </summary>
        public EBRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set in EBRibbon_Load from the ribbon Context; it is the key used to find this window's
        /// InspectorWrapper.
        /// </summary>
        private Inspector inspector;
        /// <summary>
        /// The appointment open in this inspector, or null when the inspector holds another item
        /// type; nearly every handler checks it before use.
        /// </summary>
        private AppointmentItem currentItem;
        private InspectorWrapper inspectorWrapper;
        private Microsoft.Office.Tools.CustomTaskPane attendeesTaskPane;
        private AttendeesUC attendeesUC;
        private bool showAttendeesTaskPane;
        /// <summary>
        /// Combined attendee list compared against AttendeesUC.attendeesList to detect changes;
        /// rebuilt from the two strings below whenever they change.
        /// </summary>
        private List<string> attendeesList = new List<string>();
        /// <summary>
        /// Cached To-recipient string, seeded from the stored calendar event or from
        /// PropertyChange, and compared in GetEventInfo against the item's current value.
        /// </summary>
        private string requiredAttendeesList = string.Empty;
        private string optionalAttendeesList = string.Empty;
        /// <summary>
        /// Last entry id sent to SetEBRibbonData; an empty string stands for an unsaved item with
        /// no id.
        /// </summary>
        private string EntryID;
        private bool IsSync;
        private bool IsAutoReturn;
        private bool IsPreregGuests;
        /// <summary>
        /// StatusSys of the selected status; 0 or less means none was stored, so load falls back to
        /// the board's out status.
        /// </summary>
        private int Status;
        /// <summary>
        /// StatusSys of the auto-return status; 0 is the "[Previous Status]" entry, so only a
        /// negative value falls back to the in status.
        /// </summary>
        private int ReturnStatus;
        /// <summary>
        /// Becomes true once the load completion handler has run without cancellation; until then
        /// SaveEBRibbonData skips touching the item.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Tracks whether WebView_WebMessageReceived is attached, so repeated subscribe calls do
        /// not attach it twice.
        /// </summary>
        private bool isSubscribed;
        /// <summary>
        /// Set just before RaiseEvent sends the item, so the ItemSend handler lets that send pass
        /// without asking again.
        /// </summary>
        private bool SubmitEvent;
        /// <summary>
        /// Set when the appointment is being deleted, so a following send is not intercepted for
        /// pre-registration.
        /// </summary>
        private bool CancelEvent;
        private bool isExistingAppointment;
        /// <summary>
        /// Filled by bwLoader_DoWork; stays null if no EntryPoint exists, in which case the
        /// completion handler leaves the controls unfilled.
        /// </summary>
        private BDStatus[] statusList;
        /// <summary>
        /// Holds the colour of each entry in ddStatus, in item order, plus the selected key, and
        /// yields the image shown on the drop-down.
        /// </summary>
        private RadioRibbonItemsCollection RadioRibbonCollectionStatus = new RadioRibbonItemsCollection();
        private RadioRibbonItemsCollection RadioRibbonCollectionAutoRetStatus = new RadioRibbonItemsCollection();
        private ArrayList<RibbonDropDownItem> RibbonItemsStatus = new ArrayList<RibbonDropDownItem>();
        private ArrayList<RibbonDropDownItem> RibbonItemsAutoRetStatus = new ArrayList<RibbonDropDownItem>();
        /// <summary>
        /// Runs the board queries off the UI thread on load; see bwLoader_DoWork for the
        /// thread-apartment handling.
        /// </summary>
        private BackgroundWorker bwLoader = new BackgroundWorker();

        /// <summary>
        /// Pre-registration needs both the add-in-wide permission and this appointment's own flag;
        /// either being false turns off every send and delete interception.
        /// </summary>
        private bool CanPreRegGuests => ThisAddIn.PregRegGuestsAllowed && IsPreregGuests;

        private bool ShowAttendeesTaskPane
        {
            get => showAttendeesTaskPane;
            // Showing or hiding the pane goes through here so the stored flag and the real pane
            // stay in step; when no pane exists yet only the flag changes.
            set
            {
                showAttendeesTaskPane = value;
                if (AttendeesTaskPane != null)
                {
                    AttendeesTaskPane.Visible = showAttendeesTaskPane;
                }
            }
        }

        private bool AttendeeListSyncRequired
        {
            // False when no AttendeesUC exists; otherwise true when the appointment's attendees
            // differ from those the control holds, ignoring order.
            get
            {
                var sync = false;
                if (AttendeesUC != null)
                {
                    sync = CompareAttendessList(attendeesList, AttendeesUC.attendeesList) == false;
                }
                return sync;
            }
        }

        public InspectorWrapper InspectorWrapper
        {
            // Looked up on first use from the add-in's wrapper dictionary keyed by inspector and
            // then cached; if the key is not there yet, null is returned and the lookup is retried
            // on the next access.
            get
            {
                if (inspectorWrapper == null && inspector != null)
                {
                    if (Globals.ThisAddIn.InspectorWrappers.ContainsKey(inspector))
                    {
                        inspectorWrapper = Globals.ThisAddIn.InspectorWrappers[inspector];
                    }
                }
                return inspectorWrapper;
            }
        }

        public Microsoft.Office.Tools.CustomTaskPane AttendeesTaskPane
        {
            // Cached after the first non-null result; it stays null while the wrapper or its pane
            // does not exist.
            get
            {
                if (attendeesTaskPane == null)
                {
                    attendeesTaskPane = InspectorWrapper?.CustomTaskPane;
                }
                return attendeesTaskPane;
            }
        }

        public AttendeesUC AttendeesUC
        {
            // Resolves the pane's hosted control as AttendeesUC; if the pane holds another control
            // type, the cast yields null and the lookup repeats next time.
            get
            {
                if(attendeesUC == null)
                {
                    if (AttendeesTaskPane?.Control != null)
                    {
                        attendeesUC = AttendeesTaskPane.Control as AttendeesUC;
                    }
                }
                return attendeesUC;
            }
        }

        private void SaveEBRibbonData()
        {
            SaveEBRibbonData(false);
        }

        /// <summary>
        /// Pushes the ribbon state for this appointment to EntryPoint. Passing isClosing true, as
        /// Close does, skips the property write on the item at the end.
        /// </summary>
        private void SaveEBRibbonData(bool isClosing)
        {
            try
            {
                int recState = 0;
                DateTime startTime = DateTime.Now;

                if (Globals.Ribbons.MainRibbon.EntryPoint != null)
                {
                    // Reading Outlook properties can throw a COMException; then sync is switched
                    // off and the previous EntryID, recurrence state 0 and the current time are
                    // used.
                    try
                    {
                        EntryID = currentItem?.EntryID;
                        recState = (int?)currentItem?.RecurrenceState ?? 0;
                        startTime = currentItem?.Start ?? DateTime.Now;
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
                        IsSync = false;
                    }

                    if (EntryID == null)
                    {
                        EntryID = "";
                    }

                    // When the appointment ribbon is enabled, the auto-return flag is only
                    // forwarded while auto future status updates are allowed. Otherwise sync is
                    // always stored as false.
                    if (Globals.Ribbons.MainRibbon.EntryPoint.EnableAppointmentRibbon() == true)
                    {
                        Globals.Ribbons.MainRibbon.EntryPoint.SetEBRibbonData(EntryID, recState, startTime, IsSync, 
                            Globals.Ribbons.MainRibbon.EntryPoint.AllowAutoFutureStatusUpdate() ? IsAutoReturn : false, 
                                Status, ReturnStatus, IsPreregGuests);
                    }
                    else
                    {
                        Globals.Ribbons.MainRibbon.EntryPoint.SetEBRibbonData(EntryID, recState, startTime, false, IsAutoReturn, Status, ReturnStatus, IsPreregGuests);
                    }

                    // Writes BillingInformation back to itself: a property write on the item that
                    // leaves its value unchanged, done only after load and not while closing.
                    if (isLoaded && isClosing == false && currentItem != null)
                    {
                        currentItem.BillingInformation = currentItem.BillingInformation;
                    }
                }
            }
            catch (AppDomainUnloadedException aduex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(aduex));
            }
        }

        /// <summary>
        /// Rebuilds a status drop-down and its colour list together so index i of the colours
        /// matches item i. Each item's Tag is the StatusSys. With addPrevStatus, a white "[Previous
        /// Status]" item with Tag 0 comes first, so 3 statuses give 4 items and 4 colours. A null
        /// cb throws, and a null statusList leaves both lists empty.
        /// </summary>
        public static void Fill(RibbonFactory factory, RibbonDropDown cb, BDStatus[] statusList, RadioRibbonItemsCollection RadioRibbonCollection, bool addPrevStatus)
        {
            // Stays -1, so an image is drawn as selected only for a status whose StatusSys is -1;
            // the selected image is set later through WhoIsChecked.
            int selectedKey = -1;
            if (cb == null)
            {
                throw new NullReferenceException("Invalid RibbonComboBox");
            }
            cb.Items.Clear();
            RadioRibbonCollection.RadionRibbonItemsColors.Clear();

            if (statusList != null)
            {
                RibbonDropDownItem ddItem;
                Color color;
                if (addPrevStatus) // add prev status
                {
                    ddItem = factory.CreateRibbonDropDownItem();
                    ddItem.Label = "[Previous Status]";
                    ddItem.ScreenTip = ddItem.Label;
                    ddItem.Tag = 0;
                    color = Color.White;
                    ddItem.Image = DAStatus.GenerateImage(color, Convert.ToInt32(ddItem.Tag) == selectedKey); //InActive
                    RadioRibbonCollection.RadionRibbonItemsColors.Add(color);
                    cb.Items.Add(ddItem);
                }
                foreach (var status in statusList)
                {
                    ddItem = factory.CreateRibbonDropDownItem();
                    ddItem.Label = status.Status;
                    ddItem.ScreenTip = ddItem.Label;
                    ddItem.Tag = status.StatusSys;
                    color = status.ColorCode;
                    ddItem.Image = DAStatus.GenerateImage(color, Convert.ToInt32(ddItem.Tag) == selectedKey); //InActive
                    RadioRibbonCollection.RadionRibbonItemsColors.Add(color);
                    cb.Items.Add(ddItem);
                }
            }
        }

        private void FindControl()
        {
            if(inspector != null)
            {
                foreach (Microsoft.Office.Core.CommandBar bar in inspector.CommandBars)
                {
                    foreach (Microsoft.Office.Core.CommandBarControl c in bar.Controls)
                    {
                    }
                }
            }
        }

        private void HandleControls()
        {
            // Re-applies the enable rules while keeping chkSync's current enabled state, after a
            // checkbox click has changed its Checked value.
            HandleControls(chkSync.Enabled);
        }

        /// <summary>
        /// When enabled, each dependent control follows its parent checkbox: Auto Return needs Set
        /// My Status checked, and each drop-down needs its checkbox checked and enabled. Disabling
        /// greys out all five controls.
        /// </summary>
        private void HandleControls(bool enable)
        {
            if (enable == true)
            {
                if (chkSync == null) { return; }
                chkSync.Enabled = true;

                chkAutoReturn.Enabled = chkSync.Checked;

                ddStatus.Enabled = chkSync.Checked && chkSync.Enabled;
                ddAutoReturnStatus.Enabled = chkAutoReturn.Checked && chkAutoReturn.Enabled;

                chkPreRegGuests.Enabled = chkSync.Enabled;
            }
            else
            {
                if (chkSync == null) { return; }
                chkSync.Enabled = false;
                chkAutoReturn.Enabled = false;

                ddAutoReturnStatus.Enabled = false;
                ddStatus.Enabled = false;

                chkPreRegGuests.Enabled = false;
            }
            // The spacer label is shown only when the Auto Return checkbox is, keeping the group's
            // layout aligned.
            lblAdjustPositions.Visible = chkAutoReturn.Visible;
        }

        /// <summary>
        /// Runs after bwLoader_DoWork and turns the loaded data into ribbon state: checkboxes, both
        /// drop-down lists, the selections and their images. It then saves once. Any exception here
        /// disables the controls and is shown to the user.
        /// </summary>
        private void bwLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                grpEIOBoard.Label = "EIOBoard";

                if (e.Cancelled)
                {
                    return;
                }

                // A COMException anywhere in the error chain hides the whole group and is only
                // traced; other errors are shown.
                if (e.Error != null)
                {
                    if (PException.GetFirstOccurenceOfException<System.Runtime.InteropServices.COMException>(e.Error) != null)
                    {
                        grpEIOBoard.Visible = false;
                        Trace.WriteLine(AdvMessageBox.PrintExceptionRec(e.Error));
                    }
                    else
                    {
                        AdvMessageBox.Show(e.Error);
                    }
                }
                else
                {
                    if (statusList != null)
                    {
                        chkSync.Checked = IsSync;
                        // Chained assignment: the dialog launcher's visibility and the checkbox
                        // both take the stored pre-registration flag.
                        chkPreRegGuests.Checked = grpEIOBoard.DialogLauncher.Visible = IsPreregGuests;

                        Fill(Factory, ddStatus, statusList, RadioRibbonCollectionStatus, false);
                        foreach (var rd in ddStatus.Items)
                        {
                            RibbonItemsStatus.Add(rd);
                        }
                        RadioRibbonCollectionStatus.RadionRibbonItems = RibbonItemsStatus;

                        // Example: a stored Status of 0 becomes the out status from EntryPoint,
                        // and the loop then selects the item whose Tag equals it. If no tag
                        // matches, the first item is selected instead.
                        Status = Status > 0 ? Status : Globals.Ribbons.MainRibbon.EntryPoint.GetOutStatusSys();
                        foreach (RibbonDropDownItem rddi in ddStatus.Items)
                        {
                            if (Convert.ToInt32(rddi.Tag) == Status)
                            {
                                ddStatus.SelectedItem = rddi;

                                RadioRibbonCollectionStatus.WhoIsChecked = Convert.ToInt32(rddi.Tag);
                                ddStatus.Image = RadioRibbonCollectionStatus.SelectedImage;
                                Status = Convert.ToInt32(rddi.Tag);
                            }
                        }
                        if (ddStatus.Items.Count > 0 && ddStatus.SelectedItem == null)
                        {
                            ddStatus.SelectedItemIndex = 0;
                        }

                        // Called with null event args to apply the enable rules for the loaded
                        // sync value and save, as a user click would.
                        chkSync_Click(sender, null);

                        if (Globals.Ribbons.MainRibbon.EntryPoint.AllowAutoFutureStatusUpdate())
                        {
                            ddAutoReturnStatus.Visible = chkAutoReturn.Visible = true;

                            chkAutoReturn.Checked = IsAutoReturn;
                            Fill(Factory, ddAutoReturnStatus, statusList, RadioRibbonCollectionAutoRetStatus, true);
                            foreach (var rd in ddAutoReturnStatus.Items)
                            {
                                RibbonItemsAutoRetStatus.Add(rd);
                            }
                            RadioRibbonCollectionAutoRetStatus.RadionRibbonItems = RibbonItemsAutoRetStatus;

                            // Uses >= 0 because Tag 0 is the "[Previous Status]" item added by
                            // Fill; for example, a stored -1 becomes the in status, while 0
                            // selects "[Previous Status]".
                            ReturnStatus = ReturnStatus >= 0 ? ReturnStatus : Globals.Ribbons.MainRibbon.EntryPoint.GetInStatusSys();
                            foreach (RibbonDropDownItem rddi in ddAutoReturnStatus.Items)
                            {
                                if (Convert.ToInt32(rddi.Tag) == ReturnStatus)
                                {
                                    ddAutoReturnStatus.SelectedItem = rddi;

                                    RadioRibbonCollectionAutoRetStatus.WhoIsChecked = Convert.ToInt32(rddi.Tag);
                                    ddAutoReturnStatus.Image = RadioRibbonCollectionAutoRetStatus.SelectedImage;

                                    ReturnStatus = Convert.ToInt32(rddi.Tag);
                                }
                            }
                            if (ddAutoReturnStatus.Items.Count > 0 && ddAutoReturnStatus.SelectedItem == null)
                            {
                                ddAutoReturnStatus.SelectedItemIndex = 0;
                            }
                            chkAutoReturn_Click(sender, null);
                        }
                        else
                        {
                            ddAutoReturnStatus.Visible = chkAutoReturn.Visible = false;
                        }

                        // Stores the resolved defaults back, so an appointment that had no
                        // settings now has the fallback statuses saved.
                        SaveEBRibbonData();
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    HandleControls(false);
                }
                catch { /* do nothing */ }
                AdvMessageBox.Show(ex, "Workplace Error");
            }
            // Reached after success or error, but not after the early return on cancellation.
            isLoaded = true;
        }

        /// <summary>
        /// Fills statusList and the settings fields through out parameters; RunWorkerCompleted
        /// reads them afterwards.
        /// </summary>
        private void bwLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            // When called on the worker's non-STA thread, the same method runs again on an STA
            // thread through ExecuteMethod.Run, and this call returns.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                ExecuteMethod.Run(ApartmentState.STA, new DoWorkEventHandler(bwLoader_DoWork), sender, e);
                return; //Outlook requires STA Thread!!
            }

            if (Globals.Ribbons.MainRibbon.EntryPoint != null)
            {
                // A null entry id is sent as an empty string, matching SaveEBRibbonData, so new
                // and saved items are looked up the same way.
                string entryId = currentItem?.EntryID;
                int recState = (int?)currentItem?.RecurrenceState ?? 0;
                DateTime startTime = currentItem?.Start ?? DateTime.Now;

                if (entryId == null)
                {
                    entryId = "";
                }

                Globals.Ribbons.MainRibbon.EntryPoint.GetStatus(out statusList);
                Globals.Ribbons.MainRibbon.EntryPoint.GetEBRibbonData(entryId, recState, startTime, out IsSync, out IsAutoReturn, out Status, out ReturnStatus, out IsPreregGuests);
            }
        }

        /// <summary>
        /// Also called directly by the load handler with null args; it reads only the checkbox, so
        /// the args are not needed.
        /// </summary>
        private void chkSync_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                IsSync = chkSync.Checked;
                HandleControls();
                SaveEBRibbonData();
            }
            catch (Exception ex)
            {
                AdvMessageBox.Show(ex, "Workplace Error");
            }
        }

        private void chkAutoReturn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                IsAutoReturn = chkAutoReturn.Checked;
                HandleControls();
                SaveEBRibbonData();
            }
            catch (Exception ex)
            {
                AdvMessageBox.Show(ex, "Workplace Error");
            }
        }

        private void ddStatus_SelectionChanged(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // Tag holds the StatusSys set by Fill. Setting WhoIsChecked before reading
                // SelectedImage makes the drop-down show the chosen status's colour.
                Status = Convert.ToInt32(ddStatus.SelectedItem.Tag);
                RadioRibbonCollectionStatus.WhoIsChecked = Convert.ToInt32(ddStatus.SelectedItem.Tag);
                ddStatus.Image = RadioRibbonCollectionStatus.SelectedImage;
                SaveEBRibbonData();
            }
            catch (Exception ex)
            {
                AdvMessageBox.Show(ex, "Workplace Error");
            }
        }

        private void ddAutoReturnStatus_SelectionChanged(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // Same steps as ddStatus_SelectionChanged for the auto-return list, where a Tag of
                // 0 means "[Previous Status]".
                ReturnStatus = Convert.ToInt32(ddAutoReturnStatus.SelectedItem.Tag);
                RadioRibbonCollectionAutoRetStatus.WhoIsChecked = Convert.ToInt32(ddAutoReturnStatus.SelectedItem.Tag);
                ddAutoReturnStatus.Image = RadioRibbonCollectionAutoRetStatus.SelectedImage;
                SaveEBRibbonData();
            }
            catch (Exception ex)
            {
                AdvMessageBox.Show(ex, "Workplace Error");
            }
        }

        /// <summary>
        /// One-shot handler: once the attendees control exists it turns pre-registration on, then
        /// detaches itself so later additions do nothing.
        /// </summary>
        private void InspectorWrapper_AttendeesUCAdded()
        {
            HandleControlsForPreRegGuests(true);

            if (InspectorWrapper != null) //unsubscribe event
            {
                InspectorWrapper.AttendeesUCAdded -= InspectorWrapper_AttendeesUCAdded;
            }
        }

        /// <summary>
        /// Order-insensitive comparison that treats null as empty. For example, ["b","a"] equals
        /// ["a","b"], but ["a","a"] does not equal ["a"], because duplicates count.
        /// </summary>
        private bool CompareAttendessList(List<string> attendeesList1, List<string> attendeesList2)
        {
            var orderedList1 = (attendeesList1 ?? new List<string>()).OrderBy(x => x);
            var orderedList2 = (attendeesList2 ?? new List<string>()).OrderBy(y => y);

            return orderedList1.SequenceEqual(orderedList2);
        }

        /// <summary>
        /// Toggles a trailing space on Location so the value differs on every call. For example,
        /// "Room 1" becomes "Room 1 ", and "Room 1 " becomes "Room 1"; Trim also strips leading
        /// spaces.
        /// </summary>
        private void ChangeLocationInfo()
        {
            if (currentItem != null)
            {
                var location = currentItem.Location ?? string.Empty;
                if (location.EndsWith(" "))
                {
                    location = location.Trim();
                }
                else
                {
                    location += " ";
                }
                currentItem.BillingInformation = currentItem.BillingInformation;
                currentItem.Location = location;
            }
        }

        /// <summary>
        /// Runs on the item's Read event. A row counts as existing only when both CalendarEventSys
        /// and VisitorGroupSys parse to positive integers; then the cached attendee strings and
        /// combined list are seeded from it. Otherwise the cached lists keep their previous values.
        /// </summary>
        private void GetExistingAppointment()
        {
            isExistingAppointment = false;
            try
            {
                if (currentItem != null)
                {
                    DataSet appt = DABoard.CurrentObject.GetCalendarEvent(currentItem.GlobalAppointmentID);
                    if(appt?.Tables?.Count > 0)
                    {
                        if(appt.Tables[0].Rows?.Count > 0)
                        {
                            DataRow dtRow = appt.Tables[0].Rows[0];
                            if (int.TryParse(dtRow["CalendarEventSys"].ToString(), out int evntId) && evntId > 0 
                                && int.TryParse(dtRow["VisitorGroupSys"].ToString(), out int visGrpId) && visGrpId > 0)
                            {
                                isExistingAppointment = true;
                                requiredAttendeesList = dtRow["RequiredAttendees"]?.ToString() ?? string.Empty;
                                optionalAttendeesList = dtRow["OptionalAttendees"]?.ToString() ?? string.Empty;
                                attendeesList = ThisAddIn.CombineAllAttendees(requiredAttendeesList, optionalAttendeesList);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AdvMessageBox.Show(ex, "Workplace Error");
            }
        }

        /// <summary>
        /// Chained assignment, evaluated right to left: the flag, checkbox visibility, check state,
        /// pane visibility (through its setter) and launcher visibility all take the same value.
        /// </summary>
        private void HandleControlsForPreRegGuests(bool value)
        {
            grpEIOBoard.DialogLauncher.Visible = ShowAttendeesTaskPane = chkPreRegGuests.Checked = chkPreRegGuests.Visible = IsPreregGuests = value;
        }

        /// <summary>
        /// Builds the record sent to the board. With forDeletion, only identity, subject, location,
        /// times and CurrentValue false are filled. Otherwise duration, recurrence, resources and
        /// attendees are added. Calendar id and name are filled only when the appointment has
        /// attendees. Any exception makes the result null.
        /// </summary>
        private BDCalendarEvents GetEventInfo(bool forDeletion = false)
        {
            BDCalendarEvents calEvent = new BDCalendarEvents();
            try
            {
                if (currentItem != null)
                {
                    calEvent.GlobalAppointmentID = currentItem.GlobalAppointmentID;
                    calEvent.EntryID = currentItem.EntryID;
                    calEvent.Subject = currentItem.Subject ?? string.Empty;
                    calEvent.Location = currentItem.Location ?? string.Empty;
                    calEvent.StartUTC = currentItem.StartUTC;
                    calEvent.EndUTC = currentItem.EndUTC;
                    if (forDeletion == true)
                    {
                        calEvent.CurrentValue = false;
                    }
                    else
                    {
                        NameSpace ns = null;
                        MAPIFolder calendar = null;
                        calEvent.CurrentValue = true;
                        calEvent.Duration = currentItem.Duration;
                        calEvent.AllDayEvent = currentItem.AllDayEvent;
                        calEvent.IsRecurring = currentItem.IsRecurring;
                        calEvent.RecurrenceState = (int)currentItem.RecurrenceState;
                        if (currentItem.IsRecurring == true)
                        {
                            var rp = currentItem.GetRecurrencePattern();
                            if (rp != null)
                            {
                                calEvent.RecurrenceType = (int)rp.RecurrenceType;
                                calEvent.NoOfRecurrences = rp.Occurrences;
                            }
                        }
                        calEvent.Resources = currentItem.Resources;
                        calEvent.RequiredAttendees = ThisAddIn.GetAttendees(currentItem, OlMailRecipientType.olTo);
                        calEvent.OptionalAttendees = ThisAddIn.GetAttendees(currentItem, OlMailRecipientType.olCC);

                        // Rebuilds the combined list only when either recipient string differs
                        // from the cached one, so an unchanged appointment keeps the list seeded
                        // on Read.
                        if (calEvent.RequiredAttendees.Equals(requiredAttendeesList) == false
                            || calEvent.OptionalAttendees.Equals(optionalAttendeesList) == false)
                        {
                            attendeesList = ThisAddIn.CombineAllAttendees(calEvent.RequiredAttendees, calEvent.OptionalAttendees);
                        }

                        if ((attendeesList?.Count ?? 0) > 0)
                        {
                            ns = currentItem.Session;
                            if(currentItem.Parent != null)
                            {
                                calendar = ns.GetFolderFromID(currentItem.Parent.EntryID.ToString());
                                if(calendar != null)
                                {
                                    calEvent.CalendarID = calendar.EntryID;
                                    calEvent.CalendarName = calendar.Name;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
                calEvent = null;
            }
            return calEvent;
        }

        /// <summary>
        /// Does nothing unless pre-registration is allowed and the attendees control exists;
        /// otherwise it shows the pane, checks the box and asks the control to load its region.
        /// </summary>
        private void OpenAttendeesTaskPane()
        {
            if (CanPreRegGuests && AttendeesUC != null)
            {
                ShowAttendeesTaskPane = chkPreRegGuests.Checked = grpEIOBoard.DialogLauncher.Visible = true;
                AttendeesUC.LoadAttendeesRegion();
            }
        }

        /// <summary>
        /// async void: every failure is caught and shown here, as no caller awaits it. The WebView
        /// handler is attached before submitting so the page's reply is received.
        /// </summary>
        private async void CallSubmitAsync()
        {
            OpenAttendeesTaskPane();
            SubscribeWebViewEvent(true);
            try
            {
                await SaveAppointmentAsync();
            }
            catch (Exception ex)
            {
                AdvMessageBox.Show(ex, "Batch Preregistration", AdvMessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Asks the user only when pre-registration applies and the attendee list differs from the
        /// control's; "No" still proceeds with the current list.
        /// </summary>
        private AngularSubmitAction CanCallSubmitAsync()
        {
            var action = AngularSubmitAction.Cancel;
            if (CanPreRegGuests)
            {
                action = AngularSubmitAction.Proceed;
                if (AttendeeListSyncRequired)
                {
                    if(MessageBox.Show("The list of attendees has changed." + Environment.NewLine +
                        "Do you wish to update the EIOBoard Preregistration List for this Appointment?", "Batch Preregistration", 
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question).Equals(DialogResult.Yes))
                    {
                        action = AngularSubmitAction.UpdateRequired;
                    }
                }
            }
            return action;
        }

        /// <summary>
        /// The flag is set before Send so that the ItemSend event raised by this send passes
        /// through currentItem_Send without being cancelled again.
        /// </summary>
        private void RaiseEvent()
        {
            SubmitEvent = true;
            SubscribeWebViewEvent(false);
            currentItem?.Send();
        }

        /// <summary>
        /// Synchronous save used on Write and when a send goes ahead without pre-registration; it
        /// saves the ribbon data, changes Location and stores the calendar event.
        /// </summary>
        private void SaveAppointment()
        {
            if (Globals.Ribbons.MainRibbon.EntryPoint != null)
            {
                SaveEBRibbonData();
                if(currentItem != null)
                {
                    ChangeLocationInfo();
                    SaveCalendarEvent(); //Get AttendeesUC.CalendarEventSys populated
                }
            }
        }

        /// <summary>
        /// Saves only when GetEventInfo succeeds and there are attendees, then passes the new id to
        /// AttendeesUC. It returns null for no attendees, a non-positive id or any exception; for
        /// example, an appointment with no attendees keeps the initial 0 and returns null.
        /// </summary>
        private int? SaveCalendarEvent()
        {
            int? calenderEventSys = 0;
            BDCalendarEvents calEvent = new BDCalendarEvents();
            try
            {
                calEvent = GetEventInfo();
                if (calEvent != null)
                {
                    if ((attendeesList?.Count ?? 0) > 0)
                    {
                        calenderEventSys = DABoard.CurrentObject.SaveCalendarEvents(calEvent);
                        if (calenderEventSys.HasValue && AttendeesUC != null)
                        {
                            AttendeesUC.CalendarEventSys = calenderEventSys.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
            return calenderEventSys > 0 ? calenderEventSys : null;
        }

        /// <summary>
        /// Acts only once the WebView is loaded; before that, isSubscribed is left unchanged.
        /// Removing a handler that is not attached leaves a .NET event unchanged, so unsubscribing
        /// is always allowed.
        /// </summary>
        private void SubscribeWebViewEvent(bool enabled)
        {
            if(AttendeesUC != null)
            {
                if (AttendeesUC?.IsWebViewLoaded == true)
                {
                    if (enabled == false)
                    {
                        AttendeesUC.WebView.CoreWebView2.WebMessageReceived -= WebView_WebMessageReceived;
                    }
                    else if (isSubscribed == false)
                    {
                        AttendeesUC.WebView.CoreWebView2.WebMessageReceived += WebView_WebMessageReceived;
                    }
                    isSubscribed = enabled;
                }
            }
        }

        /// <summary>
        /// Same steps as SaveAppointment, but the calendar event is saved and then submitted
        /// through the attendees control.
        /// </summary>
        private async System.Threading.Tasks.Task SaveAppointmentAsync()
        {
            if (Globals.Ribbons.MainRibbon.EntryPoint != null)
            {
                SaveEBRibbonData();
                if (currentItem != null)
                {
                    ChangeLocationInfo();
                    await SaveCalendarEventAsync();
                }
            }
        }

        /// <summary>
        /// Submits the attendees only after a positive calendar-event id is obtained; a missing id
        /// shows a warning instead. Nothing happens when the attendees control does not exist.
        /// </summary>
        private async System.Threading.Tasks.Task SaveCalendarEventAsync()
        {
            int? calenderEventSys = 0;
            try
            {
                calenderEventSys = SaveCalendarEvent();
                if(AttendeesUC != null)
                {
                    if(calenderEventSys > 0)
                    {
                        await AttendeesUC.SubmitAsync(calenderEventSys.Value, currentItem.StartUTC, currentItem.EndUTC);
                        return;
                    }
                    var message = "Unable to PreRegister visitor(s). Error: Something went wrong while saving appointments!";
                    Trace.WriteLine(message);
                    AdvMessageBox.Show(message, "Batch Preregistration", AdvMessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
                AdvMessageBox.Show(ex, "Batch Preregistration", AdvMessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Toggles the pane: a visible pane is hidden; otherwise the flag is set and
        /// OpenAttendeesTaskPane shows and loads it when pre-registration applies.
        /// </summary>
        private void grpEIOBoard_DialogLauncherClick(object sender, RibbonControlEventArgs e)
        {
            try
            {
                ShowAttendeesTaskPane = !(AttendeesTaskPane?.Visible == true);
                if (ShowAttendeesTaskPane)
                {
                    OpenAttendeesTaskPane();
                }
            }
            catch (Exception ex)
            {
                AdvMessageBox.Show(ex, "Workplace Error");
            }
        }

        /// <summary>
        /// Any click hides the pane; the launcher appears only while the box is checked, and the
        /// new flag is saved at once.
        /// </summary>
        private void chkPreRegGuests_Click(object sender, RibbonControlEventArgs e)
        {
            ShowAttendeesTaskPane = false;
            IsPreregGuests = grpEIOBoard.DialogLauncher.Visible = chkPreRegGuests.Checked;
            SaveEBRibbonData();
        }

        /// <summary>
        /// Reacts only to page messages whose type is "submit". {"type":"submit","success":true}
        /// sends the appointment through RaiseEvent. Any other submit result shows a warning, and
        /// messages of other types are ignored.
        /// </summary>
        private void WebView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            var successMessageDisplayed = false;
            dynamic dynamicObject = JsonConvert.DeserializeObject(e.WebMessageAsJson);
            if (dynamicObject.type?.Value?.Equals("submit") == true)
            {
                successMessageDisplayed = true;
                if (dynamicObject.success?.Value == true)
                {
                    successMessageDisplayed = false;
                    RaiseEvent();
                }
            }

            if(successMessageDisplayed == true)
            {
                AdvMessageBox.Show("Something went wrong while preregistering visitor(s)!", "Batch Preregistration", AdvMessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Wires this ribbon to its inspector's appointment. ItemSend is attached at the
        /// application level. The background load starts last, after its handlers are attached, and
        /// the completion handler resets the "Loading..." label.
        /// </summary>
        private void EBRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            inspector = Context as Inspector;
            currentItem = inspector?.CurrentItem as AppointmentItem;
            if (currentItem != null)
            {
                currentItem.Write += currentItem_Write;
                currentItem.BeforeDelete += currentItem_BeforeDelete;
                currentItem.Read += currentItem_Read;
                currentItem.PropertyChange += currentItem_PropertyChange;
            }
            Globals.ThisAddIn.Application.ItemSend += currentItem_Send;
            if (InspectorWrapper != null)
            {
                InspectorWrapper.AttendeesUCAdded += InspectorWrapper_AttendeesUCAdded;
            }
            grpEIOBoard.Label = "EIOBoard (Loading...)";
            bwLoader.DoWork += bwLoader_DoWork;
            bwLoader.RunWorkerCompleted += bwLoader_RunWorkerCompleted;
            bwLoader.RunWorkerAsync();
        }

        /// <summary>
        /// Saves with isClosing true, then removes the item, application and wrapper handlers added
        /// in Load and detaches the WebView handler.
        /// </summary>
        private void EBRibbon_Close(object sender, EventArgs e)
        {
            SaveEBRibbonData(true);
            if (currentItem != null)
            {
                currentItem.Write -= currentItem_Write;
                currentItem.BeforeDelete -= currentItem_BeforeDelete;
                currentItem.Read -= currentItem_Read;
                currentItem.PropertyChange -= currentItem_PropertyChange;
            }
            Globals.ThisAddIn.Application.ItemSend -= currentItem_Send;
            if (InspectorWrapper != null)
            {
                InspectorWrapper.AttendeesUCAdded -= InspectorWrapper_AttendeesUCAdded;
            }
            SubscribeWebViewEvent(false);
        }

        private void currentItem_Read()
        {
            GetExistingAppointment();
        }

        /// <summary>
        /// When pre-registration applies, marks the event as cancelled and sends a deletion record.
        /// Cancel is never set, so the delete always goes ahead, even if saving fails.
        /// </summary>
        private void currentItem_BeforeDelete(object Item, ref bool Cancel)
        {
            try
            {
                if (CanPreRegGuests)
                {
                    CancelEvent = true;
                    var calEvent = GetEventInfo(true);
                    if (calEvent != null)
                    {
                        DABoard.CurrentObject.SaveCalendarEvents(calEvent);
                    }
                }
            }
            catch(Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
        }

        /// <summary>
        /// Setting Cancel to true stops Outlook's send. After Proceed, the item is sent later by
        /// RaiseEvent when the page reports success. After UpdateRequired, the user must send again
        /// once the list is updated. After Cancel, the item is saved and the send continues.
        /// </summary>
        private void currentItem_Send(object Item, ref bool Cancel)
        {
            try
            {
                if (CanPreRegGuests)
                {
                    //if submit/cancel button on angular app control was clicked then dont pop up another DialogResult.Yes / DialogResult.No
                    if (SubmitEvent == true || CancelEvent == true)
                    {
                        return; //Do Nothing 
                    }

                    switch(CanCallSubmitAsync())
                    {
                        case AngularSubmitAction.Proceed:
                            Cancel = true;
                            CallSubmitAsync();
                            break;
                        case AngularSubmitAction.UpdateRequired:
                            Cancel = true;
                            OpenAttendeesTaskPane();
                            break;
                        case AngularSubmitAction.Cancel:
                            SaveAppointment();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
        }

        /// <summary>
        /// Each save of the item also saves the ribbon data and the calendar event; Cancel is never
        /// set.
        /// </summary>
        private void currentItem_Write(ref bool Cancel)
        {
            SaveAppointment();
        }

        /// <summary>
        /// Only the two recipient properties matter; either one refreshes its cached string and
        /// rebuilds the combined list used by GetEventInfo and the change check.
        /// </summary>
        private void currentItem_PropertyChange(string name)
        {
            if(currentItem != null)
            {
                bool attendeesChanged = false;
                switch(name)
                {
                    case "RequiredAttendees":
                        attendeesChanged = true;
                        requiredAttendeesList = ThisAddIn.GetAttendees(currentItem, OlMailRecipientType.olTo);
                        break;
                    case "OptionalAttendees":
                        attendeesChanged = true;
                        optionalAttendeesList = ThisAddIn.GetAttendees(currentItem, OlMailRecipientType.olCC);
                        break;
                }
                if(attendeesChanged)
                {
                    attendeesList = ThisAddIn.CombineAllAttendees(requiredAttendeesList, optionalAttendeesList);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Creates the controls from Factory. The tab uses Office's built-in "TabAppointment" id,
        /// so the group is added to Outlook's own appointment tab. The dialog launcher, Auto Return
        /// checkbox, return-status drop-down and pre-registration checkbox start hidden until the
        /// load logic or the attendees control shows them.
        /// </summary>
        public void InitializeComponent()
        {
            Microsoft.Office.Tools.Ribbon.RibbonDialogLauncher grpEIOBoardDialogLauncher = this.Factory.CreateRibbonDialogLauncher();
            this.lblAdjustPositions = this.Factory.CreateRibbonLabel();
            this.TabEB = this.Factory.CreateRibbonTab();
            this.grpEIOBoard = this.Factory.CreateRibbonGroup();
            this.chkSync = this.Factory.CreateRibbonCheckBox();
            this.chkAutoReturn = this.Factory.CreateRibbonCheckBox();
            this.chkPreRegGuests = this.Factory.CreateRibbonCheckBox();
            this.ddStatus = this.Factory.CreateRibbonDropDown();
            this.ddAutoReturnStatus = this.Factory.CreateRibbonDropDown();
            this.TabEB.SuspendLayout();
            this.grpEIOBoard.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblAdjustPositions
            // 
            this.lblAdjustPositions.Label = "    ";
            this.lblAdjustPositions.Name = "lblAdjustPositions";
            // 
            // TabEB
            // 
            this.TabEB.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.TabEB.ControlId.OfficeId = "TabAppointment";
            this.TabEB.Groups.Add(this.grpEIOBoard);
            this.TabEB.Label = "TabAppointment";
            this.TabEB.Name = "TabEB";
            // 
            // grpEIOBoard
            // 
            grpEIOBoardDialogLauncher.ScreenTip = "Show/Hide Attendees task pane";
            grpEIOBoardDialogLauncher.Visible = false;
            this.grpEIOBoard.DialogLauncher = grpEIOBoardDialogLauncher;
            this.grpEIOBoard.Items.Add(this.chkSync);
            this.grpEIOBoard.Items.Add(this.chkAutoReturn);
            this.grpEIOBoard.Items.Add(this.chkPreRegGuests);
            this.grpEIOBoard.Items.Add(this.ddStatus);
            this.grpEIOBoard.Items.Add(this.ddAutoReturnStatus);
            this.grpEIOBoard.Label = "EIOBoard";
            this.grpEIOBoard.Name = "grpEIOBoard";
            this.grpEIOBoard.DialogLauncherClick += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.grpEIOBoard_DialogLauncherClick);
            // 
            // chkSync
            // 
            this.chkSync.Label = "Set My Status";
            this.chkSync.Name = "chkSync";
            this.chkSync.ScreenTip = "Sync. will override previous values in the date range";
            this.chkSync.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.chkSync_Click);
            // 
            // chkAutoReturn
            // 
            this.chkAutoReturn.Label = "Auto Return";
            this.chkAutoReturn.Name = "chkAutoReturn";
            this.chkAutoReturn.ScreenTip = "Auto Return Status";
            this.chkAutoReturn.Visible = false;
            this.chkAutoReturn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.chkAutoReturn_Click);
            // 
            // chkPreRegGuests
            // 
            this.chkPreRegGuests.Label = "Pre-register Guests";
            this.chkPreRegGuests.Name = "chkPreRegGuests";
            this.chkPreRegGuests.ScreenTip = "Pre-register guests will pre-register a batch of attendees.";
            this.chkPreRegGuests.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.chkPreRegGuests_Click);
            this.chkPreRegGuests.Visible = false;
            // 
            // ddStatus
            // 
            this.ddStatus.Label = "Status     ";
            this.ddStatus.Name = "ddStatus";
            this.ddStatus.ScreenTip = "Status";
            this.ddStatus.SelectionChanged += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ddStatus_SelectionChanged);
            // 
            // ddAutoReturnStatus
            // 
            this.ddAutoReturnStatus.Label = "R. Status ";
            this.ddAutoReturnStatus.Name = "ddAutoReturnStatus";
            this.ddAutoReturnStatus.ScreenTip = "Auto Return Status";
            this.ddAutoReturnStatus.Visible = false;
            this.ddAutoReturnStatus.SelectionChanged += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ddAutoReturnStatus_SelectionChanged);
            // 
            // EBRibbon
            // 
            this.Name = "EBRibbon";
            this.RibbonType = "Microsoft.Outlook.Appointment";
            this.Tabs.Add(this.TabEB);
            this.Close += new System.EventHandler(this.EBRibbon_Close);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.EBRibbon_Load);
            this.TabEB.ResumeLayout(false);
            this.TabEB.PerformLayout();
            this.grpEIOBoard.ResumeLayout(false);
            this.grpEIOBoard.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Ribbon controls created in InitializeComponent; the handlers above assume they exist
        /// once the constructor has run.
        /// </summary>
        internal Microsoft.Office.Tools.Ribbon.RibbonTab TabEB;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup grpEIOBoard;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox chkSync;
        internal Microsoft.Office.Tools.Ribbon.RibbonDropDown ddStatus;
        internal Microsoft.Office.Tools.Ribbon.RibbonLabel lblAdjustPositions;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox chkAutoReturn;
        internal Microsoft.Office.Tools.Ribbon.RibbonDropDown ddAutoReturnStatus;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox chkPreRegGuests;
    }
}
