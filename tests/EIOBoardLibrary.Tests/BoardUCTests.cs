/*
 * Drives the board user control on the shared UI thread against the live database. The tests cover
 * filtering the contact list by search text, refreshing the board and future-status lists through
 * the manager thread, and toggling the search pane. Each test logs in a fresh contact through
 * TestEnv, builds a BoardUC and calls Init before reading its lists, then disposes it. Controls
 * are reached by name through the control tree, and every read or change of a control goes through
 * TestEnv.Ui.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EIOBoardLibrary.Forms;
using Xunit;

namespace EIOBoardLibrary.Tests
{
    public class BoardUCTests
    {
        /// <summary>
        /// Searches nested children too and takes the first match; indexing throws if no control of
        /// that name exists.
        /// </summary>
        private static ListView List(BoardUC board, string name)
        {
            return (ListView)board.Controls.Find(name, true)[0];
        }

        private static string[] Names(BoardUC board)
        {
            // Returns the first-column text of each row in display order.
            return List(board, "lvBoard").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        [Fact]
        public void SearchText_FiltersTheBoardByName_AndClearFilterShowsEveryone()
        {
            // Ten hex characters of a new GUID keep these names unique in a shared database that
            // also holds rows from other tests and runs.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 10);
            TestEnv.LoginNewContact("Board " + tag + " Alpha");
            TestEnv.CreateContact("Board " + tag + " Beta");
            BoardUC board = TestEnv.Ui(() => new BoardUC());
            TestEnv.Ui(() => board.Init());
            int everyone = TestEnv.Ui(() => Names(board).Length);
            Assert.True(everyone >= 2);

            // The search is the upper-cased tag plus " al", so it matches only if filtering
            // ignores case and matches inside the name: "Board <tag> Alpha" contains it, "Board
            // <tag> Beta" does not.
            TestEnv.Ui(() => board.Controls.Find("txtSearch", true)[0].Text = tag.ToUpperInvariant() + " al");
            Assert.Equal(new[] { "Board " + tag + " Alpha" }, TestEnv.Ui(() => Names(board)));
            // Compared through ToArgb because Color equality also compares names, so a colour
            // built from a number would not equal a named one with the same channels.
            Color inColor = Color.FromArgb(-16744448);
            Assert.Equal(inColor.ToArgb(), TestEnv.Ui(() => List(board, "lvBoard").Items[0].BackColor.ToArgb()));

            // ClearFiltersBoardUC acts on the board held in EIOBoardData.BoardUC, so this board
            // must be registered there first.
            TestEnv.Ui(() => EIOBoardData.BoardUC = board);
            TestEnv.Ui(() => EIOBoardData.ClearFiltersBoardUC());
            Assert.Equal(everyone, TestEnv.Ui(() => Names(board).Length));
            TestEnv.Ui(() => board.Dispose());
        }

        [Fact]
        public void ManagerThread_RefreshesTheBoard_AndTheFutureStatuses_WhenAsked()
        {
            string tag = Guid.NewGuid().ToString("N");
            TestEnv.LoginNewContact("Refresh " + tag);
            BoardUC board = TestEnv.Ui(() => new BoardUC());
            TestEnv.Ui(() => { board.Init(); EIOBoardData.BoardUC = board; });
            // The new contact has no future statuses yet, so the list starts empty.
            Assert.Empty(TestEnv.Ui(() => List(board, "lvFutureStatuses").Items.Cast<ListViewItem>().ToArray()));

            TestEnv.CreateContact("Newcomer " + tag);
            // The insert alone does not update the board; the change is announced to the manager
            // thread and the test polls until the name appears.
            EIOBoardData.ManagerThread.AddItemChanged(ThreadManagerItemChanged.Board);
            Assert.True(TestEnv.WaitFor(() => TestEnv.Ui(() => Names(board).Contains("Newcomer " + tag))));

            DateTime start = DateTime.Today.AddDays(1).AddHours(9);
            // Tomorrow 09:00 to 10:00 with the Out status, automatic return on and In as the
            // return status, keyed by "APP" plus the tag.
            EIOBoardData.DABoard.SaveFutureStatus("APP" + tag, start, start.AddHours(1), EIOBoardData.DABoard.OutStatusSys, true, EIOBoardData.DABoard.InStatusSys);
            EIOBoardData.InvokeAppointmentsChanged();
            Assert.True(TestEnv.WaitFor(() => TestEnv.Ui(() => List(board, "lvFutureStatuses").Items.Count == 1)));
            Assert.Equal("Out", TestEnv.Ui(() => List(board, "lvFutureStatuses").Items[0].SubItems[2].Text));

            // Reads the stored row back to check that start, auto-return and return status survive
            // the round trip.
            FutureStatusItem item = FutureStatusItem.Create(EIOBoardData.DABoard.CheckFutureStatus("APP" + tag))[0];
            Assert.Equal(start, item.StartDate);
            Assert.True(item.AutoReturnStatus);
            Assert.Equal(EIOBoardData.DABoard.InStatusSys, item.ReturnStatusSys);
            // The global reference is cleared before disposal so it no longer points at a disposed
            // control.
            TestEnv.Ui(() => { EIOBoardData.BoardUC = null; board.Dispose(); });
        }

        [Theory]
        [InlineData(Orientation.Vertical, DockStyle.Left)]
        [InlineData(Orientation.Horizontal, DockStyle.Top)]
        public void ShowSearchPane_FlipsTheSettingWhenToggled_AndLaysOutByOrientation(Orientation orientation, DockStyle dock)
        {
            TestEnv.LoginNewContact("Search Pane Test");
            BoardUC board = TestEnv.Ui(() => new BoardUC());
            // Found once before showing; the same control is checked after each call.
            Control pane = board.Controls.Find("searchPanel", true)[0];
            EIOBoardData.DASettings.ShowPane = true;

            // With ShowPane true, a toggle call flips it to false, writes it to the settings file
            // (read back through a new DASettings) and hides the pane, docked Left for Vertical
            // and Top for Horizontal.
            TestEnv.Ui(() => board.ShowSearchPane(true, orientation));
            Assert.False(EIOBoardData.DASettings.ShowPane);
            Assert.False(new DASettings(DASettings.DefaultFileName).ShowPane);
            Assert.Equal(dock, pane.Dock);
            Assert.False(TestEnv.Ui(() => pane.Visible));

            // A second toggle restores true; the following call with false leaves the setting as
            // it is and the pane visible.
            TestEnv.Ui(() => board.ShowSearchPane(true, orientation));
            TestEnv.Ui(() => board.ShowSearchPane(false, orientation));
            Assert.True(EIOBoardData.DASettings.ShowPane);
            Assert.True(TestEnv.Ui(() => pane.Visible));
            TestEnv.Ui(() => board.Dispose());
        }
    }
}
