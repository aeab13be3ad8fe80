/*
 * Builds a service from one description; a configured FactoryType must implement this too.
 */
namespace Albeno.Commons.ServiceContainer
{
    public interface IServiceFactory
    {
        IService Create(IServiceInfo serviceInfo);
    }
}
