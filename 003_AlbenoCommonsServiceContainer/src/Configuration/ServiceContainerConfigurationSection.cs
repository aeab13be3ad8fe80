using System.Configuration;

namespace Albeno.Commons.ServiceContainer.Configuration
{
	/// <summary>
	/// Read under the name "serviceContainer", and it must contain a services element.
	/// </summary>
	class ServiceContainerConfigurationSection : ConfigurationSection
	{
		/// <summary>
		/// Declared so that an xmlns attribute on the section element is accepted rather than
		/// treated as unrecognized.
		/// </summary>
		[ConfigurationProperty("xmlns", IsRequired = false)]
		public string Xmlns
		{
			get
			{
				return (this["xmlns"] as string);
			}
		}

		/// <summary>
		/// Wraps up inner configuration management collection of service entries.
		/// </summary>
		/// <remarks>
		///		<para>
		///			Used by ServiceManager to initialize services.
		///		</para>
		/// </remarks>
		/// <seealso cref="ServiceManager"/>
		[ConfigurationProperty("services", IsRequired = true)]
		public ServiceConfigurationElementCollection Services
		{
			get
			{
				return (this["services"] as ServiceConfigurationElementCollection);
			}
		}
	}
}
