using log4net;

namespace Albeno.Commons.ServiceContainer.Example
{
    /// <summary>
    /// A service as a caller hands it in through the serviceContainer section: run as Periodic,
    /// each Repeat writes one log line.
    /// </summary>
    public class ExampleService : AbstractService, IPeriodicService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ExampleService));
        private int repetitions;

        public override void Initialize(IServiceManager manager)
        {
            Manager = manager;
        }

        public override void Start()
        {
            Log.InfoFormat("{0} started.", Name);
        }

        public override void Stop()
        {
            Log.InfoFormat("{0} stopped.", Name);
        }

        public void Repeat()
        {
            Log.InfoFormat("{0} repetition {1}.", Name, ++repetitions);
        }
    }
}
