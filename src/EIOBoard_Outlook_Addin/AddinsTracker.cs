/*
 * Periodically checks two add-in load-behavior settings and writes 3 into any setting that holds
 * another value. Each rewrite is reported through Changing, with the old value, and then Changed,
 * with the value read back after the write. Start creates a System.Threading.Timer whose due time
 * and interval both equal Period, and Period cannot change once that timer exists. Each tick runs
 * TmrCallback on a thread-pool thread. Any exception is passed to Error instead of escaping the
 * timer thread.
 */
using System;
using System.Threading;
using EIOBoardLibrary;
using HelperLibrary;
using DAEIOBoard;
using DAEIOBoard.DataAccess.AutoSyncData;

namespace EIOBoard_Outlook_Addin
{
    public class AddinsTracker : IDisposable
    {
        Timer tmr;

        /// <summary>
        /// Fires before changes of the property are made.
        /// </summary>
        public event EventHandler<HelperLibrary.EventArgs<string, int>> Changing;
        /// <summary>
        /// Fires after changes of the property are finished.
        /// </summary>
        public event EventHandler<HelperLibrary.EventArgs<string, int>> Changed;
        /// <summary>
        /// Raised with the exception caught inside TmrCallback; that tick ends, but the timer keeps
        /// firing.
        /// </summary>
        public event EventHandler<EventArgs<Exception>> Error;

        private int period = 0;
        public int Period
        {
            get { return period; }
            set
            {
                // Assigning the current value does nothing, even while running; only a real change
                // throws once the timer exists.
                if (Period != value)
                {
                    if (IsRunning)
                    {
                        throw new PException("Cannot change the period while is running.");
                    }
                    period = value;
                }
            }
        }

        public AddinsTracker()
        {
            syncRoot = new object();
        }

        public AddinsTracker(int period)
            : this()
        {
            Period = period;
        }

        object syncRoot;
        /// <summary>
        /// Waits at most 10 ms for syncRoot; if an earlier tick still holds it, this tick returns
        /// at once, so slow setting writes are skipped rather than queued. The return comes before
        /// the try, so the Monitor.Exit in finally runs only after a successful enter.
        /// </summary>
        protected void TmrCallback(object state)
        {
            if (!Monitor.TryEnter(syncRoot, 10))
            {
                return;
            }

            try
            {
                if (SettingsManager.Settings.EBAddin_LoadBehavior != 3)
                {
                    if (Changing != null)
                        Changing(this, new EventArgs<string, int>("EBAddin_LoadBehavior", SettingsManager.Settings.EBAddin_LoadBehavior));
                    SettingsManager.Settings.EBAddin_LoadBehavior = 3;
                    if (Changed != null)
                        Changed(this, new EventArgs<string, int>("EBAddin_LoadBehavior", SettingsManager.Settings.EBAddin_LoadBehavior));
                }

                if (SettingsManager.Settings.EBAddinExt_LoadBehavior != 3)
                {
                    if (Changing != null)
                        Changing(this, new EventArgs<string, int>("EBAddinExt_LoadBehavior", SettingsManager.Settings.EBAddinExt_LoadBehavior));
                    SettingsManager.Settings.EBAddinExt_LoadBehavior = 3;
                    if (Changed != null)
                        Changed(this, new EventArgs<string, int>("EBAddinExt_LoadBehavior", SettingsManager.Settings.EBAddinExt_LoadBehavior));
                }
            }
            catch (Exception ex)
            {
                if (Error != null)
                    Error(this, new EventArgs<Exception>(ex));
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        public bool IsRunning
        {
            get { return tmr != null; }
        }

        public void Start()
        {
            if (IsRunning)
            {
                return;
            }

            // With the default Period of 0 the timer fires once immediately and never repeats; a
            // Period of Timeout.Infinite never fires, and any other negative value makes the Timer
            // constructor throw.
            tmr = new Timer(
                TmrCallback,
                new object(),
                Period,
                Period
                );
        }

        public void Dispose()
        {
            if (tmr != null)
                tmr.Dispose();
        }
    }
}
