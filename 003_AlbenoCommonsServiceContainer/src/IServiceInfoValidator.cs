/*
 * Decides whether a description is complete enough for ServiceFactory to build from.
 */
namespace Albeno.Commons.ServiceContainer
{
    interface IServiceInfoValidator
    {
        bool Validate(IServiceInfo info);
    }
}
