// Stand-in for Microsoft.Web.WebView2 (Core and WinForms): Edge's WebView2 runtime does not exist on Linux.
// It holds only the members Helper.cs uses. Setting Source fetches the page with HttpClient and raises
// WebResourceResponseReceived; ExecuteScriptAsync answers only "document.body.outerHTML", from the fetched
// page. ClientCertificateRequested and ScriptDialogOpening are never raised.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2EnvironmentOptions { }

    public class CoreWebView2Environment
    {
        // Completes later, as WebView2 does; fails for a fixed-version browser folder that does not exist.
        public static async Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null, string userDataFolder = null, CoreWebView2EnvironmentOptions options = null)
        {
            await Task.Yield();
            if (browserExecutableFolder != null && !Directory.Exists(browserExecutableFolder))
                throw new DirectoryNotFoundException("Browser folder not found: " + browserExecutableFolder);
            return new CoreWebView2Environment();
        }
    }

    public class CoreWebView2Settings
    {
        public bool AreDefaultScriptDialogsEnabled { get; set; } = true;
    }

    public class CoreWebView2WebResourceRequest
    {
        internal CoreWebView2WebResourceRequest(string uri) => Uri = uri;
        public string Uri { get; }
    }

    public class CoreWebView2WebResourceResponseReceivedEventArgs : EventArgs
    {
        internal CoreWebView2WebResourceResponseReceivedEventArgs(string uri) => Request = new CoreWebView2WebResourceRequest(uri);
        public CoreWebView2WebResourceRequest Request { get; }
    }

    public class CoreWebView2ClientCertificate { }

    public class CoreWebView2ClientCertificateRequestedEventArgs : EventArgs
    {
        public IReadOnlyList<CoreWebView2ClientCertificate> MutuallyTrustedCertificates { get; } = new List<CoreWebView2ClientCertificate>();
        public CoreWebView2ClientCertificate SelectedCertificate { get; set; }
        public bool Handled { get; set; }
    }

    public class CoreWebView2ScriptDialogOpeningEventArgs : EventArgs
    {
        public void Accept() { }
    }

    public class CoreWebView2
    {
        private static readonly HttpClient Http = new HttpClient();
        private string body = "<body></body>";

        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();
#pragma warning disable CS0067 // declared for Helper.cs, never raised
        public event EventHandler<CoreWebView2ScriptDialogOpeningEventArgs> ScriptDialogOpening;
        public event EventHandler<CoreWebView2ClientCertificateRequestedEventArgs> ClientCertificateRequested;
#pragma warning restore CS0067
        public event EventHandler<CoreWebView2WebResourceResponseReceivedEventArgs> WebResourceResponseReceived;

        // Like WebView2, the result comes back JSON-encoded (here always a string literal).
        public Task<string> ExecuteScriptAsync(string javaScript) => javaScript == "document.body.outerHTML"
            ? Task.FromResult(JsonString(body))
            : throw new NotSupportedException("The stand-in runs no script but document.body.outerHTML.");

        // Fetches the page, then on the control's UI thread keeps its body element and raises WebResourceResponseReceived.
        internal async void Navigate(Control owner, string uri)
        {
            using (var response = await Http.GetAsync(uri))
            {
                var html = await response.Content.ReadAsStringAsync();
                var match = Regex.Match(html, @"<body[\s\S]*</body>", RegexOptions.IgnoreCase);
                owner.BeginInvoke(new Action(() =>
                {
                    body = match.Success ? match.Value : "<body>" + html + "</body>";
                    WebResourceResponseReceived?.Invoke(this, new CoreWebView2WebResourceResponseReceivedEventArgs(uri));
                }));
            }
        }

        private static string JsonString(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
                sb.Append(c == '"' || c == '\\' ? "\\" + c : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString());
            return sb.Append('"').ToString();
        }
    }

    public class CoreWebView2CreationProperties { }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control, ISupportInitialize
    {
        private Uri source;

        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public Color DefaultBackgroundColor { get; set; } = Color.White;
        public double ZoomFactor { get; set; } = 1D;
        public CoreWebView2 CoreWebView2 { get; private set; }

        // Navigates when the address changes, so setting the same one again does nothing.
        public Uri Source
        {
            get => source;
            set
            {
                bool changed = source == null || source.AbsoluteUri != value.AbsoluteUri;
                source = value;
                if (changed && CoreWebView2 != null)
                    CoreWebView2.Navigate(this, value.AbsoluteUri);
            }
        }

        // Completes later on the UI thread, as WebView2 does (never inside the caller, e.g. a form's Load).
        public async Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            await Task.Yield();
            if (CoreWebView2 == null)
                CoreWebView2 = new CoreWebView2();
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
