using System;
using System.Runtime.Serialization;

namespace Albeno.Commons.ServiceContainer
{
	/// <summary>
	/// Throws when service container cannot create configured service instance or initialize empty one.
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// 		Only <see cref="ServiceFactory"/> throws this exception.
	/// 	</para>
	/// </remarks>
	/// <seealso cref="ServiceFactory"/>
	class ServiceCreationException : ServiceContainerException
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceCreationException"/> class.
		/// </summary>
		public ServiceCreationException()
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceCreationException"/> class
		///		with specific message.
		/// </summary>
		/// <param name="message">Message associated with exception.</param>
		public ServiceCreationException(String message)
			: base(message)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceCreationException"/> class.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ServiceCreationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceCreationException"/> class
		///		with specific message and inner exception.
		/// </summary>
		/// <param name="message">Message associated with exception.</param>
		/// <param name="innerException">Inner exception that is throwing this one.</param>
		public ServiceCreationException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
