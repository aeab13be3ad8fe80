using System;
using System.Runtime.Serialization;

namespace Albeno.Commons.ServiceContainer
{
	/// <summary>
	/// This is the base class for all exceptions that might be thrown by service container. Denotes a problem in the
	/// way service container has been configured.
	/// </summary>
	public class ServiceContainerException : ApplicationException
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceContainerException"/> class.
		/// </summary>
		public ServiceContainerException()
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceContainerException"/> class
		///		with specific message.
		/// </summary>
		/// <param name="message">Message associated with exception.</param>
		public ServiceContainerException(String message)
			: base(message)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceContainerException"/> class.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ServiceContainerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceContainerException"/> class
		///		with specific message and inner exception.
		/// </summary>
		/// <param name="message">Message associated with exception.</param>
		/// <param name="innerException">Inner exception that is throwing this one.</param>
		public ServiceContainerException(String message, Exception innerException) 
			: base(message, innerException)
		{
		}
	}
}
