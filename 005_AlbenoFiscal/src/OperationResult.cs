using System.Net;

namespace Albeno.Fiscal
{
    /// <summary>
    /// Result of an Implementation operation. Plain public properties, so the DataContractSerializer
    /// carries them over WCF.
    /// </summary>
    public class OperationResultBase
    {
        /// <summary>
        /// True only when there is no error text and the status is 200 OK.
        /// </summary>
        public bool IsOK
        {
            get { return (string.IsNullOrEmpty(ErrorMessage) && httpStatusCode == HttpStatusCode.OK); }
        }
        public string ErrorMessage { get; set; }
        public string ErrorCode { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// A new result starts at 200 OK; failures set another status.
        /// </summary>
        public HttpStatusCode httpStatusCode { get; set; } = HttpStatusCode.OK;
    }

    public class OperationResultRegisterENU : OperationResultBase
    {
        public string TCRCode { get; set; }
        public string FailedData { get; set; }
        public string ExportData { get; set; }
    }

    public class OperationResultRegisterDeposit : OperationResultBase
    {
        public string FCDC { get; set; }
        public string FailedData { get; set; }
        public string ExportData { get; set; }
    }

    public class OperationResultRegisterInvoice : OperationResultBase
    {
        public string IKOF { get; set; }
        public string JIKR { get; set; }
        public string Url { get; set; }
        public string FailedData { get; set; }
        public string ExportData { get; set; }
    }
}
