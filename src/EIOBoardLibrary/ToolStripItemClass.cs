/*
 * Holds the fixed list of board actions: toggle the in/out status, show the board, and dock or
 * float the board pane. It keeps each action's toolbar button and more-menu item in step with
 * login, current status and pane position. The host attaches its controls from OnInit, which
 * RefreshList raises the first time. Setting a control hooks its Click to PerformClick, which runs
 * the action and then RefreshList, and RefreshList calls Refresh on every item.
 */
using System;
using System.Collections.Generic;
using DAEIOBoard.BasicData;
using DAEIOBoard.DataAccess;
using HelperLibrary;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;

namespace EIOBoardLibrary
{
    /// <summary>
    /// A board action shown on the host's toolbar and in its "more" menu. The host creates the
    /// controls in its OnInit handler; their Click performs the action.
    /// </summary>
    public class ToolStripItemClass
    {
        /// <summary>
        /// A fixed set of three items that GetItem and RefreshList walk in this order; only
        /// MyStatus has children.
        /// </summary>
        public static ArrayList<ToolStripItemClass> Items { get; } = new ArrayList<ToolStripItemClass>
        {
            new ToolStripItemClass(ToolStripItemType.MyStatus, "My Status", true),
            new ToolStripItemClass(ToolStripItemType.ShowBoard, "Show Board", false),
            new ToolStripItemClass(ToolStripItemType.ToggleFloatingPane, "Floating Board", false)
        };

        /// <summary>
        /// Raised once per item, from RefreshList, the first time its controls are needed.
        /// </summary>
        public static event EventHandler<EventArgs<ToolStripItemClass>> OnInit;

        /// <summary>
        /// Raised per item by RefreshList(true) after its controls were refreshed.
        /// </summary>
        public static event EventHandler<EventArgs<ToolStripItemClass>> OnRefresh;

        private readonly string caption;
        private bool initialized;
        private IToolStripControl toolStripButton, toolStripMoreMenuItem;
        /// <summary>
        /// The dock position to return to when un-floating. It starts as Floating, meaning none has
        /// been remembered yet.
        /// </summary>
        private MsoCTPDockPosition lastDockPosition = MsoCTPDockPosition.msoCTPDockPositionFloating;

        private ToolStripItemClass(ToolStripItemType type, string caption, bool hasChildren)
        {
            Type = type;
            this.caption = caption;
            HasChildren = hasChildren;
        }

        public ToolStripItemType Type { get; }
        public bool ShowInToolBar { get { return true; } }
        public bool HasChildren { get; }

        public IToolStripControl ToolStripButton
        {
            get { return toolStripButton; }
            // SetControl moves the Click handler from the old control to the new one, so replacing
            // a control never leaves a stale handler calling PerformClick.
            set { SetControl(ref toolStripButton, value); }
        }

        public IToolStripControl ToolStripMoreMenuItem
        {
            get { return toolStripMoreMenuItem; }
            set { SetControl(ref toolStripMoreMenuItem, value); }
        }

        public static ToolStripItemClass GetItem(ToolStripItemType type)
        {
            foreach (ToolStripItemClass item in Items)
                if (item.Type == type)
                    return item;
            // Returns null when no item has that type.
            return null;
        }

        public void PerformClick()
        {
            PerformClick(true);
        }

        /// <summary>
        /// Performs the item's action; refreshList: refresh every item's controls afterwards.
        /// </summary>
        public void PerformClick(bool refreshList)
        {
            switch (Type)
            {
                case ToolStripItemType.MyStatus:
                    if (EIOBoardData.IsLoggedIn())
                    {
                        int inStatus = EIOBoardData.DABoard.InStatusSys;
                        // Toggles the status: from the in status it goes to out, and from any
                        // other status, out or otherwise, it goes to in.
                        int newStatus = EIOBoardData.ManagerThread.StatusInfo.StatusSys == inStatus ? EIOBoardData.DABoard.OutStatusSys : inStatus;
                        EIOBoardData.SetStatusOrShowForm(this, false, false, newStatus, autoDetectStatusFields: true);
                    }
                    break;

                case ToolStripItemType.ShowBoard:
                    EIOBoardData.Actions.OnEIOBoardButtonClicked(false);
                    break;

                case ToolStripItemType.ToggleFloatingPane:
                    CustomTaskPane pane = EIOBoardData.Actions.BoardPane as CustomTaskPane;
                    if (pane == null)
                        break;
                    // When floating, the pane docks at the remembered position. With none
                    // remembered, it uses the saved setting, or Right if that is Floating too.
                    // When docked, the pane remembers its side and floats. For example, docked
                    // Left, a click floats it and stores Left, and the next click docks it Left
                    // again.
                    if (pane.DockPosition == MsoCTPDockPosition.msoCTPDockPositionFloating)
                    {
                        if (lastDockPosition == MsoCTPDockPosition.msoCTPDockPositionFloating)
                            lastDockPosition = EIOBoardData.DASettings.BoardDockPosition == MsoCTPDockPosition.msoCTPDockPositionFloating ?
                                MsoCTPDockPosition.msoCTPDockPositionRight : EIOBoardData.DASettings.BoardDockPosition;
                        pane.DockPosition = lastDockPosition;
                    }
                    else
                    {
                        lastDockPosition = pane.DockPosition;
                        pane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionFloating;
                    }
                    break;
            }
            if (refreshList)
                RefreshList();
        }

        public static void RefreshList()
        {
            RefreshList(false);
        }

        /// <summary>
        /// Raises OnInit for items not yet initialised, then updates every item's controls;
        /// raiseOnRefresh: raise OnRefresh for each item afterwards.
        /// </summary>
        public static void RefreshList(bool raiseOnRefresh)
        {
            if (EIOBoardData.IsClosing)
                return;
            foreach (ToolStripItemClass item in Items)
            {
                // An item is marked initialised only when a handler exists, so items refreshed
                // before the host subscribes still get OnInit later. The flag is set before
                // raising, so a handler that calls RefreshList does not initialise the same item
                // twice.
                if (!item.initialized && OnInit != null)
                {
                    item.initialized = true;
                    OnInit(null, new EventArgs<ToolStripItemClass>(item));
                }
                item.Refresh();
                if (raiseOnRefresh)
                    OnRefresh?.Invoke(null, new EventArgs<ToolStripItemClass>(item));
            }
        }

        private void Refresh()
        {
            // While logged out, controls are hidden and disabled, and the text stays the caption
            // unless MyStatus finds the current status.
            bool loggedIn = EIOBoardData.IsLoggedIn();
            string text = caption;
            System.Drawing.Image image = null;
            bool isChecked = false, enabled = loggedIn;
            switch (Type)
            {
                case ToolStripItemType.MyStatus:
                    if (loggedIn)
                    {
                        List<BDStatus> list = DAStatus.FilterList();
                        BDStatus status = list == null ? null : list.Find(s => s.StatusSys == EIOBoardData.ManagerThread.StatusInfo.StatusSys);
                        if (status != null)
                        {
                            text = status.Name;
                            image = status.GetImage(false);
                        }
                    }
                    break;

                case ToolStripItemType.ShowBoard:
                    isChecked = loggedIn && EIOBoardData.Actions.IsBoardVisible;
                    break;

                case ToolStripItemType.ToggleFloatingPane:
                    CustomTaskPane pane = EIOBoardData.Actions.BoardPane as CustomTaskPane;
                    enabled = loggedIn && pane != null && EIOBoardData.Actions.IsBoardVisible;
                    // enabled is already false when pane is null, so the && stops before
                    // pane.DockPosition is read.
                    isChecked = enabled && pane.DockPosition == MsoCTPDockPosition.msoCTPDockPositionFloating;
                    break;
            }
            foreach (IToolStripControl control in new[] { toolStripButton, toolStripMoreMenuItem })
            {
                if (control == null)
                    continue;
                control.Text = text;
                control.ToolTip = text;
                // The image is only ever replaced, never cleared, so a control keeps its last
                // image when no status is found.
                if (image != null)
                    control.Image = image;
                control.Checked = isChecked;
                control.Visible = loggedIn;
                control.Enabled = enabled;
            }
        }

        private void SetControl(ref IToolStripControl field, IToolStripControl value)
        {
            if (field != null)
                field.Click -= Control_Click;
            field = value;
            if (field != null)
                field.Click += Control_Click;
        }

        private void Control_Click(object sender, EventArgs e)
        {
            try
            {
                PerformClick();
            }
            catch (Exception ex)
            {
                // Errors from the action are shown to the user rather than thrown back into the
                // host's click event.
                AdvMessageBoxExt.Show(ex, "Workplace Error");
            }
        }
    }
}
