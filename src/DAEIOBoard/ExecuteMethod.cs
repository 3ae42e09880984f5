using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace DAEIOBoard
{
    public static class ExecuteMethod
    {
        /// <summary>
        /// Runs the handler on a new thread of the given apartment and waits for it. An exception of
        /// the handler is rethrown as it was (same object, original stack trace kept).
        /// </summary>
        public static void Run(ApartmentState state, DoWorkEventHandler handler, object sender, DoWorkEventArgs e)
        {
            ExceptionDispatchInfo error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    handler(sender, e);
                }
                catch (Exception ex)
                {
                    error = ExceptionDispatchInfo.Capture(ex);
                }
            });
            thread.SetApartmentState(state);
            thread.Start();
            thread.Join();
            error?.Throw();
        }
    }
}
