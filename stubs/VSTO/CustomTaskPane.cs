// Stand-in for the VSTO runtime's custom task panes (Microsoft.Office.Tools). There is no Outlook
// window to dock into: a pane is a plain window under X showing its control, placed at the screen
// edge its DockPosition names (centred when floating).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;

namespace Microsoft.Office.Tools
{
    public sealed class CustomTaskPane
    {
        private readonly Form form;
        private MsoCTPDockPosition dockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;

        internal CustomTaskPane(UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            Window = window;
            form = new Form
            {
                Text = title,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                Size = new Size(300, 500)
            };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.VisibleChanged += (s, e) => VisibleChanged?.Invoke(this, EventArgs.Empty);
            // Closing the window hides the pane, as a task pane's close button does.
            form.FormClosing += (s, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    form.Hide();
                }
            };
            Place();
        }

        public UserControl Control { get; }

        public string Title { get; }

        /// <summary>
        /// The explorer or inspector the pane belongs to.
        /// </summary>
        public object Window { get; }

        public event EventHandler VisibleChanged;
        public event EventHandler DockPositionChanged;

        public bool Visible
        {
            get { return form.Visible; }
            set { form.Visible = value; }
        }

        public MsoCTPDockPosition DockPosition
        {
            get { return dockPosition; }
            set
            {
                if (dockPosition != value)
                {
                    dockPosition = value;
                    Place();
                    DockPositionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public int Width
        {
            get { return form.Width; }
            set
            {
                // This stub lets Width be set at any dock position, unlike VSTO, which throws when
                // the pane is docked at the top or bottom. The form is then placed again, so a
                // right-docked pane stays against the right edge of the working area.
                form.Width = value;
                Place();
            }
        }

        public int Height
        {
            get { return form.Height; }
            set
            {
                // This stub also lets Height be set at any dock position, while VSTO throws when
                // the pane is docked left or right.
                form.Height = value;
                Place();
            }
        }

        private void Place()
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            switch (dockPosition)
            {
                case MsoCTPDockPosition.msoCTPDockPositionLeft:
                case MsoCTPDockPosition.msoCTPDockPositionTop:
                    form.Location = area.Location;
                    break;
                case MsoCTPDockPosition.msoCTPDockPositionRight:
                    form.Location = new Point(area.Right - form.Width, area.Top);
                    break;
                case MsoCTPDockPosition.msoCTPDockPositionBottom:
                    form.Location = new Point(area.Left, area.Bottom - form.Height);
                    break;
                default:
                    form.Location = new Point(area.Left + (area.Width - form.Width) / 2, area.Top + (area.Height - form.Height) / 2);
                    break;
            }
        }

        /// <summary>
        /// Closes the window; the control goes with it.
        /// </summary>
        internal void Dispose()
        {
            form.Dispose();
        }
    }

    public sealed class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, IDisposable
    {
        private readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();
        private readonly OutlookAddInBase owner;

        internal CustomTaskPaneCollection(OutlookAddInBase owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return panes.Count; }
        }

        public CustomTaskPane this[int index]
        {
            get { return panes[index]; }
        }

        /// <summary>
        /// Adds a pane to the active window.
        /// </summary>
        public CustomTaskPane Add(UserControl control, string title)
        {
            return Add(control, title, owner?.ActiveWindow());
        }

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            CustomTaskPane pane = new CustomTaskPane(control, title, window);
            panes.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            if (!panes.Remove(customTaskPane))
            {
                return false;
            }
            customTaskPane.Dispose();
            return true;
        }

        public void RemoveAt(int index)
        {
            Remove(panes[index]);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Dispose()
        {
            while (panes.Count > 0)
            {
                RemoveAt(0);
            }
        }

        public IEnumerator<CustomTaskPane> GetEnumerator()
        {
            return panes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
