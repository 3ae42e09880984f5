using System;
using Microsoft.Office.Interop.Outlook;

namespace EIOBoardLibrary.Sync
{
    /// <summary>
    /// An appointment or one occurrence of it; the times are read when it is made.
    /// </summary>
    public class MapAppointmentItem
    {
        public MapAppointmentItem(AppointmentItem item)
        {
            OccurenceDate = item.Start;
            End = item.End;
        }

        public DateTime OccurenceDate { get; private set; }

        public DateTime End { get; private set; }
    }
}
