namespace Albeno.Commons.ServiceContainer
{
	/// <summary>
	/// This interface should be implemented by periodic services. Declares the method that can be 
	/// executed in some given time span.
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// 		Periodic services are executed with specific interval. They do not block the service
	///		manager during execution.
	/// 	</para>
	/// </remarks>
	/// <seealso cref="ExecutionType"/>
	public interface IPeriodicService : IService
	{
		/// <summary>
		/// Performs service repeat action. The method is supposed to take some time to finish, until
		/// next attempt of execution.
		/// </summary>
		void Repeat();
	}
}
