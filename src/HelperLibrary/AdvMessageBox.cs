/*
 * Builds a fixed-size modal dialog in code for messages and exceptions. Every public Show overload
 * ends in ShowDialog. The exception overloads pass ex.Message as the visible text and the
 * PrintExceptionRec chain as hidden details, while the string overloads pass no details. GetIcon
 * maps the enum to a system icon, and whether an icon exists decides where the message label
 * starts. The form is disposed when ShowDialog returns, so the returned DialogResult is the only
 * output.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HelperLibrary
{
    /// <summary>
    /// GetIcon returns null for None and for any value outside the four named ones, and then no
    /// picture box is added.
    /// </summary>
    public enum AdvMessageBoxIcon
    {
        None,
        Information,
        Warning,
        Error,
        Question
    }

    /// <summary>
    /// A modal message box with an icon, an OK button and, for an exception, a Details button that
    /// shows the exception with its inner ones.
    /// </summary>
    public class AdvMessageBox
    {
        /// <summary>
        /// Uses the title "Error" and, through the next overload, the error icon.
        /// </summary>
        public static DialogResult Show(Exception ex)
        {
            return Show(ex, "Error");
        }

        public static DialogResult Show(Exception ex, string title)
        {
            return Show(ex, title, AdvMessageBoxIcon.Error);
        }

        public static DialogResult Show(Exception ex, string title, AdvMessageBoxIcon icon)
        {
            // ex must not be null, because its Message is read before any dialog is built.
            return ShowDialog(ex.Message, title, icon, PrintExceptionRec(ex));
        }

        public static DialogResult Show(string message, string title)
        {
            return Show(message, title, AdvMessageBoxIcon.None);
        }

        public static DialogResult Show(string message, string title, AdvMessageBoxIcon icon)
        {
            return ShowDialog(message, title, icon, null);
        }

        /// <summary>
        /// The exception's type and message, then those of its inner exceptions, one a line.
        /// </summary>
        public static string PrintExceptionRec(Exception ex)
        {
            // The recursion follows InnerException until it is null. An exception with one inner
            // exception gives two lines, and the second line starts with " ---> ".
            string text = ex.GetType().FullName + ": " + ex.Message;
            if (ex.InnerException != null)
                text += Environment.NewLine + " ---> " + PrintExceptionRec(ex.InnerException);
            return text;
        }

        private static Icon GetIcon(AdvMessageBoxIcon icon)
        {
            switch (icon)
            {
                case AdvMessageBoxIcon.Information: return SystemIcons.Information;
                case AdvMessageBoxIcon.Warning: return SystemIcons.Warning;
                case AdvMessageBoxIcon.Error: return SystemIcons.Error;
                case AdvMessageBoxIcon.Question: return SystemIcons.Question;
                default: return null;
            }
        }

        /// <summary>
        /// A null details leaves out the Details button and text box. Any other string, even an
        /// empty one, adds them.
        /// </summary>
        private static DialogResult ShowDialog(string message, string title, AdvMessageBoxIcon icon, string details)
        {
            using (Form form = new Form())
            {
                form.Text = title;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                // A height of 130 fits the message and the button row. The Details handler grows
                // the form to 290 so the text box at y 125 shows.
                form.ClientSize = new Size(420, 130);

                Icon sysIcon = GetIcon(icon);
                int left = 12;
                if (sysIcon != null)
                {
                    form.Controls.Add(new PictureBox { Image = sysIcon.ToBitmap(), Location = new Point(12, 12), Size = new Size(32, 32) });
                    // With an icon the label starts at 56, so its width is 420 - 56 - 12 = 352.
                    // Without an icon it starts at 12 and is 396 wide.
                    left = 56;
                }
                form.Controls.Add(new Label { Text = message, Location = new Point(left, 12), Size = new Size(420 - left - 12, 70) });

                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(332, 92) };
                form.Controls.Add(ok);
                // The one OK button serves as both accept and cancel button, so Enter and Escape
                // both act on it.
                form.AcceptButton = form.CancelButton = ok;

                if (details != null)
                {
                    // The text box starts hidden below the visible client area. With WordWrap off
                    // and both scroll bars, each chained exception stays on its own line.
                    TextBox text = new TextBox { Text = details, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Location = new Point(12, 125), Size = new Size(396, 150), Visible = false };
                    Button detailsButton = new Button { Text = "Details", Location = new Point(12, 92) };
                    detailsButton.Click += (s, e) =>
                    {
                        text.Visible = !text.Visible;
                        // Switches between the two heights, so a second click collapses the
                        // details again.
                        form.ClientSize = new Size(420, text.Visible ? 290 : 130);
                    };
                    form.Controls.Add(detailsButton);
                    form.Controls.Add(text);
                }
                // ShowDialog blocks until the form closes. The using block then disposes the form
                // together with its controls.
                return form.ShowDialog();
            }
        }
    }
}
