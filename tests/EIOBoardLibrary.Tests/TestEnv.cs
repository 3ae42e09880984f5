/*
 * Points the settings file at a throwaway folder and runs a UI thread with its own message loop.
 * Helpers run code on that thread, run SQL, create contacts, log in through EIOBoardData.Init and
 * poll for conditions. The static constructor runs on first use of any member, so XDG_CONFIG_HOME
 * is set before tests build settings, and it registers a cleanup that deletes each created contact
 * and its future statuses when the AppDomain unloads. Ui marshals work through one hidden control
 * owned by the UI thread and rethrows failures on the caller. Parallel runs are off because all
 * tests share EIOBoardData's static state and this one thread.
 */
using System;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EIOBoardLibrary.Tests
{
    /// <summary>
    /// Shared set-up: settings in a temporary XDG_CONFIG_HOME, a UI thread with a message loop
    /// (as Outlook's), the test add-in as EIOBoardData.Actions at each Init, and contacts made in the database.
    /// </summary>
    public static class TestEnv
    {
        /// <summary>
        /// Unique per run, so settings files from earlier runs are never read.
        /// </summary>
        public static readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "eiob-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("EIOBOARD_ODBC")
            ?? "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=eioboard;Uid=eioboard;Pwd=eioboard;";
        /// <summary>
        /// Created on the UI thread at start-up and handed to EIOBoardData by each Init.
        /// </summary>
        public static readonly TestAddin Addin;
        private static Control invoker;
        /// <summary>
        /// Every user name made by CreateContact, removed again at unload.
        /// </summary>
        private static readonly System.Collections.Generic.List<string> contacts = new System.Collections.Generic.List<string>();

        static TestEnv()
        {
            // Set before anything builds a DASettings, so DefaultFileName resolves under
            // ConfigDir.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigDir);
            AppDomain.CurrentDomain.DomainUnload += delegate
            {
                foreach (string userName in contacts)
                {
                    // Future statuses go first, found through the contact; once the contact row is
                    // gone this subquery would match nothing.
                    Sql("DELETE FROM futurestatuses WHERE contactsys IN (SELECT contactsys FROM contacts WHERE username = ?)", userName);
                    Sql("DELETE FROM contacts WHERE username = ?", userName);
                }
            };
            // The UI thread must not touch TestEnv's static fields while this constructor runs.
            ManualResetEventSlim ready = new ManualResetEventSlim();
            Control control = null;
            Exception startError = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    control = new Control();
                    // Reading Handle forces the window to be created on this thread, which Invoke
                    // needs to marshal calls here.
                    IntPtr handle = control.Handle;
                }
                catch (Exception ex)
                {
                    startError = ex;
                }
                // Released before the message loop starts; on a start failure the loop is skipped
                // and the constructor rethrows the error.
                ready.Set();
                if (startError == null)
                    Application.Run();
            }) { IsBackground = true, Name = "UI" };
            // STA, as Windows Forms controls require.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            if (startError != null)
                throw new InvalidOperationException("The UI thread did not start", startError);
            invoker = control;
            Addin = Ui(() => new TestAddin());
        }

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public static void Ui(Action action)
        {
            Exception error = null;
            // Invoke blocks until the delegate has run on the UI thread; the exception is caught
            // inside so it can be rethrown here with its original stack trace.
            invoker.Invoke((MethodInvoker)delegate
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
            });
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Ui<T>(Func<T> func)
        {
            // Filled in by the delegate, which Ui has run before it returns.
            T result = default(T);
            Ui(() => { result = func(); });
            return result;
        }

        public static object Sql(string sql, params object[] args)
        {
            using (OdbcConnection connection = new OdbcConnection(ConnectionString))
            using (OdbcCommand cmd = new OdbcCommand(sql, connection))
            {
                // Arguments bind in order to the '?' placeholders.
                foreach (object arg in args)
                    cmd.Parameters.Add(new OdbcParameter { Value = arg });
                connection.Open();
                // Returns the first column of the first row, or null when there is no row.
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>A new contact with status In and password "pw"; returns its user name.</summary>
        public static string CreateContact(string name)
        {
            string userName = Guid.NewGuid().ToString("N");
            // Recorded before the insert, so cleanup also covers a contact whose later steps fail.
            contacts.Add(userName);
            // The status is the first status row flagged isin.
            Sql("INSERT INTO contacts (username, password, name, statussys) VALUES (?, 'pw', ?, (SELECT statussys FROM statuses WHERE isin LIMIT 1))", userName, name);
            return userName;
        }

        public static int StatusOf(string userName)
        {
            return Convert.ToInt32(Sql("SELECT statussys FROM contacts WHERE username = ?", userName));
        }

        public static int StatusSys(string name)
        {
            return Convert.ToInt32(Sql("SELECT statussys FROM statuses WHERE name = ?", name));
        }

        /// <summary>
        /// Writes the settings file and runs EIOBoardData.Init on the UI thread, closing any
        /// dialog it shows from a timer; returns the number of dialogs closed.
        /// </summary>
        public static int Init(string userName, string password, string connectionString = null)
        {
            // Construction writes the settings file at once, so Init below reads this connection,
            // user and password; a null connection string falls back to the default.
            new DASettings(DASettings.DefaultFileName) { ConnectionString = connectionString ?? ConnectionString, UserName = userName, Password = password };
            int closed = 0;
            Ui(() =>
            {
                // The timer ticks on the UI thread, which a modal dialog opened by Init keeps
                // pumping through its own message loop, so each tick closes any open modal form
                // and counts it.
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
                {
                    timer.Tick += delegate
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        {
                            form.Close();
                            closed++;
                        }
                    };
                    timer.Start();
                    // Set before Init so the library's callbacks reach the test add-in.
                    EIOBoardData.Actions = Addin;
                    EIOBoardData.Init(Addin.InterfaceSys);
                }
            });
            return closed;
        }

        /// <summary>Logs in as a new contact of that name and starts the manager thread; returns its user name.</summary>
        public static string LoginNewContact(string name)
        {
            string userName = CreateContact(name);
            // Any dialog would mean the login failed.
            Assert.Equal(0, Init(userName, "pw"));
            Assert.True(EIOBoardData.IsLoggedIn());
            EIOBoardData.StartRunning();
            return userName;
        }

        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // Polls every 50 ms until the condition holds or the time is up; the final check lets
            // a condition that turns true at the deadline still count.
            while (!condition() && DateTime.Now < end)
                Thread.Sleep(50);
            return condition();
        }
    }
}
