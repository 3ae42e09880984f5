/*
 * Data access for the in/out board over ODBC, shared through the static CurrentObject. Connect
 * must run first: it stores the connection string that the query helpers at the bottom use, and it
 * looks up the In and Out status ids. Login then sets CurrentUser, and most methods read
 * CurrentUser.ContactSys, so they need a successful Login first. Every query goes through Fill,
 * Scalar or Execute, which build a fresh command and connection per call and dispose both when
 * done.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Threading.Tasks;
using DAEIOBoard.BasicData;
using HelperLibrary;

namespace DAEIOBoard
{
    public enum SecurityObject
    {
        Board
    }

    /// <summary>
    /// The board's data in PostgreSQL over ODBC. Every call opens its own connection, so calls
    /// from other threads (RemoveFutureStatusAsync, the manager thread) need no locking.
    /// </summary>
    public class DABoard
    {
        /// <summary>
        /// Shared SELECT for the future-status queries. The quoted aliases give the DataTable
        /// PascalCase column names, because PostgreSQL folds unquoted names to lower case. Callers
        /// append their WHERE clause, hence the trailing space.
        /// </summary>
        private const string FutureStatusColumns = "SELECT futurestatussys AS \"FutureStatusSys\", contactsys AS \"ContactSys\", externalid AS \"ExternalID\", "
            + "startdate AS \"StartDate\", enddate AS \"EndDate\", statussys AS \"StatusSys\", autoreturnstatus AS \"AutoReturnStatus\", "
            + "returnstatussys AS \"ReturnStatusSys\" FROM futurestatuses ";

        /// <summary>
        /// Null until Connect runs; IsConnected tests this field.
        /// </summary>
        private string connectionString;

        public static DABoard CurrentObject { get; } = new DABoard();

        public BDContact CurrentUser { get; private set; }

        public bool IsLoggedIn
        {
            get { return CurrentUser != null; }
        }

        public int InStatusSys { get; private set; }

        public int OutStatusSys { get; private set; }

        internal bool IsConnected
        {
            get { return connectionString != null; }
        }

        /// <summary>
        /// Only the two lookups below open a connection, so a bad connection string fails here
        /// rather than when it is stored.
        /// </summary>
        public void Connect(string odbcConnectionString)
        {
            // psqlodbc hands booleans over as '0'/'1' strings unless told otherwise.
            connectionString = odbcConnectionString.TrimEnd(';') + ";BoolsAsChar=0;";
            // ORDER BY sortorder with LIMIT 1 picks the first flagged status. If no status is
            // flagged, ExecuteScalar returns null and ToInt turns it into 0.
            InStatusSys = ToInt(Scalar("SELECT statussys FROM statuses WHERE isin ORDER BY sortorder LIMIT 1"));
            OutStatusSys = ToInt(Scalar("SELECT statussys FROM statuses WHERE isout ORDER BY sortorder LIMIT 1"));
        }

        public bool Login(string userName, string password)
        {
            // Cleared first, so a failed match or an exception leaves nobody logged in rather than
            // the previous user.
            CurrentUser = null;
            DataTable table = Fill("SELECT contactsys, username, name FROM contacts WHERE username = ? AND password = ?", userName, password).Tables[0];
            if (table.Rows.Count == 0)
                return false;
            // When several rows match, only the first is used.
            DataRow row = table.Rows[0];
            // Columns are read by their position in the SELECT. A NULL username or name throws on
            // the string cast, so Login throws instead of returning false.
            CurrentUser = new BDContact { ContactSys = (int)row[0], UserName = (string)row[1], Name = (string)row[2] };
            return true;
        }

        public void LogOut()
        {
            CurrentUser = null;
        }

        public void CheckSecurityObject(SecurityObject obj)
        {
            // Throws PException when nobody is logged in or boardaccess is false, e.g. "You have
            // no access to the Board.". A NULL boardaccess or a missing contact row makes the bool
            // cast throw instead.
            if (CurrentUser == null || !(bool)Scalar("SELECT boardaccess FROM contacts WHERE contactsys = ?", CurrentUser.ContactSys))
                throw new PException("You have no access to the " + obj + ".");
        }

        public int GetStatus()
        {
            // A contact with no status (NULL) gives 0 through ToInt.
            return ToInt(Scalar("SELECT statussys FROM contacts WHERE contactsys = ?", CurrentUser.ContactSys));
        }

        public void SetStatus(int statusSys)
        {
            // statussince is restamped on every call, even when the status is unchanged, so a
            // forced set with the same status restarts its since-time.
            Execute("UPDATE contacts SET statussys = ?, statussince = now() WHERE contactsys = ?", statusSys, CurrentUser.ContactSys);
        }

        public DataTable GetBoard()
        {
            // The LEFT JOIN keeps contacts with no or unknown status. Their Status and ColorCode
            // come back as DBNull, and BoardUC shows those rows in its default back colour.
            return Fill("SELECT c.contactsys AS \"ContactSys\", c.name AS \"Name\", c.statussys AS \"StatusSys\", s.status AS \"Status\", "
                + "s.colorcode AS \"ColorCode\", c.statussince AS \"StatusSince\" FROM contacts c LEFT JOIN statuses s ON s.statussys = c.statussys "
                + "ORDER BY c.name").Tables[0];
        }

        public DataSet CheckFutureStatus(string externalID)
        {
            // Returns the current user's rows with this external id, earliest first, or null
            // instead of an empty set.
            return NullWhenEmpty(Fill(FutureStatusColumns + "WHERE contactsys = ? AND externalid = ? ORDER BY startdate", CurrentUser.ContactSys, externalID));
        }

        public DataSet GetFutureStatuses(int contactSys, DateTime from, DateTime to, string externalIdPattern)
        {
            // BETWEEN includes both ends. externalIdPattern is a SQL LIKE pattern, so "%" matches
            // every id.
            return NullWhenEmpty(Fill(FutureStatusColumns + "WHERE contactsys = ? AND startdate BETWEEN ? AND ? AND externalid LIKE ? ORDER BY startdate",
                contactSys, from, to, externalIdPattern));
        }

        public void SaveFutureStatus(string externalID, DateTime startDate, DateTime endDate, int statusSys, bool autoReturnStatus, int returnStatusSys)
        {
            int contactSys = CurrentUser.ContactSys;
            // The delete before the insert leaves one row per user and external id. Each statement
            // opens its own connection, and no transaction spans the two.
            Execute("DELETE FROM futurestatuses WHERE contactsys = ? AND externalid = ?", contactSys, externalID);
            Execute("INSERT INTO futurestatuses (contactsys, externalid, startdate, enddate, statussys, autoreturnstatus, returnstatussys) VALUES (?, ?, ?, ?, ?, ?, ?)",
                contactSys, externalID, startDate, endDate, statusSys, autoReturnStatus, returnStatusSys);
        }

        public int RemoveFutureStatus(string externalIdPattern)
        {
            // Returns the number of rows deleted.
            return RemoveFutureStatus(CurrentUser.ContactSys, externalIdPattern);
        }

        public Task RemoveFutureStatusAsync(string externalIdPattern)
        {
            // ContactSys is read on the calling thread before the task starts, so a later LogOut
            // does not change whose rows are deleted. Exceptions surface through the returned
            // Task.
            int contactSys = CurrentUser.ContactSys;
            return Task.Run(() => RemoveFutureStatus(contactSys, externalIdPattern));
        }

        private int RemoveFutureStatus(int contactSys, string externalIdPattern)
        {
            // With LIKE, "%" removes all of the user's future statuses and "_" matches any one
            // character.
            return Execute("DELETE FROM futurestatuses WHERE contactsys = ? AND externalid LIKE ?", contactSys, externalIdPattern);
        }

        public DateTime DateOffset(DateTime value)
        {
            // The server's current UTC offset in seconds, e.g. 3600 for UTC+1.
            double serverSeconds = Convert.ToDouble(Scalar("SELECT EXTRACT(TIMEZONE FROM now())"));
            TimeSpan localOffset = value.Kind == DateTimeKind.Utc ? TimeSpan.Zero : TimeZoneInfo.Local.GetUtcOffset(value);
            // UTC-kind values are taken as UTC. Other values are brought to UTC with the local
            // offset for their date, then shifted to the server's zone. Example: 12:00 local at
            // UTC+2 with the server at UTC+1 gives 12:00 - 2h + 1h = 11:00, marked Unspecified.
            return DateTime.SpecifyKind(value - localOffset + TimeSpan.FromSeconds(serverSeconds), DateTimeKind.Unspecified);
        }

        public DataSet GetCalendarEvent(string globalAppointmentID)
        {
            // Not passed through NullWhenEmpty, so an unknown id gives a set with an empty table,
            // not null.
            return Fill("SELECT calendareventsys AS \"CalendarEventSys\", visitorgroupsys AS \"VisitorGroupSys\", globalappointmentid AS \"GlobalAppointmentID\", "
                + "entryid AS \"EntryID\", subject AS \"Subject\", location AS \"Location\", startutc AS \"StartUTC\", endutc AS \"EndUTC\", "
                + "currentvalue AS \"CurrentValue\", duration AS \"Duration\", alldayevent AS \"AllDayEvent\", isrecurring AS \"IsRecurring\", "
                + "recurrencestate AS \"RecurrenceState\", recurrencetype AS \"RecurrenceType\", noofrecurrences AS \"NoOfRecurrences\", "
                + "resources AS \"Resources\", requiredattendees AS \"RequiredAttendees\", optionalattendees AS \"OptionalAttendees\", "
                + "calendarid AS \"CalendarID\", calendarname AS \"CalendarName\" FROM calendarevents WHERE globalappointmentid = ?", globalAppointmentID);
        }

        public int? SaveCalendarEvents(BDCalendarEvents calEvent)
        {
            // ON CONFLICT needs a unique constraint on globalappointmentid. RETURNING yields the
            // row's id both after an insert and after an update.
            object sys = Scalar("INSERT INTO calendarevents (globalappointmentid, entryid, subject, location, startutc, endutc, currentvalue, duration, "
                + "alldayevent, isrecurring, recurrencestate, recurrencetype, noofrecurrences, resources, requiredattendees, optionalattendees, calendarid, calendarname) "
                + "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?) ON CONFLICT (globalappointmentid) DO UPDATE SET entryid = EXCLUDED.entryid, "
                + "subject = EXCLUDED.subject, location = EXCLUDED.location, startutc = EXCLUDED.startutc, endutc = EXCLUDED.endutc, "
                + "currentvalue = EXCLUDED.currentvalue, duration = EXCLUDED.duration, alldayevent = EXCLUDED.alldayevent, isrecurring = EXCLUDED.isrecurring, "
                + "recurrencestate = EXCLUDED.recurrencestate, recurrencetype = EXCLUDED.recurrencetype, noofrecurrences = EXCLUDED.noofrecurrences, "
                + "resources = EXCLUDED.resources, requiredattendees = EXCLUDED.requiredattendees, optionalattendees = EXCLUDED.optionalattendees, "
                + "calendarid = EXCLUDED.calendarid, calendarname = EXCLUDED.calendarname RETURNING calendareventsys",
                calEvent.GlobalAppointmentID, calEvent.EntryID, calEvent.Subject, calEvent.Location, calEvent.StartUTC, calEvent.EndUTC, calEvent.CurrentValue,
                calEvent.Duration, calEvent.AllDayEvent, calEvent.IsRecurring, calEvent.RecurrenceState, calEvent.RecurrenceType, calEvent.NoOfRecurrences,
                calEvent.Resources, calEvent.RequiredAttendees, calEvent.OptionalAttendees, calEvent.CalendarID, calEvent.CalendarName);
            // Null only when no value comes back.
            return sys is DBNull || sys == null ? (int?)null : Convert.ToInt32(sys);
        }

        #region ODBC

        private static DataSet NullWhenEmpty(DataSet ds)
        {
            // Expects the query to produce at least one table. A set whose first table is empty
            // becomes null, so callers test for null rather than for Rows.Count.
            return ds.Tables[0].Rows.Count == 0 ? null : ds;
        }

        private static int ToInt(object value)
        {
            // A missing row (null) and SQL NULL (DBNull) both map to 0.
            return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
        }

        private OdbcCommand Command(string sql, object[] args)
        {
            // The command carries its own connection, and callers dispose it through
            // cmd.Connection.
            OdbcCommand cmd = new OdbcCommand(sql, new OdbcConnection(connectionString));
            foreach (object arg in args)
                cmd.Parameters.Add(new OdbcParameter { Value = arg ?? DBNull.Value });
            return cmd;
        }

        internal DataSet Fill(string sql, params object[] args)
        {
            using (OdbcCommand cmd = Command(sql, args))
            using (cmd.Connection)
            using (OdbcDataAdapter adapter = new OdbcDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                // The adapter opens the closed connection itself and closes it again, so no Open
                // call is needed here.
                adapter.Fill(ds);
                return ds;
            }
        }

        internal object Scalar(string sql, params object[] args)
        {
            using (OdbcCommand cmd = Command(sql, args))
            using (cmd.Connection)
            {
                cmd.Connection.Open();
                // Returns the first column of the first row, or null when there are no rows.
                return cmd.ExecuteScalar();
            }
        }

        private int Execute(string sql, params object[] args)
        {
            using (OdbcCommand cmd = Command(sql, args))
            using (cmd.Connection)
            {
                cmd.Connection.Open();
                // Returns the number of affected rows.
                return cmd.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
