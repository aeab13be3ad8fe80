/*
 * Registers invoices, cash deposits and cash-register (TCR) codes with a remote fiscal SOAP
 * service, signing each request with an RSA certificate taken from the local machine store. Each
 * public operation puts a new LogHelper in the shared LH field and may round amounts. Invoice
 * operations compute the IIC value through CalculateAndSignIKOF when it is blank. The request XML
 * is then signed by Sign and sent either through the generated WCF client (the Send*Request
 * methods) or, for an instance built with DirectCall, as a hand-built SOAP envelope through
 * SendManually. Failures come back inside the result object rather than as exceptions, carrying an
 * HTTP status and, for invoices and deposits, a re-signed copy marked for later delivery in
 * FailedData and ExportData. The LH and AvoidClientCreation fields are rewritten during a call and
 * read by the private helpers it calls.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Configuration;
using System.Xml;
using Albeno.Fiscal.Common;
using FiscalServiceCG = Albeno.Fiscal.Common.FiscalServiceCG;

namespace Albeno.Fiscal
{
    /// <summary>
    /// One instance fixes the endpoint, binding, verify-link format and timeout when it is built;
    /// only the certificate serial can change afterwards, through SetCertificate.
    /// </summary>
    public class Implementation
    {
        /// <summary>
        /// Static logger shared by this class and the nested LogHelper, whose methods write through
        /// it.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Opened only when the instance is built for a web application; LogLevel reads the
        /// LogLevel appSetting from it in that mode.
        /// </summary>
        private System.Configuration.Configuration rootWebConfig;
        /// <summary>
        /// Replaced at the start of every public operation, so the stage timings and the
        /// identification text in the log belong to the most recent call on this instance.
        /// </summary>
        private LogHelper LH;
        /// <summary>
        /// Serial number of the signing certificate; it is looked up again in the store on every
        /// signing, so a change through SetCertificate takes effect on the next call.
        /// </summary>
        private string CertificateSerialNum;
        /// <summary>
        /// Composite format string with eight placeholders, filled in the order IIC, seller ID,
        /// issue time, order number, business unit, TCR code, software code and total price.
        /// </summary>
        private string VerifyURL;

        /// <summary>
        /// True selects the SendManually path. Sign also reads it to decide whether the root
        /// attributes it removed are put back, which is why the direct-call branches set it to
        /// false around each Sign call and restore it in a finally block.
        /// </summary>
        private bool AvoidClientCreation;
        /// <summary>
        /// Used as the WCF endpoint and as the HttpClient base address; the DirectCall path posts
        /// to this address with an empty relative URI.
        /// </summary>
        private string FiscalServiceEndpointAddress;
        /// <summary>
        /// Seconds, as passed to the constructor; it sets the HttpClient timeout, sets the WCF send
        /// timeout after a reduction, and is divided by three for the slow-stage check in
        /// RegisterInvoice.
        /// </summary>
        private int Timeout;
        /// <summary>
        /// Sign and Export set this as the default namespace on the request root after removing its
        /// first two attributes.
        /// </summary>
        public const string XML_SCHEMA_NS = "https://efi.tax.gov.me/fs/schema";
        /// <summary>
        /// The signature reference points at "#Request", so SignedXml must find an element in the
        /// document whose Id attribute has this value, or ComputeSignature fails.
        /// </summary>
        public const string XML_REQUEST_ID = "Request";
        /// <summary>
        /// Algorithm identifiers written into SignedInfo: RSA with SHA-256 for the signature, and
        /// SHA-256 for the reference digest that follows.
        /// </summary>
        public const string XML_SIG_METHOD = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        public const string XML_DIG_METHOD = "http://www.w3.org/2001/04/xmlenc#sha256";

        /// <summary>
        /// The binding and endpoint address are created only when DirectCall is false and stay null
        /// otherwise; only the client-based send methods use them.
        /// </summary>
        private System.ServiceModel.Channels.Binding binding;
        private System.ServiceModel.EndpointAddress adresaFiskalnogServisa;

        /// <summary>
        /// SendTimeout is in seconds. IsTest picks the verify link and default endpoint, CertSN is
        /// the certificate serial, DirectCall selects the hand-built SOAP path, and IsWebApp
        /// selects where LogLevel is read from.
        /// </summary>
        public Implementation(int SendTimeout, bool IsTest, string CertSN, bool DirectCall = false, bool IsWebApp = true)
        {
            this.CertificateSerialNum = CertSN;
            // Test and production differ only in the verify-link host and the default service
            // address; the placeholders and query keys are the same in both.
            if (IsTest)
            {
                this.VerifyURL = "https://efitest.tax.gov.me/ic/#/verify?iic={0}&tin={1}&crtd={2}&ord={3}&bu={4}&cr={5}&sw={6}&prc={7}";
                this.FiscalServiceEndpointAddress = "https://efitest.tax.gov.me/fs-v1";
            }
            else
            {
                this.VerifyURL = "https://mapr.tax.gov.me/ic/#/verify?iic={0}&tin={1}&crtd={2}&ord={3}&bu={4}&cr={5}&sw={6}&prc={7}";
                this.FiscalServiceEndpointAddress = "https://efi.tax.gov.me/fs-v1";
            }
            // The FiscalServiceEndpointAddress appSetting, when present, replaces the address in both modes.
            this.FiscalServiceEndpointAddress = System.Configuration.ConfigurationManager.AppSettings["FiscalServiceEndpointAddress"] ?? this.FiscalServiceEndpointAddress;

            // ServicePointManager is process-wide, so constructing any instance sets TLS 1.2 as
            // the only protocol for every later connection in the process that relies on this
            // setting.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            this.AvoidClientCreation = DirectCall;
            this.Timeout = SendTimeout;
            if (!this.AvoidClientCreation)
            {
                // Timeouts of 10 seconds or more are cut by five for the WCF send; for example 30
                // gives 25 seconds, while 8 stays 8 because it is below the threshold.
                this.binding = new System.ServiceModel.BasicHttpBinding(System.ServiceModel.BasicHttpSecurityMode.Transport) { SendTimeout = new TimeSpan(0, 0, SendTimeout >= 10 ? SendTimeout - 5 : SendTimeout) };
                this.adresaFiskalnogServisa = new System.ServiceModel.EndpointAddress(this.FiscalServiceEndpointAddress);
            }
            // Besides choosing the LogLevel source, this flag turns on the slow IIC and slow
            // signing checks in RegisterInvoice.
            this.isWebApp = IsWebApp;
            if (IsWebApp)
            {
                // OpenWebConfiguration with "~/" opens the configuration of the application root;
                // this runs only for web-app instances, so rootWebConfig stays null in other
                // hosts.
                this.rootWebConfig = WebConfigurationManager.OpenWebConfiguration("~/");
            }
        }


        /// <summary>
        /// Method used to set certificate that will be used to sign messages
        /// </summary>
        /// <param name="CertSN"></param>
        public void SetCertificate(string CertSN)
        {
            // Only the serial changes; the endpoint, binding and mode chosen in the constructor
            // stay as they were.
            this.CertificateSerialNum = CertSN;
        }

        /// <summary>
        /// Read again on every call, so a changed setting is picked up by the next operation. A
        /// missing or non-numeric value gives 0; for example "2" gives 2 and "abc" gives 0.
        /// LogHelper writes start and end lines at 1 or more and stage timings only at exactly 2.
        /// </summary>
        private int LogLevel
        {
            get
            {
                // Outside a web application the value comes from the process appSettings through
                // ConfigurationManager, and rootWebConfig is not touched.
                if (!this.isWebApp)
                {
                    var appSetting = System.Configuration.ConfigurationManager.AppSettings["LogLevel"];
                    if (appSetting != null)
                    {
                        if (Int32.TryParse(appSetting, out int level))
                            return level;
                        else
                            return 0;
                    }
                    else
                        return 0;
                }
                // An appSettings section with no entries at all falls straight through to 0.
                if (this.rootWebConfig.AppSettings.Settings.Count > 0)
                {
                    var customSetting = this.rootWebConfig.AppSettings.Settings["LogLevel"];
                    if (customSetting != null)
                    {
                        if (Int32.TryParse(customSetting.Value, out int lg))
                            return lg;
                        else
                            return 0;
                    }
                    else
                        return 0;
                }
                else
                    return 0;
            }
        }
        /// <summary>
        /// Metod za provjeru da li je certifikat dostupan
        /// </summary>
        /// <returns></returns>
        public OperationResultBase TestCertificate()
        {
            // The log identity is the certificate serial itself, so the log shows which serial was
            // tested.
            LH = new LogHelper(this.CertificateSerialNum);
            this.LH.LogStart(this.LogLevel);
            OperationResultBase response = new OperationResultBase();
            // The using block also accepts a null certificate; null is handled inside as
            // NO_CERTIFICATE. Only certificates that are currently time-valid are found, so an
            // expired certificate is reported the same way as a missing one.
            using (X509Certificate2 certificate = GetCertificateFromStore(this.CertificateSerialNum))
            {
                try
                {
                    if (certificate == null)
                    {
                        response.ErrorMessage = "NO_CERTIFICATE";
                        this.LH.LogError($"NO_CERTIFICATE : {this.CertificateSerialNum}");
                        this.LH.LogEnd();
                        return response;
                    }
                    // The key is loaded only to check that it can be reached.
                    certificate.GetRSAPrivateKey();
                    this.LH.LogEnd();
                    return response;
                }
                catch (Exception e)
                {
                    response.ErrorMessage = e.Message;
                    this.LH.LogError(e);
                }
            }
            this.LH.LogEnd();
            return response;
        }
        /// <summary>
        /// kalkuacija IKOF vrijednosti
        /// </summary>
        /// <param name="IssuerTIN"></param>
        /// <param name="DateTimeCreated"></param>
        /// <param name="InvoiceNumber"></param>
        /// <param name="BusiUnitCode"></param>
        /// <param name="TcrCode"></param>
        /// <param name="SoftCode"></param>
        /// <param name="TotalPrice"></param>
        /// <returns></returns>
        public OperationResultBase CalculateIKOF(
            string IssuerTIN,
            DateTime DateTimeCreated,
            int InvoiceNumber,
            string BusiUnitCode,
            string TcrCode,
            string SoftCode,
            decimal TotalPrice)
        {
            // An empty identity is logged because this call has no invoice number or request id to
            // identify it.
            LH = new LogHelper("");
            LH.LogStart(this.LogLevel);
            OperationResultBase response = new OperationResultBase();

            // Formats numbers with no group separator and a dot as the decimal mark, whatever the
            // current culture; for example 1234.5 formatted with "n2" becomes "1234.50" instead of
            // "1,234.50".
            var nff = new System.Globalization.NumberFormatInfo();
            nff.NumberGroupSeparator = "";
            nff.NumberDecimalSeparator = ".";

            // Builds the seven fields joined by "|": TIN, creation time with its UTC offset (for
            // example a time part ending in +01:00), invoice number, business unit, TCR code,
            // software code and the total with two decimals. CalculateAndSignIKOF builds the same
            // string from invoice fields.
            var ZOFString = "";
            ZOFString += IssuerTIN;
            ZOFString += "|" + DateTimeCreated.ToString("yyyy-MM-ddTHH:mm:sszzz");
            ZOFString += "|" + InvoiceNumber.ToString(nff);
            ZOFString += "|" + BusiUnitCode;
            ZOFString += "|" + TcrCode;
            ZOFString += "|" + SoftCode;
            ZOFString += "|" + TotalPrice.ToString("n2", nff);
            using (X509Certificate2 certificate = GetCertificateFromStore(this.CertificateSerialNum))
            {
                try
                {
                    if (certificate == null)
                    {
                        response.ErrorMessage = "NO_CERTIFICATE";
                        LH.LogError(response.ErrorMessage);
                        LH.LogEnd();
                        return response;
                    }
                    var PrivateKey = certificate.GetRSAPrivateKey();
                    // The string is encoded as ASCII, so any character outside ASCII becomes "?"
                    // before it is signed with RSA over SHA-256 with PKCS#1 v1.5 padding.
                    byte[] hash = PrivateKey.SignData(System.Text.Encoding.ASCII.GetBytes(ZOFString), System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
                    // MD5 over the signature bytes gives 16 bytes; BitConverter writes them as
                    // uppercase hex pairs joined by dashes, and removing the dashes leaves a
                    // 32-character string.
                    string iikzohash32 = System.BitConverter.ToString(((System.Security.Cryptography.HashAlgorithm)System.Security.Cryptography.CryptoConfig.CreateFromName("MD5")).ComputeHash(hash)).Replace("-", string.Empty);

                    // Only the MD5 value is returned here; the full signature is discarded, unlike
                    // CalculateAndSignIKOF, which also stores it in IICSignature.
                    response.Value = iikzohash32;
                }
                catch (Exception e)
                {
                    response.ErrorMessage = e.Message;
                    LH.LogError(e);
                    LH.LogEnd();
                    return response;
                }
            }
            // Successful results are logged with the computed value; the error paths above log
            // with the overload that takes no value.
            LH.LogEnd(response.Value);
            return response;
        }

        /// <summary>
        /// Klasa za registraciju oznake Enu
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public OperationResultRegisterENU RegisterENU(FiscalServiceCG.RegisterTCRRequest req)
        {
            // The request Id is used as the log identity for this registration.
            LH = new LogHelper(req.Id);
            LH.LogStart(this.LogLevel);
            OperationResultRegisterENU response = new OperationResultRegisterENU();

            try
            {
                // Client path: the request goes through the generated WCF client built on the
                // shared binding and endpoint address.
                if (!this.AvoidClientCreation)
                {

                    // An unsigned request is serialized, signed, and deserialized back, so the new
                    // signature lands in req.Signature and the send carries it.
                    if (req.Signature == null)
                    {
                        LH.LogSignStart();
                        req = this.Sign(req).XmlDeserializeFromString<FiscalServiceCG.RegisterTCRRequest>();
                        LH.LogSignEnd();
                    }

                    // SendRegisterTCRRequest never throws for service errors; it reports them
                    // through ErrorMessage on the returned result.
                    response = SendRegisterTCRRequest(req);

                    // A failed signed request is classified by its error text: connectivity
                    // problems map to 503 and everything else to 500. A failure on a request that
                    // is still unsigned always maps to 500.
                    if (!response.IsOK && req.Signature != null)
                    {
                        if (response.ErrorMessage.IsConnectivityProblem())
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                        else
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }
                else
                {
                    // Direct path: Sign runs with the flag set to false so it puts the removed
                    // root attributes back and returns XML that deserializes into the request
                    // type; the finally block restores true even when signing throws.
                    LH.LogSignStart();
                    if (req.Signature == null)
                    {
                        this.AvoidClientCreation = false;
                        try
                        {
                            req = this.Sign(req).XmlDeserializeFromString<FiscalServiceCG.RegisterTCRRequest>();
                        }
                        finally
                        {
                            this.AvoidClientCreation = true;
                        }
                    }
                    // Export serializes the signed request again and rewrites its root into the
                    // namespace form that SendManually places in the SOAP body.
                    string ExportString = this.Export(req);
                    LH.LogSignEnd();
                    // The second argument becomes the SOAPAction header; the request itself is
                    // posted to FiscalServiceEndpointAddress.
                    OperationResultBase r = SendManually(ExportString, "https://efi.tax.gov.me/fs/RegisterTCR");
                    response.httpStatusCode = r.httpStatusCode;
                    response.ErrorMessage = r.ErrorMessage;
                    response.ErrorCode = r.ErrorCode;
                    // On a non-200 reply, SendManually puts the fault detail code in Value, so the
                    // TCR code is copied only on 200.
                    if (response.httpStatusCode == System.Net.HttpStatusCode.OK)
                        response.TCRCode = r.Value;
                    // In this mode the status from SendManually is kept, for example 503 for a
                    // failed connection or 408 for a timeout, and the signed request is returned
                    // both as plain XML and in export form.
                    if (!response.IsOK && req.Signature != null)
                    {
                        response.FailedData = req.XmlSerializeToString();
                        response.ExportData = this.Export(req);
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }

                LH.LogEnd(response.TCRCode);
                return response;

            }
            catch (System.ServiceModel.FaultException fex)
            {
                response.ErrorMessage = fex.Message;
                response.FailedData = req.XmlSerializeToString();
                if (!this.AvoidClientCreation)
                {
                    if (!response.IsOK && req.Signature != null)
                    {
                        if (response.ErrorMessage.IsConnectivityProblem())
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                        else
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }
                LH.LogError(fex);
                LH.LogEnd();
                return response;
            }
            catch (Exception e)
            {
                response.ErrorMessage = e.Message;
                response.FailedData = req.XmlSerializeToString();
                if (!this.AvoidClientCreation)
                {
                    if (!response.IsOK && req.Signature != null)
                    {
                        if (response.ErrorMessage.IsConnectivityProblem())
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                        else
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }
                LH.LogError(e);
                LH.LogEnd();
                return response;
            }
        }
        /// <summary>
        /// Metoda za registraciju polog/podizanja gotovine
        /// </summary>
        /// <param name="req"></param>
        /// <param name="CheckAmounts"></param>
        /// <returns></returns>
        public OperationResultRegisterDeposit RegisterCashDeposit(FiscalServiceCG.RegisterCashDepositRequest req, bool CheckAmounts)
        {
            // The CashDeposit fields are read here, before the try block, so a null CashDeposit
            // throws to the caller instead of becoming an error result.
            LH = new LogHelper($"Kasa:{req.CashDeposit.TCRCode} Tip operacije:{req.CashDeposit.Operation.ToString()} Iznos:{req.CashDeposit.CashAmt}");
            LH.LogStart(this.LogLevel);
            OperationResultRegisterDeposit response = new OperationResultRegisterDeposit();

            try
            {
                // With CheckAmounts the cash amount is rounded to two decimals and any existing
                // signature is dropped, so the request is signed again over the rounded value.
                if (CheckAmounts)
                {
                    if (req.CashDeposit != null)
                    {
                        req.CashDeposit.CashAmt = req.CashDeposit.CashAmt.ForceRound(2);
                    }
                    req.Signature = null;
                }
                if (!this.AvoidClientCreation)
                {

                    if (req.Signature == null)
                    {
                        LH.LogSignStart();
                        req = this.Sign(req).XmlDeserializeFromString<FiscalServiceCG.RegisterCashDepositRequest>();
                        LH.LogSignEnd();
                    }

                    response = SendRegisterCashDepositRequest(req);

                    // First failure of a signed request that has no delivery type yet: the header
                    // gets Item0 for connectivity problems or Item3 otherwise, and the request is
                    // signed again so the signature covers the new header. The signed copy is then
                    // returned in FailedData and ExportData.
                    if (!response.IsOK && req.Signature != null && !req.Header.SubseqDelivTypeSpecified)
                    {
                        LH.LogOfflineDataStart();
                        if (response.ErrorMessage.IsConnectivityProblem())
                        {
                            req.Header.SubseqDelivType = FiscalServiceCG.SubseqDelivTypeSType.Item0;
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            req.Header.SubseqDelivType = FiscalServiceCG.SubseqDelivTypeSType.Item3;
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                        }
                        req.Header.SubseqDelivTypeSpecified = true;
                        req.Signature = null;
                        req = this.Sign(req).XmlDeserializeFromString<FiscalServiceCG.RegisterCashDepositRequest>();
                        response.FailedData = req.XmlSerializeToString();
                        response.ExportData = this.Export(req);
                        LH.LogOfflineDataEnd();
                    }
                    else if (!response.IsOK && req.Signature != null && req.Header.SubseqDelivTypeSpecified)
                    {
                        LH.LogOfflineDataStart();
                        if (response.ErrorMessage.IsConnectivityProblem())
                        {
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                        }
                        response.FailedData = req.XmlSerializeToString();
                        response.ExportData = this.Export(req);
                        LH.LogOfflineDataEnd();
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }
                else
                {
                    // Direct path with the same signing and export steps as RegisterENU; the
                    // deposit code is taken from Value only on a 200 reply.
                    LH.LogSignStart();
                    if (req.Signature == null)
                    {
                        this.AvoidClientCreation = false;
                        try
                        {
                            req = this.Sign(req).XmlDeserializeFromString<FiscalServiceCG.RegisterCashDepositRequest>();
                        }
                        finally
                        {
                            this.AvoidClientCreation = true;
                        }
                    }
                    string ExportString = this.Export(req);
                    LH.LogSignEnd();
                    OperationResultBase r = SendManually(ExportString, "https://efi.tax.gov.me/fs/RegisterCashDeposit");
                    response.httpStatusCode = r.httpStatusCode;
                    response.ErrorMessage = r.ErrorMessage;
                    response.ErrorCode = r.ErrorCode;

                    if (response.httpStatusCode == System.Net.HttpStatusCode.OK)
                        response.FCDC = r.Value;

                    // Same marking and re-signing as the client path, but the status is left as
                    // SendManually set it, and the re-sign is wrapped in the same flag toggle so
                    // that Sign restores the root attributes.
                    if (!response.IsOK && req.Signature != null && !req.Header.SubseqDelivTypeSpecified)
                    {
                        LH.LogOfflineDataStart();
                        if (response.ErrorMessage.IsConnectivityProblem())
                        {
                            req.Header.SubseqDelivType = FiscalServiceCG.SubseqDelivTypeSType.Item0;
                        }
                        else
                        {
                            req.Header.SubseqDelivType = FiscalServiceCG.SubseqDelivTypeSType.Item3;
                        }
                        req.Header.SubseqDelivTypeSpecified = true;
                        req.Signature = null;
                        this.AvoidClientCreation = false;
                        try
                        {
                            req = this.Sign(req).XmlDeserializeFromString<FiscalServiceCG.RegisterCashDepositRequest>();
                        }
                        finally
                        {
                            this.AvoidClientCreation = true;
                        }
                        response.FailedData = req.XmlSerializeToString();
                        response.ExportData = this.Export(req);
                        LH.LogOfflineDataEnd();
                    }
                    else if (!response.IsOK && req.Signature != null && req.Header.SubseqDelivTypeSpecified)
                    {
                        // The request is already marked, so its existing signed form is returned
                        // unchanged for later delivery.
                        LH.LogOfflineDataStart();
                        response.FailedData = req.XmlSerializeToString();
                        response.ExportData = this.Export(req);
                        LH.LogOfflineDataEnd();
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;

                }
                LH.LogEnd(response.FCDC);
                return response;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                response.ErrorMessage = fex.Message;
                response.FailedData = req.XmlSerializeToString();
                if (!this.AvoidClientCreation)
                {
                    if (!response.IsOK && req.Signature != null)
                    {
                        if (response.ErrorMessage.IsConnectivityProblem())
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                        else
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }
                LH.LogError(fex);
                LH.LogEnd();
                return response;
            }
            catch (Exception e)
            {
                // General failures in this method are logged twice: once at Fatal through the
                // static logger and once through LH.LogError below.
                Log.Fatal("Greska", e);
                response.ErrorMessage = e.Message;
                response.FailedData = req.XmlSerializeToString();
                if (!this.AvoidClientCreation)
                {
                    if (!response.IsOK && req.Signature != null)
                    {
                        if (response.ErrorMessage.IsConnectivityProblem())
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                        else
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }
                LH.LogError(e);
                LH.LogEnd();
                return response;
            }
        }

        /// <summary>
        /// Metoda za registraciju racuna
        /// </summary>
        /// <param name="req"></param>
        /// <param name="CheckAmounts"></param>
        /// <returns></returns>
        public OperationResultRegisterInvoice RegisterInvoice(FiscalServiceCG.RegisterInvoiceRequest req, bool CheckAmounts)
        {
            // req.Invoice is dereferenced here, outside the try block, so a null Invoice throws to
            // the caller instead of becoming an error result.
            LH = new LogHelper(req.Invoice.InvNum);
            LH.LogStart(this.LogLevel);
            OperationResultRegisterInvoice response = new OperationResultRegisterInvoice();

            try
            {
                // Payment, tax and fee amounts are rounded to two decimals and item values to
                // four; optional values are rounded only when their Specified flag is set.
                if (CheckAmounts)
                {
                    if (req.Invoice.PayMethods != null && req.Invoice.PayMethods.Length > 0)
                    {
                        foreach (FiscalServiceCG.PayMethodType pm in req.Invoice.PayMethods)
                        {
                            pm.Amt = pm.Amt.ForceRound(2);
                        }
                    }
                    if (req.Invoice.Items != null && req.Invoice.Items.Length > 0)
                    {
                        foreach (FiscalServiceCG.InvoiceItemType item in req.Invoice.Items)
                        {
                            item.UPB = item.UPB.ForceRound(4);
                            item.UPA = item.UPA.ForceRound(4);
                            if (item.RSpecified)
                            {
                                item.R = item.R.ForceRound(4);
                            }
                            item.PB = item.PB.ForceRound(4);
                            if (item.VRSpecified)
                            {
                                item.VR = item.VR.ForceRound(4);
                            }
                            if (item.VASpecified)
                            {
                                item.VA = item.VA.ForceRound(4);
                            }
                            item.PA = item.PA.ForceRound(4);
                        }
                    }
                    if (req.Invoice.SameTaxes != null && req.Invoice.SameTaxes.Length > 0)
                    {
                        foreach (FiscalServiceCG.SameTaxType tax in req.Invoice.SameTaxes)
                        {
                            tax.PriceBefVAT = tax.PriceBefVAT.ForceRound(2);
                            if (tax.VATAmtSpecified)
                            {
                                tax.VATAmt = tax.VATAmt.ForceRound(2);
                            }
                            if (tax.VATRateSpecified)
                            {
                                tax.VATRate = tax.VATRate.ForceRound(2);
                            }
                        }
                    }
                    if (req.Invoice.Fees != null && req.Invoice.Fees.Length > 0)
                    {
                        foreach (FiscalServiceCG.FeeType fee in req.Invoice.Fees)
                        {
                            fee.Amt = fee.Amt.ForceRound(2);
                        }
                    }
                }

                // The IIC is computed only when blank, before signing, so the signature covers the
                // IIC and IICSignature that CalculateAndSignIKOF writes into the invoice.
                if (string.IsNullOrWhiteSpace(req.Invoice.IIC))
                {
                    LH.LogIKOFStart();
                    this.CalculateAndSignIKOF(req);
                    LH.LogIKOFEnd(req.Invoice.IIC);
                    // Web apps give up on sending when the IIC stage took too long. The limit is
                    // 10 seconds or Timeout/3 in integer division, whichever is smaller: a Timeout
                    // of 30 gives 10, while a Timeout of 20 gives 6, so a 7-second stage triggers.
                    if (isWebApp)
                    {
                        LH.LogWarning("Provera dozvoljenog trajanja operacije....");
                        if ((DateTime.Now - LH.GetIKOFStart).TotalSeconds > 10 || (DateTime.Now - LH.GetIKOFStart).TotalSeconds > this.Timeout / 3)
                        {
                            LH.LogOfflineDataStart();
                            // The invoice is not sent: the header is marked Item0 and left
                            // unsigned, FailedData holds the unsigned XML, ExportData is null and
                            // the status is 503, while the IIC and verify link are still returned.
                            req.Header.SubseqDelivType = FiscalServiceCG.SubseqDelivTypeSType.Item0;
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                            response.IKOF = req.Invoice.IIC;
                            var nff = new System.Globalization.NumberFormatInfo();
                            nff.NumberGroupSeparator = "";
                            nff.NumberDecimalSeparator = ".";
                            // Example of the price field: a TotPrice of 12.5 appears as "12.50" in
                            // the link, formatted with the same NumberFormatInfo as the IIC
                            // string.
                            response.Url = string.Format(this.VerifyURL, req.Invoice.IIC, req.Invoice.Seller.IDNum, req.Invoice.IssueDateTime.ToString("yyyy-MM-ddTHH:mm:sszzz"), req.Invoice.InvOrdNum.ToString(nff), req.Invoice.BusinUnitCode, req.Invoice.TCRCode, req.Invoice.SoftCode, req.Invoice.TotPrice.ToString("n2", nff));
                            req.Header.SubseqDelivTypeSpecified = true;
                            req.Signature = null;
                            response.FailedData = req.XmlSerializeToString();
                            response.ExportData = null;
                            response.ErrorMessage = "Invoice will be sent offline because of slow IKOF calculation if client did not timeout and offline is enabled.";
                            LH.LogWarning("Invoice will be sent offline because of slow IKOF calculation if client did not timeout and offline is enabled.");
                            LH.LogOfflineDataEnd();
                            LH.LogEnd(response.IKOF, response.JIKR);
                            return response;
                        }
                    }
                }

                if (!this.AvoidClientCreation)
                {
                    if (req.Signature == null)
                    {
                        LH.LogSignStart();
                        req = this.Sign(req).XmlDeserializeFromString<FiscalServiceCG.RegisterInvoiceRequest>();
                        LH.LogSignEnd();
                        if (isWebApp)
                        {
                            LH.LogWarning("Provera dozvoljenog trajanja operacije....");
                            // Same elapsed-time check as above, measured from the start of signing
                            // instead of the start of the IIC computation.
                            if ((DateTime.Now - LH.GetSignStart).TotalSeconds > 10 || (DateTime.Now - LH.GetSignStart).TotalSeconds > this.Timeout / 3)
                            {
                                LH.LogOfflineDataStart();
                                req.Header.SubseqDelivType = FiscalServiceCG.SubseqDelivTypeSType.Item0;
                                response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                                response.IKOF = req.Invoice.IIC;
                                var nff = new System.Globalization.NumberFormatInfo();
                                nff.NumberGroupSeparator = "";
                                nff.NumberDecimalSeparator = ".";
                                response.Url = string.Format(this.VerifyURL, req.Invoice.IIC, req.Invoice.Seller.IDNum, req.Invoice.IssueDateTime.ToString("yyyy-MM-ddTHH:mm:sszzz"), req.Invoice.InvOrdNum.ToString(nff), req.Invoice.BusinUnitCode, req.Invoice.TCRCode, req.Invoice.SoftCode, req.Invoice.TotPrice.ToString("n2", nff));
                                req.Header.SubseqDelivTypeSpecified = true;
                                req.Signature = null;
                                response.FailedData = req.XmlSerializeToString();
                                response.ExportData = null;
                                response.ErrorMessage = "Invoice will be sent offline because of slow signing of invoice if client did not timeout and offline is enabled.";
                                LH.LogWarning("Invoice will be sent offline because of slow signing of invoice if client did not timeout and offline is enabled.");
                                LH.LogOfflineDataEnd();
                                LH.LogEnd(response.IKOF, response.JIKR);
                                return response;
                            }
                        }
                    }


                    // The returned result replaces the local one, so nothing set on response
                    // before this line survives.
                    response = this.SendRegisterInvoiceRequest(req);

                    // First failure of a signed invoice that has an IIC and no delivery type yet:
                    // it is marked, signed again and returned in FailedData and ExportData. The
                    // IIC and verify link are returned only for connectivity failures.
                    if (!response.IsOK && req.Signature != null && !String.IsNullOrWhiteSpace(req.Invoice.IIC) && !req.Header.SubseqDelivTypeSpecified)
                    {
                        LH.LogOfflineDataStart();
                        if (response.ErrorMessage.IsConnectivityProblem())
                        {
                            req.Header.SubseqDelivType = FiscalServiceCG.SubseqDelivTypeSType.Item0;
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                            response.IKOF = req.Invoice.IIC;
                            var nff = new System.Globalization.NumberFormatInfo();
                            nff.NumberGroupSeparator = "";
                            nff.NumberDecimalSeparator = ".";
                            LH.LogQRStart();
                            response.Url = string.Format(this.VerifyURL, req.Invoice.IIC, req.Invoice.Seller.IDNum, req.Invoice.IssueDateTime.ToString("yyyy-MM-ddTHH:mm:sszzz"), req.Invoice.InvOrdNum.ToString(nff), req.Invoice.BusinUnitCode, req.Invoice.TCRCode, req.Invoice.SoftCode, req.Invoice.TotPrice.ToString("n2", nff));
                            LH.LogQREnd(response.Url);
                        }
                        else
                        {
                            req.Header.SubseqDelivType = FiscalServiceCG.SubseqDelivTypeSType.Item3;
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                        }
                        req.Header.SubseqDelivTypeSpecified = true;
                        req.Signature = null;
                        // Re-signing after the header change is needed because the signature
                        // computed before the send does not cover SubseqDelivType.
                        req = this.Sign(req).XmlDeserializeFromString<FiscalServiceCG.RegisterInvoiceRequest>();
                        response.FailedData = req.XmlSerializeToString();
                        response.ExportData = this.Export(req);
                        LH.LogOfflineDataEnd();
                    }
                    else if (!response.IsOK && req.Signature != null && !String.IsNullOrWhiteSpace(req.Invoice.IIC) && req.Header.SubseqDelivTypeSpecified)
                    {
                        LH.LogOfflineDataStart();
                        if (response.ErrorMessage.IsConnectivityProblem())
                        {
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                            response.IKOF = req.Invoice.IIC;
                            var nff = new System.Globalization.NumberFormatInfo();
                            nff.NumberGroupSeparator = "";
                            nff.NumberDecimalSeparator = ".";
                            LH.LogQRStart();
                            response.Url = string.Format(this.VerifyURL, req.Invoice.IIC, req.Invoice.Seller.IDNum, req.Invoice.IssueDateTime.ToString("yyyy-MM-ddTHH:mm:sszzz"), req.Invoice.InvOrdNum.ToString(nff), req.Invoice.BusinUnitCode, req.Invoice.TCRCode, req.Invoice.SoftCode, req.Invoice.TotPrice.ToString("n2", nff));
                            LH.LogQREnd(response.Url);
                        }
                        else
                        {
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                        }
                        response.FailedData = req.XmlSerializeToString();
                        response.ExportData = this.Export(req);
                        LH.LogOfflineDataEnd();
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }
                else
                {
                    // Direct path, signed and exported the same way as RegisterENU; the value from
                    // a 200 reply becomes JIKR.
                    LH.LogSignStart();
                    if (req.Signature == null)
                    {
                        this.AvoidClientCreation = false;
                        try
                        {
                            req = this.Sign(req).XmlDeserializeFromString<FiscalServiceCG.RegisterInvoiceRequest>();
                        }
                        finally
                        {
                            this.AvoidClientCreation = true;
                        }
                    }
                    string ExportString = this.Export(req);
                    LH.LogSignEnd();
                    OperationResultBase r = SendManually(ExportString, "https://efi.tax.gov.me/fs/RegisterInvoice");
                    response.httpStatusCode = r.httpStatusCode;
                    response.ErrorMessage = r.ErrorMessage;
                    response.ErrorCode = r.ErrorCode;

                    if (response.httpStatusCode == System.Net.HttpStatusCode.OK)
                        response.JIKR = r.Value;

                    // Unlike the client path, the status from SendManually is not overwritten with
                    // 503 or 500 here; only the header mark, link and re-signed copy are produced.
                    if (!response.IsOK && req.Signature != null && !String.IsNullOrWhiteSpace(req.Invoice.IIC) && !req.Header.SubseqDelivTypeSpecified)
                    {
                        LH.LogOfflineDataStart();
                        if (response.ErrorMessage.IsConnectivityProblem())
                        {
                            req.Header.SubseqDelivType = FiscalServiceCG.SubseqDelivTypeSType.Item0;
                            response.IKOF = req.Invoice.IIC;
                            var nff = new System.Globalization.NumberFormatInfo();
                            nff.NumberGroupSeparator = "";
                            nff.NumberDecimalSeparator = ".";
                            LH.LogQRStart();
                            response.Url = string.Format(this.VerifyURL, req.Invoice.IIC, req.Invoice.Seller.IDNum, req.Invoice.IssueDateTime.ToString("yyyy-MM-ddTHH:mm:sszzz"), req.Invoice.InvOrdNum.ToString(nff), req.Invoice.BusinUnitCode, req.Invoice.TCRCode, req.Invoice.SoftCode, req.Invoice.TotPrice.ToString("n2", nff));
                            LH.LogQREnd(response.Url);
                        }
                        else
                        {
                            req.Header.SubseqDelivType = FiscalServiceCG.SubseqDelivTypeSType.Item3;
                        }
                        req.Header.SubseqDelivTypeSpecified = true;
                        req.Signature = null;
                        this.AvoidClientCreation = false;
                        try
                        {
                            req = this.Sign(req).XmlDeserializeFromString<FiscalServiceCG.RegisterInvoiceRequest>();
                        }
                        finally
                        {
                            this.AvoidClientCreation = true;
                        }
                        response.FailedData = req.XmlSerializeToString();
                        response.ExportData = this.Export(req);
                        LH.LogOfflineDataEnd();
                    }
                    else if (!response.IsOK && req.Signature != null && !String.IsNullOrWhiteSpace(req.Invoice.IIC) && req.Header.SubseqDelivTypeSpecified)
                    {
                        LH.LogOfflineDataStart();
                        if (response.ErrorMessage.IsConnectivityProblem())
                        {
                            response.IKOF = req.Invoice.IIC;
                            var nff = new System.Globalization.NumberFormatInfo();
                            nff.NumberGroupSeparator = "";
                            nff.NumberDecimalSeparator = ".";
                            LH.LogQRStart();
                            response.Url = string.Format(this.VerifyURL, req.Invoice.IIC, req.Invoice.Seller.IDNum, req.Invoice.IssueDateTime.ToString("yyyy-MM-ddTHH:mm:sszzz"), req.Invoice.InvOrdNum.ToString(nff), req.Invoice.BusinUnitCode, req.Invoice.TCRCode, req.Invoice.SoftCode, req.Invoice.TotPrice.ToString("n2", nff));
                            LH.LogQREnd(response.Url);
                        }
                        response.FailedData = req.XmlSerializeToString();
                        response.ExportData = this.Export(req);
                        LH.LogOfflineDataEnd();
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }
                // After a successful send on either path, the IIC and verify link are set on the
                // result; on failure they were set above only for connectivity problems.
                if (response.IsOK)
                {
                    response.IKOF = req.Invoice.IIC;
                    var nff = new System.Globalization.NumberFormatInfo();
                    nff.NumberGroupSeparator = "";
                    nff.NumberDecimalSeparator = ".";
                    LH.LogQRStart();
                    response.Url = string.Format(this.VerifyURL, req.Invoice.IIC, req.Invoice.Seller.IDNum, req.Invoice.IssueDateTime.ToString("yyyy-MM-ddTHH:mm:sszzz"), req.Invoice.InvOrdNum.ToString(nff), req.Invoice.BusinUnitCode, req.Invoice.TCRCode, req.Invoice.SoftCode, req.Invoice.TotPrice.ToString("n2", nff));
                    LH.LogQREnd(response.Url);
                }

                // The log line carries both the IIC and the code from the service; JIKR is null
                // when nothing was received.
                LH.LogEnd(response.IKOF, response.JIKR);
                return response;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                response.ErrorMessage = fex.Message;
                response.FailedData = req.XmlSerializeToString();
                if (!this.AvoidClientCreation)
                {
                    if (!response.IsOK && req.Signature != null)
                    {
                        if (response.ErrorMessage.IsConnectivityProblem())
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                        else
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }
                LH.LogError(fex);
                LH.LogEnd();
                return response;
            }
            catch (Exception e)
            {
                response.ErrorMessage = e.Message;
                response.FailedData = req.XmlSerializeToString();
                if (!this.AvoidClientCreation)
                {
                    if (!response.IsOK && req.Signature != null)
                    {
                        if (response.ErrorMessage.IsConnectivityProblem())
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                        else
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }
                LH.LogError(e);
                LH.LogEnd();
                return response;
            }
        }

        /// <summary>
        /// Metoda za registraciju racuna na osnovu stringPayload
        /// </summary>
        /// <param name="payload"></param>
        /// <returns></returns>
        public OperationResultRegisterInvoice RegisterInvoiceFromPayload(string payload)
        {
            // Takes request XML, such as a stored FailedData string, back into a request object.
            // When no delivery type is set it is marked Item0 and its signature dropped, so
            // RegisterInvoice signs it again; an already-marked payload keeps its signature and is
            // sent as it is.
            var payloadObject = payload.XmlDeserializeFromString<FiscalServiceCG.RegisterInvoiceRequest>();
            if (!payloadObject.Header.SubseqDelivTypeSpecified)
            {
                payloadObject.Header.SubseqDelivType = FiscalServiceCG.SubseqDelivTypeSType.Item0;
                payloadObject.Header.SubseqDelivTypeSpecified = true;
                payloadObject.Signature = null;
            }
            // CheckAmounts is false, so amounts in the stored payload are sent exactly as they
            // were, and an IIC that is already present is kept.
            return this.RegisterInvoice(payloadObject, false);
        }

        /// <summary>
        /// Metoda za pripremu na slanje kada je klijent offline
        /// </summary>
        /// <param name="req"></param>
        /// <param name="CheckAmounts"></param>
        /// <returns></returns>
        public OperationResultRegisterInvoice PrepareExportInvoice(FiscalServiceCG.RegisterInvoiceRequest req, bool CheckAmounts)
        {
            // Prepares a signed invoice for later delivery without contacting the service; success
            // returns status 200 with the IIC, verify link, FailedData and ExportData.
            LH = new LogHelper(req.Invoice.InvNum);
            LH.LogStart(this.LogLevel);
            OperationResultRegisterInvoice response = new OperationResultRegisterInvoice();

            try
            {
                // Same rounding rules as RegisterInvoice: two decimals for payments, taxes and
                // fees, four for item values, optional values only when their Specified flag is
                // set.
                if (CheckAmounts)
                {
                    if (req.Invoice.PayMethods != null && req.Invoice.PayMethods.Length > 0)
                    {
                        foreach (FiscalServiceCG.PayMethodType pm in req.Invoice.PayMethods)
                        {
                            pm.Amt = pm.Amt.ForceRound(2);
                        }
                    }
                    if (req.Invoice.Items != null && req.Invoice.Items.Length > 0)
                    {
                        foreach (FiscalServiceCG.InvoiceItemType item in req.Invoice.Items)
                        {
                            item.UPB = item.UPB.ForceRound(4);
                            item.UPA = item.UPA.ForceRound(4);
                            if (item.RSpecified)
                            {
                                item.R = item.R.ForceRound(4);
                            }
                            item.PB = item.PB.ForceRound(4);
                            if (item.VRSpecified)
                            {
                                item.VR = item.VR.ForceRound(4);
                            }
                            if (item.VASpecified)
                            {
                                item.VA = item.VA.ForceRound(4);
                            }
                            item.PA = item.PA.ForceRound(4);
                        }
                    }
                    if (req.Invoice.SameTaxes != null && req.Invoice.SameTaxes.Length > 0)
                    {
                        foreach (FiscalServiceCG.SameTaxType tax in req.Invoice.SameTaxes)
                        {
                            tax.PriceBefVAT = tax.PriceBefVAT.ForceRound(2);
                            if (tax.VATAmtSpecified)
                            {
                                tax.VATAmt = tax.VATAmt.ForceRound(2);
                            }
                            if (tax.VATRateSpecified)
                            {
                                tax.VATRate = tax.VATRate.ForceRound(2);
                            }
                        }
                    }
                    if (req.Invoice.Fees != null && req.Invoice.Fees.Length > 0)
                    {
                        foreach (FiscalServiceCG.FeeType fee in req.Invoice.Fees)
                        {
                            fee.Amt = fee.Amt.ForceRound(2);
                        }
                    }
                }


                // The IIC is computed before the header is marked and before signing, so both end
                // up inside the signed content.
                if (string.IsNullOrWhiteSpace(req.Invoice.IIC))
                {
                    LH.LogIKOFStart();
                    this.CalculateAndSignIKOF(req);
                    LH.LogIKOFEnd(req.Invoice.IIC);
                }
                // The header is marked before signing, so a signature created below covers the
                // later-delivery mark; a request signed without it loses its old signature and is
                // signed again.
                if (!req.Header.SubseqDelivTypeSpecified)
                {
                    req.Header.SubseqDelivType = FiscalServiceCG.SubseqDelivTypeSType.Item0;
                    req.Header.SubseqDelivTypeSpecified = true;
                    req.Signature = null;
                }


                if (req.Signature == null)
                {
                    LH.LogSignStart();
                    req = this.Sign(req).XmlDeserializeFromString<FiscalServiceCG.RegisterInvoiceRequest>();
                    LH.LogSignEnd();
                }
                // A new result object starts at 200 because no send happens; errors can only come
                // from the exception handlers below.
                response = new OperationResultRegisterInvoice();
                response.httpStatusCode = System.Net.HttpStatusCode.OK;
                {

                    // The IIC is returned so the caller can print it even though nothing has
                    // reached the service yet.
                    response.IKOF = req.Invoice.IIC;

                    LH.LogOfflineDataStart();
                    response.FailedData = req.XmlSerializeToString();
                    response.ExportData = this.Export(req);
                    LH.LogOfflineDataEnd();
                    var nff = new System.Globalization.NumberFormatInfo();
                    nff.NumberGroupSeparator = "";
                    nff.NumberDecimalSeparator = ".";
                    // The link is built from the same fields and formatting as in RegisterInvoice,
                    // so an offline receipt shows the same verify link that an online one would.
                    response.Url = string.Format(this.VerifyURL, req.Invoice.IIC, req.Invoice.Seller.IDNum, req.Invoice.IssueDateTime.ToString("yyyy-MM-ddTHH:mm:sszzz"), req.Invoice.InvOrdNum.ToString(nff), req.Invoice.BusinUnitCode, req.Invoice.TCRCode, req.Invoice.SoftCode, req.Invoice.TotPrice.ToString("n2", nff));

                    LH.LogEnd(response.IKOF, response.JIKR);


                    return response;
                }
            }
            catch (System.ServiceModel.FaultException fex)
            {
                response.ErrorMessage = fex.Message;
                response.FailedData = req.XmlSerializeToString();
                if (!this.AvoidClientCreation)
                {
                    if (!response.IsOK && req.Signature != null)
                    {
                        if (response.ErrorMessage.IsConnectivityProblem())
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                        else
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }
                LH.LogError(fex);
                LH.LogEnd();
                return response;
            }
            catch (Exception e)
            {
                response.ErrorMessage = e.Message;
                response.FailedData = req.XmlSerializeToString();
                if (!this.AvoidClientCreation)
                {
                    if (!response.IsOK && req.Signature != null)
                    {
                        if (response.ErrorMessage.IsConnectivityProblem())
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                        else
                            response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                    }
                    else if (!response.IsOK)
                        response.httpStatusCode = System.Net.HttpStatusCode.InternalServerError;
                }
                LH.LogError(e);
                LH.LogEnd();
                return response;
            }
        }

        /// <summary>
        /// Serijalizacija objekta u XML string
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private string Export<T>(T req)
        {
            // Serializes the request object and passes the text to the string overload, which
            // rewrites the root namespace without signing.
            String Request = req.XmlSerializeToString();
            return Export(Request);
        }
        /// <summary>
        /// Metoda ukoliko se ne unese potpis
        /// </summary>
        /// <param name="REQUEST_TO_SIGN"></param>
        /// <returns></returns>
        private string Sign(string REQUEST_TO_SIGN)
        {
            // The certificate is looked up again on every signature, and a missing one throws an
            // exception with the message NO_CERTIFICATE, which the public methods turn into
            // ErrorMessage.
            using (X509Certificate2 certificate = GetCertificateFromStore(this.CertificateSerialNum))
            {
                try
                {
                    if (certificate == null)
                    {
                        throw new Exception("NO_CERTIFICATE");
                    }

                    // Holds the two root attributes removed below, so they can be put back after
                    // signing when the client path is used.
                    List<XmlAttribute> savedAttributes = new List<XmlAttribute>();
                    RSA privateKey = certificate.GetRSAPrivateKey();

                    XmlDocument documentToSign = new XmlDocument();
                    documentToSign.LoadXml(REQUEST_TO_SIGN);

                    // Runs only when the serialized text begins with an XML declaration. The root
                    // must have at least two attributes; both RemoveAt calls use index 0 because
                    // the second attribute shifts into that position after the first is removed.
                    if (documentToSign.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
                    {
                        //Izbjegavanje xmldsig-a nad cijelim dokumentom
                        documentToSign.RemoveChild(documentToSign.FirstChild);

                        //Zapamti atribute
                        savedAttributes.Add(documentToSign.FirstChild.Attributes[0]);
                        savedAttributes.Add(documentToSign.FirstChild.Attributes[1]);

                        //Skloni stare atribute
                        documentToSign.FirstChild.Attributes.RemoveAt(0);
                        documentToSign.FirstChild.Attributes.RemoveAt(0);

                        //Dodaj nove
                        var xmlns = documentToSign.CreateAttribute("xmlns");
                        xmlns.Value = XML_SCHEMA_NS;
                        documentToSign.FirstChild.Attributes.SetNamedItem(xmlns);
                    }

                    // KeyInfo embeds the signing certificate in the signature, so a receiver can
                    // read the public key from the document.
                    var KeyInfo = new System.Security.Cryptography.Xml.KeyInfo();
                    var KeyInfoX509Data = new System.Security.Cryptography.Xml.KeyInfoX509Data();
                    KeyInfoX509Data.AddCertificate(certificate);
                    KeyInfo.AddClause(KeyInfoX509Data);

                    // The enveloped transform keeps the Signature element out of its own digest,
                    // and exclusive canonicalization normalizes the XML; the empty URI passed to
                    // the constructor is replaced by "#Request" below.
                    var Reference = new System.Security.Cryptography.Xml.Reference("");
                    Reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform(false));
                    Reference.AddTransform(new System.Security.Cryptography.Xml.XmlDsigExcC14NTransform(false));
                    Reference.DigestMethod = XML_DIG_METHOD;
                    Reference.Uri = $"#{XML_REQUEST_ID}";

                    // SignedInfo itself is canonicalized with exclusive C14N and signed with
                    // RSA-SHA256 using the certificate's private key.
                    System.Security.Cryptography.Xml.SignedXml SignedXml = new System.Security.Cryptography.Xml.SignedXml(documentToSign)
                    {
                        SigningKey = privateKey,
                        SignedInfo =
                {
                    CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#",
                    SignatureMethod = XML_SIG_METHOD
                },
                        KeyInfo = KeyInfo
                    };
                    SignedXml.AddReference(Reference);
                    SignedXml.ComputeSignature();
                    var XmlDigitalSignature = SignedXml.GetXml();
                    // The Signature element is appended as the last child of the root element.
                    documentToSign.DocumentElement.AppendChild(XmlDigitalSignature);
                    // On the client path the rewritten root is turned back into its serialized
                    // form. For a root that had four attributes, two remain after the rewrite and
                    // the added xmlns sits at index 2, which is removed before the saved pair is
                    // appended.
                    if (!this.AvoidClientCreation)
                    {
                        //Spasi nazad
                        documentToSign.FirstChild.Attributes.RemoveAt(2);
                        documentToSign.FirstChild.Attributes.Append(savedAttributes[0]);
                        documentToSign.FirstChild.Attributes.Append(savedAttributes[1]);
                    }
                    // The declaration was removed earlier, so the returned text starts directly at
                    // the root element.
                    System.IO.StringWriter sw = new System.IO.StringWriter();
                    XmlTextWriter xw = new XmlTextWriter(sw);
                    documentToSign.WriteTo(xw);

                    return sw.ToString();
                }
                catch
                {
                    throw;
                }
            }

        }
        /// <summary>
        /// Metoda priod slanja
        /// </summary>
        /// <param name="REQUEST_TO_EXPORT"></param>
        /// <returns></returns>
        private string Export(string REQUEST_TO_EXPORT)
        {
            try
            {
                XmlDocument documentToExport = new XmlDocument();
                documentToExport.LoadXml(REQUEST_TO_EXPORT);

                // This is the same root rewrite Sign applies before computing the signature,
                // without signing and without putting the removed attributes back. The result is
                // the text placed in the SOAP body by SendManually and returned as ExportData.
                if (documentToExport.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
                {
                    //Izbjegavanje xmldsig-a nad cijelim dokumentom
                    documentToExport.RemoveChild(documentToExport.FirstChild);

                    //Skloni stare atribute
                    documentToExport.FirstChild.Attributes.RemoveAt(0);
                    documentToExport.FirstChild.Attributes.RemoveAt(0);

                    //Dodaj nove
                    var xmlns = documentToExport.CreateAttribute("xmlns");
                    xmlns.Value = XML_SCHEMA_NS;
                    documentToExport.FirstChild.Attributes.SetNamedItem(xmlns);
                }
                System.IO.StringWriter sw = new System.IO.StringWriter();
                XmlTextWriter xw = new XmlTextWriter(sw);
                documentToExport.WriteTo(xw);

                return sw.ToString();
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Metoda za potpisivanje kreiranog rezultata
        /// </summary>
        /// <param name="req"></param>
        private string Sign<T>(T req)
        {
            // Serializes the request first, so the signature covers the XML produced by
            // XmlSerializeToString rather than the object itself.
            string Request = req.XmlSerializeToString();
            return Sign(Request);
        }

        /// <summary>
        /// Klasa za pravljenje konekcije
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private OperationResultRegisterENU SendRegisterTCRRequest(FiscalServiceCG.RegisterTCRRequest req)
        {
            // Starts the send timer that LogSendEnd and LogSendErrorEnd use to report how long the
            // call took.
            LH.LogSendStart();
            OperationResultRegisterENU response = new OperationResultRegisterENU();
            FiscalServiceCG.FiscalizationServicePortTypeClient fsc = null;
            try
            {

                // A new client is created for each call on the binding and address built in the
                // constructor; these are null for DirectCall instances, so this method belongs
                // only to the client path.
                fsc = new FiscalServiceCG.FiscalizationServicePortTypeClient(this.binding, this.adresaFiskalnogServisa);
                var serviceResponse = fsc.registerTCR(req);
                // Only the TCR code is taken from the service reply; the full reply is written to
                // the log only at level 2.
                response.TCRCode = serviceResponse.TCRCode;
                LH.LogSendEnd(req.XmlSerializeToString(), serviceResponse.XmlSerializeToString());
                return response;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                // In this method the fault is also written at Fatal through the static logger, in
                // addition to LogSendErrorEnd.
                Log.Fatal("Greska", fex);
                response.ErrorMessage = fex.Message;
                response.FailedData = req.XmlSerializeToString();
                LH.LogSendErrorEnd(req.XmlSerializeToString(), fex);
                return response;
            }
            catch (Exception e)
            {
                response.ErrorMessage = e.Message;
                response.FailedData = req.XmlSerializeToString();
                LH.LogSendErrorEnd(req.XmlSerializeToString(), e);
                return response;
            }
            finally
            {
                if (fsc != null)
                {
                    // A faulted client (a timed-out or broken send) cannot be closed, only aborted.
                    if (fsc.State == System.ServiceModel.CommunicationState.Faulted)
                        fsc.Abort();
                    else
                        fsc.Close();
                }
            }
        }

        /// <summary>
        /// Klasa za pravljenje konekcije za polog/podizanje gotovine
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private OperationResultRegisterDeposit SendRegisterCashDepositRequest(FiscalServiceCG.RegisterCashDepositRequest req)
        {
            // Same pattern as SendRegisterTCRRequest, reading FCDC from the reply.
            LH.LogSendStart();
            OperationResultRegisterDeposit response = new OperationResultRegisterDeposit();
            FiscalServiceCG.FiscalizationServicePortTypeClient fsc = null;
            try
            {

                fsc = new FiscalServiceCG.FiscalizationServicePortTypeClient(this.binding, this.adresaFiskalnogServisa);
                var serviceResponse = fsc.registerCashDeposit(req);
                response.FCDC = serviceResponse.FCDC;
                LH.LogSendEnd(req.XmlSerializeToString(), serviceResponse.XmlSerializeToString());
                return response;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                response.ErrorMessage = fex.Message;
                response.FailedData = req.XmlSerializeToString();
                LH.LogSendErrorEnd(req.XmlSerializeToString(), fex);
                return response;
            }
            catch (Exception e)
            {
                response.ErrorMessage = e.Message;
                response.FailedData = req.XmlSerializeToString();
                LH.LogSendErrorEnd(req.XmlSerializeToString(), e);
                return response;
            }
            finally
            {
                if (fsc != null)
                {
                    // A faulted client (a timed-out or broken send) cannot be closed, only aborted.
                    if (fsc.State == System.ServiceModel.CommunicationState.Faulted)
                        fsc.Abort();
                    else
                        fsc.Close();
                }
            }
        }

        /// <summary>
        /// Klasa za pravljenje konekcije za registraciju racuna
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        private OperationResultRegisterInvoice SendRegisterInvoiceRequest(FiscalServiceCG.RegisterInvoiceRequest req)
        {
            // Same pattern as the other send methods; the FIC from the reply is stored as JIKR.
            LH.LogSendStart();
            OperationResultRegisterInvoice response = new OperationResultRegisterInvoice();
            FiscalServiceCG.FiscalizationServicePortTypeClient fsc = null;
            try
            {

                fsc = new FiscalServiceCG.FiscalizationServicePortTypeClient(this.binding, this.adresaFiskalnogServisa);
                var serviceResponse = fsc.registerInvoice(req);
                response.JIKR = serviceResponse.FIC;
                LH.LogSendEnd(req.XmlSerializeToString(), serviceResponse.XmlSerializeToString());
                return response;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                LH.LogSendErrorEnd(req.XmlSerializeToString(), fex);
                response.ErrorMessage = fex.Message;
                response.FailedData = req.XmlSerializeToString();
                return response;
            }
            catch (Exception e)
            {
                LH.LogSendErrorEnd(req.XmlSerializeToString(), e);
                response.ErrorMessage = e.Message;
                response.FailedData = req.XmlSerializeToString();
                return response;
            }
            finally
            {
                if (fsc != null)
                {
                    // A faulted client (a timed-out or broken send) cannot be closed, only aborted.
                    if (fsc.State == System.ServiceModel.CommunicationState.Faulted)
                        fsc.Abort();
                    else
                        fsc.Close();
                }
            }
        }

        /// <summary>
        /// Metoda koja vraca serifikat iz STOR-a
        /// </summary>
        /// <param name="certificateSN"></param>
        /// <returns></returns>

        private static X509Certificate2 GetCertificateFromStore(string certificateSN)
        {
            // Spaces are removed and letters upper-cased before the search, so "0a 1b" becomes
            // "0A1B". A null serial throws a NullReferenceException here.
            certificateSN = certificateSN.Replace(" ", "").ToUpper().Trim();
            // This constructor opens the default personal (My) store of the local machine, not the
            // current user's store.
            X509Store store = new X509Store(StoreLocation.LocalMachine);
            try
            {

                store.Open(OpenFlags.ReadOnly);

                // First keeps certificates valid at the current time, then matches the serial;
                // with validOnly false the chain is not verified, and the first match is returned
                // when several certificates share the serial.
                X509Certificate2Collection certCollection = store.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, false).Find(X509FindType.FindBySerialNumber, certificateSN, false);
                if (certCollection.Count == 0)
                {
                    return null;
                }
                return certCollection[0];
            }
            finally
            {
                // The store is closed in every case, while the returned certificate stays usable
                // and is disposed by each caller's using block.
                store.Close();
            }
        }

        /// <summary>
        /// Metoda za kreiranje IKOF vrijednosti
        /// </summary>
        /// <param name="request"></param>
        private void CalculateAndSignIKOF(FiscalServiceCG.RegisterInvoiceRequest request)
        {
            // Builds the same pipe-joined string as CalculateIKOF, but from the invoice fields,
            // with seller ID, issue time, order number, business unit, TCR code, software code and
            // total price.
            var nff = new System.Globalization.NumberFormatInfo();
            nff.NumberGroupSeparator = "";
            nff.NumberDecimalSeparator = ".";
            var ZOFString = "";
            ZOFString += request.Invoice.Seller.IDNum;
            ZOFString += "|" + request.Invoice.IssueDateTime.ToString("yyyy-MM-ddTHH:mm:sszzz");
            ZOFString += "|" + request.Invoice.InvOrdNum.ToString(nff);
            ZOFString += "|" + request.Invoice.BusinUnitCode;
            ZOFString += "|" + request.Invoice.TCRCode;
            ZOFString += "|" + request.Invoice.SoftCode;
            ZOFString += "|" + request.Invoice.TotPrice.ToString("n2", nff);

            using (X509Certificate2 certificate = GetCertificateFromStore(this.CertificateSerialNum))
            {
                try
                {
                    if (certificate == null)
                    {
                        throw new Exception("NO_CERTIFICATE");
                    }
                    var PrivateKey = certificate.GetRSAPrivateKey();
                    byte[] hash = PrivateKey.SignData(System.Text.Encoding.ASCII.GetBytes(ZOFString), System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
                    // The full RSA signature is kept as uppercase hex; with a 2048-bit key it is
                    // 256 bytes, giving 512 characters.
                    string signatureString = System.BitConverter.ToString(hash).Replace("-", string.Empty);
                    // The IIC is the MD5 of the signature bytes as 32 uppercase hex characters;
                    // both values are written into the request, which is why it must be signed
                    // only after this call.
                    string iikzohash32 = System.BitConverter.ToString(((System.Security.Cryptography.HashAlgorithm)System.Security.Cryptography.CryptoConfig.CreateFromName("MD5")).ComputeHash(hash)).Replace("-", string.Empty);
                    request.Invoice.IIC = iikzohash32;
                    request.Invoice.IICSignature = signatureString;
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Metoda za slanje ukoliko nema Service Reference, odnosno ukoliko klijent samostalno obrađuje request
        /// </summary>
        /// <param name="stringPayload"></param>
        /// <param name="SoapAction"></param>
        /// <returns></returns>
        private OperationResultBase SendManually(string stringPayload, string SoapAction)
        {
            // Shares the send timer with the client-based methods, so LogSendErrorEnd reports the
            // time since this line.
            LH.LogSendStart();
            OperationResultBase response = new OperationResultBase();
            // The payload is inserted into the body as raw text, so it must already be the
            // namespace-rewritten XML that Export produces, without a declaration.
            stringPayload = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" + stringPayload + "</s:Body></s:Envelope>";
            // The whole envelope is logged at Info on every call, whatever the LogLevel setting.
            Log.Info($"Payload za slanje:{stringPayload}");
            using (var httpClient = new HttpClient())
            {
                // The full timeout is used here, without the five-second reduction that the WCF
                // binding gets for values of 10 or more.
                httpClient.Timeout = TimeSpan.FromSeconds(this.Timeout);
                httpClient.BaseAddress = new Uri(this.FiscalServiceEndpointAddress);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("text/xml"));
                httpClient.DefaultRequestHeaders.Add("SOAPAction", SoapAction);

                var content = new StringContent(stringPayload, System.Text.Encoding.UTF8, "text/xml");
                string stringResponse = "";
                // Unused is the value the status keeps when no response arrives, and it is what
                // the exception handlers report in that case.
                System.Net.HttpStatusCode statusCode = System.Net.HttpStatusCode.Unused;
                try
                {
                    // Blocking on Result wraps send failures and timeouts in an
                    // AggregateException, which the first handler below takes apart.
                    var responseMessage = httpClient.PostAsync("", content).Result;
                    stringResponse = responseMessage.Content.ReadAsStringAsync().Result;
                    statusCode = responseMessage.StatusCode;
                    var Document = new XmlDocument();
                    Document.LoadXml(stringResponse);
                    var documentElement = Document.DocumentElement;
                    var manager = new XmlNamespaceManager(Document.NameTable);
                    manager.AddNamespace("env", "http://schemas.xmlsoap.org/soap/envelope/");
                    if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // On 200 the value is the inner text of the second child node (index 1) of
                        // the first element inside Body; a reply of another shape throws here and
                        // ends in the general handler.
                        response.Value = documentElement.SelectSingleNode("/env:Envelope/env:Body", manager).FirstChild.ChildNodes.Item(1).InnerText;
                        LH.LogSendEnd(stringPayload, stringResponse);
                    }
                    else
                    {
                        // On other statuses the SOAP fault is read: faultcode and faultstring are
                        // unprefixed children of Fault, and detail/code goes into Value. A missing
                        // node throws and ends in the general handler with the received status.
                        response.ErrorCode = documentElement.SelectSingleNode("/env:Envelope/env:Body/env:Fault/faultcode", manager).InnerText;
                        response.ErrorMessage = documentElement.SelectSingleNode("/env:Envelope/env:Body/env:Fault/faultstring", manager).InnerText;
                        response.Value = documentElement.SelectSingleNode("/env:Envelope/env:Body/env:Fault/detail/code", manager).InnerText;
                        LH.LogSendErrorEnd(stringPayload, response.ErrorMessage);
                    }
                    response.httpStatusCode = responseMessage.StatusCode;
                    return response;
                }
                catch (AggregateException ae)
                {
                    ae = ae.Flatten();
                    response.httpStatusCode = statusCode;
                    // A failed send is an HttpRequestException, whose text differs between .NET
                    // Framework and Mono; the timeout is matched as exact English text. Any other
                    // inner exception leaves the status as received, or Unused when nothing arrived.
                    if (ae.InnerException is HttpRequestException)
                    {
                        response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                    }
                    else if (ae.InnerException.Message == "A task was canceled.")
                    {
                        response.httpStatusCode = System.Net.HttpStatusCode.RequestTimeout;
                    }
                    LH.LogSendErrorEnd(stringPayload, ae);
                    return response;
                }
                catch (Exception e)
                {
                    if (statusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        if (e.Message.StartsWith("Unexpected character encountered while parsing value: <"))
                        {
                            response.httpStatusCode = System.Net.HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            response.httpStatusCode = statusCode;
                        }
                    }
                    else
                    {
                        response.httpStatusCode = statusCode;
                    }
                    LH.LogSendErrorEnd(stringPayload, e);
                    return response;
                }
            }

        }

        /// <summary>
        /// Defaults to true and is always overwritten by the constructor from IsWebApp.
        /// </summary>
        private bool isWebApp = true;

        /// <summary>
        /// Log helper za evidenciju obrade
        /// </summary>
        public class LogHelper
        {
            private DateTime Start;
            private DateTime IKOFStart;
            private DateTime SignStart;
            private DateTime SendStart;
            private DateTime QRStart;
            private DateTime CreateOfflineDataStart;
            public int LogLevel { get; set; }
            public string Identifikacija { get; set; }

            /// <summary>
            /// The overall start time is taken here, so the total duration includes everything done
            /// after the LogHelper is created.
            /// </summary>
            public LogHelper(string identifikacija)
            {
                this.Start = DateTime.Now;
                this.Identifikacija = identifikacija;
            }
            /// <summary>
            /// Stores the level for all later calls; before this runs the level is 0 and only
            /// errors and warnings are written.
            /// </summary>
            public void LogStart(int logLevel)
            {
                this.LogLevel = logLevel;
                if (this.LogLevel >= 1)
                {
                    Log.Info($"Identifikacija:{Identifikacija} Pocetak obrade");
                }
            }

            public void LogIKOFStart()
            {
                this.IKOFStart = DateTime.Now;
            }
            public void LogIKOFEnd(string IKOF)
            {
                if (this.LogLevel == 2)
                {
                    Log.Info($"Identifikacija:{Identifikacija} Izracunat IKOF:{IKOF}  Trajanje:{DateTime.Now - this.IKOFStart} ");
                }
            }

            public void LogSignStart()
            {
                this.SignStart = DateTime.Now;
            }
            public void LogSignEnd()
            {
                if (this.LogLevel == 2)
                {
                    Log.Info($"Identifikacija:{Identifikacija} Potpisano. Trajanje:{DateTime.Now - this.SignStart} ");
                }
            }
            public void LogSendStart()
            {
                this.SendStart = DateTime.Now;
            }
            public void LogSendEnd(string Poslato, string Primljeno)
            {
                if (this.LogLevel == 2)
                {
                    Log.Info($"Identifikacija:{Identifikacija} Poslato PU i fiskalizovano. Trajanje:{(DateTime.Now - this.SendStart)} \nPoslato:{Poslato} \nPrimljeno:{Primljeno}");
                }
            }
            /// <summary>
            /// Always written at Error together with the exception and the full sent payload,
            /// whatever the level.
            /// </summary>
            public void LogSendErrorEnd(string Poslato, Exception ex)
            {
                Log.Error($"Identifikacija:{Identifikacija} Poslato PU i odbijeno. Trajanje:{(DateTime.Now - SendStart)} \nPoslato:{Poslato}", ex);
            }
            /// <summary>
            /// Used by SendManually when the service returned a fault; the fault string is appended
            /// on its own line.
            /// </summary>
            public void LogSendErrorEnd(string Poslato, string errorMessage)
            {
                Log.Error($"Identifikacija:{Identifikacija} Poslato PU i odbijeno. Trajanje:{(DateTime.Now - SendStart)} \nPoslato:{Poslato}" + "\n" + errorMessage);
            }
            public void LogQRStart()
            {
                this.QRStart = DateTime.Now;
            }
            public void LogQREnd(string VerifyUrl)
            {
                if (this.LogLevel == 2)
                {
                    Log.Info($"Identifikacija:{Identifikacija} Izracunat QR. Trajanje:{DateTime.Now - this.QRStart} VerifyURL:{VerifyUrl}");
                }
            }

            public void LogOfflineDataStart()
            {
                this.CreateOfflineDataStart = DateTime.Now;
            }
            public void LogOfflineDataEnd()
            {
                if (this.LogLevel == 2)
                {
                    Log.Info($"Identifikacija:{Identifikacija} Pravljenje podataka za Offline. Trajanje:{DateTime.Now - this.CreateOfflineDataStart}");
                }
            }

            public void LogError(Exception ex)
            {
                Log.Error($"Identifikacija:{Identifikacija} Trajanje:{DateTime.Now - this.Start}", ex);
            }
            public void LogError(string errorMessage)
            {
                Log.Error($"Identifikacija:{Identifikacija} Trajanje:{DateTime.Now - this.Start} " + errorMessage);
            }
            public void LogEnd()
            {
                if (this.LogLevel >= 1)
                {
                    Log.Info($"Identifikacija:{Identifikacija} Kraj obrade. Trajanje:{DateTime.Now - this.Start}");
                }
            }
            public void LogEnd(string FIC)
            {
                if (this.LogLevel >= 1)
                {
                    Log.Info($"Identifikacija:{Identifikacija} Kraj obrade. Trajanje:{DateTime.Now - this.Start} FIC:{FIC}");
                }
            }

            public void LogEnd(string IKOF, string JIKR)
            {
                if (this.LogLevel >= 1)
                {
                    Log.Info($"Identifikacija:{Identifikacija} Kraj obrade. Trajanje:{DateTime.Now - this.Start} IKOF:{IKOF} JIKR:{JIKR}");
                }
            }

            /// <summary>
            /// RegisterInvoice reads this only after LogIKOFStart has set it; before that it holds
            /// DateTime.MinValue, which would make any elapsed-time check trip.
            /// </summary>
            public DateTime GetIKOFStart
            {
                get
                {
                    return this.IKOFStart;
                }
            }
            /// <summary>
            /// Set by LogSignStart and read by the slow-signing check in RegisterInvoice right
            /// after signing completes.
            /// </summary>
            public DateTime GetSignStart
            {
                get
                {
                    return this.SignStart;
                }
            }

            /// <summary>
            /// Warnings are written whatever the level, so the slow-stage messages in
            /// RegisterInvoice always reach the log.
            /// </summary>
            public void LogWarning(string msg)
            {
                Log.Warn($"Identifikacija:{Identifikacija} Poruka:{msg}");
            }
        }
    }
}
