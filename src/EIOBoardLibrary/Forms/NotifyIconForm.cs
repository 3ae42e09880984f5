/*
 * Keeps one lazily created hidden form whose tray icon shows the logged-in user's name and the
 * name of the status ManagerThread last read. ShowForm creates the form and shows the icon.
 * RefreshText rewrites the icon text after a status change. CloseForm hides and disposes both and
 * clears the shared field, so a later ShowForm starts over.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DAEIOBoard.BasicData;
using DAEIOBoard.DataAccess;

namespace EIOBoardLibrary.Forms
{
    /// <summary>
    /// A hidden form owning the tray icon, whose text is the user's name and status.
    /// </summary>
    public class NotifyIconForm : Form
    {
        /// <summary>
        /// The single shared instance. It is null until ShowForm and again after CloseForm, so
        /// RefreshText and CloseForm return early on null.
        /// </summary>
        private static NotifyIconForm form;
        private readonly NotifyIcon notifyIcon = new NotifyIcon { Icon = SystemIcons.Application };

        private NotifyIconForm()
        {
            ShowInTaskbar = false;
        }

        public static void ShowForm()
        {
            // No form is created or shown once closing has begun, so the icon does not come back
            // during shutdown.
            if (EIOBoardData.IsClosing)
                return;
            if (form == null)
                form = new NotifyIconForm();
            RefreshText();
            form.notifyIcon.Visible = true;
        }

        /// <summary>
        /// Puts the user's name and current status in the icon's text.
        /// </summary>
        internal static void RefreshText()
        {
            if (form == null)
                return;
            string text = "EIOBoard: not logged in";
            if (EIOBoardData.IsLoggedIn())
            {
                // A null status list counts as empty, so an unknown status leaves the part after
                // the dash blank.
                BDStatus status = (DAStatus.FilterList() ?? new System.Collections.Generic.List<BDStatus>()).Find(s => s.StatusSys == EIOBoardData.ManagerThread.StatusInfo.StatusSys);
                text = string.Format("EIOBoard: {0} - {1}", EIOBoardData.DABoard.CurrentUser.Name, status == null ? "" : status.Name);
            }
            // The text is cut to 63 characters, the NotifyIcon text limit in .NET Framework, where
            // longer text throws.
            form.notifyIcon.Text = text.Length > 63 ? text.Substring(0, 63) : text;
        }

        internal static void CloseForm()
        {
            if (form == null)
                return;
            // The icon is hidden before it is disposed so it leaves the tray.
            form.notifyIcon.Visible = false;
            form.notifyIcon.Dispose();
            form.Dispose();
            form = null;
        }
    }
}
