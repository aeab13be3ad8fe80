/*
 * Reads the serviceContainer section from the application configuration and turns each service
 * entry into a ServiceInfo, keeping file order. A missing section, and any
 * ConfigurationErrorsException raised while reading, both end as ServiceConfigurationException
 * after a fatal log entry. Entries are not validated here; ServiceFactory checks each one later.
 */
using System;

using Albeno.Commons.ServiceContainer.Configuration;
using System.Configuration;

namespace Albeno.Commons.ServiceContainer
{
    class ServiceConfigurator
    {
        public IServiceConfiguration Configure()
        {
            try
            {
                var configuration = new ServiceConfiguration();

                // GetSection returns null when no section by this name is declared. The cast
                // throws if the name maps to another section type.
                var csection = (ServiceContainerConfigurationSection)ConfigurationManager.GetSection("serviceContainer");
                if (csection == null)
                {
                    Logger.Log.Fatal("Cannot configure service container properly because of missing configuration.");
                    throw new ServiceConfigurationException("Cannot configure service container properly because of missing configuration");
                }

                foreach (ServiceConfigurationElement sconfiguration in csection.Services)
                {
                    var serviceInfo = new ServiceInfo(sconfiguration.Name, sconfiguration.Execution);

                    // Empty attributes stay null, so the validator's null checks treat an empty
                    // value as absent.
                    if (!String.IsNullOrEmpty(sconfiguration.Type))
                    {
                        serviceInfo.Type = sconfiguration.Type;    
                    }
                    
                    if(!String.IsNullOrEmpty(sconfiguration.FactoryType))
                    {
                        serviceInfo.FactoryType = sconfiguration.FactoryType;
                    }

                    // For Lifetime entries Period stays 0, and ServiceInfo.ToString leaves it out.
                    if (serviceInfo.Execution == ExecutionType.Periodic)
                    {
                        serviceInfo.Period = sconfiguration.Period;
                    }

                    configuration.Services.Add(serviceInfo);
                }

                return configuration;
            }
            catch (System.Configuration.ConfigurationErrorsException e)
            {
                // GetSection and the property reads inside the loop can both raise this, which is
                // why the whole loop sits in the try.
                Logger.Log.Fatal("Cannot configure service container properly because of invalid configuration.", e);
                throw new ServiceConfigurationException("Cannot configure service container properly because of invalid configuration", e);
            }
        }
    }
}
