// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook), written for this project:
// the in-memory items (appointments with their recurrence and recipients, mails with attachments)
// of the Outlook in OutlookApplication.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>What appointments and mails share: EntryID, folder, events, Save, Delete, Send, inspector.</summary>
    public abstract class OutlookItem : ItemEvents_10_Event
    {
        internal readonly ApplicationClass app;
        internal MAPIFolderClass folder;
        internal InspectorClass inspector;
        private ItemEvents_10_CloseEventHandler close;

        protected OutlookItem(ApplicationClass app, MAPIFolderClass folder)
        {
            this.app = app;
            this.folder = folder;
        }

        /// <summary>Null until the first Save.</summary>
        public string EntryID { get; protected set; }
        public dynamic Parent => folder;
        public NameSpace Session => app.ns;

        public event ItemEvents_10_WriteEventHandler Write;
        public event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;
        public event ItemEvents_10_ReadEventHandler Read;
        public event ItemEvents_10_PropertyChangeEventHandler PropertyChange;

        event ItemEvents_10_CloseEventHandler ItemEvents_10_Event.Close
        {
            add { close += value; }
            remove { close -= value; }
        }

        /// <summary>Raises Write (Cancel stops it), then ItemAdd on the first save or ItemChange.</summary>
        public void Save()
        {
            SaveItem();
        }

        /// <summary>
        /// Raises BeforeDelete (Cancel stops it), moves the item to Deleted Items (from there it is
        /// deleted for good) and closes its inspector.
        /// </summary>
        public void Delete()
        {
            bool cancel = false;
            BeforeDelete?.Invoke(this, ref cancel);
            if (cancel) return;
            if (EntryID != null)
            {
                MAPIFolderClass deleted = app.ns.Folder(OlDefaultFolders.olFolderDeletedItems);
                if (folder == deleted) folder.Remove(this);
                else MoveTo(deleted);
            }
            inspector?.Close(OlInspectorClose.olDiscard);
        }

        /// <summary>
        /// Raises the application's ItemSend (Cancel stops it), saves the item, moves a mail to Sent
        /// Items and closes the item's inspector.
        /// </summary>
        public void Send()
        {
            // Nothing is transmitted. A mail moves straight to Sent Items and an appointment just
            // stays in its folder, while Outlook queues a mail in the Outbox for delivery.
            if (!app.RaiseItemSend(this) || !SaveItem()) return;
            if (this is MailItemClass) MoveTo(app.ns.Folder(OlDefaultFolders.olFolderSentMail));
            inspector?.Close(OlInspectorClose.olDiscard);
        }

        /// <summary>Opens the item in a new inspector unless it is open already.</summary>
        public void Display(object Modal = null)
        {
            // Modal is ignored, so the call returns at once, whereas Outlook's Display(true)
            // blocks until the window closes.
            if (inspector == null) app.inspectors.Add(this);
        }

        /// <summary>Closes the item's inspector, or saves an item not open for olSave.</summary>
        public void Close(OlInspectorClose SaveMode)
        {
            if (inspector != null) inspector.Close(SaveMode);
            else if (SaveMode == OlInspectorClose.olSave) Save();
        }

        internal void RaiseRead()
        {
            Read?.Invoke();
        }

        internal bool RaiseClose()
        {
            bool cancel = false;
            close?.Invoke(ref cancel);
            return !cancel;
        }

        internal void RaisePropertyChange(string name)
        {
            PropertyChange?.Invoke(name);
        }

        private bool SaveItem()
        {
            bool cancel = false;
            Write?.Invoke(ref cancel);
            if (cancel) return false;
            if (EntryID == null)
            {
                EntryID = app.ns.NewEntryID();
                folder.Add(this);
            }
            else
            {
                folder.Change(this);
            }
            return true;
        }

        private void MoveTo(MAPIFolderClass target)
        {
            folder.Remove(this);
            target.Add(this);
        }
    }

    public class AppointmentItemClass : OutlookItem, AppointmentItem
    {
        private readonly RecipientsClass recipients;
        private RecurrencePatternClass pattern;
        private DateTime start;
        private DateTime end;

        internal AppointmentItemClass(ApplicationClass app, MAPIFolderClass folder)
            : base(app, folder)
        {
            GlobalAppointmentID = Guid.NewGuid().ToString("N").ToUpperInvariant();
            recipients = new RecipientsClass(this);
            DateTime now = DateTime.Now;
            start = now.Date.AddMinutes((Math.Floor(now.TimeOfDay.TotalMinutes / 30) + 1) * 30);
            end = start.AddMinutes(30);
        }

        /// <summary>An occurrence of a recurring item, starting at start.</summary>
        private AppointmentItemClass(AppointmentItemClass master, DateTime start)
            : base(master.app, master.folder)
        {
            EntryID = master.EntryID;
            GlobalAppointmentID = master.GlobalAppointmentID;
            Subject = master.Subject;
            Location = master.Location;
            Body = master.Body;
            BillingInformation = master.BillingInformation;
            Resources = master.Resources;
            AllDayEvent = master.AllDayEvent;
            recipients = master.recipients;
            pattern = master.pattern;
            RecurrenceState = OlRecurrenceState.olApptOccurrence;
            this.start = start;
            end = start + (master.end - master.start);
        }

        public string GlobalAppointmentID { get; }
        public string Subject { get; set; }
        public string Location { get; set; }
        public string Body { get; set; }
        public string BillingInformation { get; set; }
        public string Resources { get; set; }
        public bool AllDayEvent { get; set; }

        /// <summary>Local time; setting it keeps the duration.</summary>
        public DateTime Start
        {
            get { return start; }
            set
            {
                end = value + (end - start);
                start = value;
            }
        }

        public DateTime End
        {
            get { return end; }
            set { end = value; }
        }

        public DateTime StartUTC => DateTime.SpecifyKind(start, DateTimeKind.Local).ToUniversalTime();
        public DateTime EndUTC => DateTime.SpecifyKind(end, DateTimeKind.Local).ToUniversalTime();
        public int Duration => (int)(end - start).TotalMinutes;
        public bool IsRecurring => pattern != null;
        public OlRecurrenceState RecurrenceState { get; private set; }
        public Recipients Recipients => recipients;

        /// <summary>The olTo recipients; setting it replaces them and raises PropertyChange.</summary>
        public string RequiredAttendees
        {
            get { return recipients.Names(OlMailRecipientType.olTo); }
            set
            {
                recipients.Set(OlMailRecipientType.olTo, value);
                RaisePropertyChange("RequiredAttendees");
            }
        }

        /// <summary>The olCC recipients; setting it replaces them and raises PropertyChange.</summary>
        public string OptionalAttendees
        {
            get { return recipients.Names(OlMailRecipientType.olCC); }
            set
            {
                recipients.Set(OlMailRecipientType.olCC, value);
                RaisePropertyChange("OptionalAttendees");
            }
        }

        /// <summary>Makes the item recurring (weekly, no end, until changed) and returns its pattern.</summary>
        public RecurrencePattern GetRecurrencePattern()
        {
            if (pattern == null)
            {
                pattern = new RecurrencePatternClass(this);
                RecurrenceState = OlRecurrenceState.olApptMaster;
            }
            return pattern;
        }

        /// <summary>The end of the last occurrence of a recurring item, else End.</summary>
        internal DateTime LastEnd
        {
            get
            {
                if (pattern == null || RecurrenceState != OlRecurrenceState.olApptMaster) return end;
                if (pattern.Occurrences == 0) return DateTime.MaxValue;
                return end.AddDays((pattern.Occurrences - 1) * pattern.Days);
            }
        }

        /// <summary>The occurrences overlapping [first, last].</summary>
        internal IEnumerable<AppointmentItemClass> Occurrences(DateTime first, DateTime last)
        {
            for (int i = 0; pattern.Occurrences == 0 || i < pattern.Occurrences; i++)
            {
                DateTime s = start.AddDays(i * pattern.Days);
                if (s > last) yield break;
                if (s + (end - start) >= first) yield return new AppointmentItemClass(this, s);
            }
        }
    }

    public class RecurrencePatternClass : RecurrencePattern
    {
        private readonly AppointmentItemClass item;

        internal RecurrencePatternClass(AppointmentItemClass item)
        {
            this.item = item;
        }

        public OlRecurrenceType RecurrenceType { get; set; } = OlRecurrenceType.olRecursWeekly;
        public int Interval { get; set; } = 1;
        public int Occurrences { get; set; }
        public DateTime PatternStartDate => item.Start.Date;

        /// <summary>
        /// Weekly patterns repeat only on the start's weekday, every Interval weeks. Outlook's
        /// DayOfWeekMask, which can pick several days, is not modelled. For example, Interval 2
        /// with olRecursWeekly gives 2 * 7 = 14 days between occurrences.
        /// </summary>
        internal int Days => Interval * (RecurrenceType == OlRecurrenceType.olRecursWeekly ? 7 : 1);
    }

    public class RecipientsClass : Recipients
    {
        private readonly AppointmentItemClass owner;
        private readonly List<RecipientClass> list = new List<RecipientClass>();

        internal RecipientsClass(AppointmentItemClass owner)
        {
            this.owner = owner;
        }

        public int Count => list.Count;

        public IEnumerator GetEnumerator() => list.GetEnumerator();

        /// <summary>Adds a resolved required (olTo) attendee and raises PropertyChange.</summary>
        public Recipient Add(string Name)
        {
            RecipientClass recipient = new RecipientClass(Name, OlMailRecipientType.olTo);
            list.Add(recipient);
            owner.RaisePropertyChange("RequiredAttendees");
            return recipient;
        }

        internal string Names(OlMailRecipientType type)
        {
            return string.Join("; ", list.Where(r => r.Type == (int)type).Select(r => r.Name));
        }

        internal void Set(OlMailRecipientType type, string names)
        {
            list.RemoveAll(r => r.Type == (int)type);
            foreach (string name in (names ?? "").Split(';').Select(n => n.Trim()).Where(n => n.Length > 0))
            {
                list.Add(new RecipientClass(name, type));
            }
        }
    }

    public class RecipientClass : Recipient
    {
        internal RecipientClass(string name, OlMailRecipientType type)
        {
            Name = name;
            Type = (int)type;
        }

        public string Name { get; }
        /// <summary>
        /// Every recipient counts as resolved here. In Outlook, a name added with Recipients.Add
        /// stays unresolved until Resolve or ResolveAll succeeds against the address book.
        /// </summary>
        public bool Resolved => true;
        public int Type { get; set; }
    }

    public class MailItemClass : OutlookItem, MailItem
    {
        internal MailItemClass(ApplicationClass app, MAPIFolderClass folder)
            : base(app, folder)
        {
        }

        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public Attachments Attachments { get; } = new AttachmentsClass();
    }

    public class AttachmentsClass : Attachments
    {
        private readonly List<Attachment> list = new List<Attachment>();

        public int Count => list.Count;

        /// <summary>Attaches the file at path Source.</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            // Only the file name is kept: the file is never read and need not exist, while Outlook
            // copies the file's contents and fails on a missing file. Type, Position and
            // DisplayName are ignored.
            Attachment attachment = new AttachmentClass(Path.GetFileName((string)Source));
            list.Add(attachment);
            return attachment;
        }
    }

    public class AttachmentClass : Attachment
    {
        internal AttachmentClass(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }
}
