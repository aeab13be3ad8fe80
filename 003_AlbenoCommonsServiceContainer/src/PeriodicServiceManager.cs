/*
 * Wraps a periodic service so that the container can handle it as an ordinary IService, forwarding
 * Initialize, Start, Stop, Name and Status to it. Start starts the wrapped service and then a
 * System.Timers.Timer whose ticks call Repeat. The stopped flag, read and set under a lock on the
 * timer object, lets Stop prevail over a tick that is finishing and would otherwise restart the
 * timer.
 */
using Timer = System.Timers.Timer;

namespace Albeno.Commons.ServiceContainer
{
    class PeriodicServiceManager : IService
    {
        readonly IPeriodicService service;
        readonly Timer timer;
        /// <summary>
        /// Lets only one tick body run at a time. It is separate from the timer lock, so Stop does
        /// not wait for Repeat to finish.
        /// </summary>
        readonly object elapsedLock = new object();
        /// <summary>
        /// Set under lock(timer) in Stop and read under the same lock in TimerElapsed; Start clears
        /// it before the timer runs.
        /// </summary>
        bool stopped;

        public PeriodicServiceManager(IPeriodicService service, int period)
        {
            this.service = service;
            // Period is in seconds, so 30 gives a 30000 ms interval. Timer rejects an interval of
            // zero or below, which the validator rules out first.
            timer = new Timer(period * 1000);
            timer.Elapsed += TimerElapsed;
        }

        public void Initialize(IServiceManager manager)
        {
            Logger.Log.Info("Initializing wrapped service.");
            service.Initialize(manager);
        }

        public void Start()
        {
            Logger.Log.Info("Starting wrapped service. Starting timer.");
            // The wrapped service starts before the timer, so if its Start throws, the timer never
            // runs and no Repeat happens.
            service.Start();
            // Clearing the flag lets a wrapper that was stopped be started again.
            stopped = false;
            timer.Start();
        }

        public void Stop()
        {
            Logger.Log.Info("Stopping wrapped service. Stopping timer.");
            service.Stop();
            // Setting the flag under the lock that TimerElapsed takes before restarting means a
            // Repeat in progress ends without starting the timer again.
            lock (timer)
            {
                stopped = true;
                timer.Stop();
            }
        }

        void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Invoking service {0} repetition.", service.Name);
            }
            // The timer is stopped while Repeat runs and restarted afterwards, whatever Repeat
            // throws, unless Stop was called meanwhile. The next tick then counts from the end of
            // Repeat, and the lock keeps an already queued tick from running Repeat at the same time.
            lock (elapsedLock)
            {
                timer.Stop();
                try
                {
                    service.Repeat();
                }
                catch (ServiceRepeatingException exception)
                {
                    // Only ServiceRepeatingException is logged and swallowed; any other exception
                    // leaves the handler after the finally block has run.
                    Logger.Log.Error("ServiceRepeatingException has been caught.", exception);
                }
                finally
                {
                    lock (timer)
                    {
                        if (!stopped)
                            timer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Name and Status pass straight through, so ServiceManager's status updates land on the
        /// wrapped service.
        /// </summary>
        public string Name
        {
            get
            {
                return service.Name;
            }
            set
            {
                service.Name = value;
            }
        }

        public ServiceStatusType Status
        {
            get
            {
                return service.Status;
            }
            set
            {
                service.Status = value;
            }
        }
    }
}
