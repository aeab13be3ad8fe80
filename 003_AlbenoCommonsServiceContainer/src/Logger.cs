/*
 * Holds the one log4net logger that the container classes here write to.
 */
using log4net;

namespace Albeno.Commons.ServiceContainer
{
    class Logger
    {
        public static readonly ILog Log =
                        LogManager.GetLogger("Albeno.Commons.ServiceContainer");
    }
}
