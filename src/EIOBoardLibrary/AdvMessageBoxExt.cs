/*
 * Wraps HelperLibrary's AdvMessageBox. Every overload ends in one of two Show methods that first
 * trace the title and text, then return DialogResult.None without showing anything once
 * EIOBoardData.IsClosing is set. The shorter overloads only fill in the "Error" title and an icon.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using HelperLibrary;

namespace EIOBoardLibrary
{
    /// <summary>
    /// AdvMessageBox that writes every message to the trace first and shows nothing while the
    /// application is closing.
    /// </summary>
    public static class AdvMessageBoxExt
    {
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
            // Traced before the closing check, so messages still reach the log during shutdown.
            Trace.WriteLine(string.Format("[{0}]: {1}", title, PrintExceptionRec(ex)));
            if (EIOBoardData.IsClosing)
                return DialogResult.None;
            return AdvMessageBox.Show(ex, title, icon);
        }

        public static DialogResult Show(string message, string title)
        {
            return Show(message, title, AdvMessageBoxIcon.None);
        }

        public static DialogResult Show(string message, string title, AdvMessageBoxIcon icon)
        {
            Trace.WriteLine(string.Format("[{0}]: {1}", title, message));
            if (EIOBoardData.IsClosing)
                return DialogResult.None;
            return AdvMessageBox.Show(message, title, icon);
        }

        /// <summary>
        /// Passes straight through to AdvMessageBox; the exception Show overload uses the same text
        /// for its trace line.
        /// </summary>
        public static string PrintExceptionRec(Exception ex)
        {
            return AdvMessageBox.PrintExceptionRec(ex);
        }
    }
}
