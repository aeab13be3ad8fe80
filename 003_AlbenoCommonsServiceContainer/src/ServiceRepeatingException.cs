using System;
using System.Runtime.Serialization;

namespace Albeno.Commons.ServiceContainer
{
	/// <summary>
	/// This exception should be thrown when service repeat execution fails.
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// 		Service repeat action is not affected by this exception thrown by IPeriodicService.Repeat()
	///		method.
	/// 	</para>
	/// </remarks>
	public class ServiceRepeatingException : ServiceContainerException
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceRepeatingException"/> class.
		/// </summary>
		public ServiceRepeatingException()
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceRepeatingException"/> class
		///		with specific message.
		/// </summary>
		/// <param name="message">Message associated with exception.</param>
		public ServiceRepeatingException(String message)
			: base(message)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceRepeatingException"/> class.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ServiceRepeatingException(SerializationInfo info, StreamingContext context) 
			: base(info, context)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceRepeatingException"/> class
		///		with specific message and inner exception.
		/// </summary>
		/// <param name="message">Message associated with exception.</param>
		/// <param name="innerException">Inner exception that is throwing this one.</param>
		public ServiceRepeatingException(String message, Exception innerException) 
			: base(message, innerException)
		{
		}
	}
}
