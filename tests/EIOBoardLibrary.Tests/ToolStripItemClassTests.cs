/*
 * Checks how the toolbar items are set up and kept in step with the signed-in user. The item init
 * event is answered with a recording fake control. Status text, image, visibility and enabled,
 * checked and click behaviour are then read back from that fake. All tests share one static record
 * of the item types that were initialized. The pane test hides the board again so later tests
 * start with it hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using HelperLibrary;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Xunit;

namespace EIOBoardLibrary.Tests
{
    public class ToolStripItemClassTests
    {
        /// <summary>A host control that records what the item sets on it.</summary>
        private class FakeControl : IToolStripControl
        {
            public string Text { get; set; }
            public string ToolTip { get; set; }
            public object Tag { get; set; }
            public object Control => this;
            public object DropDownControl => null;
            public object ParentControl => null;
            public bool Visible { get; set; }
            public bool BeginSeparator { get; set; }
            public bool Enabled { get; set; }
            public bool Checked { get; set; }
            public Image Image { get; set; }
            public event EventHandler Click;
            public ArrayList<IToolStripControl> Items => null;
            public void Dispose() { }
            /// <summary>
            /// Raising Click here runs the handler the item attached to its control, the same path
            /// a user's click takes.
            /// </summary>
            public void PerformClick() { Click?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Static, so it collects OnInit calls from every test in the class. The first test's exact
        /// three-entry check therefore holds only if no item is initialized a second time.
        /// </summary>
        private static readonly List<ToolStripItemType> initialized = new List<ToolStripItemType>();

        static ToolStripItemClassTests()
        {
            // A static constructor runs once for the type, so this handler is subscribed exactly
            // once however many tests run.
            ToolStripItemClass.OnInit += (s, e) =>
            {
                initialized.Add(e.Tag.Type);
                // Gives each item the fake as its button. Button below casts to FakeControl, so it
                // needs this handler to have run for that item.
                e.Tag.ToolStripButton = new FakeControl();
            };
        }

        private static FakeControl Button(ToolStripItemType type)
        {
            return (FakeControl)ToolStripItemClass.GetItem(type).ToolStripButton;
        }

        [Fact]
        public void RefreshList_RaisesOnInitOncePerItem_AndShowsTheUsersStatus()
        {
            TestEnv.LoginNewContact("Toolbar Test");
            int lunch = TestEnv.StatusSys("Lunch");
            TestEnv.Ui(() =>
            {
                // The status is set before refreshing so the MyStatus item has Lunch to show.
                EIOBoardData.SetStatusOrShowForm(null, false, false, lunch);
                ToolStripItemClass.RefreshList();
                // The second refresh must update the items without raising OnInit again, which the
                // order check below proves.
                ToolStripItemClass.RefreshList();
            });
            Assert.Equal(new[] { ToolStripItemType.MyStatus, ToolStripItemType.ShowBoard, ToolStripItemType.ToggleFloatingPane }, initialized.ToArray());
            Assert.Equal("Lunch", Button(ToolStripItemType.MyStatus).Text);
            Assert.NotNull(Button(ToolStripItemType.MyStatus).Image);
            Assert.True(Button(ToolStripItemType.MyStatus).Visible);
            // With the board pane not shown, the floating toggle stays disabled.
            Assert.False(Button(ToolStripItemType.ToggleFloatingPane).Enabled);
        }

        [Fact]
        public void MyStatus_SwitchesBetweenInAndOut_WhenItsControlIsClicked()
        {
            string userName = TestEnv.LoginNewContact("MyStatus Test");
            int inStatus = EIOBoardData.DABoard.InStatusSys, outStatus = EIOBoardData.DABoard.OutStatusSys;
            TestEnv.Ui(() => EIOBoardData.SetStatusOrShowForm(null, false, true, inStatus));
            TestEnv.Ui(() => ToolStripItemClass.RefreshList());

            // Clicking the control and calling the item's own PerformClick both toggle the status:
            // In becomes Out, and Out becomes In again.
            TestEnv.Ui(() => Button(ToolStripItemType.MyStatus).PerformClick());
            Assert.Equal(outStatus, TestEnv.StatusOf(userName));
            Assert.Equal("Out", Button(ToolStripItemType.MyStatus).Text);

            TestEnv.Ui(() => ToolStripItemClass.GetItem(ToolStripItemType.MyStatus).PerformClick());
            Assert.Equal(inStatus, TestEnv.StatusOf(userName));
        }

        [Fact]
        public void ShowBoard_AndToggleFloatingPane_ActOnTheBoardPane()
        {
            TestEnv.LoginNewContact("Pane Test");
            ToolStripItemClass showBoard = ToolStripItemClass.GetItem(ToolStripItemType.ShowBoard);
            ToolStripItemClass toggle = ToolStripItemClass.GetItem(ToolStripItemType.ToggleFloatingPane);
            try
            {
                TestEnv.Ui(() => showBoard.PerformClick());
                Assert.True(TestEnv.Ui(() => TestEnv.Addin.IsBoardVisible));
                Assert.True(Button(ToolStripItemType.ShowBoard).Checked);
                Assert.True(Button(ToolStripItemType.ToggleFloatingPane).Enabled);

                // The pane is docked at the bottom first so the toggle has a docked position to
                // return to.
                CustomTaskPane pane = (CustomTaskPane)TestEnv.Addin.BoardPane;
                TestEnv.Ui(() => pane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionBottom);
                TestEnv.Ui(() => toggle.PerformClick());
                Assert.Equal(MsoCTPDockPosition.msoCTPDockPositionFloating, pane.DockPosition);
                Assert.True(Button(ToolStripItemType.ToggleFloatingPane).Checked);
                // A second toggle restores the dock position the pane had before floating, here
                // the bottom.
                TestEnv.Ui(() => toggle.PerformClick());
                Assert.Equal(MsoCTPDockPosition.msoCTPDockPositionBottom, pane.DockPosition);
                Assert.False(Button(ToolStripItemType.ToggleFloatingPane).Checked);
            }
            finally
            {
                // Hides the board even when an assertion fails, so other tests do not start with
                // it shown.
                TestEnv.Ui(() => showBoard.PerformClick());
            }
            Assert.False(TestEnv.Ui(() => TestEnv.Addin.IsBoardVisible));
            Assert.False(Button(ToolStripItemType.ShowBoard).Checked);
        }

        [Fact]
        public void Items_AreHidden_WhenLoggedOut()
        {
            TestEnv.LoginNewContact("Logout Test");
            TestEnv.Ui(() => ToolStripItemClass.RefreshList());
            Assert.True(Button(ToolStripItemType.ShowBoard).Visible);
            // After logging out, a refresh hides the board item and disables the status item.
            EIOBoardData.LogOut(LoggedOutMode.SystemShutdown);
            TestEnv.Ui(() => ToolStripItemClass.RefreshList());
            Assert.False(Button(ToolStripItemType.ShowBoard).Visible);
            Assert.False(Button(ToolStripItemType.MyStatus).Enabled);
        }
    }
}
