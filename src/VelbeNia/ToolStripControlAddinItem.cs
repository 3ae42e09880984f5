/*
 * Wraps one status-board action as a large ribbon toggle button, optionally paired with a dynamic
 * ribbon menu for its drop-down items, both added to the caller's container list at construction.
 * Property setters pass values on to both controls, but how they do so depends on the
 * ControlPosition fixed in the constructor. On the toolbar the button and the menu sit side by
 * side and the menu carries a blank caption. In the more menu, the menu stands in for the button:
 * it takes the button's text and image, and the toggle is hidden. Clicks on the toggle reach Click
 * subscribers with the ribbon control wrapped in EventArgs<IRibbonControl>, and Dispose releases
 * child items before this item's own controls.
 */
using System;
using System.Collections.Generic;
using EIOBoardLibrary;
using System.Drawing;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Core;
using HelperLibrary;

namespace VelbeNia
{
    /// <summary>
    /// ControlItem of the AddinToolStrip
    /// </summary>
    public class ToolStripControlAddinItem : IToolStripControl
    {
        /// <summary>
        /// The main ToggleButton Control
        /// </summary>
        protected RibbonToggleButton control;

        /// <summary>
        /// The DropDown Menu control
        /// </summary>
        protected RibbonMenu dropDownControl;

        /// <summary>
        /// Controls of the DropDown Menu
        /// </summary>
        protected ArrayList<IToolStripControl> items;

        /// <summary>
        /// Set once in the constructor; it decides how Text and Visible are shared between the
        /// toggle and the menu.
        /// </summary>
        private ControlPosition controlPosition;

        /// <summary>
        /// Constructor of the control Item
        /// </summary>
        /// <param name="factory">Current RibbonFactory</param>
        /// <param name="hasChildren">if it has children</param>
        /// <param name="container">The container witch the control will be added</param>
        /// <param name="controlPosition">Control Position in the ads in <see cref="ControlPosition"/></param>
        public ToolStripControlAddinItem(RibbonFactory factory, bool hasChildren, IList<RibbonControl> container,ControlPosition controlPosition)
        {
            // The container is kept so that items_ItemRemoved can later take the menu out of it.
            this.container = container;
            this.controlPosition = controlPosition;
            //Add MainControl
            control = factory.CreateRibbonToggleButton();
            control.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            control.ShowImage = true;
            // The toggle is always added before the menu, so in the container the menu comes right
            // after its button.
            container.Add(control);
            
            // Without children, dropDownControl and items stay null, Items returns null, and every
            // member below checks dropDownControl for null before using it.
            if (hasChildren) {
                //Add DropDown control
                dropDownControl = factory.CreateRibbonMenu();
                dropDownControl.ControlSize = RibbonControlSize.RibbonControlSizeRegular;
                // A dynamic ribbon menu lets its contents be changed at runtime, which the items
                // list relies on.
                dropDownControl.Dynamic = true;
                //Only show icon on "more" menu
                dropDownControl.ShowImage = controlPosition==ControlPosition.MoreMenu;
                container.Add(dropDownControl);
                //Preparing items list
                items = new ArrayList<IToolStripControl>();
                items.ItemInserted += items_ItemInserted;
                // Removing any item from the list raises items_ItemRemoved.
                items.ItemRemoved += items_ItemRemoved;
            }
        }

        private void items_ItemRemoved(ArrayListEventArgs<IToolStripControl> e)
        {
            // Removing the last item hides the menu, takes it out of the container and disposes
            // it; the field is cleared so that later property writes skip the disposed menu.
            if (items != null && items.Count == 0 && dropDownControl != null) {
                dropDownControl.Visible = false;
                container.Remove(dropDownControl);
                dropDownControl.Dispose();
                dropDownControl = null;
            }
        }

        private void items_ItemInserted(ArrayListEventArgs<IToolStripControl> e)
        {
        }

        /// <summary>
        /// A single space, used as the toolbar menu's label so the menu shows no text beside its
        /// button.
        /// </summary>
        private static String EmptyCaption = " ";
        /// <summary>
        /// Text of the control
        /// </summary>
        public String Text {
            get {
                return control.Label;
            }
            set {
                if (control.Label != value) {
                    control.Label = value;
                }
                if (dropDownControl != null)
                {
                    // On the toolbar the button shows the text and the menu keeps the blank
                    // caption; in the more menu the menu shows the same text as the button.
                    if (controlPosition == ControlPosition.ToolBar)
                    {
                        if (dropDownControl.Label != EmptyCaption)
                        {
                            dropDownControl.Label = EmptyCaption;
                        }
                    }
                    else {
                        if (dropDownControl.Label != value)
                        {
                            dropDownControl.Label = value;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// ToolTip of the control(in this case ScreenTip)
        /// </summary>
        public String ToolTip {
            get {
                return control.ScreenTip;
            }
            set {
                if (control.ScreenTip != value) {
                    control.ScreenTip = value;
                }
                // The screen tip is copied to the menu in both positions, so hovering either
                // control shows the same tip.
                if (dropDownControl != null) {
                    if(dropDownControl.ScreenTip != value)
                    dropDownControl.ScreenTip = value;
                }
            }
        }
        /// <summary>
        /// Current Tag of the control, in this case Tag will be the ComponentName from the EIO-Board
        /// </summary>
        public Object Tag {
            get {
                return control.Tag;
            }
            set {
                // The tag is stored only on the toggle; the menu carries none.
                control.Tag = value;
            }
        }

        /// <summary>
        /// Current control objet
        /// </summary>
        public Object Control {
            get {
                return control;
            }
        }

        /// <summary>
        /// Current DropDown Menu object
        /// </summary>
        public Object DropDownControl
        {
            get
            {
                return dropDownControl;
            }
        }

        /// <summary>
        /// Container/Control Parent
        /// </summary>
        public Object ParentControl
        {
            get
            {
                // This is the toggle's parent; the menu's parent is not consulted.
                return control.Parent;
            }
        }

        /// <summary>
        /// Visible
        /// </summary>
        public Boolean Visible
        {
            get
            {
                // When a menu exists, visibility is read from it, because in the more menu the
                // toggle stays hidden even while the item is shown; for example, MoreMenu with a
                // menu and Visible = true leaves the menu visible, the toggle hidden, and this
                // getter returning true.
                return (dropDownControl == null ? control.Visible : dropDownControl.Visible);
            }
            set 
            {
                if (controlPosition == ControlPosition.ToolBar)
                {
                    if (control.Visible != value)
                    {
                        control.Visible = value;
                    }
                    if (dropDownControl != null && dropDownControl.Visible != value)
                    {
                        dropDownControl.Visible = value;
                    }
                }
                else {
                    // In the more menu the menu replaces the toggle, so the toggle is forced
                    // hidden whatever value is set; only an item without a menu shows its toggle
                    // there.
                    if (dropDownControl != null)
                    {
                        if (dropDownControl.Visible != value)
                            dropDownControl.Visible = value;
                        if (control.Visible)
                            control.Visible = false;
                    }else if (control.Visible != value)
                        control.Visible = value;
                }
            }
        }

        /// <summary>
        /// Not supported on the ribbon, always false
        /// </summary>
        public Boolean BeginSeparator { get => false; set{} }

        /// <summary>
        /// Enabled
        /// </summary>
        public bool Enabled {
            get
            {
                // The setter writes both controls, but the getter reads only the toggle.
                return control.Enabled;
            }
            set 
            {
                if (control.Enabled != value)
                {
                    control.Enabled = value;
                }
                if (dropDownControl != null && dropDownControl.Enabled != value)
                {
                    dropDownControl.Enabled = value;
                }
            }
        }

        /// <summary>
        /// Checked
        /// </summary>
        public bool Checked
        {
            get { return control.Checked; }
            set 
            {
                // Check state applies only to the toggle; the menu has no check state to keep in
                // step.
                if (control.Checked != value)
                {
                    control.Checked = value;
                }
            }
        }

        /// <summary>
        /// Image of the control
        /// </summary>
        public Image Image
        {
            get
            {
                return control.Image;
            }
            set
            {
                control.Image = value;
                if (dropDownControl != null)
                {
                    // The menu gets the image in both positions, but on the toolbar its ShowImage
                    // is false, so it displays it only in the more menu.
                    dropDownControl.Image = value;
                }
            }
        }

        /// <summary>
        /// Subscribers are stored here rather than on the ribbon control, so they receive the
        /// wrapped arguments built in control_Click.
        /// </summary>
        private event System.EventHandler click;

        /// <summary>
        /// Item Click event
        /// </summary>
        public event System.EventHandler Click
        {
            add
            {
                // The ribbon's Click is routed through control_Click, which converts its arguments
                // before calling the stored handlers; it is attached once, for the first handler.
                if (this.click == null)
                    control.Click += control_Click;
                this.click += value;
            }
            remove
            {
                this.click -= value;
                if (this.click == null)
                    control.Click -= control_Click;
            }
        }

        private void control_Click(object sender, RibbonControlEventArgs e)
        {
            // The sender is passed on unchanged, and e.Control is wrapped so that handlers typed
            // as plain EventHandler can still reach the ribbon control.
            if (click!=null)
                click.Invoke(sender, new EventArgs<IRibbonControl>(e.Control));
        }

        /// <summary>
        /// Items of the DropDown menu
        /// </summary>
        public ArrayList<IToolStripControl> Items
        {
            get { return items; }
        }

        /// <summary>
        /// Used to dispose all items on menu an control self
        /// </summary>
        public void Dispose()
        {
            // Child items are disposed before this item's own toggle and menu.
            if (items != null)
                foreach (IToolStripControl item in items)
                    item.Dispose();
            if (control != null)
                control.Dispose();
            if (dropDownControl != null)
                dropDownControl.Dispose();
            this.container = null;
        }

        /// <summary>
        /// Control Container
        /// </summary>
        private IList<RibbonControl> container;

        public override string ToString()
        {
            // Returns the toggle's label, so lists of these items show their captions.
            return Text;
        }

        /// <summary>
        /// Control position
        /// </summary>
        public enum ControlPosition:int {
            /// <summary>
            /// Control will be added to the ToolBar
            /// </summary>
            ToolBar=0,
            /// <summary>
            /// Control will be added to the 'more' menu
            /// </summary>
            MoreMenu=1
        }
    }
}
