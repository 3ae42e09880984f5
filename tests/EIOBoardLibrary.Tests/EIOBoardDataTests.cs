/*
 * Checks EIOBoardData's static entry points and helpers. These are the XML settings file, login
 * through Init with dialogs counted by TestEnv, and status changes that the manager thread mirrors
 * from the database. They also include handler dispatch onto the UI thread, the year-to-minute
 * time value and image inversion. Tests that log in rely on TestEnv for the settings folder, the
 * UI thread and the test add-in, and they share EIOBoardData's static state.
 */
using System;
using System.Drawing;
using System.IO;
using DAEIOBoard;
using EIOBoardLibrary.Properties;
using Microsoft.Office.Core;
using Xunit;

namespace EIOBoardLibrary.Tests
{
    public class EIOBoardDataTests
    {
        [Fact]
        public void Settings_AreCreatedWithDefaults_SavedOnChange_AndReadBack()
        {
            // Reading TestEnv.ConfigDir first runs TestEnv's static constructor, so
            // XDG_CONFIG_HOME already points at the temporary folder; a fresh subfolder gives a
            // file that does not exist yet.
            string file = Path.Combine(TestEnv.ConfigDir, Guid.NewGuid().ToString("N"), "Settings.xml");
            // Constructing on a missing file writes it with default values.
            DASettings settings = new DASettings(file);
            Assert.True(File.Exists(file));
            Assert.Contains("Database=eioboard", new DASettings(file).ConnectionString);
            Assert.Equal(MsoCTPDockPosition.msoCTPDockPositionRight, settings.BoardDockPosition);
            Assert.Equal(0, settings.AutoDefaultSyncStatus);
            Assert.Equal(-1, settings.AutoDefaultReturnStatus);
            Assert.True(settings.ShowPane);
            Assert.Equal("", settings.APIPublicID);

            // Each setter saves at once: no save call follows, yet a new instance reads the values
            // back, the non-ASCII user name included.
            settings.UserName = "märta";
            settings.BoardDockPosition = MsoCTPDockPosition.msoCTPDockPositionFloating;
            settings.PaneWidth = 321;
            settings.ShowPane = false;

            DASettings read = new DASettings(file);
            Assert.Equal("märta", read.UserName);
            Assert.Equal(MsoCTPDockPosition.msoCTPDockPositionFloating, read.BoardDockPosition);
            Assert.Equal(321, read.PaneWidth);
            Assert.False(read.ShowPane);
            // The default file lies under the folder set through XDG_CONFIG_HOME.
            Assert.StartsWith(TestEnv.ConfigDir, DASettings.DefaultFileName);
        }

        [Theory]
        [InlineData("pw", null, true)]
        [InlineData("wrong", null, false)]
        [InlineData("pw", "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=nosuchdb;Uid=eioboard;Pwd=eioboard;", false)]
        public void Init_LogsInWithTheSettings_AndShowsAFailure(string password, string connectionString, bool loggedIn)
        {
            // The second and third rows fail, on a wrong password and on a database that does not
            // exist; each failure shows one dialog, which TestEnv.Init closes and counts.
            string userName = TestEnv.CreateContact("Login Test");
            int dialogs = TestEnv.Init(userName, password, connectionString);
            Assert.Equal(loggedIn, EIOBoardData.IsLoggedIn());
            Assert.Equal(loggedIn ? 0 : 1, dialogs);
            // The user name comes from the settings whether or not login succeeded.
            Assert.Equal(userName, EIOBoardData.GetUserName());
            if (loggedIn)
                Assert.Equal(userName, EIOBoardData.DABoard.CurrentUser.UserName);
        }

        [Fact]
        public void SetStatusOrShowForm_WritesTheStatus_AndManagerThreadFollowsTheDatabase()
        {
            string userName = TestEnv.LoginNewContact("Status Test");
            int lunch = TestEnv.StatusSys("Lunch"), outStatus = EIOBoardData.DABoard.OutStatusSys;

            // The status is written to the database row, the manager thread's status info and the
            // add-in's status menu, all with the Lunch value.
            TestEnv.Ui(() => EIOBoardData.SetStatusOrShowForm(null, false, false, lunch, autoDetectStatusFields: true));
            Assert.Equal(lunch, TestEnv.StatusOf(userName));
            Assert.Equal(lunch, EIOBoardData.ManagerThread.StatusInfo.StatusSys);
            Assert.Contains(lunch, TestEnv.Addin.ValidatedStatuses);

            // Another program changes the status: the manager thread notices and refreshes the status menu.
            TestEnv.Sql("UPDATE contacts SET statussys = ? WHERE username = ?", outStatus, userName);
            // The manager thread picks up a change it did not make; the test polls rather than
            // waiting a fixed time.
            Assert.True(TestEnv.WaitFor(() => EIOBoardData.ManagerThread.StatusInfo.StatusSys == outStatus));
            // Read on the UI thread, and only the last entry counts, since earlier entries record
            // earlier statuses.
            Assert.True(TestEnv.WaitFor(() => TestEnv.Ui(() => TestEnv.Addin.ValidatedStatuses[TestEnv.Addin.ValidatedStatuses.Count - 1] == outStatus)));
        }

        [Fact]
        public void EnqueueEventUsingTimer_RunsTheHandlerOnTheUIThread()
        {
            int uiThread = TestEnv.Ui(() => System.Threading.Thread.CurrentThread.ManagedThreadId);
            int ranOn = -1;
            // Enqueued from the test thread; the handler records the thread it actually runs on.
            EIOBoardData.ManagerThread.EnqueueEventUsingTimer((s, e) => ranOn = System.Threading.Thread.CurrentThread.ManagedThreadId, EventArgs.Empty);
            Assert.True(TestEnv.WaitFor(() => ranOn != -1));
            Assert.Equal(uiThread, ranOn);
        }

        [Fact]
        public void ToSystemTimeValue_IsYearToMinute()
        {
            // 2024-03-05 14:07:59 becomes year, month, day, hour and minute run together,
            // 202403051407; the seconds are dropped.
            Assert.Equal(202403051407L, EIOBoardData.ToSystemTimeValue(new DateTime(2024, 3, 5, 14, 7, 59)));
        }

        [Theory]
        [InlineData(true, 0)]
        [InlineData(false, 255)]
        public void InvertImage_InvertsColours_AndKeepsAlphaWhenAsked(bool keepAlpha, int alpha)
        {
            using (Bitmap source = ResourcesEx.DownArrow32)
            {
                // Each colour channel becomes 255 minus itself, so 10, 20, 30 give 245, 235, 225;
                // full alpha stays 255 either way.
                source.SetPixel(1, 1, Color.FromArgb(255, 10, 20, 30));
                Bitmap result = (Bitmap)ebColors.InvertImage(source, keepAlpha);
                Assert.Equal(Color.FromArgb(255, 245, 235, 225).ToArgb(), result.GetPixel(1, 1).ToArgb());
                // Pixel (0,0) of the resource is expected transparent: it stays at 0 with
                // keepAlpha and becomes 255 without it.
                Assert.Equal(alpha, result.GetPixel(0, 0).A);
            }
        }
    }
}
