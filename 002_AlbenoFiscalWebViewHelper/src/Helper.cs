/*
 * Runs a window that loads a URL in WebView2 with no visible UI, pulls a 36-character value that
 * follows "JIKR" out of the page after a response whose request URI contains "invoiceissuereport",
 * writes it to a file and closes. The constructor stores the arguments, Load builds the browser,
 * wires the handlers and only then navigates, and the response handler extracts the value and
 * closes the form. Script dialogs are accepted and a client certificate is picked automatically,
 * so neither prompt waits for input. Failures are logged and close the window.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.IO;
using System.Windows.Forms;
using System.Web.Helpers;

using log4net;
using System.Reflection;

namespace Albeno.Fiscal.WebViewHelper
{
    public class Helper : Form
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string filePath;
        private string url;
        private string browserPath;

        public Helper() => InitializeComponent();

        public Helper(string[] args) : this()
        {
            // Any other argument count leaves all three fields null, so Load then fails on the
            // null URL, logs and closes.
            if ((args != null) && (args.Length == 3))
            {
                filePath = args[0];
                url = args[1];
                browserPath = args[2];
            }
            Logger.Info(string.Format("Primljeni parametri FilePath:{0}, Url:{1}, BrowserPath:{2}",filePath,url,browserPath));
        }

        private async void Helper_Load(object sender, EventArgs e)
        {
            try
            {
                // A blank browser path falls back to the default WebView2 runtime lookup.
                if (!string.IsNullOrWhiteSpace(browserPath))
                {
                    var env = await CoreWebView2Environment.CreateAsync(browserPath, null, null);
                    await webView.EnsureCoreWebView2Async(env);
                }
                else
                {
                    await webView.EnsureCoreWebView2Async(null);
                }
                // Handlers are attached after EnsureCoreWebView2Async, because CoreWebView2 is
                // null until it completes, and before Source is set, so the first responses are
                // not missed.
                webView.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
                webView.CoreWebView2.ScriptDialogOpening += CoreWebView2_ScriptDialogOpening;
                webView.CoreWebView2.ClientCertificateRequested += CoreWebView2_ClientCertificateRequested;
                webView.CoreWebView2.WebResourceResponseReceived += CoreWebView2_WebResourceResponseReceived;

                // A relative or null URL throws here and ends in the catch below.
                webView.Source = new Uri(url, UriKind.Absolute);
            }
            catch (Exception ex)
            {
                Logger.Error("Load", ex);
                this.Close();
            }
        }

        private async void CoreWebView2_WebResourceResponseReceived(object sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
            // Every response is seen here, so the case-insensitive match limits the work to report
            // requests, and each one that matches reads the page and closes the window.
            if (e.Request.Uri.ToLower().Contains("invoiceissuereport"))
            {
                try
                {
                    // ExecuteScriptAsync returns the HTML as a JSON string literal, so Json.Decode
                    // unescapes it. A non-string result gives null, which then throws and is
                    // caught below.
                    string content = Json.Decode(await webView.CoreWebView2.ExecuteScriptAsync("document.body.outerHTML")) as string;
                    int startPosJikr = content.IndexOf("JIKR");
                    if (startPosJikr > 0)
                    {
                        int endPosJikr = content.IndexOf("</p", startPosJikr);
                        if (endPosJikr > 0)
                        {
                            // The value starts 16 characters after "JIKR" and ends at the next
                            // "</p". For example, "JIKR" at 100 and "</p" at 152 give
                            // Substring(116, 36), which is accepted. A gap shorter than 16 throws
                            // and is caught.
                            string jikrCandidate = content.Substring(startPosJikr + 16, (endPosJikr - startPosJikr) - 16);
                            if (jikrCandidate.Length == 36)
                            {
                                File.WriteAllText(filePath, jikrCandidate);
                                Logger.Info(string.Format("Vracen JIKR:{0}", jikrCandidate));
                            }
                            else
                            {
                                // Writing null leaves the file empty, as every branch without a
                                // valid value does.
                                File.WriteAllText(filePath, null);
                                Logger.Info(string.Format("Nije proradjen validan JIKR:{0}", jikrCandidate));
                            }
                        }
                        else
                        {
                            File.WriteAllText(filePath, null);
                            Logger.Info("Nije proradjen validan JIKR");
                        }
                    }
                    else
                    {
                        File.WriteAllText(filePath, null);
                        Logger.Info("Nije proradjen uopste JIKR");
                    }
                    this.Close();
                }
                catch (Exception ex)
                {
                    // A page the JIKR cannot be read from also closes the window (first, so that a
                    // file that cannot be written keeps it no longer open) and creates the file empty.
                    Logger.Error("WebResource", ex);
                    this.Close();
                    File.WriteAllText(filePath, null);
                }

            }
        }

        /// <summary>
        /// Picks the first mutually trusted certificate without prompting. With none, the request
        /// proceeds with no certificate, because Handled is still set.
        /// </summary>
        private void CoreWebView2_ClientCertificateRequested(object sender, CoreWebView2ClientCertificateRequestedEventArgs e)
        {
            if ((e.MutuallyTrustedCertificates != null) && (e.MutuallyTrustedCertificates.Count > 0))
            {
                e.SelectedCertificate = e.MutuallyTrustedCertificates[0];
            }
            e.Handled = true;
        }

        /// <summary>
        /// Accepting each dialog answers alert, confirm and prompt without showing them, which is
        /// possible only because default dialogs are disabled in Load.
        /// </summary>
        private void CoreWebView2_ScriptDialogOpening(object sender, CoreWebView2ScriptDialogOpeningEventArgs e) => e.Accept();

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The browser and the form are sized 1×1, minimized, borderless and hidden from the
        /// taskbar, so the window is effectively invisible. Load is wired to Helper_Load here.
        /// </summary>
        private void InitializeComponent()
        {
            webView = new Microsoft.Web.WebView2.WinForms.WebView2();
            ((System.ComponentModel.ISupportInitialize)(webView)).BeginInit();
            SuspendLayout();
            // 
            // webView
            // 
            webView.CreationProperties = null;
            webView.DefaultBackgroundColor = System.Drawing.Color.White;
            webView.Dock = DockStyle.Fill;
            webView.Location = new System.Drawing.Point(0, 0);
            webView.Name = "webView";
            webView.Size = new System.Drawing.Size(1, 1);
            webView.TabIndex = 0;
            webView.ZoomFactor = 1D;
            webView.Visible = false;
            // 
            // Helper
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1, 1);
            ControlBox = false;
            Controls.Add(webView);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Helper";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Helper";
            WindowState = FormWindowState.Minimized;
            Load += Helper_Load;
            ((System.ComponentModel.ISupportInitialize)(webView)).EndInit();
            ResumeLayout(false);
        }
        private System.ComponentModel.IContainer components;
        private WebView2 webView;
    }
}
