// Stand-in for the WebView2 core (Microsoft.Web.WebView2.Core), which needs the Edge runtime that
// does not run here. Scripts are not run: each is recorded in Scripts and traced, and
// ExecuteScriptAsync answers the JSON text null. The host raises WebMessageReceived as the page would.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using WebView2Control = Microsoft.Web.WebView2.WinForms.WebView2;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        private readonly WebView2Control owner;

        internal CoreWebView2(WebView2Control owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Every script given to AddScriptToExecuteOnDocumentCreatedAsync or ExecuteScriptAsync, in order.
        /// </summary>
        public List<string> Scripts { get; } = new List<string>();

        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs> WebMessageReceived;

        /// <summary>
        /// Answers the id of the added script.
        /// </summary>
        public Task<string> AddScriptToExecuteOnDocumentCreatedAsync(string javaScript)
        {
            return Answer("AddScriptToExecuteOnDocumentCreated", javaScript, Scripts.Count.ToString());
        }

        /// <summary>
        /// Answers the script's result as JSON: always null here.
        /// </summary>
        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            return Answer("ExecuteScript", javaScript, "null");
        }

        public void OpenDevToolsWindow()
        {
            Trace.WriteLine("[WebView2] OpenDevToolsWindow (no developer tools in the stand-in)");
        }

        /// <summary>
        /// Host's side: the page posts a message (JSON text); WebMessageReceived follows on the control's thread.
        /// </summary>
        public void PostWebMessageFromPage(string webMessageAsJson)
        {
            owner.Post(() => WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(webMessageAsJson)));
        }

        private Task<string> Answer(string kind, string javaScript, string result)
        {
            Scripts.Add(javaScript);
            Trace.WriteLine($"[WebView2] {kind}: {javaScript}");
            TaskCompletionSource<string> done = new TaskCompletionSource<string>();
            owner.Post(() => done.SetResult(result));
            return done.Task;
        }
    }

    public sealed class CoreWebView2Environment
    {
        private CoreWebView2Environment()
        {
        }

        /// <summary>
        /// Completes on the calling thread's message loop after the call returns, as the runtime does.
        /// </summary>
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null, CoreWebView2EnvironmentOptions options = null)
        {
            TaskCompletionSource<CoreWebView2Environment> done = new TaskCompletionSource<CoreWebView2Environment>();
            SynchronizationContext.Current.Post(s => done.SetResult(new CoreWebView2Environment()), null);
            return done.Task;
        }

        /// <summary>
        /// The "installed runtime" is the stand-in itself: its own assembly version.
        /// </summary>
        public static string GetAvailableBrowserVersionString()
        {
            return typeof(CoreWebView2Environment).Assembly.GetName().Version.ToString();
        }
    }

    public class CoreWebView2EnvironmentOptions
    {
    }

    public class CoreWebView2InitializationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2InitializationCompletedEventArgs(bool isSuccess, Exception initializationException)
        {
            IsSuccess = isSuccess;
            InitializationException = initializationException;
        }

        public bool IsSuccess { get; }
        public Exception InitializationException { get; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2NavigationCompletedEventArgs(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; }
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        internal CoreWebView2WebMessageReceivedEventArgs(string webMessageAsJson)
        {
            WebMessageAsJson = webMessageAsJson;
        }

        public string WebMessageAsJson { get; }
    }
}
