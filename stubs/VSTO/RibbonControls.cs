// Stand-in for the VSTO runtime's ribbon controls (Microsoft.Office.Tools.Ribbon) that the
// add-in's designers create. Nothing is drawn: each control keeps its state, and its events are
// raised when the host (RibbonHost) clicks or selects it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Ribbon
{
    /// <summary>
    /// Imitates the VSTO ribbon controls as plain objects: groups, menus and tabs keep their
    /// children in lists that set each child's Parent, and a control's IRibbonControl.Context
    /// follows Parent up to the ribbon and returns the window that RibbonHost opened it in.
    /// </summary>
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        internal RibbonControlEventArgs(IRibbonControl control)
        {
            Control = control;
        }

        /// <summary>
        /// The control clicked or selected.
        /// </summary>
        public IRibbonControl Control { get; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
        internal RibbonUIEventArgs()
        {
        }
    }

    public enum RibbonControlSize
    {
        RibbonControlSizeRegular,
        RibbonControlSizeLarge
    }

    public enum RibbonControlIdType
    {
        Custom,
        Office
    }

    public abstract class RibbonControl : IRibbonControl
    {
        internal RibbonControl()
        {
        }

        public string Label { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public object Tag { get; set; }
        public string ScreenTip { get; set; }

        /// <summary>
        /// The group, menu, tab or ribbon holding the control; null while it is in none.
        /// </summary>
        public object Parent { get; internal set; }

        internal IList OwnerList { get; set; }

        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }

        public void PerformLayout()
        {
        }

        /// <summary>
        /// Takes the control out of the group or menu holding it.
        /// </summary>
        public void Dispose()
        {
            OwnerList?.Remove(this);
        }

        string IRibbonControl.Id
        {
            get { return Name; }
        }

        object IRibbonControl.Context
        {
            get
            {
                object parent = Parent;
                while (parent is RibbonControl control)
                {
                    parent = control.Parent;
                }
                return (parent as RibbonBase)?.Context;
            }
        }

        string IRibbonControl.Tag
        {
            get { return Tag?.ToString(); }
        }
    }

    /// <summary>
    /// A list of controls that sets their Parent as they come and go.
    /// </summary>
    internal sealed class RibbonList<T> : Collection<T> where T : RibbonControl
    {
        private readonly object owner;

        internal RibbonList(object owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.Parent = owner;
            item.OwnerList = this;
        }

        protected override void SetItem(int index, T item)
        {
            Release(this[index]);
            base.SetItem(index, item);
            item.Parent = owner;
            item.OwnerList = this;
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            Release(item);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
            {
                Release(item);
            }
            base.ClearItems();
        }

        private void Release(T item)
        {
            if (item.OwnerList == this)
            {
                item.Parent = null;
                item.OwnerList = null;
            }
        }
    }

    public class RibbonButton : RibbonControl
    {
        internal RibbonButton()
        {
        }

        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public RibbonControlSize ControlSize { get; set; }

        public event RibbonControlEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RibbonControlEventArgs(this));
        }
    }

    public class RibbonToggleButton : RibbonButton
    {
        internal RibbonToggleButton()
        {
        }

        public bool Checked { get; set; }
    }

    public class RibbonCheckBox : RibbonControl
    {
        internal RibbonCheckBox()
        {
        }

        public bool Checked { get; set; }

        public event RibbonControlEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RibbonControlEventArgs(this));
        }
    }

    public class RibbonMenu : RibbonControl
    {
        internal RibbonMenu()
        {
            Items = new RibbonList<RibbonControl>(this);
        }

        public IList<RibbonControl> Items { get; }
        public bool Dynamic { get; set; }
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public RibbonControlSize ControlSize { get; set; }
    }

    public class RibbonDropDown : RibbonControl
    {
        private RibbonDropDownItem selectedItem;

        internal RibbonDropDown()
        {
        }

        public IList<RibbonDropDownItem> Items { get; } = new List<RibbonDropDownItem>();
        public Image Image { get; set; }

        /// <summary>
        /// The selected item; null when none of Items is selected.
        /// </summary>
        public RibbonDropDownItem SelectedItem
        {
            get { return Items.Contains(selectedItem) ? selectedItem : null; }
            set { selectedItem = value; }
        }

        public int SelectedItemIndex
        {
            get { return SelectedItem == null ? -1 : Items.IndexOf(selectedItem); }
            set { selectedItem = Items[value]; }
        }

        public event RibbonControlEventHandler SelectionChanged;

        internal void RaiseSelectionChanged()
        {
            SelectionChanged?.Invoke(this, new RibbonControlEventArgs(this));
        }
    }

    public class RibbonDropDownItem
    {
        internal RibbonDropDownItem()
        {
        }

        public string Label { get; set; }
        public object Tag { get; set; }
        public Image Image { get; set; }
        public string ScreenTip { get; set; }
    }

    public class RibbonLabel : RibbonControl
    {
        internal RibbonLabel()
        {
        }
    }

    public class RibbonDialogLauncher
    {
        internal RibbonDialogLauncher()
        {
        }

        public string ScreenTip { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class RibbonGroup : RibbonControl
    {
        internal RibbonGroup()
        {
            Items = new RibbonList<RibbonControl>(this);
        }

        public IList<RibbonControl> Items { get; }
        public RibbonDialogLauncher DialogLauncher { get; set; }

        public event RibbonControlEventHandler DialogLauncherClick;

        internal void RaiseDialogLauncherClick()
        {
            DialogLauncherClick?.Invoke(this, new RibbonControlEventArgs(this));
        }
    }

    public class RibbonTab : RibbonControl
    {
        internal RibbonTab()
        {
            Groups = new RibbonList<RibbonGroup>(this);
        }

        public IList<RibbonGroup> Groups { get; }
        public RibbonControlId ControlId { get; } = new RibbonControlId();
    }

    public class RibbonControlId
    {
        internal RibbonControlId()
        {
        }

        public RibbonControlIdType ControlIdType { get; set; }
        public string OfficeId { get; set; }
    }
}
