using System;
using System.Windows.Forms;

namespace EIOBoardLibrary
{
    /// <summary>
    /// A window holding the board where Outlook has no task panes. Closing it hides it, so the
    /// board inside lives on, until the application closes.
    /// </summary>
    public class PaneForm : Form
    {
        public PaneForm()
        {
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
        }

        /// <summary>
        /// Shows the control in the form, creating the form when there is none (or it was disposed).
        /// </summary>
        public static void Show(ref PaneForm form, Control control, string title, EventHandler visibleChanged)
        {
            if (form == null || form.IsDisposed)
                form = new PaneForm();
            form.Text = title;
            form.VisibleChanged -= visibleChanged;
            form.VisibleChanged += visibleChanged;
            if (control.Parent != form)
            {
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
            }
            form.Show();
            form.Activate();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!EIOBoardData.IsClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
