/*
 * Drives the fiscal web service end to end through IISServiceClient and prints each result with
 * Print, either as a chosen value or as the HTTP status and error message. Order matters:
 * RegisterENU runs first because its TCRCode goes into the cash deposit and both invoices. The
 * payload returned by PrepareExportInvoice is registered afterwards with
 * RegisterInvoiceFromPayload. Requests builds every request with a fresh header UUID and a send
 * time truncated to whole seconds, and all requests share one issuer TIN, business unit and
 * software code, so they describe the same device.
 */
using System;
using System.ServiceModel;
using Albeno.Fiscal;
using Albeno.Fiscal.Common.FiscalServiceCG;
using Galromex.Integration.Fiscal.EpFis;

namespace Galromex.Integration.Fiscal.Example
{
    /// <summary>
    /// Calls each operation of the fiscal web service through IISServiceClient and prints the results.
    /// Arguments: the signing certificate's serial, the service address (default http://localhost:8733/IISService.svc).
    /// </summary>
    static class Program
    {
        const int SendTimeout = 30;
        const bool IsTest = true;

        static void Main(string[] args)
        {
            // The certificate serial is required: with no arguments, args[0] throws
            // IndexOutOfRangeException before any call is made.
            string certSN = args[0];
            // A second argument, when present, replaces the default endpoint; the binding is a
            // plain BasicHttpBinding with no further settings.
            var client = new IISServiceClient(new BasicHttpBinding(), new EndpointAddress(args.Length > 1 ? args[1] : "http://localhost:8733/IISService.svc"));
            Print("TestCertificate", client.TestCertificate(certSN), r => "OK");
            var tcr = client.RegisterENU(SendTimeout, IsTest, certSN, Requests.Tcr());
            Print("RegisterENU", tcr, r => r.TCRCode);
            // The deposit is INITIAL, for 100, dated today, for the TCR code the registration just
            // returned.
            Print("RegisterCashDeposit", client.RegisterCashDeposit(SendTimeout, IsTest, certSN, Requests.CashDeposit(tcr.TCRCode)), r => r.FCDC);
            // One invoice object feeds both CalculateIKOF and RegisterInvoice, so the seller ID,
            // issue time, order number, unit, TCR, software code and total used for the IKOF are
            // exactly the ones that get registered.
            var invoice = Requests.Invoice(tcr.TCRCode, 1);
            Print("CalculateIKOF", client.CalculateIKOF(certSN, invoice.Invoice.Seller.IDNum, invoice.Invoice.IssueDateTime, invoice.Invoice.InvOrdNum,
                invoice.Invoice.BusinUnitCode, invoice.Invoice.TCRCode, invoice.Invoice.SoftCode, invoice.Invoice.TotPrice), r => r.Value);
            Print("RegisterInvoice", client.RegisterInvoice(SendTimeout, IsTest, certSN, invoice), r => $"JIKR {r.JIKR} IKOF {r.IKOF} {r.Url}");
            // Invoice number 2 keeps InvOrdNum and InvNum distinct from the invoice registered
            // just before it.
            var offline = client.PrepareExportInvoice(SendTimeout, IsTest, certSN, Requests.Invoice(tcr.TCRCode, 2));
            Print("PrepareExportInvoice", offline, r => $"IKOF {r.IKOF} {r.Url}");
            // The FailedData from PrepareExportInvoice is passed back unchanged to be registered.
            Print("RegisterInvoiceFromPayload", client.RegisterInvoiceFromPayload(SendTimeout, IsTest, certSN, offline.FailedData), r => $"JIKR {r.JIKR} IKOF {r.IKOF}");
            client.Close();
        }

        static void Print<T>(string operation, T result, Func<T, string> value) where T : OperationResultBase
        {
            // The value selector is only evaluated when IsOK is true; on failure the status is
            // cast to int, so it prints as its number.
            Console.WriteLine(result.IsOK ? $"{operation}: {value(result)}" : $"{operation}: {(int)result.httpStatusCode} {result.ErrorMessage}");
        }
    }

    /// <summary>Requests as a point of sale builds them.</summary>
    public static class Requests
    {
        /// <summary>
        /// The TCR, cash deposit and invoice builders all use these constants, so issuer, business
        /// unit and software code agree across every request.
        /// </summary>
        const string IssuerTIN = "12345678";
        const string BusinUnitCode = "ab123cd456";
        const string SoftCode = "ss123ss123";

        public static RegisterTCRRequest Tcr()
        {
            return new RegisterTCRRequest
            {
                Header = new RegisterTCRRequestHeaderType { UUID = Guid.NewGuid().ToString(), SendDateTime = Now() },
                TCR = new TCRType { IssuerTIN = IssuerTIN, BusinUnitCode = BusinUnitCode, TCRIntID = "1", SoftCode = SoftCode, MaintainerCode = "mm123mm123", Type = TCRSType.REGULAR, TypeSpecified = true }
            };
        }

        public static RegisterCashDepositRequest CashDeposit(string tcrCode)
        {
            return new RegisterCashDepositRequest
            {
                Header = new RegisterCashDepositRequestHeaderType { UUID = Guid.NewGuid().ToString(), SendDateTime = Now() },
                CashDeposit = new CashDepositType { ChangeDate = DateTime.Today, Operation = CashDepositOperationSType.INITIAL, CashAmt = 100m, IssuerTIN = IssuerTIN, TCRCode = tcrCode }
            };
        }

        /// <summary>Two items, 10.00 and 20.00 with VAT 21%, paid 10.00 in banknotes and 20.00 by card.</summary>
        public static RegisterInvoiceRequest Invoice(string tcrCode, int number)
        {
            // The totals agree with the items. Net 8.26446 + 16.52892 = 24.79338 and VAT 1.73554 +
            // 3.47108 = 5.20662, as in SameTaxes. Rounded, these give the header totals 24.7934
            // and 5.2066, which add up to 30, the 10 + 20 paid.
            return new RegisterInvoiceRequest
            {
                Header = new RegisterInvoiceRequestHeaderType { UUID = Guid.NewGuid().ToString(), SendDateTime = Now() },
                Invoice = new InvoiceType
                {
                    TypeOfInv = InvoiceSType.CASH, IssueDateTime = Now(), InvNum = $"{BusinUnitCode}/{number}/{DateTime.Today.Year}/{tcrCode}", InvOrdNum = number,
                    TCRCode = tcrCode, IsIssuerInVAT = true, TotPriceWoVAT = 24.7934m, TotVATAmt = 5.2066m, TotVATAmtSpecified = true, TotPrice = 30m,
                    OperatorCode = "oo123oo123", BusinUnitCode = BusinUnitCode, SoftCode = SoftCode,
                    Currency = new CurrencyType { Code = CurrencyCodeSType.EUR, ExRate = 1 },
                    Seller = new SellerType { IDType = IDTypeSType.TIN, IDNum = IssuerTIN, Name = "Prodavac d.o.o.", Address = "Bulevar 1", Town = "Podgorica", Country = CountryCodeSType.MNE, CountrySpecified = true },
                    Buyer = new BuyerType { IDType = IDTypeSType.TIN, IDNum = "87654321", Name = "Kupac d.o.o.", Country = CountryCodeSType.MNE, CountrySpecified = true },
                    PayMethods = new[]
                    {
                        new PayMethodType { Type = PaymentMethodTypeSType.BANKNOTE, Amt = 10m },
                        new PayMethodType { Type = PaymentMethodTypeSType.CARD, Amt = 20m },
                    },
                    Items = new[]
                    {
                        Item("Hljeb", 1, 8.26446m, 10m),
                        Item("Mlijeko", 2, 8.26446m, 10m),
                    },
                    SameTaxes = new[] { new SameTaxType { NumOfItems = 2, PriceBefVAT = 24.79338m, VATRate = 21m, VATRateSpecified = true, VATAmt = 5.20662m, VATAmtSpecified = true } }
                }
            };
        }

        static InvoiceItemType Item(string name, double quantity, decimal unitPriceBeforeVat, decimal unitPriceAfterVat)
        {
            // Quantity arrives as a double to match the schema's Q, but decimal arithmetic cannot
            // mix with double, so it is converted once here.
            decimal q = (decimal)quantity;
            // For Item("Mlijeko", 2, 8.26446, 10): PB = 16.52892, VA = (10 − 8.26446) × 2 =
            // 3.47108 and PA = 20. VR is fixed at 21 for every item.
            return new InvoiceItemType
            {
                N = name, U = "kom", Q = quantity, UPB = unitPriceBeforeVat, UPA = unitPriceAfterVat, PB = unitPriceBeforeVat * q,
                VR = 21m, VRSpecified = true, VA = (unitPriceAfterVat - unitPriceBeforeVat) * q, VASpecified = true, PA = unitPriceAfterVat * q
            };
        }

        // Whole seconds: the IKOF input carries the issue time to the second.
        static DateTime Now() => new DateTime(DateTime.Now.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Local);
    }
}
