/*
 * Plain data holder for one appointment row of the calendarevents table.
 * DABoard.SaveCalendarEvents passes every property as one query parameter, in the same order as
 * they are declared here, which also matches its column list.
 */
using System;

namespace DAEIOBoard.BasicData
{
    /// <summary>
    /// An appointment as the calendarevents table keeps it.
    /// </summary>
    public class BDCalendarEvents
    {
        /// <summary>
        /// Conflict key of the upsert in DABoard.SaveCalendarEvents: saving a second object with
        /// the same value updates the existing row instead of adding a new one.
        /// </summary>
        public string GlobalAppointmentID { get; set; }
        public string EntryID { get; set; }
        public string Subject { get; set; }
        public string Location { get; set; }
        public DateTime StartUTC { get; set; }
        public DateTime EndUTC { get; set; }
        public bool CurrentValue { get; set; }
        public int Duration { get; set; }
        public bool AllDayEvent { get; set; }
        public bool IsRecurring { get; set; }
        public int RecurrenceState { get; set; }
        public int RecurrenceType { get; set; }
        public int NoOfRecurrences { get; set; }
        public string Resources { get; set; }
        public string RequiredAttendees { get; set; }
        public string OptionalAttendees { get; set; }
        public string CalendarID { get; set; }
        public string CalendarName { get; set; }
    }
}
