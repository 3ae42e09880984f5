/*
 * Runs the appointment synchronisation worker against a TestAddin's in-memory Outlook and the real
 * database. The tests check the future-status rows it writes, Outlook item lookup, the restriction
 * query and mail sending. Each test instance inserts its own contact, logs the shared DABoard into
 * it and installs a fresh TestAddin as EIOBoardData.Actions; Dispose logs out, restores the
 * previous Actions and deletes the contact. Appointments are made through Add, and Run starts a
 * SyncAppointments worker with ribbon choices and blocks until it completes.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Threading;
using DAEIOBoard;
using EIOBoardLibrary.Sync;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace EIOBoardLibrary.Tests
{
    /// <summary>
    /// EIOBoardLibrary.Sync through the in-memory Outlook and the real database, as a new user.
    /// </summary>
    public class SyncTests : IDisposable
    {
        /// <summary>
        /// The EIOBOARD_ODBC environment variable overrides the local default.
        /// </summary>
        private static readonly string ConnectionString = Environment.GetEnvironmentVariable("EIOBOARD_ODBC")
            ?? "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=eioboard;Uid=eioboard;Pwd=eioboard;";
        private readonly string userName = Guid.NewGuid().ToString("N");
        private readonly TestAddin addin = new TestAddin();   // an Outlook of its own for each test
        /// <summary>
        /// Field initialisers run before the constructor body, so this captures the Actions in
        /// place before the constructor swaps in the test add-in.
        /// </summary>
        private readonly IEIOBoardOutlookAddin previous = EIOBoardData.Actions;
        private readonly MAPIFolder calendar;
        /// <summary>
        /// The shared DABoard instance; logging it in here changes the user for all of
        /// EIOBoardData.
        /// </summary>
        private readonly DABoard db = DABoard.CurrentObject;
        /// <summary>
        /// Midnight tomorrow; every appointment is placed from here on.
        /// </summary>
        private readonly DateTime day = DateTime.Today.AddDays(1);

        public SyncTests()
        {
            // Execute binds the user name to both placeholders, so the contact's name equals its
            // user name.
            Execute("INSERT INTO contacts (username, password, name) VALUES (?, 'pw', ?)", userName);
            db.Connect(ConnectionString);
            Assert.True(db.Login(userName, "pw"));
            EIOBoardData.Actions = addin;
            calendar = addin.OutlookApplication.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
        }

        public void Dispose()
        {
            // Logs out before deleting the contact the session belongs to.
            db.LogOut();
            EIOBoardData.Actions = previous;
            Execute("DELETE FROM contacts WHERE username = ?", userName);
        }

        private void Execute(string sql, string value)
        {
            using (OdbcConnection con = new OdbcConnection(ConnectionString))
            using (OdbcCommand cmd = new OdbcCommand(sql, con))
            {
                // Adds one parameter per '?' in the text, each with the same value, since ODBC
                // placeholders are positional.
                for (int i = sql.Count(ch => ch == '?'); i > 0; i--)
                    cmd.Parameters.Add(new OdbcParameter { Value = value });
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// With weeks above zero the recurrence pattern gets that many occurrences; the weekly test
        /// expects them seven days apart.
        /// </summary>
        private AppointmentItem Add(string subject, DateTime start, DateTime end, int weeks = 0)
        {
            AppointmentItem app = (AppointmentItem)addin.OutlookApplication.CreateItem(OlItemType.olAppointmentItem);
            app.Subject = subject;
            app.Start = start;
            app.End = end;
            if (weeks > 0)
                app.GetRecurrencePattern().Occurrences = weeks;
            // Saving gives the item its EntryID and puts it in the calendar folder.
            app.Save();
            return app;
        }

        private void Run(SyncAppointments sync, bool isSync, bool isAutoReturn = false, int status = -1)
        {
            // A status below zero means Out; the return status is always In.
            sync.RibbonData = new EbRibbonData { IsSync = isSync, IsAutoReturn = isAutoReturn, Status = status < 0 ? db.OutStatusSys : status, ReturnStatus = db.InStatusSys };
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // Records the worker's error before releasing the wait, so the test thread reads it
            // after WaitOne.
            sync.RunWorkerCompleted += (s, e) => { error = e.Error; done.Set(); };
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);   // completion on the thread pool
            sync.RunWorkerAsync(SyncEngineWorkerMode.Full);
            // Restored right after the start, since BackgroundWorker captures the context only
            // inside RunWorkerAsync.
            SynchronizationContext.SetSynchronizationContext(context);
            // Waits at most 30 seconds; an exception raised inside the worker fails the test here
            // instead of being lost.
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)), "sync did not finish");
            Assert.Null(error);
        }

        private static string Key(string entryID, DateTime start)
        {
            // Key of one occurrence: the series EntryID followed by the year-to-minute value of
            // the offset start, the form the sync stores as ExternalID.
            return entryID + EIOBoardData.ToSystemTimeValue(EIOBoardData.DABoard.DateOffset(start)).ToString();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SingleAppointment_SavesOneRowOfItsEntryID_OverwrittenOnResync(bool autoReturn)
        {
            AppointmentItem app = Add("single", day.AddHours(10), day.AddHours(11));
            // Pass 0 writes Out and pass 1 writes In for the same appointment, so the asserts show
            // the second run replacing the row instead of adding one.
            for (int pass = 0; pass < 2; pass++)
            {
                // as MainRibbon.AppointmentMonitorHandler: a single appointment goes in AppointmentList
                SyncAppointments sync = new SyncAppointments(SyncEngineMode.EnforceApply, day, day.AddDays(2).AddSeconds(-1), app.EntryID);
                sync.AppointmentList.BinaryAdd(app.EntryID, new MapAppointmentItem(app));
                Run(sync, true, autoReturn, pass == 0 ? db.OutStatusSys : db.InStatusSys);
            }

            // Looked up by the plain EntryID, since a single appointment has no occurrence suffix.
            DataTable rows = db.CheckFutureStatus(app.EntryID).Tables[0];
            Assert.Single(rows.Rows);
            DataRow row = rows.Rows[0];
            Assert.Equal(day.AddHours(10), (DateTime)row["StartDate"]);
            Assert.Equal(day.AddHours(11), (DateTime)row["EndDate"]);
            // The second pass's In has replaced the first pass's Out.
            Assert.Equal(db.InStatusSys, Convert.ToInt32(row["StatusSys"]));
            Assert.Equal(autoReturn, (bool)row["AutoReturnStatus"]);
            Assert.Equal(db.InStatusSys, Convert.ToInt32(row["ReturnStatusSys"]));
            Assert.Same(app, SyncOutlook.GetItem<AppointmentItem>(app.EntryID, calendar));
            // An EntryID matching no item yields null rather than an exception.
            Assert.Null(SyncOutlook.GetItem<AppointmentItem>(app.EntryID + "0", calendar));
        }

        [Fact]
        public void WeeklyAppointment_OneRowPerOccurrenceInRange_RemovedWhenNotSynced()
        {
            // Five occurrences from tomorrow 09:00 to 09:30, plus an unrelated noon appointment
            // whose EntryID the series sync must not pick up.
            AppointmentItem app = Add("weekly", day.AddHours(9), day.AddHours(9.5), 5);
            Add("other", day.AddHours(12), day.AddHours(13));
            DateTime end = day.AddDays(15).AddSeconds(-1);   // the occurrences of day, +7 and +14
            string[] keys = Enumerable.Range(0, 3).Select(i => Key(app.EntryID, day.AddDays(7 * i).AddHours(9))).ToArray();

            // one occurrence, as MainRibbon does for an opened occurrence
            Run(new SyncAppointments(SyncEngineMode.EnforceApply, day.AddDays(7).AddHours(9), end, keys[1]), true);
            // Only the chosen occurrence is written, under its own key.
            Assert.Single(db.GetFutureStatuses(db.CurrentUser.ContactSys, day, end, "%").Tables[0].Rows);
            Assert.NotNull(db.CheckFutureStatus(keys[1]));

            // the whole series
            Run(new SyncAppointments(SyncEngineMode.EnforceApply, day, end, app.EntryID), true);
            DataTable rows = db.GetFutureStatuses(db.CurrentUser.ContactSys, day, day.AddDays(60), "%").Tables[0];
            // The three in-range occurrences have rows, in start order; the fourth and fifth fall
            // after end.
            Assert.Equal(keys, rows.Rows.Cast<DataRow>().Select(r => (string)r["ExternalID"]).ToArray());
            // The last row ends at 09:30 on day+14, that occurrence's own end.
            Assert.Equal(day.AddDays(14).AddHours(9.5), (DateTime)rows.Rows[2]["EndDate"]);
            Assert.Equal(keys, SyncController.ISync.GetAppointments(app.EntryID, day, end, true).Select(i => i.Key).ToArray());

            // Syncing the series with IsSync false removes its rows; GetFutureStatuses then
            // returns null, not an empty set.
            Run(new SyncAppointments(SyncEngineMode.EnforceApply, day, end, app.EntryID), false);
            Assert.Null(db.GetFutureStatuses(db.CurrentUser.ContactSys, day, day.AddDays(60), "%"));
        }

        [Fact]
        public void FormQuery_RestrictReturnsOnlyItemsOverlappingTheRange()
        {
            // Dates print as month/day/year on a 12-hour clock; Start is compared to the range end
            // and End to the range start, which selects every item overlapping the range.
            Assert.Equal("[Start] <= '03/06/2024 09:05 PM' AND [End] >= '03/05/2024 02:30 AM'",
                SyncOutlook.FormQuery(new DateTime(2024, 3, 5, 2, 30, 0), new DateTime(2024, 3, 6, 21, 5, 0)));

            DateTime from = day.AddHours(10), to = day.AddHours(12);
            // With the range 10:00 to 12:00, "before" ends at 09:59 and "after" starts at 12:01,
            // so each fails one condition, while "overlapping" from 09:30 to 10:30 passes both.
            Add("before", from.AddHours(-1), from.AddMinutes(-1));
            Add("inside", from.AddMinutes(30), from.AddMinutes(90));
            Add("overlapping", from.AddMinutes(-30), from.AddMinutes(30));
            Add("after", to.AddMinutes(1), to.AddHours(1));
            Items items = calendar.Items.Restrict(SyncOutlook.FormQuery(from, to));
            Assert.Equal(new[] { "inside", "overlapping" }, items.Cast<AppointmentItem>().Select(a => a.Subject).OrderBy(s => s).ToArray());
        }

        [Fact]
        public void SendEmail_SendsAMailWithTheFile()
        {
            // An empty temporary file serves as the attachment; the test's own sent-mail folder
            // must hold exactly this one mail.
            string file = Path.GetTempFileName();
            SyncController.ISync.SendEmail("a@localhost", "log", "body", file);
            MailItem mail = addin.OutlookApplication.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items.Cast<MailItem>().Single();
            File.Delete(file);
            Assert.Equal(new[] { "a@localhost", "log", "body" }, new[] { mail.To, mail.Subject, mail.Body });
            Assert.Equal(1, mail.Attachments.Count);
        }
    }
}
