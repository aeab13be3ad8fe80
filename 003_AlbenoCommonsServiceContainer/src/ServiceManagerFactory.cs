/*
 * Builds the container in its required order: read configuration, wire the validator into the
 * factory and the factory into the manager, then Initialize, so the caller only needs Start and
 * Stop.
 */
namespace Albeno.Commons.ServiceContainer
{
    public class ServiceManagerFactory
    {
        public IServiceManager Create()
        {
            var configurator = new ServiceConfigurator();
            var config = configurator.Configure();
            var validator = new ServiceInfoValidator();
            var factory = new ServiceFactory(validator);
            var manager = new ServiceManager(factory);
            manager.Initialize(config);

            return manager;
        }
    }
}
