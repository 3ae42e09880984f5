// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook), written for this project:
// an in-memory Outlook. One store holds the Calendar, Deleted Items, Outbox and Sent Items folders;
// the application keeps its open inspectors and explorers. The host creates it with
// new ApplicationClass(), adds its window with Explorers.Add(folder), opens items with
// item.Display() (or Inspectors.Add(item)), closes them with Inspector.Close(mode), and ends with
// Quit(). The items themselves are in OutlookItems.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    public class ApplicationClass : Application
    {
        internal readonly NameSpaceClass ns;
        internal readonly InspectorsClass inspectors = new InspectorsClass();
        internal readonly ExplorersClass explorers = new ExplorersClass();
        private ApplicationEvents_11_QuitEventHandler quit;

        public ApplicationClass()
        {
            ns = new NameSpaceClass(this);
        }

        public string Version => "16.0.0.0";
        public NameSpace Session => ns;
        public Inspectors Inspectors => inspectors;
        public Explorers Explorers => explorers;

        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

        event ApplicationEvents_11_QuitEventHandler ApplicationEvents_11_Event.Quit
        {
            add { quit += value; }
            remove { quit -= value; }
        }

        public NameSpace GetNamespace(string Type) => ns;

        /// <summary>A new unsaved item: an appointment of the Calendar or a mail of the Outbox.</summary>
        public dynamic CreateItem(OlItemType ItemType)
        {
            if (ItemType == OlItemType.olMailItem)
                return new MailItemClass(this, ns.Folder(OlDefaultFolders.olFolderOutbox));
            return new AppointmentItemClass(this, ns.Folder(OlDefaultFolders.olFolderCalendar));
        }

        public Explorer ActiveExplorer() => explorers.open.LastOrDefault();

        /// <summary>The last opened inspector that is not closed, or null.</summary>
        public Inspector ActiveInspector() => inspectors.open.LastOrDefault();

        public void Quit()
        {
            quit?.Invoke();
        }

        internal bool RaiseItemSend(object item)
        {
            bool cancel = false;
            ItemSend?.Invoke(item, ref cancel);
            return !cancel;
        }
    }

    public class NameSpaceClass : NameSpace
    {
        internal readonly ApplicationClass app;
        internal readonly string storeID = Guid.NewGuid().ToString("N").ToUpperInvariant();
        private readonly Dictionary<OlDefaultFolders, MAPIFolderClass> folders = new Dictionary<OlDefaultFolders, MAPIFolderClass>();
        private long lastID;

        internal NameSpaceClass(ApplicationClass app)
        {
            this.app = app;
            folders[OlDefaultFolders.olFolderCalendar] = new MAPIFolderClass(this, "Calendar");
            folders[OlDefaultFolders.olFolderDeletedItems] = new MAPIFolderClass(this, "Deleted Items");
            folders[OlDefaultFolders.olFolderOutbox] = new MAPIFolderClass(this, "Outbox");
            folders[OlDefaultFolders.olFolderSentMail] = new MAPIFolderClass(this, "Sent Items");
        }

        internal string NewEntryID() => "00000000" + storeID + Interlocked.Increment(ref lastID).ToString("X8");

        internal MAPIFolderClass Folder(OlDefaultFolders folder) => folders[folder];

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => folders[FolderType];

        /// <summary>The saved item of that EntryID in any folder (one store, so EntryIDStore is not needed).</summary>
        public dynamic GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            foreach (MAPIFolderClass folder in folders.Values)
            {
                foreach (OutlookItem item in folder.Snapshot())
                {
                    if (item.EntryID == EntryIDItem) return item;
                }
            }
            throw NotFound();
        }

        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
        {
            return folders.Values.FirstOrDefault(f => f.EntryID == EntryIDFolder) ?? throw NotFound();
        }

        private static COMException NotFound()
        {
            return new COMException("The operation failed. An object could not be found.", unchecked((int)0x8004010F));
        }
    }

    public class MAPIFolderClass : MAPIFolder
    {
        internal readonly NameSpaceClass ns;
        internal ItemsEvents_ItemAddEventHandler itemAdd;
        internal ItemsEvents_ItemChangeEventHandler itemChange;
        internal ItemsEvents_ItemRemoveEventHandler itemRemove;
        private readonly List<OutlookItem> items = new List<OutlookItem>();

        internal MAPIFolderClass(NameSpaceClass ns, string name)
        {
            this.ns = ns;
            Name = name;
            EntryID = ns.NewEntryID();
        }

        public string EntryID { get; }
        public string StoreID => ns.storeID;
        public string Name { get; }

        /// <summary>A new view of the folder's items; the events of every view are the folder's.</summary>
        public Items Items => new ItemsClass(this, null);

        internal List<OutlookItem> Snapshot()
        {
            lock (items) return items.ToList();
        }

        internal void Add(OutlookItem item)
        {
            lock (items) items.Add(item);
            item.folder = this;
            itemAdd?.Invoke(item);
        }

        internal void Remove(OutlookItem item)
        {
            lock (items) items.Remove(item);
            itemRemove?.Invoke();
        }

        internal void Change(OutlookItem item)
        {
            itemChange?.Invoke(item);
        }
    }

    public class ItemsClass : Items
    {
        private readonly MAPIFolderClass folder;
        private readonly List<OutlookItem> restricted;   // null: the folder's current items
        private bool? descending;                         // null: unsorted

        internal ItemsClass(MAPIFolderClass folder, List<OutlookItem> restricted)
        {
            this.folder = folder;
            this.restricted = restricted;
        }

        public int Count => List().Count;
        public bool IncludeRecurrences { get; set; }
        public NameSpace Session => folder.ns;

        public event ItemsEvents_ItemAddEventHandler ItemAdd
        {
            add { folder.itemAdd += value; }
            remove { folder.itemAdd -= value; }
        }

        public event ItemsEvents_ItemChangeEventHandler ItemChange
        {
            add { folder.itemChange += value; }
            remove { folder.itemChange -= value; }
        }

        public event ItemsEvents_ItemRemoveEventHandler ItemRemove
        {
            add { folder.itemRemove += value; }
            remove { folder.itemRemove -= value; }
        }

        public IEnumerator GetEnumerator() => List().GetEnumerator();

        public void Sort(string Property, object Descending = null)
        {
            if (Property != "[Start]") throw new NotSupportedException("Sort by " + Property);
            descending = Descending is bool d && d;
        }

        /// <summary>
        /// The appointments overlapping a range, from a filter
        /// "[Start] &lt;= 'MM/dd/yyyy hh:mm tt' AND [End] &gt;= 'MM/dd/yyyy hh:mm tt'" (range end, then
        /// range start); with IncludeRecurrences a recurring item gives its occurrences instead.
        /// </summary>
        public Items Restrict(string Filter)
        {
            Match m = Regex.Match(Filter, @"^\[Start\] <= '([^']*)' AND \[End\] >= '([^']*)'$");
            DateTime last = ParseDate(m.Groups[1].Value);
            DateTime first = ParseDate(m.Groups[2].Value);
            List<OutlookItem> result = new List<OutlookItem>();
            foreach (AppointmentItemClass item in List().OfType<AppointmentItemClass>())
            {
                if (IncludeRecurrences && item.RecurrenceState == OlRecurrenceState.olApptMaster)
                    result.AddRange(item.Occurrences(first, last));
                else if (item.Start <= last && item.LastEnd >= first)
                    result.Add(item);
            }
            return new ItemsClass(folder, result) { descending = descending };
        }

        private static DateTime ParseDate(string value)
        {
            return DateTime.ParseExact(value, "MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture);
        }

        private List<OutlookItem> List()
        {
            List<OutlookItem> list = restricted ?? folder.Snapshot();
            if (descending == null) return list;
            Func<OutlookItem, DateTime> start = i => (i as AppointmentItemClass)?.Start ?? DateTime.MinValue;
            return (descending.Value ? list.OrderByDescending(start) : list.OrderBy(start)).ToList();
        }
    }

    public class InspectorsClass : Inspectors
    {
        internal readonly List<InspectorClass> open = new List<InspectorClass>();

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        /// <summary>Opens the item in a new inspector: raises NewInspector, then the item's Read.</summary>
        public Inspector Add(object Item)
        {
            OutlookItem item = (OutlookItem)Item;
            InspectorClass inspector = new InspectorClass(this, item);
            item.inspector = inspector;
            open.Add(inspector);
            NewInspector?.Invoke(inspector);
            item.RaiseRead();
            return inspector;
        }
    }

    public class InspectorClass : Inspector
    {
        private readonly InspectorsClass owner;
        private readonly OutlookItem item;
        private InspectorEvents_10_CloseEventHandler close;

        internal InspectorClass(InspectorsClass owner, OutlookItem item)
        {
            this.owner = owner;
            this.item = item;
        }

        public dynamic CurrentItem => item;
        public CommandBars CommandBars { get; } = new CommandBars();

        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close
        {
            add { close += value; }
            remove { close -= value; }
        }

        /// <summary>
        /// Raises the item's Close (Cancel keeps the inspector open), saves the item for olSave,
        /// raises the inspector's Close and removes the inspector.
        /// </summary>
        public void Close(OlInspectorClose SaveMode)
        {
            if (!item.RaiseClose()) return;
            if (SaveMode == OlInspectorClose.olSave) item.Save();
            close?.Invoke();
            item.inspector = null;
            owner.open.Remove(this);
        }
    }

    public class ExplorersClass : Explorers
    {
        internal readonly List<ExplorerClass> open = new List<ExplorerClass>();

        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

        /// <summary>Opens a new explorer (the folder it shows is not kept: nothing reads it).</summary>
        public Explorer Add(object Folder)
        {
            ExplorerClass explorer = new ExplorerClass(this);
            open.Add(explorer);
            NewExplorer?.Invoke(explorer);
            return explorer;
        }
    }

    public class ExplorerClass : Explorer
    {
        private readonly ExplorersClass owner;

        internal ExplorerClass(ExplorersClass owner)
        {
            this.owner = owner;
        }

        /// <summary>Makes this the active explorer.</summary>
        public void Activate()
        {
            owner.open.Remove(this);
            owner.open.Add(this);
        }
    }
}
