/*
 * Small Outlook helpers: a date filter string for Items.Restrict, the EntryID of an appointment,
 * and a lookup of an item by EntryID that returns null on a COM error instead of throwing.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using HelperLibrary;

namespace EIOBoardLibrary.Sync
{
    public static class SyncOutlook
    {
        /// <summary>
        /// Items.Restrict filter for the items overlapping [from, to].
        /// </summary>
        public static string FormQuery(DateTime from, DateTime to)
        {
            // An item overlaps [from, to] when it starts no later than to and ends no earlier than
            // from, so to fills the first placeholder. The invariant culture keeps the date text
            // fixed.
            return string.Format(CultureInfo.InvariantCulture, "[Start] <= '{0:MM/dd/yyyy hh:mm tt}' AND [End] >= '{1:MM/dd/yyyy hh:mm tt}'", to, from);
        }

        public static string GetEntryID<T>(T item)
        {
            if (item is AppointmentItem)
                return ((AppointmentItem)(object)item).EntryID;
            throw new PException(string.Format("Cannot get the EntryID of type '{0}'.", item?.GetType()));
        }

        public static T GetItem<T>(string entryID, MAPIFolder folder) where T : class
        {
            try
            {
                return EIOBoardData.Actions.OutlookApplication.GetNamespace("MAPI").GetItemFromID(entryID, folder.StoreID) as T;
            }
            catch (COMException)
            {
                return null;
            }
        }
    }
}
