/*
 * Hands one service instance to ServiceBase.Run, which blocks until the service stops.
 */
using System.ServiceProcess;

namespace Albeno.Fiscal.RepeaterWinService {
    static class Program {
        static void Main() {
            ServiceBase.Run(new ServiceBase[] { new AlbenoFiscalRepeaterWinService() });
        }
    }
}
