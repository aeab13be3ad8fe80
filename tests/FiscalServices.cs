using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace Albeno.Tests
{
    /// <summary>
    /// Runs the fiscal service stand-in (https://localhost:8443/fs-v1, as tests/App.config and the host's
    /// config name it) and the IIS host example (http://localhost:8733/IISService.svc) for the tests.
    /// </summary>
    public class FiscalServices : IDisposable
    {
        public const string HostAddress = "http://localhost:8733/IISService.svc";
        static readonly string Certificates = Environment.GetEnvironmentVariable("ALBENO_CERTS") ?? "/tmp/albeno-certs";
        Process stub, host;

        /// <summary>The serial of the signing certificate that scripts/setup-certificates.sh installed.</summary>
        public readonly string CertSN;

        public FiscalServices()
        {
            using (var store = new X509Store(StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadOnly);
                // Takes the serial of the first certificate whose subject matches; [0] throws when
                // none is installed, failing the whole collection.
                CertSN = store.Certificates.Find(X509FindType.FindBySubjectName, "Albeno Fiscal Test", false)[0].SerialNumber;
            }
            StartStub();
            host = Start("mono", Path.Combine(TestPaths.Built("005_AlbenoFiscal/example"), "Albeno.Fiscal.Host.exe") + " " + HostAddress, "IISService listening");
        }

        public void StartStub()
        {
            stub = Start("dotnet", Path.Combine(TestPaths.Built("stubs/FiscalService", "net10.0"), "FiscalService.dll")
                + $" --urls https://localhost:8443 --cert {Certificates}/localhost.crt --key {Certificates}/localhost.key", "FiscalService listening");
        }

        public void StopStub()
        {
            stub.Kill();
            stub.WaitForExit();
        }

        static Process Start(string file, string arguments, string ready)
        {
            var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
            string line;
            // Reads output until the ready text appears; a null line means the process closed its
            // output, usually by exiting, before it became ready.
            while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains(ready)) { }
            if (line == null) throw new InvalidOperationException(file + " " + arguments + " did not start");
            return process;
        }

        public void Dispose()
        {
            host.Kill();
            if (!stub.HasExited) StopStub();
        }
    }

    /// <summary>
    /// Binds the fixture to the collection: xUnit creates it once for all classes marked fiscal and
    /// does not run their tests in parallel.
    /// </summary>
    [CollectionDefinition("fiscal")]
    public class FiscalCollection : ICollectionFixture<FiscalServices> { }
}
