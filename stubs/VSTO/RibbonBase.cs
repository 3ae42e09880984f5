// Stand-in for the VSTO runtime's ribbon model (Microsoft.Office.Tools.Ribbon): the ribbon base
// class, the factory that creates ribbon controls and keeps the open ribbons, the typed ribbon
// collections, and RibbonHost, the host's side (what Office does: open and close ribbons, click
// and select controls). Nothing is drawn; the controls keep their state.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Microsoft.Office.Tools.Ribbon
{
    public class RibbonBase : Component
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            Tabs = new RibbonList<RibbonTab>(this);
        }

        public RibbonFactory Factory { get; }

        public IList<RibbonTab> Tabs { get; }

        /// <summary>
        /// The explorer or inspector the ribbon is open in.
        /// </summary>
        public object Context { get; internal set; }

        public string Name { get; set; }

        public string RibbonType { get; set; }

        public event RibbonUIEventHandler Load;
        public event EventHandler Close;

        public void SuspendLayout()
        {
        }

        public void ResumeLayout(bool performLayout)
        {
        }

        public void PerformLayout()
        {
        }

        internal void RaiseLoad()
        {
            Load?.Invoke(this, new RibbonUIEventArgs());
        }

        internal void RaiseClose()
        {
            Close?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class RibbonFactory
    {
        internal readonly List<RibbonBase> OpenRibbons = new List<RibbonBase>();

        internal RibbonFactory()
        {
        }

        public RibbonTab CreateRibbonTab() { return new RibbonTab(); }
        public RibbonGroup CreateRibbonGroup() { return new RibbonGroup(); }
        public RibbonMenu CreateRibbonMenu() { return new RibbonMenu(); }
        public RibbonButton CreateRibbonButton() { return new RibbonButton(); }
        public RibbonToggleButton CreateRibbonToggleButton() { return new RibbonToggleButton(); }
        public RibbonCheckBox CreateRibbonCheckBox() { return new RibbonCheckBox(); }
        public RibbonDropDown CreateRibbonDropDown() { return new RibbonDropDown(); }
        public RibbonDropDownItem CreateRibbonDropDownItem() { return new RibbonDropDownItem(); }
        public RibbonLabel CreateRibbonLabel() { return new RibbonLabel(); }
        public RibbonDialogLauncher CreateRibbonDialogLauncher() { return new RibbonDialogLauncher(); }
    }

    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;
        /// <summary>
        /// The window this collection is for; null: every window.
        /// </summary>
        private object context;

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// The first open ribbon of that type (in this collection's window, if it has one).
        /// </summary>
        protected T GetRibbon<T>() where T : RibbonBase
        {
            return factory.OpenRibbons.OfType<T>().FirstOrDefault(r => context == null || r.Context == context);
        }

        /// <summary>
        /// A collection of the add-in's type holding the ribbons open in that window.
        /// </summary>
        protected T GetRibbonContextCollection<T>(object context) where T : RibbonCollectionBase
        {
            T collection = (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { factory }, null);
            collection.context = context;
            return collection;
        }
    }

    /// <summary>
    /// The host's side: what Office does to the add-in's ribbons. The add-in itself never calls it.
    /// </summary>
    public static class RibbonHost
    {
        /// <summary>
        /// Opens the ribbon in a window (explorer or inspector): sets Context, makes it known to
        /// GetRibbon of its factory's collections, raises Load.
        /// </summary>
        public static void Open(RibbonBase ribbon, object context)
        {
            ribbon.Context = context;
            ribbon.Factory.OpenRibbons.Add(ribbon);
            ribbon.RaiseLoad();
        }

        /// <summary>
        /// Closes the ribbon with its window: raises Close, then forgets it.
        /// </summary>
        public static void Close(RibbonBase ribbon)
        {
            ribbon.RaiseClose();
            ribbon.Factory.OpenRibbons.Remove(ribbon);
        }

        /// <summary>
        /// Clicks a button, toggle button (a menu's items included) or check box: a toggle or
        /// check box flips Checked first; then Click is raised. False (and nothing happens) when
        /// the control is hidden or disabled, or is of a kind that has no Click.
        /// </summary>
        public static bool Click(RibbonControl control)
        {
            if (!control.Visible || !control.Enabled)
            {
                return false;
            }
            switch (control)
            {
                case RibbonToggleButton toggleButton:
                    toggleButton.Checked = !toggleButton.Checked;
                    toggleButton.RaiseClick();
                    return true;
                case RibbonButton button:
                    button.RaiseClick();
                    return true;
                case RibbonCheckBox checkBox:
                    checkBox.Checked = !checkBox.Checked;
                    checkBox.RaiseClick();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Selects an item of a drop-down: sets SelectedItem, raises SelectionChanged. False (and
        /// nothing happens) when the drop-down is hidden or disabled or the item is not in it.
        /// </summary>
        public static bool Select(RibbonDropDown dropDown, RibbonDropDownItem item)
        {
            if (!dropDown.Visible || !dropDown.Enabled || !dropDown.Items.Contains(item))
            {
                return false;
            }
            dropDown.SelectedItem = item;
            dropDown.RaiseSelectionChanged();
            return true;
        }

        /// <summary>
        /// Clicks a group's dialog launcher: raises the group's DialogLauncherClick. False (and
        /// nothing happens) when the group has no visible dialog launcher.
        /// </summary>
        public static bool ClickDialogLauncher(RibbonGroup group)
        {
            if (group.DialogLauncher == null || !group.DialogLauncher.Visible || !group.Visible)
            {
                return false;
            }
            group.RaiseDialogLauncherClick();
            return true;
        }
    }
}
