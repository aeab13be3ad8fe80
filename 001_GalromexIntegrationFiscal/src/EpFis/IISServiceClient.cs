namespace Galromex.Integration.Fiscal.EpFis {
    
    
    // Mono's WCF does not pair the contract's Task-returning methods with their synchronous twins
    // (it sends them as other operations, which the service does not know), so each async form runs
    // the synchronous call on a task.
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class IISServiceClient : System.ServiceModel.ClientBase<IIISService>, IIISService {
        
        public IISServiceClient() {
        }
        
        public IISServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public IISServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public IISServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public IISServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public Albeno.Fiscal.OperationResultRegisterENU RegisterENU(int SendTimeout, bool IsTest, string CertSN, Albeno.Fiscal.Common.FiscalServiceCG.RegisterTCRRequest req) {
            return base.Channel.RegisterENU(SendTimeout, IsTest, CertSN, req);
        }
        
        public System.Threading.Tasks.Task<Albeno.Fiscal.OperationResultRegisterENU> RegisterENUAsync(int SendTimeout, bool IsTest, string CertSN, Albeno.Fiscal.Common.FiscalServiceCG.RegisterTCRRequest req) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.RegisterENU(SendTimeout, IsTest, CertSN, req));
        }
        
        public Albeno.Fiscal.OperationResultRegisterDeposit RegisterCashDeposit(int SendTimeout, bool IsTest, string CertSN, Albeno.Fiscal.Common.FiscalServiceCG.RegisterCashDepositRequest req) {
            return base.Channel.RegisterCashDeposit(SendTimeout, IsTest, CertSN, req);
        }
        
        public System.Threading.Tasks.Task<Albeno.Fiscal.OperationResultRegisterDeposit> RegisterCashDepositAsync(int SendTimeout, bool IsTest, string CertSN, Albeno.Fiscal.Common.FiscalServiceCG.RegisterCashDepositRequest req) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.RegisterCashDeposit(SendTimeout, IsTest, CertSN, req));
        }
        
        public Albeno.Fiscal.OperationResultRegisterInvoice RegisterInvoice(int SendTimeout, bool IsTest, string CertSN, Albeno.Fiscal.Common.FiscalServiceCG.RegisterInvoiceRequest req) {
            return base.Channel.RegisterInvoice(SendTimeout, IsTest, CertSN, req);
        }
        
        public System.Threading.Tasks.Task<Albeno.Fiscal.OperationResultRegisterInvoice> RegisterInvoiceAsync(int SendTimeout, bool IsTest, string CertSN, Albeno.Fiscal.Common.FiscalServiceCG.RegisterInvoiceRequest req) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.RegisterInvoice(SendTimeout, IsTest, CertSN, req));
        }
        
        public Albeno.Fiscal.OperationResultBase TestCertificate(string CertSN) {
            return base.Channel.TestCertificate(CertSN);
        }
        
        public System.Threading.Tasks.Task<Albeno.Fiscal.OperationResultBase> TestCertificateAsync(string CertSN) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.TestCertificate(CertSN));
        }
        
        public Albeno.Fiscal.OperationResultBase CalculateIKOF(string CertSN, string IssuerTIN, System.DateTime DateTimeCreated, int InvoiceNumber, string BusiUnitCode, string TcrCode, string SoftCode, decimal TotalPrice) {
            return base.Channel.CalculateIKOF(CertSN, IssuerTIN, DateTimeCreated, InvoiceNumber, BusiUnitCode, TcrCode, SoftCode, TotalPrice);
        }
        
        public System.Threading.Tasks.Task<Albeno.Fiscal.OperationResultBase> CalculateIKOFAsync(string CertSN, string IssuerTIN, System.DateTime DateTimeCreated, int InvoiceNumber, string BusiUnitCode, string TcrCode, string SoftCode, decimal TotalPrice) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.CalculateIKOF(CertSN, IssuerTIN, DateTimeCreated, InvoiceNumber, BusiUnitCode, TcrCode, SoftCode, TotalPrice));
        }
        
        public Albeno.Fiscal.OperationResultRegisterInvoice RegisterInvoiceFromPayload(int SendTimeout, bool IsTest, string CertSN, string payload) {
            return base.Channel.RegisterInvoiceFromPayload(SendTimeout, IsTest, CertSN, payload);
        }
        
        public System.Threading.Tasks.Task<Albeno.Fiscal.OperationResultRegisterInvoice> RegisterInvoiceFromPayloadAsync(int SendTimeout, bool IsTest, string CertSN, string payload) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.RegisterInvoiceFromPayload(SendTimeout, IsTest, CertSN, payload));
        }
        
        public Albeno.Fiscal.OperationResultRegisterInvoice PrepareExportInvoice(int SendTimeout, bool IsTest, string CertSN, Albeno.Fiscal.Common.FiscalServiceCG.RegisterInvoiceRequest req) {
            return base.Channel.PrepareExportInvoice(SendTimeout, IsTest, CertSN, req);
        }
        
        public System.Threading.Tasks.Task<Albeno.Fiscal.OperationResultRegisterInvoice> PrepareExportInvoiceAsync(int SendTimeout, bool IsTest, string CertSN, Albeno.Fiscal.Common.FiscalServiceCG.RegisterInvoiceRequest req) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.PrepareExportInvoice(SendTimeout, IsTest, CertSN, req));
        }
    }
}
