/*
 * Runs the repeater service under mono-service in a fresh temporary folder, with its config edited
 * to add the example service as a periodic job. It then reads the log for the start line and a
 * second repetition, sends TERM to the process whose id mono-service wrote to the lock file, and
 * checks for the stop lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Albeno.Tests
{
    public class RepeaterWinServiceTests
    {
        [Fact]
        public void MonoServiceStartsRepeatsAndStopsTheConfiguredService()
        {
            var dir = Path.Combine(Path.GetTempPath(), "repeater-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var file in Directory.GetFiles(TestPaths.Built("004_AlbenoFiscalRepeaterWinService")))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            File.Copy(Path.Combine(TestPaths.Built("003_AlbenoCommonsServiceContainer/example"), "Albeno.Commons.ServiceContainer.Example.dll"), Path.Combine(dir, "Albeno.Commons.ServiceContainer.Example.dll"));
            var config = Path.Combine(dir, "Albeno.Fiscal.RepeaterWinService.exe.config");
            // Replace inserts the example service into every <services> tag of the copied config,
            // so the repeater runs it periodically.
            File.WriteAllText(config, File.ReadAllText(config).Replace("<services>",
                "<services><service Name=\"example\" Type=\"Albeno.Commons.ServiceContainer.Example.ExampleService, Albeno.Commons.ServiceContainer.Example\" Execution=\"Periodic\" Period=\"2\" />"));
            var log = Path.Combine(dir, "Albeno.Fiscal.RepeaterWinService.log");
            var lockFile = Path.Combine(dir, "repeater.lock");

            // The test relies on the launcher returning while the service keeps running in the
            // background.
            Process.Start(new ProcessStartInfo("mono-service", $"-l:{lockFile} -d:{dir} Albeno.Fiscal.RepeaterWinService.exe") { UseShellExecute = false, WorkingDirectory = dir }).WaitForExit();
            Assert.True(WaitFor(log, "example repetition 2."), "no second repetition");
            var text = ReadShared(log);
            Assert.Contains("Servis startovan", text);
            // The stop line must not appear before the TERM signal below.
            Assert.DoesNotContain("Servis zaustavljen", text);

            // The lock file holds the process id of the running service.
            Process.Start("kill", "-TERM " + File.ReadAllText(lockFile).Trim()).WaitForExit();
            Assert.True(WaitFor(log, "Servis zaustavljen"), "no stop");
            Assert.Contains("example stopped.", ReadShared(log));
        }

        static bool WaitFor(string file, string text)
        {
            // Polls up to 100 times with 100 ms pauses, about 10 seconds, before giving up.
            for (var i = 0; i < 100; i++, Thread.Sleep(100))
                if (File.Exists(file) && ReadShared(file).Contains(text)) return true;
            return false;
        }

        static string ReadShared(string file)
        {
            // FileShare.ReadWrite lets the test read the log while the service still holds it open
            // for writing.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }
    }
}
