/*
 * Registers the service under the LocalSystem account when run by the .NET installer tools.
 */
using System.ComponentModel;
using System.ServiceProcess;
using System.Configuration.Install;

namespace Albeno.Fiscal.RepeaterWinService {
    /// <summary>
    /// RunInstaller(true) is what lets InstallUtil find and run this installer.
    /// </summary>
    [RunInstaller(true)]
    public class AlbenoFiscalRepeaterWinServiceInstaller : Installer {
        public AlbenoFiscalRepeaterWinServiceInstaller() {
            InitializeComponent();
        }

        private IContainer components = null;

        protected override void Dispose(bool disposing) {
            if( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private ServiceProcessInstaller RepeaterWinServiceProcessInstaller;
        private ServiceInstaller RepeaterWinServiceInstaller;

        private void InitializeComponent() {
            this.RepeaterWinServiceProcessInstaller = new ServiceProcessInstaller();
            this.RepeaterWinServiceInstaller = new ServiceInstaller();

            this.RepeaterWinServiceProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.RepeaterWinServiceProcessInstaller.Password = null;
            this.RepeaterWinServiceProcessInstaller.Username = null;

            this.RepeaterWinServiceInstaller.ServiceName = "AlbenoFiscalRepeaterWinService";
            this.Installers.AddRange(new Installer[] { this.RepeaterWinServiceProcessInstaller, this.RepeaterWinServiceInstaller });
        }
    }
}
