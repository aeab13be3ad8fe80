namespace Albeno.Commons.ServiceContainer
{
	/// <summary>
	/// This is the base interface for all services that can be started by service container.
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// 		Type that is being configured to be started by service container has to implement this interface
	///		in some way. 
	/// 	</para>
	/// </remarks>
	/// <seealso cref="IPeriodicService"/>
	/// <seealso cref="AbstractService"/>
	public interface IService
	{
		/// <summary>
		/// Performs actions before service startup. Should prepare everything that is needed to
		/// start the service.
		/// </summary>
		/// <param name="manager">
		/// A reference to the service manager. Allows the service to access other services.
		/// </param>
		void Initialize(IServiceManager manager);

		/// <summary>
		/// Performs actual service startup.
		/// </summary>
		void Start();

		/// <summary>
		/// Performs service stopping actions.
		/// </summary>
		void Stop();

		/// <summary>
		/// The factory overwrites Name with the configured name right after construction.
		/// </summary>
		string Name { get; set; }
		/// <summary>
		/// ServiceManager writes Status around each phase from that phase's worker thread.
		/// </summary>
		ServiceStatusType Status { get; set; }
	}
}
