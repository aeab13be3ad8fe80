using System;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Albeno.Fiscal;
using Albeno.Fiscal.Common;
using Albeno.Fiscal.Common.FiscalServiceCG;
using Galromex.Integration.Fiscal.Example;
using Xunit;

namespace Albeno.Tests
{
    /// <summary>Implementation against the fiscal service stand-in, as a program (not a web app) uses it.</summary>
    [Collection("fiscal")]
    public class FiscalImplementationTests
    {
        const string Tcr = "ab123ab123";
        readonly FiscalServices services;

        public FiscalImplementationTests(FiscalServices services) => this.services = services;

        /// <summary>
        /// Every call builds a new instance with a 30 timeout and the test flag set, so no test
        /// shares Implementation state with another.
        /// </summary>
        Implementation Fiscal(bool directCall) => new Implementation(30, true, services.CertSN, directCall, IsWebApp: false);

        [Fact]
        public void TestCertificateFindsOnlyTheInstalledCertificate()
        {
            var installed = Fiscal(false).TestCertificate();
            Assert.True(installed.IsOK, installed.ErrorMessage);
            // Expects that no installed certificate has this serial, so the lookup fails with the
            // NO_CERTIFICATE message.
            Assert.Equal("NO_CERTIFICATE", new Implementation(30, true, "0123456789ABCDEF", IsWebApp: false).TestCertificate().ErrorMessage);
        }

        [Fact]
        public void CalculateIKOFGivesTheIICThatRegisterInvoiceComputes()
        {
            var fiscal = Fiscal(false);
            var request = Requests.Invoice(Tcr, 2);
            var i = request.Invoice;
            var ikof = fiscal.CalculateIKOF(i.Seller.IDNum, i.IssueDateTime, i.InvOrdNum, i.BusinUnitCode, i.TCRCode, i.SoftCode, i.TotPrice);
            var registered = fiscal.RegisterInvoice(request, false);
            Assert.True(registered.IsOK, registered.ErrorMessage);
            Assert.Matches("^[0-9A-F]{32}$", ikof.Value);
            Assert.Equal(ikof.Value, registered.IKOF);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RegistersTcrCashDepositAndInvoice(bool directCall)
        {
            var fiscal = Fiscal(directCall);
            var tcr = fiscal.RegisterENU(Requests.Tcr());
            Assert.True(tcr.IsOK, tcr.ErrorMessage);
            Assert.False(string.IsNullOrEmpty(tcr.TCRCode));
            var deposit = fiscal.RegisterCashDeposit(Requests.CashDeposit(tcr.TCRCode), false);
            Assert.True(deposit.IsOK, deposit.ErrorMessage);
            Assert.False(string.IsNullOrEmpty(deposit.FCDC));
            var request = Requests.Invoice(tcr.TCRCode, 1);
            var invoice = fiscal.RegisterInvoice(request, false);
            Assert.True(invoice.IsOK, invoice.ErrorMessage);
            Assert.Equal(36, invoice.JIKR.Length);
            Assert.Matches("^[0-9A-F]{32}$", invoice.IKOF);
            Assert.Equal(VerifyUrl(request.Invoice, invoice.IKOF), invoice.Url);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void InvoiceUnsentWhileTheServiceIsDownIsRegisteredLaterFromItsFailedData(bool directCall)
        {
            var fiscal = Fiscal(directCall);
            OperationResultRegisterInvoice offline;
            services.StopStub();
            try { offline = fiscal.RegisterInvoice(Requests.Invoice(Tcr, 3), false); }
            finally { services.StartStub(); }
            Assert.Equal(HttpStatusCode.ServiceUnavailable, offline.httpStatusCode);
            var header = offline.FailedData.XmlDeserializeFromString<RegisterInvoiceRequest>().Header;
            // An unreachable service must leave the request marked Item0 in FailedData, unlike the
            // Item3 that the refused invoice below gets.
            Assert.True(header.SubseqDelivTypeSpecified);
            Assert.Equal(SubseqDelivTypeSType.Item0, header.SubseqDelivType);
            Assert.False(string.IsNullOrEmpty(offline.ExportData));

            // Resending the stored request must keep the IKOF of the failed attempt rather than
            // produce a new one.
            var later = fiscal.RegisterInvoiceFromPayload(offline.FailedData);
            Assert.True(later.IsOK, later.ErrorMessage);
            Assert.Equal(36, later.JIKR.Length);
            Assert.Equal(offline.IKOF, later.IKOF);
        }

        [Fact]
        public void PrepareExportInvoiceSignsWithoutContactingTheService()
        {
            var request = Requests.Invoice(Tcr, 4);
            OperationResultRegisterInvoice prepared;
            services.StopStub();
            try { prepared = Fiscal(false).PrepareExportInvoice(request, false); }
            finally { services.StartStub(); }
            Assert.True(prepared.IsOK, prepared.ErrorMessage);
            Assert.Matches("^[0-9A-F]{32}$", prepared.IKOF);
            Assert.Contains("<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">", prepared.ExportData);
            Assert.Equal(VerifyUrl(request.Invoice, prepared.IKOF), prepared.Url);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void InvoiceWhoseIICDoesNotMatchItsSignatureIsRefused(bool directCall)
        {
            var refused = Fiscal(directCall).RegisterInvoice(RequestWithWrongIIC(5), false);
            Assert.Equal(HttpStatusCode.InternalServerError, refused.httpStatusCode);
            Assert.Contains("IIC is not the MD5 of IICSignature", refused.ErrorMessage);
            // Both modes mark it TECHNICALERROR, the mark for failures other than connectivity.
            Assert.Equal(SubseqDelivTypeSType.Item3, refused.FailedData.XmlDeserializeFromString<RegisterInvoiceRequest>().Header.SubseqDelivType);
        }

        [Fact]
        public void DirectCallStaysDirectAfterSigningFailed()
        {
            var fiscal = new Implementation(30, true, "0123456789ABCDEF", DirectCall: true, IsWebApp: false);
            // The first send fails on the unknown serial; SetCertificate on the same instance must
            // then let a direct call succeed without building a new Implementation.
            Assert.Equal("NO_CERTIFICATE", fiscal.RegisterENU(Requests.Tcr()).ErrorMessage);
            fiscal.SetCertificate(services.CertSN);
            var tcr = fiscal.RegisterENU(Requests.Tcr());
            Assert.True(tcr.IsOK, tcr.ErrorMessage);
        }

        [Fact]
        public void PrepareExportInvoiceSignsAgainARequestItMarks()
        {
            var fiscal = Fiscal(false);
            // A refused invoice comes back signed; without its mark it is a signed request not yet marked.
            var signed = fiscal.RegisterInvoice(RequestWithWrongIIC(7), false).FailedData.XmlDeserializeFromString<RegisterInvoiceRequest>();
            // Clearing the Specified flag drops the mark, so PrepareExportInvoice must sign this
            // request again instead of keeping the old signature.
            signed.Header.SubseqDelivTypeSpecified = false;
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(fiscal.PrepareExportInvoice(signed, false).ExportData);
            var signature = new SignedXml(document);
            signature.LoadXml((XmlElement)document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            // CheckSignature with no arguments takes the key from the KeyInfo of the signature, so
            // the export has to carry its certificate or key.
            Assert.True(signature.CheckSignature());
        }

        [Fact]
        public void CheckAmountsRoundsPaymentsTaxesAndFeesTo2DecimalsAndItemValuesTo4()
        {
            var fiscal = Fiscal(false);
            services.StopStub();
            try
            {
                // RegisterInvoice returns FailedData when the service cannot be reached, PrepareExportInvoice always.
                foreach (var failedData in new[] { fiscal.RegisterInvoice(Unrounded(), true).FailedData, fiscal.PrepareExportInvoice(Unrounded(), true).FailedData })
                {
                    var i = failedData.XmlDeserializeFromString<RegisterInvoiceRequest>().Invoice;
                    // 10.005 becomes 10.01 only with rounding away from zero; banker's rounding
                    // would give 10.00. Likewise the fee 0.125 becomes 0.13 and the unit price
                    // 8.26445 becomes 8.2645 at 4 decimals.
                    Assert.Equal(10.01m, i.PayMethods[0].Amt);
                    // The taxes and the second item's values come from the Requests.Invoice data,
                    // not from the midpoints set in Unrounded.
                    Assert.Equal(24.79m, i.SameTaxes[0].PriceBefVAT);
                    Assert.Equal(5.21m, i.SameTaxes[0].VATAmt);
                    Assert.Equal(0.13m, i.Fees[0].Amt);
                    Assert.Equal(8.2645m, i.Items[0].UPB);
                    Assert.Equal(16.5289m, i.Items[1].PB);
                    Assert.Equal(3.4711m, i.Items[1].VA);
                }
            }
            finally { services.StartStub(); }
        }

        [Fact]
        public void IKOFSignsTinTimeOrderUnitTcrSoftwareAndTotalWithTwoDecimals()
        {
            var time = new DateTime(2021, 3, 5, 14, 7, 9, DateTimeKind.Local);
            var offset = TimeZoneInfo.Local.GetUtcOffset(time);
            var input = "12345678|2021-03-05T14:07:09" + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm") + "|17|bu1|tcr1|sw1|1234.50";
            // BitConverter gives uppercase pairs joined by hyphens; removing them yields the same
            // 32-digit form as the IKOF.
            var expected = BitConverter.ToString(MD5.Create().ComputeHash(SignIkofInput(input))).Replace("-", "");
            Assert.Equal(expected, Fiscal(false).CalculateIKOF("12345678", time, 17, "bu1", "tcr1", "sw1", 1234.5m).Value);
        }

        /// <summary>Requests.Invoice with a valid IICSignature and an IIC that is not its MD5.</summary>
        RegisterInvoiceRequest RequestWithWrongIIC(int number)
        {
            var request = Requests.Invoice(Tcr, number);
            var i = request.Invoice;
            i.IICSignature = BitConverter.ToString(SignIkofInput(string.Format(CultureInfo.InvariantCulture, "{0}|{1:yyyy-MM-ddTHH:mm:sszzz}|{2}|{3}|{4}|{5}|{6:0.00}",
                i.Seller.IDNum, i.IssueDateTime, i.InvOrdNum, i.BusinUnitCode, i.TCRCode, i.SoftCode, i.TotPrice))).Replace("-", "");
            // A value that will not match the MD5 of the signature, so the refusal comes at the
            // IIC check and not earlier.
            i.IIC = new string('0', 32);
            return request;
        }

        /// <summary>Requests.Invoice with midpoints (10.005, 0.125, 8.26445) that round away from zero.</summary>
        static RegisterInvoiceRequest Unrounded()
        {
            var request = Requests.Invoice(Tcr, 6);
            request.Invoice.PayMethods[0].Amt = 10.005m;
            // Replaces any fees of the base request with one PACK fee, so Fees[0] is the midpoint
            // 0.125.
            request.Invoice.Fees = new[] { new FeeType { Type = FeeTypeSType.PACK, Amt = 0.125m } };
            request.Invoice.Items[0].UPB = 8.26445m;
            return request;
        }

        /// <summary>RSA-SHA256 PKCS#1 v1.5 signature with the installed certificate's private key.</summary>
        byte[] SignIkofInput(string input)
        {
            using (var store = new X509Store(StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadOnly);
                // Indexing with [0] throws if the serial is not in the LocalMachine store;
                // GetRSAPrivateKey needs the private key installed with it.
                var certificate = store.Certificates.Find(X509FindType.FindBySerialNumber, services.CertSN, false)[0];
                return certificate.GetRSAPrivateKey().SignData(Encoding.ASCII.GetBytes(input), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        /// <summary>
        /// The link the tests expect as Url: IIC, seller TIN, issue time with offset, order number,
        /// business unit, TCR, software code and the total with two decimals.
        /// </summary>
        static string VerifyUrl(InvoiceType i, string iic) => string.Format(CultureInfo.InvariantCulture,
            "https://efitest.tax.gov.me/ic/#/verify?iic={0}&tin={1}&crtd={2:yyyy-MM-ddTHH:mm:sszzz}&ord={3}&bu={4}&cr={5}&sw={6}&prc={7:0.00}",
            iic, i.Seller.IDNum, i.IssueDateTime, i.InvOrdNum, i.BusinUnitCode, i.TCRCode, i.SoftCode, i.TotPrice);
    }
}
