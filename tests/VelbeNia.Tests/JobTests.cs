/*
 * Drives the add-in through the host's text commands, one job per test, in name order on one
 * shared HostFixture. Each job therefore starts from the state the earlier ones left. Job1 finds
 * the user logged in, Job4 creates the Dentist appointment that Job5 deletes, and Job7 quits the
 * host. Results are read from the ribbon and pane descriptions the host returns, the board's list
 * views and the database rows.
 */
using System;
using System.IO;
using System.Linq;
using DAEIOBoard;
using DAEIOBoard.BasicData;
using EIOBoardLibrary;
using EIOBoardLibrary.Forms;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using static VelbeNia.Tests.HostFixture;

namespace VelbeNia.Tests
{
    /// <summary>
    /// Each job run as a user runs it from the host, in a user's order, on one add-in.
    /// </summary>
    [TestCaseOrderer("VelbeNia.Tests.ByNameOrderer", "VelbeNia.Tests")]
    public class JobTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture f;
        /// <summary>
        /// Tomorrow's date, so the appointments made below lie in the future.
        /// </summary>
        private readonly string day = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");

        public JobTests(HostFixture fixture)
        {
            f = fixture;
        }

        private Inspector ActiveInspector
        {
            // Read on the UI thread; null when no inspector is open.
            get { return f.Ui(() => f.Host.Application.ActiveInspector()); }
        }

        private EBRibbon OpenRibbon()
        {
            // Single asserts that exactly one ribbon belongs to the open inspector. The wait then
            // lasts until its private isLoaded flag is set.
            EBRibbon ribbon = (EBRibbon)f.Host.Ribbons[ActiveInspector].Single();
            Assert.True(WaitFor(() => (bool)Call(ribbon, "isLoaded")));
            return ribbon;
        }

        private AppointmentItem CurrentItem
        {
            get { return f.Ui(() => (AppointmentItem)f.Host.Application.ActiveInspector().CurrentItem); }
        }

        private string GlobalID()
        {
            string globalID = CurrentItem.GlobalAppointmentID;
            // Recorded so the fixture's Dispose deletes this event's database row.
            f.CalendarEvents.Add(globalID);
            return globalID;
        }

        /// <summary>The texts of a list of the board, row by row.</summary>
        private string BoardList(string name)
        {
            // Finds the list view by name anywhere below the board control. Each row's cells are
            // joined with " | " and the rows with newlines.
            return f.Ui(() => string.Join("\n", ((ListView)EIOBoardData.BoardUC.Controls.Find(name, true)[0]).Items.Cast<ListViewItem>()
                .Select(i => string.Join(" | ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text)))));
        }

        [Fact]
        public void Job1_StartLogsInAndShowsTheBoardTab()
        {
            Assert.True(EIOBoardData.IsLoggedIn());
            // Polls until the status buttons carry images before reading the whole ribbon once.
            Assert.True(WaitFor(() => f.Send("ribbon").Contains("button \"Lunch\" image")));
            string ribbon = f.Send("ribbon");
            Assert.Contains("tab \"EIOBoard\"", ribbon);
            Assert.Contains("togglebutton \"In\" image", ribbon);
            Assert.Contains("togglebutton \"Show Board\"", ribbon);
            Assert.Contains("menu \"More\"", ribbon);
            // A non-null static form field of NotifyIconForm is taken as the tray icon being
            // present.
            Assert.True(WaitFor(() => Call(typeof(NotifyIconForm), "form") != null));
        }

        [Fact]
        public void Job2_ChoosingAStatusSetsIt()
        {
            Assert.Equal("ok", f.Send("click Lunch"));
            // The status must reach the contact's database row, not only the ribbon.
            Assert.True(WaitFor(() => Convert.ToInt32(Sql("SELECT statussys FROM contacts WHERE username = ?", f.UserName)) == StatusSys("Lunch")));
            Assert.True(WaitFor(() => f.Send("ribbon").Contains("togglebutton \"Lunch\" image")));
        }

        [Fact]
        public void Job2b_MyStatusSwitchesBetweenInAndOut()
        {
            // From Lunch the status toggle goes to In, and from In it goes to Out.
            Assert.Equal("ok", f.Send("click togglebutton Lunch"));
            Assert.True(WaitFor(() => f.Send("ribbon").Contains("togglebutton \"In\" image")));
            Assert.Equal("ok", f.Send("click togglebutton In"));
            Assert.True(WaitFor(() => Convert.ToInt32(Sql("SELECT statussys FROM contacts WHERE username = ?", f.UserName)) == StatusSys("Out")));
            Assert.True(WaitFor(() => f.Send("ribbon").Contains("togglebutton \"Out\" image")));
        }

        [Fact]
        public void Job3_ShowBoardOpensAndHidesThePaneWhereTheSettingsSay()
        {
            Assert.Equal("ok", f.Send("click Show Board"));
            // The first show docks the pane on the right, as the settings say before anything is
            // changed.
            Assert.True(WaitFor(() => f.Send("panes").StartsWith("EIOBoard | visible=True | dock=msoCTPDockPositionRight")));
            Assert.True(WaitFor(() => BoardList("lvBoard").Contains("Test User")));
            f.Send("pane EIOBoard dock Left");
            f.Send("pane EIOBoard size 420 600");
            // Docking is written to the settings at once, while the width is checked only after
            // the pane is hidden.
            Assert.Equal(Microsoft.Office.Core.MsoCTPDockPosition.msoCTPDockPositionLeft, EIOBoardData.DASettings.BoardDockPosition);
            f.Send("click Show Board");
            Assert.Contains("visible=False", f.Send("panes"));
            Assert.Equal(420, EIOBoardData.DASettings.PaneWidth);
            f.Send("click Show Board");
            // Showing again uses the saved left dock and width. The last click hides the pane for
            // the jobs that follow.
            Assert.StartsWith("EIOBoard | visible=True | dock=msoCTPDockPositionLeft | 420x", f.Send("panes"));
            f.Send("click Show Board");
        }

        [Fact]
        public void Job4_SavingAnAppointmentWritesTheFutureStatus()
        {
            // The new command takes subject, start, end, required and optional attendees separated
            // by |. Here both attendee fields are empty.
            f.Send("new Dentist|" + day + " 10:00|" + day + " 11:00||");
            OpenRibbon();
            Assert.Equal("ok", f.Send("click Set My Status"));
            Assert.Equal("ok", f.Send("select Status At Lunch"));
            f.Send("save");
            string entryID = CurrentItem.EntryID;
            f.Send("close");
            // The future status row is keyed by contact and the item's EntryID; ?? 0 keeps polling
            // while no row exists yet.
            Assert.True(WaitFor(() => Convert.ToInt32(Sql("SELECT statussys FROM futurestatuses WHERE contactsys = ? AND externalid = ?", f.ContactSys, entryID) ?? 0) == StatusSys("Lunch")));
            Assert.True(WaitFor(() => BoardList("lvFutureStatuses").Contains("Lunch")));
        }

        [Fact]
        public void Job5_DeletingTheAppointmentRemovesItsFutureStatus()
        {
            Func<string, int> rows = id => Convert.ToInt32(Sql("SELECT count(*) FROM futurestatuses WHERE contactsys = ? AND externalid = ?", f.ContactSys, id));
            // Gym is saved without choosing a status, and it still gets one future status row.
            f.Send("new Gym|" + day + " 18:00|" + day + " 19:00||");
            OpenRibbon();
            f.Send("click Set My Status");
            f.Send("save");
            string gym = CurrentItem.EntryID;
            f.Send("close");
            Assert.True(WaitFor(() => rows(gym) == 1));
            // Dentist is the appointment Job4 saved.
            Assert.Equal("ok", f.Send("open Dentist"));
            string dentist = CurrentItem.EntryID;
            f.Send("delete");
            Assert.True(WaitFor(() => rows(dentist) == 0));
            // The other appointment, still in the calendar, keeps its future status.
            Assert.False(WaitFor(() => rows(gym) == 0, 2000));
        }

        [Fact]
        public void Job6a_WithoutAnAPIPublicIDPreRegistrationIsRefusedButTheEventIsKept()
        {
            // Two required attendees and no optional ones. With no API public ID, the
            // pre-registration checkbox stays hidden and no Attendees pane opens.
            f.Send("new Visit|" + day + " 14:00|" + day + " 15:00|alice@example.com; bob@example.com|");
            OpenRibbon();
            Assert.Contains("checkbox \"Pre-register Guests\" hidden", f.Send("ribbon"));
            Assert.DoesNotContain("Attendees", f.Send("panes"));
            string globalID = GlobalID();
            f.Send("save");
            f.Send("close");
            // The stored list has lost the space after the semicolon.
            Assert.Equal("alice@example.com;bob@example.com", Sql("SELECT requiredattendees FROM calendarevents WHERE globalappointmentid = ?", globalID));
            // Giving the event a visitor group directly in the database makes the reopened
            // appointment count as an existing one.
            Sql("UPDATE calendarevents SET visitorgroupsys = 7 WHERE globalappointmentid = ?", globalID);
            f.Send("open Visit");
            Assert.True((bool)Call(OpenRibbon(), "isExistingAppointment"));
            f.Send("close");
        }

        [Fact]
        public void Job6b_BehindTheLicenceCheckGuestsArePreRegisteredAndTheAppointmentSent()
        {
            f.Send("new Guests|" + day + " 16:00|" + day + " 17:00|carol@example.com|dave@example.com");
            Inspector inspector = ActiveInspector;
            EBRibbon ribbon = OpenRibbon();
            // What ThisAddIn.Inspectors_NewInspector and EBRibbon_Load do once the check passes.
            InspectorWrapper wrapper = f.Ui(() =>
            {
                // Registering the wrapper lets the add-in find it for this inspector. The
                // subscription lets the ribbon react when the attendees control is added.
                InspectorWrapper w = new InspectorWrapper(inspector);
                f.Host.AddIn.InspectorWrappers.Add(inspector, w);
                w.AttendeesUCAdded += () => Call(ribbon, "InspectorWrapper_AttendeesUCAdded");
                return w;
            });
            // The page gets the helper scripts and the API key cookie; the login then ends in
            // GetAttendees' Marshal.ReleaseComObject, which Mono refuses for the stand-in's items,
            // so the first navigation's event is raised here.
            Func<string, bool> page = call => f.Ui(() => wrapper.AttendeesUC.WebView.CoreWebView2?.Scripts.Any(s => s.StartsWith(call)) == true);
            Assert.True(WaitFor(() => page("document.cookie='apiPublicKey=")));
            f.Ui(() => Call(wrapper, "AttendeesUC_WebviewNavigated"));
            Assert.Contains("Attendees | visible=True | dock=msoCTPDockPositionRight | 300x500 | inspector", f.Send("panes"));
            Assert.Contains("checkbox \"Pre-register Guests\" checked", f.Send("ribbon"));

            string globalID = GlobalID();
            f.Ui(() => Call(ribbon, "CallSubmitAsync"));
            // The submit's effect is seen only in the script the page receives.
            Assert.True(WaitFor(() => page("window.angularSubmit({\"calendarEventId\":")));
            Assert.Equal("dave@example.com", Sql("SELECT optionalattendees FROM calendarevents WHERE globalappointmentid = ?", globalID));

            // Only a failed submit is a failure: a cancel, or a message without a type, shows nothing.
            int dialogs = f.Dialogs.Count;
            // Dialogs seen so far are skipped, so only those from these messages count; just the
            // failed submit may add one.
            f.Send("message {\"type\":\"cancel\"}");
            f.Send("message {}");
            f.Send("message {\"type\":\"submit\",\"success\":false}");
            Assert.True(WaitFor(() => f.Dialogs.Skip(dialogs).Contains("Batch Preregistration")), string.Join(",", f.Dialogs));
            Assert.Equal(new[] { "Batch Preregistration" }, f.Dialogs.Skip(dialogs));
            Assert.Same(inspector, ActiveInspector);
            Assert.Equal("ok", f.Send("message {\"type\":\"submit\",\"success\":true}"));
            // A successful submit closes the inspector and removes its wrapper.
            Assert.True(WaitFor(() => ActiveInspector == null));
            Assert.False(f.Host.AddIn.InspectorWrappers.ContainsKey(inspector));

            f.Send("open Guests");
            EBRibbon reopened = OpenRibbon();
            Assert.True((bool)Call(reopened, "IsPreregGuests"));
            // GetEventInfo(true) builds the event in its deleted form. Saving it leaves one row
            // for the appointment that is not current.
            BDCalendarEvents deleted = (BDCalendarEvents)f.Ui(() => Call(reopened, "GetEventInfo", true));
            DABoard.CurrentObject.SaveCalendarEvents(deleted);
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT count(*) FROM calendarevents WHERE globalappointmentid = ? AND NOT currentvalue", globalID)));
            f.Send("close");
        }

        [Fact]
        public void Job7_QuitSavesTheSettingsLogsOutAndRemovesTheTrayIcon()
        {
            // Set one second early so a coarse file time stamp is not taken as older than the
            // quit.
            DateTime before = DateTime.UtcNow.AddSeconds(-1);
            // Sending quit through the fixture also keeps Dispose from sending it again.
            Assert.Equal("bye", f.Send("quit"));
            Assert.False(EIOBoardData.IsLoggedIn());
            Assert.Null(Call(typeof(NotifyIconForm), "form"));
            Assert.True(File.GetLastWriteTimeUtc(DASettings.DefaultFileName) >= before);
        }
    }
}
