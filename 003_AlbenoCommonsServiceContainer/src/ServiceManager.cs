/*
 * Runs the service lifecycle. Initialize creates each described service through the factory, keeps
 * the ones created, and initializes each one on its own thread. Start and Stop likewise run each
 * kept service's Start or Stop on a separate thread. Each phase joins all its threads before
 * returning, so services within a phase run at the same time, while phases called one after
 * another do not overlap. Status is set before and after every call, and the phase's own exception
 * type marks it as failed instead of propagating.
 */
using System.Collections.Generic;
using System.Threading;


namespace Albeno.Commons.ServiceContainer
{
    class ServiceManager : IServiceManager
    {
        private readonly IServiceFactory serviceFactory;
        /// <summary>
        /// Filled only by Initialize and read by Start and Stop. Services whose Initialize or Start
        /// failed stay in the list.
        /// </summary>
        private readonly IList<IService> services;

        public ServiceManager(IServiceFactory serviceFactory)
        {
            this.serviceFactory = serviceFactory;
            services = new List<IService>();
        }

        /// <summary>
        /// Must run before Start, which iterates the list built here; ServiceManagerFactory calls
        /// it before returning the manager.
        /// </summary>
        public void Initialize(IServiceConfiguration configuration)
        {
            Logger.Log.Info("Initializing ServiceManager.");
            var waitFor = new List<Thread>();
            foreach (IServiceInfo info in configuration.Services)
            {
                try
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Adding service {0}.", info);
                    }
                    // Only ServiceCreationException is caught, so a creation failure skips just
                    // this entry and later entries are still created.
                    var service = serviceFactory.Create(info);
                    // Added before initialization runs, so the service stays listed even if its
                    // Initialize fails.
                    services.Add(service);
                    // One thread per service: with three entries, three Initialize calls run at
                    // once, and WaitFor returns only after the slowest.
                    var t = new Thread(InitializeService);
                    waitFor.Add(t);
                    t.Start(service);
                }
                catch (ServiceCreationException e)
                {
                    Logger.Log.Warn(string.Format("Service {0} creation has failed.", info), e);
                }
            }
            WaitFor(waitFor);
            Logger.Log.Debug("ServiceManager initialization has finished.");
        }

        /// <summary>
        /// Runs on a worker thread; the argument is the IService passed to Thread.Start above.
        /// </summary>
        private void InitializeService(object serviceToInitialize)
        {
            var service = serviceToInitialize as IService;
            try
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Performing service {0} initialization in separate thread.", service);
                }
                // Status goes from Initializing to Initialized. An exception other than
                // ServiceInitializationException leaves it at Initializing and escapes the thread.
                service.Status = ServiceStatusType.Initializing;
                service.Initialize(this);
                service.Status = ServiceStatusType.Initialized;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Service {0} initialization has finished.", service);
                }
            }
            catch (ServiceInitializationException e)
            {
                Logger.Log.Warn(string.Format("Service {0} initialization has failed.", service), e);
                // The service is not removed, so Start will still be called on it.
                service.Status = ServiceStatusType.InitializationFailed;
            }
        }

        public void Start()
        {
            Logger.Log.Info("Starting services.");
            var waitFor = new List<Thread>();
            // There is no lock because only Initialize adds to the list, and it has returned
            // before Start runs.
            foreach (IService service in services)
            {
                var t = new Thread(StartService);
                waitFor.Add(t);
                t.Start(service);
            }
            WaitFor(waitFor);
            Logger.Log.Debug("Services startup has finished.");
        }

        private void StartService(object serviceToStart)
        {
            var service = serviceToStart as IService;
            try
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Performing service {0} startup in separate thread.", service);
                }
                // Same pattern as initialization: Starting, then Started, or StartupFailed on
                // ServiceStartupException.
                service.Status = ServiceStatusType.Starting;
                service.Start();
                service.Status = ServiceStatusType.Started;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Service {0} startup has finished.", service);
                }
            }
            catch (ServiceStartupException e)
            {
                Logger.Log.Warn(string.Format("Service {0} startup has failed.", service), e);
                service.Status = ServiceStatusType.StartupFailed;
            }
        }

        /// <summary>
        /// Stops every listed service in parallel, whatever its status, so services whose startup
        /// failed get Stop as well.
        /// </summary>
        public void Stop()
        {
            Logger.Log.Info("Stopping services.");
            var waitFor = new List<Thread>();
            foreach (IService service in services)
            {
                var t = new Thread(StopService);
                waitFor.Add(t);
                t.Start(service);
            }
            WaitFor(waitFor);
            Logger.Log.Debug("Services stopping has finished.");
        }

        private void StopService(object serviceToStop)
        {
            var service = serviceToStop as IService;
            try
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Performing stopping service {0}.", service);
                }
                service.Status = ServiceStatusType.Stopping;
                service.Stop();
                service.Status = ServiceStatusType.Stopped;
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Service {0} stopping has finished.", service);
                }
            }
            catch (ServiceStoppingException e)
            {
                Logger.Log.Warn(string.Format("Service {0} stopping has failed.", service), e);
                service.Status = ServiceStatusType.StoppingFailed;
            }
        }

        /// <summary>
        /// Joins the threads in list order, so the total wait equals that of the slowest thread,
        /// and a thread that never returns blocks the caller.
        /// </summary>
        private void WaitFor(IEnumerable<Thread> waitFor)
        {
            Logger.Log.Debug("Joining all service startup threads.");
            foreach (Thread t in waitFor)
            {
                t.Join();
            }
        }
    }
}
