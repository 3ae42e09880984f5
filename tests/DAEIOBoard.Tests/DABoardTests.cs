/*
 * Integration tests of DABoard against a live database over ODBC. xUnit builds a new instance for
 * each test, so the constructor's Connect and Dispose bracket every test. A test inserts its own
 * rows through the Sql helper or through DABoard, and queues a matching DELETE in cleanup. Dispose
 * logs out and then runs those deletes. The assembly attribute turns off parallel runs, so tests
 * never overlap on the shared database or on DABoard.CurrentObject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DAEIOBoard;
using DAEIOBoard.BasicData;
using DAEIOBoard.DataAccess;
using HelperLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DAEIOBoard.Tests
{
    /// <summary>
    /// Against the real database (EIOBOARD_ODBC or the default local one); each test makes its own
    /// rows and deletes them afterwards.
    /// </summary>
    public class DABoardTests : IDisposable
    {
        /// <summary>
        /// Both db and the Sql helper use this string, so tests write and check rows through a
        /// second connection beside DABoard's own.
        /// </summary>
        private static readonly string ConnectionString = Environment.GetEnvironmentVariable("EIOBOARD_ODBC")
            ?? "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=eioboard;Uid=eioboard;Pwd=eioboard;";
        /// <summary>
        /// DELETE statements run by Dispose in the order they were added; each embeds a "test-" +
        /// Guid value, which contains no quote characters.
        /// </summary>
        private readonly List<string> cleanup = new List<string>();
        private readonly DABoard db = DABoard.CurrentObject;

        public DABoardTests()
        {
            db.Connect(ConnectionString);
        }

        public void Dispose()
        {
            // Logout comes before the deletes; if one delete throws, the statements after it are
            // not run.
            db.LogOut();
            foreach (string sql in cleanup)
                Sql(sql);
        }

        /// <summary>
        /// Opens a fresh connection for each call and binds args in order to the "?" markers, since
        /// ODBC parameters are positional. Returns the first column of the first row, or null when
        /// there is none (as with a plain INSERT).
        /// </summary>
        private object Sql(string sql, params object[] args)
        {
            using (OdbcConnection conn = new OdbcConnection(ConnectionString))
            using (OdbcCommand cmd = new OdbcCommand(sql, conn))
            {
                conn.Open();
                foreach (object arg in args)
                    cmd.Parameters.Add(new OdbcParameter { Value = arg });
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>A new contact (password "pw"), logged in.</summary>
        private string NewUser(bool boardAccess = true)
        {
            // The Guid makes the name unique, so rows left over from an earlier run cannot clash.
            string user = "test-" + Guid.NewGuid();
            Sql("INSERT INTO contacts (username, password, name, boardaccess) VALUES (?, 'pw', ?, ?)", user, user, boardAccess);
            // Queued before the login assertion, so the contact is deleted even when Login fails.
            cleanup.Add("DELETE FROM contacts WHERE username = '" + user + "'");
            // Leaves db logged in as this user; a second NewUser in one test switches CurrentUser
            // to the newer contact.
            Assert.True(db.Login(user, "pw"));
            return user;
        }

        [Theory]
        [InlineData("pw", true)]
        [InlineData("wrong", false)]
        public void Login_ChecksUserNameAndPassword(string password, bool expected)
        {
            string user = NewUser();
            // Logs out the user NewUser logged in, so the assertions below reflect this Login call
            // alone; with "wrong" all three expect false or null.
            db.LogOut();
            Assert.Equal(expected, db.Login(user, password));
            Assert.Equal(expected, db.IsLoggedIn);
            Assert.Equal(expected ? user : null, db.CurrentUser?.UserName);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CheckSecurityObject_ThrowsWithoutBoardAccess(bool access)
        {
            NewUser(access);
            // The check passes silently with board access; without it the test requires a
            // PException.
            Exception ex = Record.Exception(() => db.CheckSecurityObject(SecurityObject.Board));
            Assert.Equal(access, ex == null);
            if (!access)
                Assert.IsType<PException>(ex);
        }

        [Fact]
        public void SetStatus_ShowsOnTheBoard()
        {
            NewUser();
            db.SetStatus(db.OutStatusSys);
            Assert.Equal(db.OutStatusSys, db.GetStatus());
            // Single requires exactly one board row for the contact. The expected "Out" and the
            // colour code come from the status rows already in the database.
            DataRow row = db.GetBoard().Rows.Cast<DataRow>().Single(r => (int)r["ContactSys"] == db.CurrentUser.ContactSys);
            Assert.Equal("Out", row["Status"]);
            Assert.Equal(-65536, row["ColorCode"]);
        }

        [Fact]
        public void SaveCalendarEvents_InsertsThenUpdatesTheSameRow()
        {
            string id = "test-" + Guid.NewGuid();
            cleanup.Add("DELETE FROM calendarevents WHERE globalappointmentid = '" + id + "'");
            BDCalendarEvents ev = new BDCalendarEvents { GlobalAppointmentID = id, Subject = "s", RequiredAttendees = "a@x", CurrentValue = true, StartUTC = DateTime.UtcNow };
            // The second save keeps the same GlobalAppointmentID, so it must update the first row
            // and return the same key.
            int? first = db.SaveCalendarEvents(ev);
            ev.RequiredAttendees = "b@x";
            ev.OptionalAttendees = "c@x";
            int? second = db.SaveCalendarEvents(ev);

            Assert.True(first > 0);
            Assert.Equal(first, second);
            DataRow row = db.GetCalendarEvent(id).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(first, (int?)row["CalendarEventSys"]);
            // VisitorGroupSys was never set on ev, so the row stores SQL NULL.
            Assert.Equal(DBNull.Value, row["VisitorGroupSys"]);
            Assert.Equal("b@x", row["RequiredAttendees"]);
            Assert.Equal("c@x", row["OptionalAttendees"]);
            // An unknown id gives a DataSet with an empty table, not null, unlike the
            // future-status reads below.
            Assert.Empty(db.GetCalendarEvent(id + "-none").Tables[0].Rows);
        }

        [Fact]
        public void FutureStatuses_NullWithoutRows_ThenRead()
        {
            NewUser();
            DateTime start = DateTime.Today.AddHours(10);
            // Both reads return null, not an empty DataSet, when no row matches.
            Assert.Null(db.CheckFutureStatus("E1"));
            Assert.Null(db.GetFutureStatuses(db.CurrentUser.ContactSys, DateTime.Today, DateTime.Today.AddDays(1), "E%"));

            db.SaveFutureStatus("E1", start, start.AddHours(1), db.OutStatusSys, true, db.InStatusSys);
            // Same key and start as the call above: the end moves from +1h to +2h on the one
            // existing row, and no second row is added.
            db.SaveFutureStatus("E1", start, start.AddHours(2), db.OutStatusSys, true, db.InStatusSys);

            DataRow row = db.CheckFutureStatus("E1").Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(start.AddHours(2), row["EndDate"]);
            Assert.Equal(true, row["AutoReturnStatus"]);
            Assert.Equal(db.InStatusSys, row["ReturnStatusSys"]);
            Assert.Single(db.GetFutureStatuses(db.CurrentUser.ContactSys, DateTime.Today, DateTime.Today.AddDays(1), "E%").Tables[0].Rows);
            // The pattern "E%" matches, but the window starting tomorrow misses today's row, so
            // the result is null.
            Assert.Null(db.GetFutureStatuses(db.CurrentUser.ContactSys, DateTime.Today.AddDays(1), DateTime.Today.AddDays(2), "E%"));
        }

        [Fact]
        public async Task RemoveFutureStatusAsync_RemovesOnlyTheUsersMatchingRows()
        {
            DateTime start = DateTime.Today;
            NewUser();
            int other = db.CurrentUser.ContactSys;
            // The first contact saves A1; the second contact then saves A1, A2 and B1. The removal
            // runs as the second contact.
            db.SaveFutureStatus("A1", start, start, db.OutStatusSys, false, 0);
            NewUser();
            db.SaveFutureStatus("A1", start, start, db.OutStatusSys, false, 0);
            db.SaveFutureStatus("A2", start, start, db.OutStatusSys, false, 0);
            db.SaveFutureStatus("B1", start, start, db.OutStatusSys, false, 0);

            await db.RemoveFutureStatusAsync("A%");

            Assert.Null(db.CheckFutureStatus("A1"));
            Assert.Null(db.CheckFutureStatus("A2"));
            Assert.NotNull(db.CheckFutureStatus("B1"));
            // Only the current contact's rows matching "A%" are removed: B1 stays, and the first
            // contact's A1 is still found through its ContactSys.
            Assert.NotNull(db.GetFutureStatuses(other, start, start, "A1"));
        }

        [Fact]
        public void FilterList_OrdersBySortOrder()
        {
            string name = "test-" + Guid.NewGuid();
            // Sort order -1000 puts this status first, so the test relies on no existing status
            // sorting lower.
            Sql("INSERT INTO statuses (name, status, colorcode, sortorder) VALUES (?, 'first', 0, -1000)", name);
            cleanup.Add("DELETE FROM statuses WHERE name = '" + name + "'");

            List<BDStatus> list = DAStatus.FilterList();

            Assert.Equal(name, list[0].Name);
            // Equal to its own ascending sort, so the list is in non-decreasing SortOrder.
            Assert.Equal(list.Select(s => s.SortOrder).OrderBy(o => o), list.Select(s => s.SortOrder));
            Assert.Contains(list, s => s.StatusSys == db.InStatusSys && s.Name == "In");
            Assert.Contains(list, s => s.StatusSys == db.OutStatusSys && s.Name == "Out");
        }

        [Fact]
        public void ExecuteMethod_RunsOnTheApartmentAndPassesTheExceptionOn()
        {
            InvalidOperationException thrown = new InvalidOperationException("inner");
            ApartmentState seen = ApartmentState.Unknown;
            // The delegate records the apartment state of the thread it runs on, then throws.
            Exception ex = Record.Exception(() => ExecuteMethod.Run(ApartmentState.STA, (s, e) =>
            {
                seen = Thread.CurrentThread.GetApartmentState();
                throw thrown;
            }, this, new DoWorkEventArgs(null)));

            // Same, not Equal: Run must pass on the very exception object, not a wrapper, and must
            // run the delegate on an STA thread.
            Assert.Same(thrown, ex);
            Assert.Equal(ApartmentState.STA, seen);
        }
    }
}
