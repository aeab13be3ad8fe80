/*
 * Exposes the ordered service descriptions that ServiceManager.Initialize walks to create
 * services.
 */
using System.Collections.Generic;

namespace Albeno.Commons.ServiceContainer
{
    interface IServiceConfiguration
    {
        IList<IServiceInfo> Services { get; }
    }
}
