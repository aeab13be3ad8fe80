using System;
using System.Runtime.Serialization;

namespace Albeno.Commons.ServiceContainer
{
	/// <summary>
	/// Throws when servie container has not been configured correctly. Usually missing, invalid or unaccessible
	/// configuration inforamation. 
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// 		Only <see cref="ServiceConfigurator"/> throws this exception.
	/// 	</para>
	/// </remarks>
	/// <seealso cref="ServiceConfigurator"/>
	public class ServiceConfigurationException : ServiceContainerException
	{
		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceConfigurationException"/> class.
		/// </summary>
		public ServiceConfigurationException()
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceConfigurationException"/> class
		///		with specific message.
		/// </summary>
		/// <param name="message">Message associated with exception.</param>
		public ServiceConfigurationException(String message)
			: base(message)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceConfigurationException"/> class.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ServiceConfigurationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		///		Initializes a new instance of the <see cref="ServiceConfigurationException"/> class
		///		with specific message and inner exception.
		/// </summary>
		/// <param name="message">Message associated with exception.</param>
		/// <param name="innerException">Inner exception that is throwing this one.</param>
		public ServiceConfigurationException(String message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
