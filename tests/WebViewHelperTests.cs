/*
 * End-to-end tests for the built helper executable, run under `xvfb-run` with mono. `RunAgainst`
 * serves a given HTML page on a free localhost port, runs the helper with an output path and a
 * report URL, and returns the text the helper wrote. `Run` starts the process and waits up to 30
 * seconds. The argument-count test instead reads only the log text the helper appended during that
 * run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Albeno.Tests
{
    /// <summary>Runs the built Albeno.Fiscal.WebViewHelper.exe under Xvfb against a page this test serves on localhost.</summary>
    public class WebViewHelperTests
    {
        private const string Jikr = "3f2a9c1e-8b7d-4e6f-a5c3-2d1b0e9f8a7c";

        private static readonly string ExeDir = TestPaths.Built("002_AlbenoFiscalWebViewHelper");

        [Fact]
        public void WritesJikrFromReportPage()
        {
            // The expected result is just the code, so the label, colon and `&nbsp;` in front of
            // it must not end up in the output.
            string html = $"<html><body><h1>Invoice</h1><p><b>JIKR</b>: &nbsp;{Jikr}</p><p>Total</p></body></html>";
            Assert.Equal(Jikr, RunAgainst(html));
        }

        [Theory]
        [InlineData("<p>No code</p>")]
        [InlineData("<p>JIKR</p>")] // too short to cut a candidate from: the read throws
        public void WritesEmptyFileWhenReportHasNoJikr(string paragraph)
        {
            // An empty string, not a missing file, is expected: the helper still creates the
            // output file when it finds no code.
            Assert.Equal("", RunAgainst($"<html><body>{paragraph}</body></html>"));
        }

        [Fact]
        public void LogsAndClosesOnWrongArgumentCount()
        {
            string log = Path.Combine(ExeDir, "Albeno.Fiscal.WebViewHelper.log");
            // Remembering the old length lets the test read only what this run appends to a log
            // that persists between runs.
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;
            Assert.True(Run("\"only-one-argument\""), "helper did not close");
            string added;
            // `FileShare.ReadWrite` lets the log be opened even if another handle still has it
            // open for writing.
            using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                reader.BaseStream.Seek(before, SeekOrigin.Begin);
                added = reader.ReadToEnd();
            }
            Assert.Contains("Primljeni parametri FilePath:, Url:, BrowserPath:", added);
            Assert.Contains("ERROR", added);
        }

        // Serves html at a URL containing InvoiceIssueReport, runs the helper and returns what it wrote.
        private static string RunAgainst(string html)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Binding to port 0 asks the OS for a free port; the probe is released so
            // `HttpListener` can take that port.
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string outFile = Path.GetTempFileName();
            // Removing the temp file means any content read afterwards was written by the helper.
            File.Delete(outFile);
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://localhost:{port}/");
                listener.Start();
                Task.Run(async () =>
                {
                    while (listener.IsListening)
                    {
                        // Every request, whatever its path, gets the same page, and the loop ends
                        // once the listener is closed.
                        var context = await listener.GetContextAsync();
                        byte[] body = Encoding.UTF8.GetBytes(html);
                        context.Response.ContentType = "text/html; charset=utf-8";
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
                // The arguments are the output file, the report URL and an empty third value.
                Assert.True(Run($"\"{outFile}\" \"http://localhost:{port}/Fiscal/InvoiceIssueReport?id=1\" \"\""), "helper did not close");
            }
            try { return File.ReadAllText(outFile); }
            finally { File.Delete(outFile); }
        }

        // Runs the helper with these arguments; true when it ended by itself within 30 seconds.
        private static bool Run(string arguments)
        {
            // `-a` lets `xvfb-run` choose a free display number, so parallel runs don't collide.
            var start = new ProcessStartInfo("xvfb-run", $"-a mono \"{Path.Combine(ExeDir, "Albeno.Fiscal.WebViewHelper.exe")}\" {arguments}") { UseShellExecute = false };
            using (var process = Process.Start(start))
            {
                if (process.WaitForExit(30000))
                    return true;
                // A helper that hangs is killed so the test run does not block; the caller sees
                // false.
                process.Kill();
                return false;
            }
        }
    }
}
