/*
 * Turns a service description into an IService ready for initialization. Create asks the validator
 * first. It then builds the object either by invoking the public parameterless constructor of the
 * named Type, or by instantiating the named FactoryType and delegating to its Create. Periodic
 * services are wrapped in PeriodicServiceManager with their Period. The load and construction
 * failures caught in CreateService are logged and rethrown as ServiceCreationException, which
 * ServiceManager catches to skip that one service.
 */
using System;
using System.IO;

namespace Albeno.Commons.ServiceContainer
{
    class ServiceFactory : IServiceFactory
    {
        /// <summary>
        /// Supplied by ServiceManagerFactory; decides whether a description may be built at all.
        /// </summary>
        private readonly IServiceInfoValidator validator;

        public ServiceFactory(IServiceInfoValidator validator)
        {
            this.validator = validator;
        }

        public IService Create(IServiceInfo serviceInfo)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Creating IService instance from {0}.", serviceInfo);
            }

            // Every rejection ends here as ServiceCreationException: Type and FactoryType both
            // missing, both set, or a Periodic entry with a period of zero or less.
            if (!validator.Validate(serviceInfo))
            {
                if (Logger.Log.IsErrorEnabled)
                {
                    Logger.Log.ErrorFormat("Could not create IPeriodicService instance from {0} because of invalid period value.",
                        serviceInfo);
                }
                throw new ServiceCreationException(
                    String.Format("Could not create IPeriodicService instance from {0} because of invalid period value.",
                        serviceInfo));
            }

            if (serviceInfo.Execution == ExecutionType.Periodic)
            {
                // The cast throws InvalidCastException when a Periodic entry's type does not
                // implement IPeriodicService; it happens outside CreateService's handlers.
                return new PeriodicServiceManager((IPeriodicService) CreateService(serviceInfo), serviceInfo.Period);
            }
            return CreateService(serviceInfo);
        }

        private IService CreateFromFactory(IServiceInfo serviceInfo)
        {
            // Type.GetType returns null when the name cannot be resolved. The GetConstructor call
            // then throws NullReferenceException, which CreateService reports as an invalid type.
            Type factoryType = Type.GetType(serviceInfo.FactoryType);
                
            // GetConstructor returns null when there is no public parameterless constructor, which
            // also ends as NullReferenceException on Invoke.
            var constructorInfo = factoryType.GetConstructor(new Type[0]);

            // The as cast yields null for an object that is not an IServiceFactory, which leads to
            // the explicit error below.
            var serviceFactory = constructorInfo.Invoke(new object[0]) as IServiceFactory;

            if (serviceFactory == null)
            {
                Logger.Log.Error(String.Format("Could not create IService instance from {0} because of invalid factory interface.", serviceInfo));
                throw new ServiceCreationException(String.Format("Could not create IService instance from {0} because of invalid factory interface.", serviceInfo));
            }
            // The configured factory receives the same description; CreateService then overwrites
            // the Name of whatever it returns.
            return serviceFactory.Create(serviceInfo);
        }

        /// <summary>
        /// A null Type is the only case that takes the factory path. The validator has already
        /// required exactly one of Type and FactoryType.
        /// </summary>
        private IService CreateService(IServiceInfo serviceInfo)
        {
            try
            {
                // tries to load type
                IService service = serviceInfo.Type == null ? CreateFromFactory(serviceInfo) : Type.GetType(serviceInfo.Type).GetConstructor(new Type[0]).Invoke(new object[0]) as IService;

                // A type that builds but does not implement IService arrives here as null.
                if (service == null)
                {
                    Logger.Log.Error(String.Format("Could not create IService instance from {0} because of invalid interface.", serviceInfo));
                    throw new ServiceCreationException(String.Format("Could not create IService instance from {0} because of invalid interface.", serviceInfo));
                }

                // explicitly setting name property in new instance - to avoid issues with class's default value
                service.Name = serviceInfo.Name;

                return service;
            }
            catch (IOException e) // thrown when type cannot be instantiated
            {
                // IOException also covers FileNotFoundException and FileLoadException raised while
                // loading an assembly.
                Logger.Log.Error(
                    String.Format("Could not create IService instance from {0} because of missing or invalid assembly or it's dependencies.",
                        serviceInfo), e);
                throw new ServiceCreationException(
                    String.Format("Could not create IService instance from {0} because of missing or invalid assembly or it's dependencies.",
                        serviceInfo),
                    e);
            }
            catch (BadImageFormatException e) // thrown when type cannot be instantiated
            {
                Logger.Log.Error(
                    String.Format("Could not create IService instance from {0} because of bad image format of assembly or it's dependencies.",
                        serviceInfo), e);
                throw new ServiceCreationException(
                    String.Format("Could not create IService instance from {0} because of bad image format of assembly or it's dependencies.",
                        serviceInfo),
                    e);
            }
            catch (NullReferenceException e)
            {
                // Catches the null results of Type.GetType and GetConstructor on either path, and
                // any other NullReferenceException raised while building.
                Logger.Log.Error(String.Format("Could not create IService instance from {0} because of invalid type.", serviceInfo),
                 e);
                throw new ServiceCreationException(
                    String.Format("Could not create IService instance from {0} because of invalid type.",
                        serviceInfo),
                    e);
            }
            catch (MemberAccessException e)
            {
                // MemberAccessException is raised, for example, when the resolved type is abstract
                // and its constructor cannot be invoked.
                Logger.Log.Error(
                    String.Format("Could not create IService instance from {0} because of missing empty constructor.",
                        serviceInfo), e);
                throw new ServiceCreationException(
                    String.Format("Could not create IService instance from {0} because of missing empty constructor.", 
                    serviceInfo), 
                    e);
            }
        }
    }
}
