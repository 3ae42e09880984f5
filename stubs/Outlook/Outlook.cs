// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook), written for this project:
// the interfaces, event interfaces, delegates and enums the add-in uses. Members that clash with an
// event (Application.Quit, Inspector.Close, AppointmentItem.Close) are methods on the object's
// interface; the event is reached through a cast to the *_Event interface, as in Outlook.
// The in-memory Outlook implementing them is in OutlookApplication.cs and OutlookItems.cs.
using System;
using System.Collections;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    #region Enums

    /// <summary>
    /// Only four of Outlook's default folders are declared, with Outlook's values; others, such as
    /// olFolderInbox (6), are missing.
    /// </summary>
    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderOutbox = 4,
        olFolderSentMail = 5,
        olFolderCalendar = 9
    }

    /// <summary>
    /// Only mail and appointment items can be named here; Outlook's other item types are missing.
    /// </summary>
    public enum OlItemType
    {
        olMailItem = 0,
        olAppointmentItem = 1
    }

    public enum OlMailRecipientType
    {
        olOriginator = 0,
        olTo = 1,
        olCC = 2,
        olBCC = 3
    }

    public enum OlRecurrenceState
    {
        olApptNotRecurring = 0,
        olApptMaster = 1,
        olApptOccurrence = 2,
        olApptException = 3
    }

    /// <summary>
    /// Only daily and weekly recurrence are declared; Outlook's monthly and yearly types are
    /// missing.
    /// </summary>
    public enum OlRecurrenceType
    {
        olRecursDaily = 0,
        olRecursWeekly = 1
    }

    /// <summary>
    /// Outlook's third mode, olPromptForSave, is missing.
    /// </summary>
    public enum OlInspectorClose
    {
        olSave = 0,
        olDiscard = 1
    }

    #endregion

    #region Events

    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void ApplicationEvents_11_QuitEventHandler();

    /// <summary>
    /// Only ItemSend and Quit are declared; Outlook's application raises many more events, such as
    /// Startup and NewMailEx.
    /// </summary>
    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_ItemSendEventHandler ItemSend;
        event ApplicationEvents_11_QuitEventHandler Quit;
    }

    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_BeforeDeleteEventHandler(object Item, ref bool Cancel);
    public delegate void ItemEvents_10_ReadEventHandler();
    public delegate void ItemEvents_10_PropertyChangeEventHandler(string Name);
    public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);

    /// <summary>
    /// Only five of Outlook's item events are declared; others, such as Open, Send and Reply, are
    /// not.
    /// </summary>
    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;
        event ItemEvents_10_ReadEventHandler Read;
        event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
        event ItemEvents_10_CloseEventHandler Close;
    }

    public delegate void InspectorEvents_10_CloseEventHandler();

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
    }

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);
    public delegate void ItemsEvents_ItemChangeEventHandler(object Item);
    public delegate void ItemsEvents_ItemRemoveEventHandler();

    public interface ItemsEvents_Event
    {
        event ItemsEvents_ItemAddEventHandler ItemAdd;
        event ItemsEvents_ItemChangeEventHandler ItemChange;
        event ItemsEvents_ItemRemoveEventHandler ItemRemove;
    }

    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);

    public interface InspectorsEvents_Event
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);

    public interface ExplorersEvents_Event
    {
        event ExplorersEvents_NewExplorerEventHandler NewExplorer;
    }

    #endregion

    #region Objects

    public interface Application : ApplicationEvents_11_Event
    {
        string Version { get; }
        NameSpace Session { get; }
        Inspectors Inspectors { get; }
        Explorers Explorers { get; }
        NameSpace GetNamespace(string Type);
        dynamic CreateItem(OlItemType ItemType);
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        new void Quit();
    }

    public interface NameSpace
    {
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        dynamic GetItemFromID(string EntryIDItem, object EntryIDStore = null);
        MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null);
    }

    public interface MAPIFolder
    {
        string EntryID { get; }
        string StoreID { get; }
        string Name { get; }
        Items Items { get; }
    }

    public interface Items : ItemsEvents_Event, IEnumerable
    {
        int Count { get; }
        bool IncludeRecurrences { get; set; }
        NameSpace Session { get; }
        Items Restrict(string Filter);
        void Sort(string Property, object Descending = null);
    }

    public interface AppointmentItem : ItemEvents_10_Event
    {
        string EntryID { get; }
        string GlobalAppointmentID { get; }
        string Subject { get; set; }
        string Location { get; set; }
        string Body { get; set; }
        string BillingInformation { get; set; }
        string Resources { get; set; }
        DateTime Start { get; set; }
        DateTime End { get; set; }
        DateTime StartUTC { get; }
        DateTime EndUTC { get; }
        int Duration { get; }
        bool AllDayEvent { get; set; }
        bool IsRecurring { get; }
        OlRecurrenceState RecurrenceState { get; }
        string RequiredAttendees { get; set; }
        string OptionalAttendees { get; set; }
        Recipients Recipients { get; }
        NameSpace Session { get; }
        dynamic Parent { get; }
        RecurrencePattern GetRecurrencePattern();
        void Save();
        void Delete();
        void Send();
        void Display(object Modal = null);
        new void Close(OlInspectorClose SaveMode);
    }

    public interface MailItem : ItemEvents_10_Event
    {
        string EntryID { get; }
        string To { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        Attachments Attachments { get; }
        dynamic Parent { get; }
        void Send();
    }

    /// <summary>
    /// Empty here, unlike Outlook's MeetingItem, which has members of its own.
    /// </summary>
    public interface MeetingItem
    {
    }

    public interface TaskItem
    {
        string EntryID { get; }
        dynamic Parent { get; }
    }

    public interface NoteItem
    {
        string EntryID { get; }
        dynamic Parent { get; }
    }

    public interface ContactItem
    {
        string EntryID { get; }
        dynamic Parent { get; }
    }

    public interface RecurrencePattern
    {
        OlRecurrenceType RecurrenceType { get; set; }
        int Interval { get; set; }
        /// <summary>Number of occurrences; 0 when the pattern has no end.</summary>
        int Occurrences { get; set; }
        DateTime PatternStartDate { get; }
    }

    public interface Recipients : IEnumerable
    {
        int Count { get; }
        Recipient Add(string Name);
    }

    public interface Recipient
    {
        string Name { get; }
        bool Resolved { get; }
        /// <summary>An OlMailRecipientType value.</summary>
        int Type { get; set; }
    }

    public interface Attachments
    {
        int Count { get; }
        Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
    }

    public interface Attachment
    {
        string FileName { get; }
    }

    public interface Inspector : InspectorEvents_10_Event
    {
        dynamic CurrentItem { get; }
        CommandBars CommandBars { get; }
        new void Close(OlInspectorClose SaveMode);
    }

    public interface Inspectors : InspectorsEvents_Event
    {
        /// <summary>Opens the item in a new inspector.</summary>
        Inspector Add(object Item);
    }

    public interface Explorer
    {
        void Activate();
    }

    public interface Explorers : ExplorersEvents_Event
    {
        /// <summary>
        /// Takes no display mode, unlike Outlook's Explorers.Add, which has an optional second
        /// argument for it.
        /// </summary>
        Explorer Add(object Folder);
    }

    #endregion
}
