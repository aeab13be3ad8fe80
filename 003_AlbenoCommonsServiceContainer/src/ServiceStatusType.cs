namespace Albeno.Commons.ServiceContainer
{
    /// <summary>
    /// ServiceManager moves a service through these values, one phase at a time. Created is the
    /// default value, so a new service reads Created until initialization begins. A failed phase
    /// leaves its Failed value until the next phase overwrites it.
    /// </summary>
    public enum ServiceStatusType
    {
        /// <summary>
        /// Service is created, but not yet initialized.
        /// </summary>
        Created,
        /// <summary>
        /// Service is initializing.
        /// </summary>
        Initializing,
        /// <summary>
        /// Service is initialized.
        /// </summary>
        Initialized,
        /// <summary>
        /// Service has failed to initialize.
        /// </summary>
        InitializationFailed,
        /// <summary>
        /// Service is starting.
        /// </summary>
        Starting,
        /// <summary>
        /// Service is started.
        /// </summary>
        Started,
        /// <summary>
        /// Service has failed to start.
        /// </summary>
        StartupFailed,
        /// <summary>
        /// Service is stopping.
        /// </summary>
        Stopping,
        /// <summary>
        /// Service has stopped.
        /// </summary>
        Stopped,
        /// <summary>
        /// Could not stop service properly.
        /// </summary>
        StoppingFailed
    }
}
