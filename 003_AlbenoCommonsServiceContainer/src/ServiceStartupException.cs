using System;
using System.Runtime.Serialization;

namespace Albeno.Commons.ServiceContainer
{
	/// <summary>
	/// This exception should be thrown when service startup fails.
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// 		Service should not be started when IService.Start() method throws this exception.
	/// 	</para>
	/// </remarks>
	public class ServiceStartupException : ServiceContainerException
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceStartupException"/> class.
		/// </summary>
		public ServiceStartupException()
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceStartupException"/> class
		///		with specific message.
		/// </summary>
		/// <param name="message">Message associated with exception.</param>
		public ServiceStartupException(String message)
			: base(message)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceStartupException"/> class.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ServiceStartupException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceStartupException"/> class
		///		with specific message and inner exception.
		/// </summary>
		/// <param name="message">Message associated with exception.</param>
		/// <param name="innerException">Inner exception that is throwing this one.</param>
		public ServiceStartupException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
