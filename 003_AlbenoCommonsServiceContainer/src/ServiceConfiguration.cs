/*
 * Holds service descriptions in a list that ServiceConfigurator fills in configuration order. The
 * list reference is fixed, but its contents can change.
 */
using System.Collections.Generic;

namespace Albeno.Commons.ServiceContainer
{
    class ServiceConfiguration : IServiceConfiguration
    {
        public IList<IServiceInfo> Services
        {
            get
            {
                return services;
            }
        }
        readonly IList<IServiceInfo> services = new List<IServiceInfo>();
    }
}
