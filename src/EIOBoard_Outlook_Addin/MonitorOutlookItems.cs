/*
 * Watches one default Outlook folder and keeps a cache of the entry IDs of its TOutlookItem items,
 * raising ItemAdded, ItemChanged and ItemsRemoved. Init must run first: it resolves the folder,
 * attaches the COM event handlers and fills the cache through Load. Add and change notifications
 * are each handed to a new background STA thread that owns the item and releases it. Outlook's
 * remove notification carries no item, so removals are found by rescanning every cached ID against
 * the store. syncRoot guards the flags that keep at most one rescan thread alive, and the cache
 * list itself is the lock for rescans and adds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Diagnostics;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Core;
using HelperLibrary;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using EIOBoardLibrary;
using EIOBoardLibrary.Sync;
using AppointmentItem = Microsoft.Office.Interop.Outlook.AppointmentItem;
using TaskItem = Microsoft.Office.Interop.Outlook.TaskItem;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using NoteItem = Microsoft.Office.Interop.Outlook.NoteItem;
using ContactItem = Microsoft.Office.Interop.Outlook.ContactItem;
using static HelperLibrary.AdvMessageBox;
using static EIOBoardLibrary.AdvMessageBoxExt;
using System.Security.AccessControl;

namespace EIOBoard_Outlook_Addin
{
    /// <summary>
    /// TOutlookItem is unconstrained, but GetEntryID and IsDeleted accept only the five Outlook
    /// interop item types they test for and throw PException for anything else.
    /// </summary>
    public class MonitorOutlookItems<TOutlookItem>
    {

        #region ---------------------------------- Events
        public event EventHandler<EventArgs<TOutlookItem>> ItemAdded;
        public event EventHandler<EventArgs<TOutlookItem>> ItemChanged;
        /// <summary>
        /// Carries the entry IDs found missing or moved to Deleted Items, sorted, and is raised on
        /// the rescan thread.
        /// </summary>
        public event EventHandler<EventArgs<ArrayList<string>>> ItemsRemoved;
        #endregion

        #region ---------------------------------- Private Fields
        private Outlook.OlDefaultFolders folder;
        private Outlook.Items olItems;
        private Outlook.MAPIFolder mapiFolder;
        private string storeID;
        #endregion

        /// <summary>
        /// Only records the folder; no COM objects are touched until Init.
        /// </summary>
        public MonitorOutlookItems(Outlook.OlDefaultFolders folder)
        {
            this.folder = folder;
        }

        public void Init()
        {
            Outlook.NameSpace ns = EIOBoardData.Actions.OutlookApplication.GetNamespace("MAPI");
            mapiFolder = ns.GetDefaultFolder(folder);
            // The handlers are attached to this Items object, so it is kept in a field for the
            // monitor's lifetime.
            olItems = mapiFolder.Items;
            storeID = mapiFolder.StoreID;
            // IsDeleted compares each item's parent folder against this ID.
            delEntryID = ns.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDeletedItems).EntryID;
            olItems.ItemAdd += Items_ItemAdd;
            olItems.ItemChange += Items_ItemChange;
            olItems.ItemRemove += Items_ItemRemove;
            Load();
            // Load traces and swallows its own exceptions, so this becomes true even when the
            // cache could not be filled.
            IsInitialized = true;
        }

        ~MonitorOutlookItems()
        {
            try
            {
                cachedEntryID.Clear();
                cachedEntryID = null;
                if (olItems != null)
                {
                    Marshal.ReleaseComObject(olItems);
                    olItems = null;
                }
                if (mapiFolder != null)
                {
                    Marshal.ReleaseComObject(mapiFolder);
                    mapiFolder = null;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Unhandled Exception]:" + AdvMessageBoxExt.PrintExceptionRec(ex));
            }
        }

        string delEntryID;
        /// <summary>
        /// Both flags are read and written only under syncRoot; isWaiting2RemoveAgain records a
        /// removal that arrived while a rescan was already running.
        /// </summary>
        bool isRemoving = false;
        bool isWaiting2RemoveAgain = false;
        /// <summary>
        /// Refills the cache from a restricted view covering 18 months back to 24 months ahead, a
        /// 42-month window. Only items matching TOutlookItem contribute IDs, and every enumerated
        /// COM object is released whether or not it matched.
        /// </summary>
        protected void Load()
        {
            try
            {
                ArrayList<string> OLInPastItemsEntryIDList = new ArrayList<string>();
                object Item = null;
                Outlook.Items olItemsInPast = null;
                //Load Items EntryIDs in Cache
                cachedEntryID.Clear();
                try
                {
                    // A separate Items reference is taken so it can be released in the finally
                    // without detaching the event handlers on olItems.
                    olItemsInPast = mapiFolder.Items;

                    //convert to string
                    string strFilter = SyncOutlook.FormQuery(DateTime.Now.AddMonths(-18), DateTime.Now.AddMonths(24));
                    Trace.WriteLine(string.Format("[MonitorOutlookItems Query]: {0}", strFilter));
                    var olRestrictItems = olItemsInPast.Restrict(strFilter);

                    IEnumerator olItemsEnumerator = olRestrictItems.GetEnumerator();
                    while (olItemsEnumerator.MoveNext())
                    {
                        if (EIOBoardData.IsClosing) break;
                        try
                        {
                            Item = olItemsEnumerator.Current;
                            if (Item != null && Item is TOutlookItem)
                            {
                                OLInPastItemsEntryIDList.Add(SyncOutlook.GetEntryID<TOutlookItem>((TOutlookItem)Item));
                            }
                        }
                        finally
                        {
                            if (Item != null)
                            {
                                Marshal.ReleaseComObject(Item);
                                Item = null;
                            }
                        }
                    }
                }
                finally
                {
                    if (olItemsInPast != null)
                    {
                        Marshal.ReleaseComObject(olItemsInPast);
                        olItemsInPast = null;
                    }
                }

                // The IDs are collected first and only then inserted, so no COM enumeration is in
                // progress while the cache is updated.
                if (OLInPastItemsEntryIDList.Count > 0)
                {
                    foreach (string entryID in OLInPastItemsEntryIDList)
                    {
                        cachedEntryID.BinaryAdd(entryID);
                    }
                    cachedEntryID.RemoveDuplicate();
                }

                Trace.WriteLine(string.Format("[MonitorOutlookItems]: Number of items found= {0}", cachedEntryID.Count));

                //Avoid leaking memory
                //(restrict will create a temporay collection + items ... avoid that!)
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
        }

        /// <summary>
        /// Starts a rescan thread unless one is running; otherwise it only sets the rerun flag.
        /// Example: three removals in quick succession start one thread, and the second and third
        /// both set the same flag, so the thread makes exactly one extra pass covering them.
        /// </summary>
        private void Items_ItemRemove()
        {
            Thread th;
            try
            {
                Monitor.Enter(syncRoot);
                if (isRemoving)
                {
                    isWaiting2RemoveAgain = true;
                    return;
                }

                // BelowNormal priority because a pass calls GetItemFromID once for every cached
                // ID.
                th = new Thread(Internal_ItemRemove) { Name = "MonitorOutlookItems.ItemRemove", IsBackground = true, Priority = ThreadPriority.BelowNormal };
                th.SetApartmentState(ApartmentState.STA);
                isRemoving = true;
                th.Start();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Loops passes until a pass ends with no rerun request. Each pass holds the cache lock
        /// only while scanning and raises ItemsRemoved after releasing it.
        /// </summary>
        private void Internal_ItemRemove()
        {
            ArrayList<string> items = null;
            bool isContinue = true;
            try
            {
                do
                {
                    try
                    {
                        // Items_ItemAdd's threads wait while the cache is scanned by index.
                        lock (cachedEntryID)
                            items = RemoveDeletedItems();
                        // In a do-while, continue jumps to the condition, but the finally still
                        // runs first, so an empty pass still consults the rerun flag.
                        if (items == null || items.Count == 0) continue;
                        if (ItemsRemoved != null) ItemsRemoved(this, EventArgs<ArrayList<string>>.Create(items));
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
                    }
                    finally
                    {
                        // Decided under the lock that Items_ItemRemove takes, so a request that
                        // comes meanwhile either gets another pass or starts a new thread.
                        lock (syncRoot)
                        {
                            if (isWaiting2RemoveAgain)
                            {
                                isWaiting2RemoveAgain = false;
                            }
                            else
                            {
                                isContinue = false;
                                isRemoving = false;
                            }
                        }
                    }
                } while (isContinue);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
        }

        /// <summary>
        /// Every change notification gets its own thread with no throttling; the item object passes
        /// to that thread, which releases it.
        /// </summary>
        private void Items_ItemChange(Object Item)
        {
            Thread th = new Thread(Internal_ItemChange) { Name = "MonitorOutlookItems.ItemChange", IsBackground = true };
            th.SetApartmentState(ApartmentState.STA);
            th.Start(Item);
        }

        /// <summary>
        /// Reading the entry ID first means a COMException from that read, or from an ItemChanged
        /// handler, skips the handlers and triggers a removal rescan.
        /// </summary>
        private void Internal_ItemChange(Object Item)
        {
            try
            {
                if (Item is TOutlookItem)
                {
                    try
                    {
                        string entryID = GetEntryID((TOutlookItem)Item);
                        if (ItemChanged != null) ItemChanged(this, EventArgs<TOutlookItem>.Create((TOutlookItem)Item));
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        Trace.WriteLine("[Handled Exception]: " + AdvMessageBox.PrintExceptionRec(ex));
                        Items_ItemRemove();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
            finally
            {
                if (Item != null)
                {
                    try
                    {
                        // FinalReleaseComObject drops every runtime reference to the item, so
                        // ItemChanged handlers must not keep the item after they return.
                        Marshal.FinalReleaseComObject(Item);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(AdvMessageBoxExt.PrintExceptionRec(ex));
                    }
                    Item = null;
                }
            }
        }

        /// <summary>
        /// The ID goes into the cache under its lock before ItemAdded is raised, so a rescan
        /// running at the same time sees it; added items are cached whatever their dates.
        /// </summary>
        private void Internal_ItemAdd(Object Item)
        {
            try
            {
                if (Item is TOutlookItem)
                {
                    TOutlookItem item = (TOutlookItem)Item;
                    string entryID = GetEntryID(item);
                    lock (cachedEntryID)
                        cachedEntryID.BinaryAdd(entryID);
                    if (ItemAdded != null) ItemAdded(this, EventArgs<TOutlookItem>.Create(item));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
            finally
            {
                if (Item != null)
                {
                    try
                    {
                        Marshal.FinalReleaseComObject(Item);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(AdvMessageBoxExt.PrintExceptionRec(ex));
                    }
                    Item = null;
                }
            }
        }

        private void Items_ItemAdd(Object Item)
        {
            Thread th;
            try
            {
                th = new Thread(Internal_ItemAdd) { Name = "MonitorOutlookItems.ItemAdd", IsBackground = true };
                th.SetApartmentState(ApartmentState.STA);
                th.Start(Item);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
            }
        }

        /// <summary>
        /// Also used as the lock object for all scans and adds of the cache.
        /// </summary>
        ArrayList<string> cachedEntryID = new ArrayList<string>();
        object syncRoot = new object();
        /// <summary>
        /// Walks backwards so RemoveAt(i) never shifts an index still to be visited. Example: cache
        /// [a, b, c] with b deleted: i=2 keeps c, i=1 removes b leaving [a, c], i=0 keeps a; a
        /// forward walk would skip the entry after b. Internal_ItemRemove calls this while holding
        /// the cache lock.
        /// </summary>
        public ArrayList<string> RemoveDeletedItems()
        {
            object outlookItem;
            ArrayList<string> items = new ArrayList<string>();
            Trace.WriteLine(string.Format("[Checking Deleted Items]: Cache count= {0}", cachedEntryID.Count));
            for (int i = cachedEntryID.Count - 1; i >= 0; i--)
            {
                try
                {
                    outlookItem = olItems.Session.GetItemFromID(cachedEntryID[i], storeID);
                    if (outlookItem is TOutlookItem)
                    {
                        TOutlookItem item = (TOutlookItem)outlookItem;

                        // Items moved to Deleted Items still resolve by ID, so the parent folder
                        // check is what catches them.
                        if (IsDeleted(item))
                        {
                            items.Add(cachedEntryID[i]);
                            cachedEntryID.RemoveAt(i);
                        }
                        Marshal.ReleaseComObject(item);
                    }
                    Marshal.FinalReleaseComObject(outlookItem);
                    outlookItem = null;
                }
                catch (COMException comEx) when (comEx.ErrorCode == -2147221233) // the item is no longer found
                {
                    try
                    {
                        items.Add(cachedEntryID[i]);
                        cachedEntryID.RemoveAt(i);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure leaves the item cached for the next check.
                    Trace.WriteLine(AdvMessageBox.PrintExceptionRec(ex));
                }
            }
            // Sorting makes the reported IDs independent of the backward scan order.
            items.Sort();
            Trace.WriteLine(string.Format("[Checking Deleted Items]: Result count= {0}", items.Count));
            return items;
        }

        /// <summary>
        /// A PException for an unrecognized type lands in RemoveDeletedItems' general catch, which
        /// keeps that ID cached.
        /// </summary>
        protected bool IsDeleted(TOutlookItem item)
        {
            if (item == null) throw new NullReferenceException("Invalid item value.");
            if (item is AppointmentItem) return ((Outlook.MAPIFolder)((AppointmentItem)item).Parent).EntryID == delEntryID;
            if (item is TaskItem) return ((Outlook.MAPIFolder)((TaskItem)item).Parent).EntryID == delEntryID;
            if (item is MailItem) return ((Outlook.MAPIFolder)((MailItem)item).Parent).EntryID == delEntryID;
            if (item is NoteItem) return ((Outlook.MAPIFolder)((NoteItem)item).Parent).EntryID == delEntryID;
            if (item is ContactItem) return ((Outlook.MAPIFolder)((ContactItem)item).Parent).EntryID == delEntryID;
            throw new PException(string.Format("Cannot monitor this type '{0}', it is not recognized type.", item.GetType()));
        }

        /// <summary>
        /// Each interop type is cast separately to reach its own EntryID property.
        /// </summary>
        protected string GetEntryID(TOutlookItem item)
        {
            if (item == null) throw new NullReferenceException("Invalid item value.");
            if (item is AppointmentItem) return ((AppointmentItem)item).EntryID;
            if (item is TaskItem) return ((TaskItem)item).EntryID;
            if (item is MailItem) return ((MailItem)item).EntryID;
            if (item is NoteItem) return ((NoteItem)item).EntryID;
            if (item is ContactItem) return ((ContactItem)item).EntryID;
            throw new PException(string.Format("Cannot monitor this type '{0}', it is not recognized type.", item.GetType()));
        }

        public bool IsInitialized
        {
            get { return isInitialized; }
            protected set { isInitialized = value; }
        }
        bool isInitialized;

        /// <summary>
        /// Compares the folder's full item count with the cache count and reports true for any
        /// difference, in either direction.
        /// </summary>
        public bool ItemsDeleted
        {
            get
            {
                if (olItems != null && olItems.Count != cachedEntryID.Count)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
