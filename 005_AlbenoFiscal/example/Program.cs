using System;
using System.ServiceModel;

[assembly: log4net.Config.XmlConfigurator(Watch = false)]

namespace Albeno.Fiscal.Host
{
    /// <summary>
    /// Does IIS's part for the fiscal web service and no more: hosts IISService on basicHttpBinding
    /// until Enter is pressed. Argument: the address (default http://localhost:8733/IISService.svc).
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            var address = new Uri(args.Length > 0 ? args[0] : "http://localhost:8733/IISService.svc");
            using (var host = new ServiceHost(typeof(IISService)))
            {
                host.AddServiceEndpoint(typeof(IIISService), new BasicHttpBinding(), address);
                host.Open();
                Console.WriteLine("IISService listening on " + address);
                Console.ReadLine();
            }
        }
    }
}
