/*
 * Accepts a description only when exactly one of Type and FactoryType is set and, for Periodic
 * execution, Period is above zero. Failures on Type and FactoryType log an error; the period check
 * just returns false.
 */
namespace Albeno.Commons.ServiceContainer
{
    class ServiceInfoValidator : IServiceInfoValidator
    {
        public bool Validate(IServiceInfo info)
        {
            if(Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Validating service info {0}.", info);
            }

            if (info.Type == null)
            {
                if (info.FactoryType == null)
                {
                    Logger.Log.Error("IServiceInfo is invalid because of missing Type and FactoryType/FactoryMethod attributes.");
                    return false;
                }
            }
            else if (info.FactoryType != null)
            {
                // if there is both defined
                Logger.Log.Error("IServiceInfo is invalid because it has both Type and FactoryType/FactoryMethod attributes.");
                return false;
            }

            // A period of zero or less fails, because PeriodicServiceManager turns it into a timer
            // interval that must be positive; 5 passes and becomes 5000 ms.
            if (info.Execution == ExecutionType.Periodic && info.Period <= 0)
            {
                return false;
            }

            return true;
        }
    }
}
