/*
 * Exposes the fiscal operations as a WCF service contract and serves every call by building a
 * fresh Implementation from that call's timeout, test flag and certificate serial, then forwarding
 * the request to the matching method. IISService keeps no fields, so calls may come in any order
 * and nothing one call sets up is seen by the next. The optional DirectCall and IsWebApp
 * constructor arguments are never passed here, so they keep their defaults, unlike the tests that
 * build Implementation themselves.
 */
using System.ServiceModel;
using Albeno.Fiscal.Common.FiscalServiceCG;

namespace Albeno.Fiscal
{
    /// <summary>
    /// The fiscal web service as IIS hosts it: every operation runs Implementation.
    /// </summary>
    [ServiceContract]
    public interface IIISService
    {
        [OperationContract]
        OperationResultRegisterENU RegisterENU(int SendTimeout, bool IsTest, string CertSN, RegisterTCRRequest req);

        [OperationContract]
        OperationResultRegisterDeposit RegisterCashDeposit(int SendTimeout, bool IsTest, string CertSN, RegisterCashDepositRequest req);

        [OperationContract]
        OperationResultRegisterInvoice RegisterInvoice(int SendTimeout, bool IsTest, string CertSN, RegisterInvoiceRequest req);

        /// <summary>
        /// The tests expect IsOK for an installed certificate and the ErrorMessage "NO_CERTIFICATE"
        /// for a serial that no installed certificate has.
        /// </summary>
        [OperationContract]
        OperationResultBase TestCertificate(string CertSN);

        /// <summary>
        /// The tests require the Value to be 32 uppercase hex digits and to equal the IKOF that
        /// RegisterInvoice returns for the same fields.
        /// </summary>
        [OperationContract]
        OperationResultBase CalculateIKOF(string CertSN, string IssuerTIN, System.DateTime DateTimeCreated, int InvoiceNumber, string BusiUnitCode, string TcrCode, string SoftCode, decimal TotalPrice);

        /// <summary>
        /// The payload the tests pass here is the FailedData of an earlier offline or prepared
        /// result, and the later registration must keep its IKOF.
        /// </summary>
        [OperationContract]
        OperationResultRegisterInvoice RegisterInvoiceFromPayload(int SendTimeout, bool IsTest, string CertSN, string payload);

        /// <summary>
        /// The tests show this signs and returns ExportData and FailedData even while the fiscal
        /// service is stopped, and leaves JIKR null.
        /// </summary>
        [OperationContract]
        OperationResultRegisterInvoice PrepareExportInvoice(int SendTimeout, bool IsTest, string CertSN, RegisterInvoiceRequest req);
    }

    public class IISService : IIISService
    {
        public OperationResultRegisterENU RegisterENU(int SendTimeout, bool IsTest, string CertSN, RegisterTCRRequest req)
        {
            return new Implementation(SendTimeout, IsTest, CertSN).RegisterENU(req);
        }

        public OperationResultRegisterDeposit RegisterCashDeposit(int SendTimeout, bool IsTest, string CertSN, RegisterCashDepositRequest req)
        {
            // The fixed true is the second argument of all three request-taking sends (cash
            // deposit, invoice, export invoice), so a caller of the web service cannot choose it.
            return new Implementation(SendTimeout, IsTest, CertSN).RegisterCashDeposit(req, true);
        }

        public OperationResultRegisterInvoice RegisterInvoice(int SendTimeout, bool IsTest, string CertSN, RegisterInvoiceRequest req)
        {
            return new Implementation(SendTimeout, IsTest, CertSN).RegisterInvoice(req, true);
        }

        // The two operations that send nothing take only the certificate serial.
        public OperationResultBase TestCertificate(string CertSN)
        {
            return new Implementation(0, false, CertSN).TestCertificate();
        }

        public OperationResultBase CalculateIKOF(string CertSN, string IssuerTIN, System.DateTime DateTimeCreated, int InvoiceNumber, string BusiUnitCode, string TcrCode, string SoftCode, decimal TotalPrice)
        {
            return new Implementation(0, false, CertSN).CalculateIKOF(IssuerTIN, DateTimeCreated, InvoiceNumber, BusiUnitCode, TcrCode, SoftCode, TotalPrice);
        }

        public OperationResultRegisterInvoice RegisterInvoiceFromPayload(int SendTimeout, bool IsTest, string CertSN, string payload)
        {
            return new Implementation(SendTimeout, IsTest, CertSN).RegisterInvoiceFromPayload(payload);
        }

        public OperationResultRegisterInvoice PrepareExportInvoice(int SendTimeout, bool IsTest, string CertSN, RegisterInvoiceRequest req)
        {
            return new Implementation(SendTimeout, IsTest, CertSN).PrepareExportInvoice(req, true);
        }
    }
}
