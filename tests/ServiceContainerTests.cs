/*
 * Tests for the service container, driving a `ServiceManagerFactory` built from the test
 * configuration. `RecordingService` instances record themselves by `Name` in a static map and fail
 * in a chosen lifecycle phase according to that name, so the tests can read each service's status
 * and counters after the manager runs. The tests that check status clear that map first and then
 * inspect it after `Start` and `Stop`. The configuration test loads a bad configuration file in a
 * separate AppDomain, because a domain reads its configuration file from its setup.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Albeno.Commons.ServiceContainer;
using Xunit;

namespace Albeno.Tests
{
    /// <summary>Configured in tests/App.config; what each instance goes through depends on its Name.</summary>
    public class RecordingService : AbstractService, IPeriodicService
    {
        /// <summary>
        /// Static, so it is shared by every manager and test; each test that inspects it clears it
        /// first.
        /// </summary>
        public static readonly ConcurrentDictionary<string, RecordingService> Created = new ConcurrentDictionary<string, RecordingService>();
        public bool FromFactory;
        public int Repetitions;

        public override void Initialize(IServiceManager manager)
        {
            // Registration happens before the failure check, so a service whose `Initialize`
            // throws can still be inspected.
            Created[Name] = this;
            if (Name == "failInitialize") throw new ServiceInitializationException("initialize");
        }

        public override void Start()
        {
            if (Name == "failStart") throw new ServiceStartupException("start");
        }

        public override void Stop()
        {
            if (Name == "failStop") throw new ServiceStoppingException("stop");
        }

        public void Repeat()
        {
            // `Interlocked` keeps the count exact when `Repeat` runs on a timer thread while the
            // test thread reads it.
            int repetition = Interlocked.Increment(ref Repetitions);
            if (repetition == 1) throw new ServiceRepeatingException("first repetition");
            if (repetition == 2) throw new InvalidOperationException("second repetition");
            // The third call holds on for a second, so it is still running when the test stops the
            // manager.
            Thread.Sleep(1000);
        }
    }

    public class RecordingServiceFactory : IServiceFactory
    {
        /// <summary>
        /// Only instances made here have `FromFactory` set, which lets a test tell factory-built
        /// services from the others.
        /// </summary>
        public IService Create(IServiceInfo serviceInfo) => new RecordingService { FromFactory = true };
    }

    public class ServiceContainerTests
    {
        [Fact]
        public void ConfiguredServicesAreCreatedStartedRepeatedAndStopped()
        {
            RecordingService.Created.Clear();
            var manager = new ServiceManagerFactory().Create();
            manager.Start();
            // Repetitions come at about 1, 2 and 3 seconds; the third runs for a second and is still
            // running when Stop is called.
            Thread.Sleep(3500);
            manager.Stop();
            Thread.Sleep(2500);

            var created = RecordingService.Created;
            Assert.Equal(ServiceStatusType.Stopped, created["lifetime"].Status);
            // The fromFactory entry is expected to be built by `RecordingServiceFactory` and
            // lifetime is not.
            Assert.True(created["fromFactory"].FromFactory);
            Assert.False(created["lifetime"].FromFactory);
            // The first two Repeats threw; the timer went on repeating, and stopped with the service.
            Assert.Equal(3, created["periodic"].Repetitions);
            // lifetime is expected not to be repeated, so its counter stays at zero.
            Assert.Equal(0, created["lifetime"].Repetitions);
        }

        [Fact]
        public void InvalidEntriesAreLeftOutAndFailedPhasesSetTheirStatus()
        {
            RecordingService.Created.Clear();
            var manager = new ServiceManagerFactory().Create();
            var created = RecordingService.Created;
            // Only services whose `Initialize` ran appear, so any configured entry missing from
            // this list was never built.
            Assert.Equal(new[] { "failInitialize", "failStart", "failStop", "fromFactory", "lifetime", "periodic" }, created.Keys.OrderBy(k => k));
            Assert.Equal(ServiceStatusType.InitializationFailed, created["failInitialize"].Status);
            manager.Start();
            Assert.Equal(ServiceStatusType.StartupFailed, created["failStart"].Status);
            // The test expects `Start` to still start a service whose `Initialize` failed.
            Assert.Equal(ServiceStatusType.Started, created["failInitialize"].Status);
            manager.Stop();
            Assert.Equal(ServiceStatusType.StoppingFailed, created["failStop"].Status);
        }

        [Theory]
        [InlineData("<configuration />")]
        [InlineData("<configuration><configSections><section name=\"serviceContainer\" type=\"Albeno.Commons.ServiceContainer.Configuration.ServiceContainerConfigurationSection, Albeno.Commons.ServiceContainer\" /></configSections>"
            + "<serviceContainer><services><service Name=\"a\" Type=\"A\" Execution=\"Sometimes\" /></services></serviceContainer></configuration>")]
        public void MissingOrInvalidSectionGivesServiceConfigurationException(string config)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, config);
            // `ApplicationBase` points at the test binaries so the container's assemblies load in
            // the new domain, and `ConfigurationFile` makes that domain read the temp file.
            var domain = AppDomain.CreateDomain("config", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = file });
            try
            {
                // `DoCallBack` runs `CreateManager` inside the other domain, where the bad
                // configuration applies.
                domain.DoCallBack(CreateManager);
                Assert.Equal(typeof(ServiceConfigurationException).FullName, domain.GetData("error"));
            }
            finally
            {
                // Unloading comes before deleting the file, so the domain no longer reads it.
                AppDomain.Unload(domain);
                File.Delete(file);
            }
        }

        static void CreateManager()
        {
            try
            {
                new ServiceManagerFactory().Create();
            }
            catch (Exception e)
            {
                // Only the type name string is passed back, so the exception object itself never
                // has to cross the domain boundary.
                AppDomain.CurrentDomain.SetData("error", e.GetType().FullName);
            }
        }
    }
}
