namespace Albeno.Commons.ServiceContainer
{
	/// <summary>
	/// Variants of execution types a service can have.
	/// </summary>
	public enum ExecutionType
	{
		/// <summary>
		/// Service is started once and is expected to live "as long as the application lives".
		/// </summary>
		Lifetime,
		/// <summary>
		/// Service is started once, and executed periodically.
		/// </summary>
		Periodic
	}
}
