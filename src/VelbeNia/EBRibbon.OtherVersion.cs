/*
 * Links an Outlook appointment inspector's ribbon group to the stored settings for that
 * appointment and to an attendees task pane. bwLoader_DoWork reads the status list and the saved
 * per-appointment flags. bwLoader_RunWorkerCompleted fills the two status drop-downs, selects the
 * saved values and writes them back. After that, each ribbon click updates a field and calls
 * SaveEBRibbonData. When the item is written, currentItem_Write either saves directly, or cancels
 * the write, submits attendees through the web view and sends the item once the page reports
 * success.
 */
using HelperLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using VelbeNia.Properties;
using System.Windows.Forms;
using System.Threading.Tasks;
using DAEIOBoard;
using DAEIOBoard.BasicData;
using DAEIOBoard.DataAccess;
using System.Threading;
using System.Runtime.InteropServices;

namespace VelbeNia
{
    public partial class EBRibbon : RibbonBase
    {
        /// <summary>
        /// Returns null if the pane hosts a control of another type. A null AttendeesTaskPane makes
        /// this getter throw, because .Control is read on it.
        /// </summary>
        private AttendeesUC AttendeesUC
        {
            get { return this.AttendeesTaskPane.Control as AttendeesUC; }
        }

        /// <summary>
        /// The setter stores the flag even when no pane exists yet. It applies the flag to the
        /// pane's visibility only when a pane is found.
        /// </summary>
        public Boolean ShowAttendeesTaskPane
        {
            get
            {
                return showAttendeesTaskPane;
            }

            set
            {
                showAttendeesTaskPane = value;

                if (AttendeesTaskPane != null)
                {
                    AttendeesTaskPane.Visible = showAttendeesTaskPane;
                }
            }
        }

        public bool AttendeeListIsSynced
        {
            // Compares the item's RequiredAttendees string with the list held by the pane. Returns
            // false when there is no current item.
            get { return currentItem != null && currentItem.RequiredAttendees.Equals(this.AttendeesUC.CurrentAttendeeList); }
        }

        /// <summary>
        /// Finds the pane through the add-in's wrapper for this inspector. Returns null when there
        /// is no inspector or no wrapper.
        /// </summary>
        public CustomTaskPane AttendeesTaskPane
        {
            get
            {
                CustomTaskPane taskPane = null;

                if (inspector != null)
                {
                    InspectorWrapper wrapper =
                    Globals.ThisAddIn.InspectorWrappers[inspector];

                    if (wrapper != null)
                    {
                        taskPane = wrapper.CustomTaskPane;
                    }
                }

                return taskPane;
            }
        }

        #region Methods

        private void SaveEBRibbonData()
        {
            SaveEBRibbonData(false);
        }

        /// <summary>
        /// Reads the item's entry ID, recurrence state and start, then passes them with the ribbon
        /// flags to the entry point. A COM failure while reading keeps the defaults and turns
        /// IsSync off, and the save still goes ahead. Nothing happens when there is no entry point.
        /// </summary>
        private void SaveEBRibbonData(bool isClosing)
        {
            try
            {
                // These defaults are used when there is no current item or reading it fails: a
                // master occurrence that starts now.
                int entryPointRecurrenceState = (int)Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptMaster;
                DateTime entryPointStartTime = DateTime.Now;

                if (Globals.Ribbons.MainRibbon.EntryPoint != null)
                {
                    try
                    {
                        EntryID = currentItem != null ? currentItem.EntryID : null;
                        entryPointRecurrenceState = currentItem != null ? (int)currentItem.RecurrenceState : (int)Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptMaster;
                        entryPointStartTime = currentItem != null ? currentItem.Start : DateTime.Now;
                    }
                    catch (COMException ex)
                    {
                        Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
                        IsSync = false;
                    }

                    // An item with no entry ID is sent with an empty string instead of null.
                    if (EntryID == null)
                        EntryID = "";

                    // With the appointment ribbon enabled, the stored flags are sent, but
                    // IsAutoReturn goes through only when automatic future status updates are
                    // allowed. Otherwise IsSync is always sent as false.
                    if (Globals.Ribbons.MainRibbon.EntryPoint.EnableAppointmentRibbon())
                    {
                        Globals.Ribbons.MainRibbon.EntryPoint.SetEBRibbonData(EntryID, entryPointRecurrenceState, entryPointStartTime, IsSync, (Globals.Ribbons.MainRibbon.EntryPoint.AllowAutoFutureStatusUpdate() ? IsAutoReturn : false), Status, ReturnStatus, IsPreregGuests);
                    }
                    else
                    {
                        Globals.Ribbons.MainRibbon.EntryPoint.SetEBRibbonData(EntryID, entryPointRecurrenceState, entryPointStartTime, false, IsAutoReturn, Status, ReturnStatus, IsPreregGuests);
                    }

                    // isLoaded is set only at the end of bwLoader_RunWorkerCompleted, so calls
                    // made while the loader fills the controls skip this step, and so do calls
                    // with isClosing. The step writes BillingInformation back onto the item
                    // unchanged.
                    if (isLoaded && !isClosing && currentItem != null)
                    {
                        currentItem.BillingInformation = currentItem.BillingInformation;
                    }
                }
            }
            catch (AppDomainUnloadedException ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
        }

        /// <summary>
        /// Rebuilds cb's items and the parallel colour list from scratch, so both stay in the same
        /// order. With addPrevStatus, index 0 is "[Previous Status]" with tag 0 and the colour
        /// white, and each status follows with its StatusSys tag and its colour. A null statusList
        /// leaves both lists empty.
        /// </summary>
        public static void Fill(RibbonFactory factory, RibbonDropDown cb, BDStatus[] statusList
            , EIOBoard_Outlook_Addin.RadioRibbonItemsCollection RadioRibbonCollection, Boolean addPrevStatus)
        {
            // Because selected stays -1, an image is drawn as selected only for an item whose tag
            // is -1.
            int selected = -1;
            if (cb == null)
                throw new NullReferenceException("Invalid RibbonComboBox");
            cb.Items.Clear();

            ((System.Collections.ArrayList)RadioRibbonCollection.RadionRibbonItemsColors).Clear();

            if (statusList != null)
            {
                if (addPrevStatus)
                {
                    var item = factory.CreateRibbonDropDownItem();
                    item.Label = "[Previous Status]";
                    item.ScreenTip = item.Label;
                    // Tag 0 is the value ReturnStatus receives when this entry is chosen.
                    item.Tag = 0;
                    Color c = Color.White;
                    item.Image = DAStatus.GenerateImage(c, Convert.ToInt32(item.Tag) == selected);
                    RadioRibbonCollection.RadionRibbonItemsColors.Add(c);
                    cb.Items.Add(item);
                }

                foreach (BDStatus st in statusList)
                {
                    var item = factory.CreateRibbonDropDownItem();
                    item.Label = st.Status;
                    item.ScreenTip = item.Label;
                    item.Tag = st.StatusSys;
                    Color c = st.ColorCode;
                    item.Image = DAStatus.GenerateImage(c, Convert.ToInt32(item.Tag) == selected);
                    RadioRibbonCollection.RadionRibbonItemsColors.Add(c);
                    cb.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Opens the pane without reloading the list and subscribes to web messages before
        /// submitting, so the page's reply reaches WebView_WebMessageReceived. As an async void
        /// method it returns to currentItem_Write at its first await, so errors must be caught
        /// here.
        /// </summary>
        private async void CallSubmitAsync()
        {
            OpenAttendeesTaskPane(false);
            SubscribeWebViewEvent(true);
            try
            {
                await SaveAppointmentAsync();
            }
            catch (Exception ex)
            {
                AdvMessageBox.Show(ex, "Batch Preregistration");
            }
        }

        /// <summary>
        /// Returns Cancel when pre-registration is off, and a plain save follows. Returns
        /// UpdateRequired only when the lists differ and the user answers Yes. A No answer still
        /// returns Proceed with the current list.
        /// </summary>
        private AngularSubmitAction CanCallSubmitAsync()
        {
            if (chkPreRegGuests.Checked)
            {
                if (!AttendeeListIsSynced)
                {
                    if (MessageBox.Show(
                        "The list of attendees has changed." + Environment.NewLine + "Do you wish to update the EIOBoard Preregistration List for this Appointment?"
                        , "Batch Preregistration"
                        , MessageBoxButtons.YesNo
                        , MessageBoxIcon.Question).Equals(DialogResult.Yes))
                    {
                        return AngularSubmitAction.UpdateRequired;
                    }
                }

                return AngularSubmitAction.Proceed;
            }

            return AngularSubmitAction.Cancel;
        }

        private void FindControl()
        {
            if (inspector != null)
            {
                foreach (CommandBar item in inspector.CommandBars)
                {
                    foreach (CommandBarControl ctrl in item.Controls)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Fills a record from the current item. With forDeletion, only identity, subject, location
        /// and UTC times are copied, and CurrentValue is false. No current item gives an empty
        /// record, and any failure returns null.
        /// </summary>
        private BDCalendarEvents GetEventInfo(bool forDeletion = false)
        {
            BDCalendarEvents eventInfo = new BDCalendarEvents();

            try
            {
                if (currentItem != null)
                {
                    eventInfo.GlobalAppointmentID = currentItem.GlobalAppointmentID;
                    eventInfo.EntryID = currentItem.EntryID;
                    eventInfo.Subject = currentItem.Subject;
                    eventInfo.Location = currentItem.Location;
                    eventInfo.StartUTC = currentItem.StartUTC;
                    eventInfo.EndUTC = currentItem.EndUTC;

                    if (forDeletion)
                    {
                        eventInfo.CurrentValue = false;
                    }
                    else
                    {
                        eventInfo.CurrentValue = true;
                        eventInfo.Duration = currentItem.Duration;
                        eventInfo.AllDayEvent = currentItem.AllDayEvent;
                        eventInfo.IsRecurring = currentItem.IsRecurring;
                        eventInfo.RecurrenceState = (int)currentItem.RecurrenceState;

                        // Occurrences is the count set in the pattern. For single appointments the
                        // recurrence fields stay unset.
                        if (currentItem.IsRecurring)
                        {
                            RecurrencePattern rp = currentItem.GetRecurrencePattern();
                            if (rp != null)
                            {
                                eventInfo.RecurrenceType = (int)rp.RecurrenceType;
                                eventInfo.NoOfRecurrences = rp.Occurrences;
                            }
                        }

                        eventInfo.RequiredAttendees = currentItem.RequiredAttendees;
                        eventInfo.OptionalAttendees = currentItem.OptionalAttendees;
                        eventInfo.Resources = currentItem.Resources;

                        // The calendar is looked up only for items with required attendees, by
                        // resolving the parent folder's entry ID through the item's session.
                        if (!String.IsNullOrEmpty(eventInfo.RequiredAttendees))
                        {
                            NameSpace nameSpace = currentItem.Session;
                            if (currentItem.Parent != null)
                            {
                                MAPIFolder calendar = nameSpace.GetFolderFromID(currentItem.Parent.EntryID.ToString());

                                if (calendar != null)
                                {
                                    eventInfo.CalendarID = calendar.EntryID;
                                    eventInfo.CalendarName = calendar.Name;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
                eventInfo = null;
            }

            return eventInfo;
        }

        /// <summary>
        /// Passes the current Enabled state, so the dependent states are applied again without
        /// switching the group on or off.
        /// </summary>
        private void HandleControls()
        {
            HandleControls(chkSync.Enabled);
        }

        private void HandleControls(bool enable)
        {
            if (enable)
            {
                if (chkSync == null)
                {
                    return;
                }

                // Each control depends on the one before it. Auto return needs sync checked, and
                // its drop-down needs auto return checked and enabled, so unchecking sync disables
                // both.
                chkSync.Enabled = true;
                chkAutoReturn.Enabled = chkSync.Checked;
                ddStatus.Enabled = chkSync.Checked && chkSync.Enabled;

                ddAutoReturnStatus.Enabled = chkAutoReturn.Checked && chkAutoReturn.Enabled;

                chkPreRegGuests.Enabled = chkSync.Enabled;
            }
            else
            {
                if (chkSync == null)
                {
                    return;
                }

                chkSync.Enabled = false;

                chkAutoReturn.Enabled = false;
                ddAutoReturnStatus.Enabled = false;

                ddStatus.Enabled = false;

                chkPreRegGuests.Enabled = false;
            }

            // The label is shown only when the auto return check box is shown.
            lblAdjustPositions.Visible = chkAutoReturn.Visible;
        }

        /// <summary>
        /// One chained assignment shows the launcher, checks the pre-registration box and makes the
        /// pane visible. The method then loads the attendees region and reloads the list unless
        /// updateAttendeeList is false.
        /// </summary>
        private void OpenAttendeesTaskPane(bool updateAttendeeList = true)
        {
            grpEIOBoard.DialogLauncher.Visible = chkPreRegGuests.Checked = ShowAttendeesTaskPane = true;
            this.AttendeesUC.LoadAttendeesRegion();

            if (updateAttendeeList)
                this.AttendeesUC.RefreshAttendeesList();
        }

        /// <summary>
        /// Runs after the page reports a successful submit. SubmitEvent is set first, so
        /// currentItem_Write returns at once for any later write of this item, and the web message
        /// handler is removed before the item is sent.
        /// </summary>
        private void RaiseEvent()
        {
            SubmitEvent = true;
            SubscribeWebViewEvent(false);

            if (currentItem != null)
                currentItem.Send();
        }

        /// <summary>
        /// Runs only when an entry point exists: it saves the ribbon data, changes the location and
        /// records the calendar event. The location alternates on each save: "Room 1" becomes "Room
        /// 1 ", and the next save trims it back to "Room 1".
        /// </summary>
        private void SaveAppointment()
        {
            if (Globals.Ribbons.MainRibbon.EntryPoint != null)
            {
                SaveEBRibbonData();
                if (currentItem != null)
                {
                    string location = currentItem.Location ?? string.Empty;

                    if (location.EndsWith(" "))
                        location = location.Trim();
                    else
                        location = location + " ";

                    currentItem.BillingInformation = currentItem.BillingInformation;
                    currentItem.Location = location;

                    SaveCalendarEvent();
                }
            }
        }

        /// <summary>
        /// Returns the saved event key only when it is positive, and null otherwise. A null
        /// eventInfo or null RequiredAttendees leaves the starting 0 and so gives null. The pane
        /// receives any key the save returns, even 0. Failures are traced and rethrown.
        /// </summary>
        private int? SaveCalendarEvent()
        {
            int? eventSys = 0;
            BDCalendarEvents eventInfo = new BDCalendarEvents();

            try
            {
                eventInfo = GetEventInfo();
                if (eventInfo != null)
                {
                    if (eventInfo.RequiredAttendees != null)
                    {
                        eventSys = DABoard.CurrentObject.SaveCalendarEvents(eventInfo);
                        if (eventSys.HasValue)
                        {
                            AttendeesUC.CalendarEventSys = eventSys;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
                throw;
            }

            return ((eventSys.HasValue) && (eventSys > 0)) ? eventSys : null;
        }

        /// <summary>
        /// isSubscribed stops a second call with true from adding the handler twice, and a call
        /// with false always removes it. Until the web view is loaded, nothing changes,
        /// isSubscribed included.
        /// </summary>
        private void SubscribeWebViewEvent(bool enabled)
        {
            if (AttendeesUC.IsWebViewLoaded)
            {
                if (!enabled)
                {
                    AttendeesUC.WebView.CoreWebView2.WebMessageReceived -= WebView_WebMessageReceived;
                }
                else if (!isSubscribed)
                {
                    AttendeesUC.WebView.CoreWebView2.WebMessageReceived += WebView_WebMessageReceived;
                }

                isSubscribed = enabled;
            }
        }

        /// <summary>
        /// Does the same steps as SaveAppointment, but awaits the submission of attendees after the
        /// event is saved.
        /// </summary>
        private async Task SaveAppointmentAsync()
        {
            if (Globals.Ribbons.MainRibbon.EntryPoint != null)
            {
                SaveEBRibbonData();
                if (currentItem != null)
                {
                    string location = currentItem.Location ?? string.Empty;

                    if (location.EndsWith(" "))
                        location = location.Trim();
                    else
                        location = location + " ";

                    currentItem.BillingInformation = currentItem.BillingInformation;
                    currentItem.Location = location;

                    await SaveCalendarEventAsync();
                }
            }
        }

        /// <summary>
        /// Submits attendees only for a positive event key. Errors from the save or the submit are
        /// traced and shown here, not thrown, so CallSubmitAsync's handler never receives them.
        /// </summary>
        private async Task SaveCalendarEventAsync()
        {
            int? eventSys = 0;

            try
            {
                eventSys = SaveCalendarEvent();

                if (eventSys.HasValue)
                {
                    if (eventSys > 0)
                    {
                        await AttendeesUC.SubmitAsync((int)eventSys, currentItem.StartUTC, currentItem.EndUTC);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
                AdvMessageBox.Show(ex, "Batch Preregistration");
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Runs when the background load ends. A cancelled load only resets the label and returns
        /// before isLoaded is set. A COM error anywhere in the chain hides the whole group without
        /// a message, and any other error is shown. On success with a status list, it fills both
        /// drop-downs, selects the saved statuses, applies the check box states and saves.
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

                if (e.Error != null)
                {
                    if (PException.GetFirstOccurenceOfException<COMException>(e.Error) != null)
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
                        grpEIOBoard.DialogLauncher.Visible = chkPreRegGuests.Checked = ShowAttendeesTaskPane = true;

                        Fill(base.Factory, ddStatus, statusList, RadioRibbonCollectionStatus, false);

                        foreach (RibbonDropDownItem item in ddStatus.Items)
                        {
                            RibbonItemsStatus.Add(item);
                        }
                        RadioRibbonCollectionStatus.RadionRibbonItems = RibbonItemsStatus;
                        // A Status of 0 or less falls back to the entry point's out status.
                        Status = Status > 0 ? Status : Globals.Ribbons.MainRibbon.EntryPoint.GetOutStatusSys();
                        foreach (RibbonDropDownItem item in ddStatus.Items)
                        {
                            if (Convert.ToInt32(item.Tag) == Status)
                            {
                                ddStatus.SelectedItem = item;
                                RadioRibbonCollectionStatus.WhoIsChecked = Convert.ToInt32(item.Tag);
                                ddStatus.Image = RadioRibbonCollectionStatus.SelectedImage;
                                Status = Convert.ToInt32(item.Tag);
                            }
                        }
                        // When no tag matched, the first item is selected.
                        if (ddStatus.Items.Count > 0 && ddStatus.SelectedItem == null)
                            ddStatus.SelectedItemIndex = 0;

                        // Called directly with null arguments to apply IsSync to the controls and
                        // save.
                        chkSync_Click(sender, null);

                        if (Globals.Ribbons.MainRibbon.EntryPoint.AllowAutoFutureStatusUpdate())
                        {
                            ddAutoReturnStatus.Visible = chkAutoReturn.Visible = true;

                            chkAutoReturn.Checked = IsAutoReturn;
                            Fill(base.Factory, ddAutoReturnStatus, statusList, RadioRibbonCollectionAutoRetStatus, true);

                            foreach (RibbonDropDownItem item in ddAutoReturnStatus.Items)
                            {
                                RibbonItemsAutoRetStatus.Add(item);
                            }
                            RadioRibbonCollectionAutoRetStatus.RadionRibbonItems = RibbonItemsAutoRetStatus;
                            // ReturnStatus keeps 0, which is the "[Previous Status]" tag. Only
                            // negative values fall back to the in status.
                            ReturnStatus = ReturnStatus >= 0 ? ReturnStatus : Globals.Ribbons.MainRibbon.EntryPoint.GetInStatusSys();
                            foreach (RibbonDropDownItem item in ddAutoReturnStatus.Items)
                            {
                                if (Convert.ToInt32(item.Tag) == ReturnStatus)
                                {
                                    ddAutoReturnStatus.SelectedItem = item;
                                    RadioRibbonCollectionAutoRetStatus.WhoIsChecked = Convert.ToInt32(item.Tag);
                                    ddAutoReturnStatus.Image = RadioRibbonCollectionAutoRetStatus.SelectedImage;
                                    ReturnStatus = Convert.ToInt32(item.Tag);
                                }
                            }
                            if (ddAutoReturnStatus.Items.Count > 0 && ddAutoReturnStatus.SelectedItem == null)
                                ddAutoReturnStatus.SelectedItemIndex = 0;

                            chkAutoReturn_Click(sender, null);
                        }
                        else
                        {
                            ddAutoReturnStatus.Visible = chkAutoReturn.Visible = false;
                        }

                        SaveEBRibbonData();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while disabling the controls is swallowed, so the original error
                // is still shown.
                try
                {
                    HandleControls(false);
                }
                catch
                { }
                AdvMessageBox.Show(ex, "EIOBoard Error");
            }
            isLoaded = true;
        }

        /// <summary>
        /// When the current thread is not STA, the same handler is handed to ExecuteMethod.Run with
        /// ApartmentState.STA and the same arguments. The else branch fills statusList and the flag
        /// fields through out parameters, and the completion handler reads them.
        /// </summary>
        private void bwLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                ExecuteMethod.Run(ApartmentState.STA, new DoWorkEventHandler(bwLoader_DoWork), sender, e);
            }
            else
            {
                if (Globals.Ribbons.MainRibbon.EntryPoint != null)
                {
                    int entryPointRecurrenceState = (int)Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptMaster;
                    DateTime entryPointStartTime = DateTime.Now;

                    // Unlike in SaveEBRibbonData, reading the item here has no catch, so an
                    // exception leaves the handler and reaches BackgroundWorker.
                    string ItemEntryID = currentItem != null ? currentItem.EntryID : null;
                    entryPointRecurrenceState = currentItem != null ? (int)currentItem.RecurrenceState : (int)Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptMaster;
                    entryPointStartTime = currentItem != null ? currentItem.Start : DateTime.Now;

                    if (ItemEntryID == null)
                        ItemEntryID = "";

                    Globals.Ribbons.MainRibbon.EntryPoint.GetStatus(out statusList);
                    Globals.Ribbons.MainRibbon.EntryPoint.GetEBRibbonData(ItemEntryID, entryPointRecurrenceState, entryPointStartTime, out IsSync, out IsAutoReturn, out Status, out ReturnStatus, out IsPreregGuests);
                }
            }
        }


        /// <summary>
        /// Also called by the loader with null event arguments. Copies the check state, updates the
        /// dependent controls and saves.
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
                AdvMessageBox.Show(ex, "EIOBoard Error");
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
                AdvMessageBox.Show(ex, "EIOBoard Error");
            }
        }

        private void ddStatus_SelectionChanged(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // SelectedItem must be set; with no selection this line throws, and the error is
                // shown to the user.
                Status = Convert.ToInt32(ddStatus.SelectedItem.Tag);
                RadioRibbonCollectionStatus.WhoIsChecked = Convert.ToInt32(ddStatus.SelectedItem.Tag);
                ddStatus.Image = RadioRibbonCollectionStatus.SelectedImage;
                SaveEBRibbonData();
            }
            catch (Exception ex)
            {
                AdvMessageBox.Show(ex, "EIOBoard Error");
            }

        }

        private void ddAutoReturnStatus_SelectionChanged(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // Choosing "[Previous Status]" stores 0 here.
                ReturnStatus = Convert.ToInt32(ddAutoReturnStatus.SelectedItem.Tag);
                RadioRibbonCollectionAutoRetStatus.WhoIsChecked = Convert.ToInt32(ddAutoReturnStatus.SelectedItem.Tag);
                ddAutoReturnStatus.Image = RadioRibbonCollectionAutoRetStatus.SelectedImage;
                SaveEBRibbonData();
            }
            catch (Exception ex)
            {
                AdvMessageBox.Show(ex, "EIOBoard Error");
            }

        }

        private void grpEIOBoard_DialogLauncherClick(object sender, RibbonControlEventArgs e)
        {
            try
            {
                OpenAttendeesTaskPane();
            }
            catch (Exception ex)
            {
                AdvMessageBox.Show(ex, "EIOBoard Error");
            }
        }

        /// <summary>
        /// Hides the pane on every click, whether the box is checked or not. Only the launcher's
        /// visibility follows the check box.
        /// </summary>
        private void chkPreRegGuests_Click(object sender, RibbonControlEventArgs e)
        {
            ShowAttendeesTaskPane = false;
            IsPreregGuests = chkPreRegGuests.Checked;
            grpEIOBoard.DialogLauncher.Visible = IsPreregGuests;

            SaveEBRibbonData();
        }

        /// <summary>
        /// Expects a JSON object with type and success fields. Only a "submit" message leads to
        /// RaiseEvent or the error box, and other types are ignored. success must be exactly true,
        /// so a missing or false value shows the error.
        /// </summary>
        void WebView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            bool isErrorDetected = false;
            dynamic result = JsonConvert.DeserializeObject<object>(e.WebMessageAsJson);

            if (result.type?.Value?.Equals("submit") == true)
            {
                isErrorDetected = true;
                if (result.success?.Value == true)
                {
                    isErrorDetected = false;
                    RaiseEvent();
                }
            }

            if (isErrorDetected)
                AdvMessageBox.Show("Something went wrong while preregistering visitors!", "Batch Preregistration", AdvMessageBoxIcon.Error);
        }

        /// <summary>
        /// isExistingAppointment becomes true only when the stored event row has a positive
        /// CalendarEventSys and a positive VisitorGroupSys. The finally block opens the pane in
        /// every case, even after an error, and reloads the attendee list only for an existing
        /// appointment.
        /// </summary>
        void currentItem_ReadCompleted()
        {
            isExistingAppointment = false;

            try
            {
                triggeredEvent = ApptEventType.Read;

                if (currentItem != null)
                {
                    var calEvent = DABoard.CurrentObject.GetCalendarEvent(currentItem.GlobalAppointmentID);

                    if (calEvent?.Tables?.Count > 0)
                    {
                        if (calEvent.Tables[0].Rows?.Count > 0)
                        {
                            var row = calEvent.Tables[0].Rows[0];
                            if (int.TryParse(row["CalendarEventSys"].ToString(), out var calEventSys) && calEventSys > 0
                                && int.TryParse(row["VisitorGroupSys"].ToString(), out var visitorGroupSys) && visitorGroupSys > 0)
                            {
                                isExistingAppointment = true;
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                AdvMessageBox.Show(ex, "EIOBoard Error");
                return;
            }
            finally
            {
                OpenAttendeesTaskPane(isExistingAppointment);
            }
        }

        /// <summary>
        /// Saves the record with CurrentValue false. CancelEvent is set first, so later Write
        /// events skip the submit logic. Errors are only traced, Cancel is never set, and the
        /// delete goes on.
        /// </summary>
        void currentItem_BeforeDelete(object Item, ref bool Cancel)
        {
            BDCalendarEvents eventInfo = new BDCalendarEvents();

            try
            {
                CancelEvent = true;
                triggeredEvent = ApptEventType.Delete;
                eventInfo = GetEventInfo(true);

                if (eventInfo != null)
                {
                    DABoard.CurrentObject.SaveCalendarEvents(eventInfo);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
        }

        void currentItem_Send(object Item, ref bool Cancel)
        {
        }

        /// <summary>
        /// Runs on every write of the item. Proceed and UpdateRequired both cancel this write.
        /// Proceed starts the asynchronous submit, whose success later sends the item.
        /// UpdateRequired shows the pane so the user can update the list. With pre-registration
        /// off, the item is saved directly and the write goes ahead.
        /// </summary>
        void currentItem_Write(ref bool Cancel)
        {
            try
            {
                // SubmitEvent, set after a successful submit, and CancelEvent, set by a delete,
                // let the write pass untouched.
                if (SubmitEvent || CancelEvent)
                    return;

                switch (CanCallSubmitAsync())
                {
                    case AngularSubmitAction.Proceed:
                        Cancel = true;
                        triggeredEvent = ApptEventType.Send;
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
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
        }
        #endregion
    }
}
