using System;
using System.Runtime.Serialization;

namespace Albeno.Commons.ServiceContainer
{
    /// <summary>
    /// This exception should be thrown when service initialization fails.
    /// </summary>
    /// <remarks>
    /// 	<para>Service is not initialized when IService.Initialize() method throws this exception.
    /// </para>
    /// </remarks>
    public class ServiceInitializationException : ServiceContainerException
    {
        /// <summary>
        ///		Initializes a new instance of the <see cref="ServiceInitializationException"/> class.
        /// </summary>
        public ServiceInitializationException()
        {
        }

        /// <summary>
        ///		Initializes a new instance of the <see cref="ServiceInitializationException"/> class
        ///		with specific message.
        /// </summary>
        /// <param name="message">Message associated with exception.</param>
        public ServiceInitializationException(String message)
            : base(message)
        {
        }

        /// <summary>
        ///		Initializes a new instance of the <see cref="ServiceInitializationException"/> class.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ServiceInitializationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        ///		Initializes a new instance of the <see cref="ServiceInitializationException"/> class
        ///		with specific message and inner exception.
        /// </summary>
        /// <param name="message">Message associated with exception.</param>
        /// <param name="innerException">Inner exception that is throwing this one.</param>
        public ServiceInitializationException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
