using System;
using System.Runtime.Serialization;

namespace Albeno.Commons.ServiceContainer
{
	/// <summary>
	/// This exception should be thrown when service stopping fails.
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// 		IService.Stop() does not have to throw this exception, but, if it does, service container
	///		will see that as the service might not be stopped properly.
	/// 	</para>
	/// </remarks>
	public class ServiceStoppingException : ServiceContainerException
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceStoppingException"/> class.
		/// </summary>
		public ServiceStoppingException()
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceStoppingException"/> class
		///		with specific message.
		/// </summary>
		/// <param name="message">Message associated with exception.</param>
		public ServiceStoppingException(String message)
			: base(message)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceStoppingException"/> class.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ServiceStoppingException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceStoppingException"/> class
		///		with specific message and inner exception.
		/// </summary>
		/// <param name="message">Message associated with exception.</param>
		/// <param name="innerException">Inner exception that is throwing this one.</param>
		public ServiceStoppingException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
