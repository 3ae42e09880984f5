/*
 * Wraps the Outlook calls the sync code needs: sending a mail and collecting the calendar
 * appointments of a date range. Each call brackets its Outlook work between
 * IncOutlookApplicationRefCount and DecOutlookApplicationRefCount. The decrement sits in finally,
 * so it runs even when Outlook throws. GetAppointments builds the external IDs that
 * SyncAppointments passes to SaveFutureStatus and RemoveFutureStatus.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using HelperLibrary;

namespace EIOBoardLibrary.Sync
{
    public class SyncController
    {
        /// <summary>
        /// The shared instance through which callers such as SyncAppointments reach the controller.
        /// </summary>
        public static SyncController ISync { get; } = new SyncController();

        public void SendEmail(string to, string subject, string body, string fileName)
        {
            try
            {
                EIOBoardData.Actions.IncOutlookApplicationRefCount();
                MailItem mail = (MailItem)EIOBoardData.Actions.OutlookApplication.CreateItem(OlItemType.olMailItem);
                mail.To = to;
                mail.Subject = subject;
                mail.Body = body;
                // An attachment is added only for a non-empty file name; otherwise the mail goes
                // without one.
                if (!string.IsNullOrEmpty(fileName))
                    mail.Attachments.Add(fileName);
                mail.Send();
            }
            finally
            {
                EIOBoardData.Actions.DecOutlookApplicationRefCount();
            }
        }

        /// <summary>
        /// The calendar's appointments and occurrences overlapping [start, end] whose external ID
        /// (EntryID, plus the occurrence's start for an occurrence) starts with id, keyed by that ID.
        /// </summary>
        public MapArrayList<string, MapAppointmentItem> GetAppointments(string id, DateTime start, DateTime end, bool includeRecurrences)
        {
            MapArrayList<string, MapAppointmentItem> result = new MapArrayList<string, MapAppointmentItem>();
            try
            {
                EIOBoardData.Actions.IncOutlookApplicationRefCount();
                MAPIFolder calendar = EIOBoardData.Actions.OutlookApplication.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
                Items items = calendar.Items;
                // Items are sorted by Start before IncludeRecurrences is set, the order Outlook
                // needs to expand recurring series into occurrences. Restrict then filters that
                // expanded set to the range.
                items.Sort("[Start]", false);
                items.IncludeRecurrences = includeRecurrences;
                foreach (object item in items.Restrict(SyncOutlook.FormQuery(start, end)))
                {
                    AppointmentItem app = item as AppointmentItem;
                    if (app == null)
                        continue;
                    string key = app.EntryID;
                    // Occurrences and exceptions share their series' EntryID, so the occurrence
                    // start, passed through DateOffset and ToSystemTimeValue, is appended to make
                    // each key distinct. For example, a weekly meeting yields one key per week in
                    // the range.
                    if (app.RecurrenceState == OlRecurrenceState.olApptOccurrence || app.RecurrenceState == OlRecurrenceState.olApptException)
                        key += EIOBoardData.ToSystemTimeValue(EIOBoardData.DABoard.DateOffset(app.Start)).ToString();
                    // This is an ordinal prefix match. A bare series EntryID keeps the series and
                    // every occurrence of it, and a full occurrence key keeps just that one.
                    if (key.StartsWith(id, StringComparison.Ordinal))
                        result.BinaryAdd(key, new MapAppointmentItem(app));
                }
            }
            finally
            {
                EIOBoardData.Actions.DecOutlookApplicationRefCount();
            }
            return result;
        }
    }
}
