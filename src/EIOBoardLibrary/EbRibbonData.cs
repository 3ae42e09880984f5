using System;
using Microsoft.Office.Interop.Outlook;

namespace EIOBoardLibrary
{
    /// <summary>
    /// The "Set My Status" choices of one appointment, kept by the add-in until the appointment is saved.
    /// </summary>
    public class EbRibbonData
    {
        public bool IsSync { get; set; }
        public bool IsAutoReturn { get; set; }
        public int Status { get; set; }
        public int ReturnStatus { get; set; }
        public OlRecurrenceState RecState { get; set; }
        public DateTime Start { get; set; }
        public bool IsPreregGuests { get; set; }
        public bool IsChanged { get; set; } = true;
        public bool IsEventAdd { get; set; }
    }
}
