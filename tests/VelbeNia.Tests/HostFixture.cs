/*
 * Starts the Outlook host for a fresh database contact and settings directory, running its message
 * loop on a separate STA thread. Tests reach the UI thread through the captured synchronization
 * context in Ui, drive the host with text commands through Send, and query the database through
 * Sql. Dispose sends quit unless a test already did, then deletes the contact, its future statuses
 * and every calendar event recorded in CalendarEvents.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EIOBoardLibrary;
using OutlookHost;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelbeNia.Tests
{
    /// <summary>
    /// The add-in started by the host's own start, on a UI thread of its own, for a new contact
    /// whose user name and password are in a settings file of a temporary XDG_CONFIG_HOME. Modal
    /// dialogs are closed by a timer on the UI thread and their titles kept in Dialogs.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        /// <summary>
        /// The EIOBOARD_ODBC variable overrides the built-in connection to a local PostgreSQL
        /// database.
        /// </summary>
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("EIOBOARD_ODBC")
            ?? "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=eioboard;Uid=eioboard;Pwd=eioboard;";
        /// <summary>
        /// Format "N" gives 32 hex digits without hyphens, so each fixture has its own contact user
        /// name and config directory.
        /// </summary>
        public readonly string UserName = Guid.NewGuid().ToString("N");
        public readonly List<string> Dialogs = new List<string>();
        public readonly List<string> CalendarEvents = new List<string>();
        public Host Host;
        private readonly Thread thread;
        private SynchronizationContext context;
        private bool quitSent;

        public HostFixture()
        {
            // Set before anything reads or writes settings, so the settings file lands in a
            // directory used by this run only.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "velbenia-tests-" + UserName));
            Sql("INSERT INTO contacts (username, password, name, statussys) VALUES (?, 'pw', 'Test User', ?)", UserName, StatusSys("In"));
            // Only the effect of constructing this object matters; the instance is not kept.
            new DASettings(DASettings.DefaultFileName) { UserName = UserName, Password = "pw" };
            ManualResetEventSlim started = new ManualResetEventSlim();
            Exception startError = null;
            thread = new Thread(() =>
            {
                try
                {
                    Host = Host.Start();
                }
                catch (Exception ex)
                {
                    startError = ex;
                    // Signals even on failure, so the constructor stops waiting and rethrows the
                    // error below.
                    started.Set();
                    return;
                }
                // Captured after Host.Start; Ui sends through this context, so it must not be null
                // here.
                context = SynchronizationContext.Current;
                System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };
                closer.Tick += delegate
                {
                    // ToList copies the modal forms first because closing a form changes
                    // Application.OpenForms.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        lock (Dialogs)
                            Dialogs.Add(form.Text);
                        form.Close();
                    }
                };
                closer.Start();
                started.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            // WinForms controls need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            started.Wait();
            if (startError != null)
                throw new InvalidOperationException("Host.Start failed", startError);
        }

        public string Send(string command)
        {
            // Remembered so Dispose does not send quit a second time.
            quitSent |= command == "quit";
            return Host.Send(command);
        }

        /// <summary>Runs the action on the UI thread.</summary>
        public T Ui<T>(Func<T> func)
        {
            T result = default(T);
            Exception error = null;
            // Send blocks until the delegate has run on the UI thread. An exception is caught
            // there and rethrown here wrapped, with the original as InnerException.
            context.Send(s =>
            {
                try { result = func(); }
                catch (Exception ex) { error = ex; }
            }, null);
            if (error != null)
                throw new TargetInvocationException(error);
            return result;
        }

        public static object Sql(string sql, params object[] args)
        {
            using (OdbcConnection connection = new OdbcConnection(ConnectionString))
            using (OdbcCommand command = new OdbcCommand(sql, connection))
            {
                foreach (object arg in args)
                    command.Parameters.Add(new OdbcParameter { Value = arg });
                connection.Open();
                // Parameters bind to the ? marks in order. ExecuteScalar returns the first column
                // of the first row, or null when there is none, as after a DELETE.
                return command.ExecuteScalar();
            }
        }

        public static int StatusSys(string name)
        {
            // An unknown status name yields null, which Convert.ToInt32 turns into 0.
            return Convert.ToInt32(Sql("SELECT statussys FROM statuses WHERE name = ?", name));
        }

        public int ContactSys
        {
            get { return Convert.ToInt32(Sql("SELECT contactsys FROM contacts WHERE username = ?", UserName)); }
        }

        public static bool WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // Polls every 100 ms and checks once more after the deadline, so a condition that
            // turns true at the end still counts.
            while (!condition() && DateTime.Now < end)
                Thread.Sleep(100);
            return condition();
        }

        /// <summary>A private field or method of the add-in's own code, reached as the check guards it.</summary>
        public static object Call(object target, string name, params object[] args)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
            Type type = target as Type ?? target.GetType();
            object instance = target is Type ? null : target;
            // Takes the first method with this name and argument count, called statically when
            // target is a Type. Without such a method the name is read as a field.
            MethodInfo method = type.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
            return method != null ? method.Invoke(instance, args) : type.GetField(name, flags).GetValue(instance);
        }

        public void Dispose()
        {
            // After a quit the UI thread may still be leaving its loop, where a Send would wait forever.
            if (!quitSent)
                Send("quit");
            thread.Join(10000);
            int contact = ContactSys;
            Sql("DELETE FROM futurestatuses WHERE contactsys = ?", contact);
            Sql("DELETE FROM contacts WHERE contactsys = ?", contact);
            foreach (string globalID in CalendarEvents)
                Sql("DELETE FROM calendarevents WHERE globalappointmentid = ?", globalID);
        }
    }

    /// <summary>Runs a class's tests in the order of their names (the jobs in a user's order).</summary>
    public class ByNameOrderer : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            // Ordered by method name, so Job2_ runs before Job2b_ and Job6a before Job6b.
            return testCases.OrderBy(t => t.TestMethod.Method.Name);
        }
    }
}
