using System.Net;
using System.ServiceModel;
using Galromex.Integration.Fiscal;
using Galromex.Integration.Fiscal.EpFis;
using Galromex.Integration.Fiscal.Example;
using Xunit;

namespace Albeno.Tests
{
    /// <summary>001's IISServiceClient against the fiscal web service hosted by the host example.</summary>
    [Collection("fiscal")]
    public class IISServiceClientTests
    {
        const int SendTimeout = 30;
        readonly FiscalServices services;
        /// <summary>
        /// BasicHttpBinding sends SOAP 1.1 over plain HTTP; xUnit builds a new class instance per
        /// test, so each test gets its own client.
        /// </summary>
        readonly IISServiceClient client = new IISServiceClient(new BasicHttpBinding(), new EndpointAddress(FiscalServices.HostAddress));

        public IISServiceClientTests(FiscalServices services)
        {
            this.services = services;
        }

        [Fact]
        public void TestCertificateAnswersOkOnlyForAnInstalledCertificate()
        {
            Assert.True(client.TestCertificate(services.CertSN).IsOK);
            // An unknown serial must come back as a normal result with IsOK false, not as a fault.
            var unknown = client.TestCertificate("0123456789ABCDEF");
            Assert.False(unknown.IsOK);
            Assert.Equal("NO_CERTIFICATE", unknown.ErrorMessage);
        }

        [Fact]
        public void RegisterENUReturnsATcrCode()
        {
            var result = client.RegisterENU(SendTimeout, true, services.CertSN, Requests.Tcr());
            Assert.True(result.IsOK, result.ErrorMessage);
            Assert.Matches("^[a-z]{2}[0-9]{3}[a-z]{2}[0-9]{3}$", result.TCRCode);
        }

        [Fact]
        public void RegisterENUAsyncReturnsATcrCode()
        {
            // Result blocks until the asynchronous call completes and wraps any failure in an
            // AggregateException.
            var result = client.RegisterENUAsync(SendTimeout, true, services.CertSN, Requests.Tcr()).Result;
            Assert.True(result.IsOK, result.ErrorMessage);
            Assert.NotEmpty(result.TCRCode);
        }

        [Fact]
        public void RegisterCashDepositReturnsAnFcdc()
        {
            var result = client.RegisterCashDeposit(SendTimeout, true, services.CertSN, Requests.CashDeposit("ab123ab123"));
            Assert.True(result.IsOK, result.ErrorMessage);
            Assert.Equal(36, result.FCDC.Length);
        }

        [Fact]
        public void RegisterInvoiceReturnsAJikrAndTheIkofThatCalculateIKOFGives()
        {
            var request = Requests.Invoice("ab123ab123", 1);
            var invoice = request.Invoice;
            var ikof = client.CalculateIKOF(services.CertSN, invoice.Seller.IDNum, invoice.IssueDateTime, invoice.InvOrdNum, invoice.BusinUnitCode, invoice.TCRCode, invoice.SoftCode, invoice.TotPrice);
            Assert.Matches("^[0-9A-F]{32}$", ikof.Value);

            var result = client.RegisterInvoice(SendTimeout, true, services.CertSN, request);
            Assert.True(result.IsOK, result.ErrorMessage);
            Assert.Equal(36, result.JIKR.Length);
            Assert.Equal(ikof.Value, result.IKOF);
            // Only the start of the link is checked: the IKOF from CalculateIKOF and the seller's
            // TIN.
            Assert.StartsWith($"https://efitest.tax.gov.me/ic/#/verify?iic={ikof.Value}&tin={invoice.Seller.IDNum}&", result.Url);
        }

        [Fact]
        public void PrepareExportInvoiceGivesOfflineDataThatRegisterInvoiceFromPayloadRegisters()
        {
            var offline = client.PrepareExportInvoice(SendTimeout, true, services.CertSN, Requests.Invoice("ab123ab123", 2));
            Assert.True(offline.IsOK, offline.ErrorMessage);
            // Nothing was sent to the fiscal service, so there is no JIKR yet.
            Assert.Null(offline.JIKR);
            Assert.Contains("<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">", offline.ExportData);

            // The FailedData of the prepared invoice is the payload; the registration must keep
            // its IKOF.
            var result = client.RegisterInvoiceFromPayload(SendTimeout, true, services.CertSN, offline.FailedData);
            Assert.True(result.IsOK, result.ErrorMessage);
            Assert.Equal(36, result.JIKR.Length);
            Assert.Equal(offline.IKOF, result.IKOF);
        }

        [Theory]
        [InlineData(null, HttpStatusCode.OK, true)]
        [InlineData("refused", HttpStatusCode.OK, false)]
        [InlineData(null, (HttpStatusCode)0, false)]
        public void CGPUDataIsOkOnlyWithoutErrorAndWithStatus200(string errorMessage, HttpStatusCode status, bool isOk)
        {
            // IsOK needs both a null ErrorMessage and status OK; the default status
            // (HttpStatusCode)0 counts as not OK even without an error.
            Assert.Equal(isOk, new CGPUData { ErrorMessage = errorMessage, httpStatusCode = status }.IsOK);
        }
    }
}
