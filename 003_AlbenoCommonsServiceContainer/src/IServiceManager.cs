namespace Albeno.Commons.ServiceContainer
{
	/// <summary>
	/// Declares actions that service container should perform on services configured in
	/// application configuration file. Allows service themselves to access and use other services.
	/// </summary>
	/// <seealso cref="AbstractService"/>
	/// <seealso cref="IService"/>
	public interface IServiceManager
	{
		/// <summary>
		///	Actually starts the services configured in application configuration file.
		/// </summary>
		void Start();

		/// <summary>
		/// Stops services that have been previously started.
		/// </summary>
		void Stop();
	}
}
