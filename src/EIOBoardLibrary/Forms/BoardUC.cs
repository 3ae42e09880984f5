/*
 * Windows Forms control showing the board and the current user's future statuses in two list
 * views, split horizontally, with a search panel docked on top. Init fetches both from DABoard.
 * ShowData keeps the board DataTable, so ShowBoard can rebuild the list on each change of the
 * search text without a new query. Future-status rows get their status names from
 * DAStatus.FilterList, which queries the statuses table for every name looked up.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace EIOBoardLibrary.Forms
{
    /// <summary>
    /// The board: everyone's status in its colour, the user's own future statuses below, and a
    /// search pane whose text filters the board by name.
    /// </summary>
    public class BoardUC : UserControl
    {
        private readonly Panel searchPanel = new Panel { Name = "searchPanel", Padding = new Padding(3) };
        private readonly TextBox txtSearch = new TextBox { Name = "txtSearch", Dock = DockStyle.Top };
        private readonly Label lblSearch = new Label { Text = "Search name:", Dock = DockStyle.Top, Height = 18 };
        private readonly SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
        private readonly ListView lvBoard = CreateList("lvBoard", "Name", "Status", "Since");
        private readonly ListView lvFutureStatuses = CreateList("lvFutureStatuses", "Start", "End", "Status", "Returns to");
        /// <summary>
        /// The last board data given to ShowData. The search filter works on this cached table, so
        /// new statuses appear only when ShowData runs again.
        /// </summary>
        private DataTable board;

        public BoardUC()
        {
            searchPanel.Controls.Add(txtSearch);
            // Both are docked Top, and the control added later is docked first, so the label ends
            // up above the text box.
            searchPanel.Controls.Add(lblSearch);
            split.Panel1.Controls.Add(lvBoard);
            split.Panel2.Controls.Add(lvFutureStatuses);
            Controls.Add(split);
            // Added after split, so the search panel takes the top edge first and the Fill split
            // gets the rest.
            Controls.Add(searchPanel);
            // Each change of the text refilters the cached board without a database call.
            txtSearch.TextChanged += delegate { ShowBoard(); };
            searchPanel.Dock = DockStyle.Top;
            searchPanel.Height = 48;
        }

        private static ListView CreateList(string name, params string[] columns)
        {
            // HideSelection false keeps the selected row highlighted when the list loses focus.
            // Each column starts 100 pixels wide.
            ListView list = new ListView { Name = name, Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
            foreach (string column in columns)
                list.Columns.Add(column, 100);
            return list;
        }

        /// <summary>
        /// Loads the board and the user's future statuses.
        /// </summary>
        public void Init()
        {
            // Needs a logged-in DABoard, because LoadFutureStatuses reads CurrentUser.
            ShowData(EIOBoardData.DABoard.GetBoard(), LoadFutureStatuses(), true);
        }

        /// <summary>
        /// The user's future statuses from today for the settings' sync days, null when none.
        /// </summary>
        internal static DataSet LoadFutureStatuses()
        {
            // Runs from today 00:00 to the last second of the last day. With AppointmentSyncDays
            // 30 the end is Today + 31 days - 1 s, i.e. 23:59:59 on the 30th day after today. "%"
            // matches every external id.
            return EIOBoardData.DABoard.GetFutureStatuses(EIOBoardData.DABoard.CurrentUser.ContactSys, DateTime.Today,
                DateTime.Today.AddDays(EIOBoardData.DASettings.AppointmentSyncDays + 1).AddSeconds(-1), "%");
        }

        /// <summary>
        /// Shows the board rows when given, and the future statuses when showFutureStatuses.
        /// </summary>
        internal void ShowData(DataTable boardData, DataSet futureStatuses, bool showFutureStatuses)
        {
            // A null boardData leaves the shown board as it is, so a caller can refresh only the
            // future statuses.
            if (boardData != null)
            {
                board = boardData;
                ShowBoard();
            }
            // When showFutureStatuses is false, the future-status list is left untouched.
            if (!showFutureStatuses)
                return;
            lvFutureStatuses.BeginUpdate();
            // Cleared even when futureStatuses is null, which is how an empty result from
            // NullWhenEmpty empties the list.
            lvFutureStatuses.Items.Clear();
            if (futureStatuses != null)
            {
                foreach (DataRow row in futureStatuses.Tables[0].Rows)
                {
                    // The "Returns to" column stays blank unless AutoReturnStatus is set.
                    string returnsTo = Convert.ToBoolean(row["AutoReturnStatus"]) ? StatusName(Convert.ToInt32(row["ReturnStatusSys"])) : "";
                    lvFutureStatuses.Items.Add(new ListViewItem(new[] { Convert.ToString(row["StartDate"]), Convert.ToString(row["EndDate"]),
                        StatusName(Convert.ToInt32(row["StatusSys"])), returnsTo }));
                }
            }
            lvFutureStatuses.EndUpdate();
        }

        private static string StatusName(int statusSys)
        {
            // Runs the statuses query on every call, so each future-status row costs up to two
            // queries. Needs a connected DABoard, because FilterList returns null before Connect
            // and the foreach would then throw.
            foreach (DAEIOBoard.BasicData.BDStatus status in DAEIOBoard.DataAccess.DAStatus.FilterList())
                if (status.StatusSys == statusSys)
                    return status.Name;
            // An unknown id is shown as its number, e.g. "7".
            return statusSys.ToString();
        }

        private void ShowBoard()
        {
            lvBoard.BeginUpdate();
            lvBoard.Items.Clear();
            if (board != null)
            {
                // Case-insensitive substring match on Name; an empty or blank filter shows every
                // row.
                string filter = txtSearch.Text.Trim();
                foreach (DataRow row in board.Rows)
                {
                    string name = Convert.ToString(row["Name"]);
                    if (filter.Length > 0 && name.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) < 0)
                        continue;
                    ListViewItem item = new ListViewItem(new[] { name, Convert.ToString(row["Status"]), Convert.ToString(row["StatusSince"]) });
                    // Rows with no colour keep the control's back colour. Stored colour ints are
                    // made fully opaque: 0x00FF0000 has alpha 0 and would be transparent, and it
                    // becomes opaque red.
                    item.BackColor = row["ColorCode"] == DBNull.Value ? BackColor : Color.FromArgb(255, Color.FromArgb(Convert.ToInt32(row["ColorCode"])));
                    lvBoard.Items.Add(item);
                }
            }
            lvBoard.EndUpdate();
        }

        /// <summary>
        /// Empties the search text, so the board shows everyone.
        /// </summary>
        public void ClearFilter()
        {
            // If the text was not already empty, this raises TextChanged, which rebuilds the list
            // without a filter.
            txtSearch.Text = string.Empty;
        }

        /// <summary>
        /// Shows the search pane when DASettings.ShowPane (flipped first when toggle): beside the
        /// board for Vertical, above it for Horizontal.
        /// </summary>
        public void ShowSearchPane(bool toggle, Orientation orientation)
        {
            // Toggling writes ShowPane, which saves the settings file at once.
            if (toggle)
                EIOBoardData.DASettings.ShowPane = !EIOBoardData.DASettings.ShowPane;
            searchPanel.Visible = EIOBoardData.DASettings.ShowPane;
            // Vertical docks the panel on the left at 160 pixels wide; any other orientation docks
            // it on top at 48 pixels high.
            if (orientation == Orientation.Vertical)
            {
                searchPanel.Dock = DockStyle.Left;
                searchPanel.Width = 160;
            }
            else
            {
                searchPanel.Dock = DockStyle.Top;
                searchPanel.Height = 48;
            }
        }
    }
}
