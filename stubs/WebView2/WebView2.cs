// Stand-in for the WebView2 WinForms control (Microsoft.Web.WebView2.WinForms), which needs the Edge
// runtime that does not run here. It loads nothing: navigating only raises NavigationCompleted.
// Its events come on the control's thread after the call that caused them returns.
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        private Uri source;

        /// <summary>
        /// The stand-in's window exists from construction, so callers can marshal to it at once.
        /// </summary>
        public WebView2()
        {
            CreateHandle();
        }

        public CoreWebView2 CoreWebView2 { get; private set; }

        public double ZoomFactor { get; set; } = 1D;

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        /// <summary>
        /// Setting it navigates; the stand-in loads nothing and reports the navigation as completed.
        /// </summary>
        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                Navigate();
            }
        }

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            Post(() =>
            {
                if (CoreWebView2 == null)
                {
                    CoreWebView2 = new CoreWebView2(this);
                    CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs(true, null));
                }
                done.SetResult(true);
            });
            return done.Task;
        }

        public void Reload()
        {
            Navigate();
        }

        private void Navigate()
        {
            Post(() => NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(true)));
        }

        /// <summary>
        /// Runs the action on the control's thread after the current call returns.
        /// </summary>
        internal void Post(Action action)
        {
            BeginInvoke(action);
        }
    }
}
