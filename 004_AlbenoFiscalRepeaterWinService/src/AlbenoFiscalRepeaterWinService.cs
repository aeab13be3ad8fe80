/*
 * Runs as a Windows service that forwards its start and stop to a service manager built by
 * ServiceManagerFactory, logging each change.
 */
using System.Reflection;
using System.ServiceProcess;
using System.ComponentModel;
using log4net;
using Albeno.Commons.ServiceContainer;

namespace Albeno.Fiscal.RepeaterWinService {
    public class AlbenoFiscalRepeaterWinService : ServiceBase {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IServiceManager serviceManager;

        public AlbenoFiscalRepeaterWinService() {
            InitializeComponent();
            // The manager is built while Program constructs the service, before ServiceBase.Run,
            // so a failure here ends Main.
            serviceManager = new ServiceManagerFactory().Create();
        }

        protected override void OnStart(string[] args) {
            serviceManager.Start();
            // Logged only after Start returns; if Start throws, nothing is logged.
            Logger.Info("Servis startovan");
        }

        protected override void OnStop() {
            serviceManager.Stop();
            Logger.Info("Servis zaustavljen");
        }

        private IContainer components = null;

        protected override void Dispose(bool disposing) {
            if( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new Container();
            this.ServiceName = "AlbenoFiscalRepeaterWinService";
        }
    }
}
