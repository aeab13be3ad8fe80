/*
 * Collection of service entries read from the service child elements, keyed by each entry's Name,
 * with typed indexers by position and by name.
 */
using System.Configuration;

namespace Albeno.Commons.ServiceContainer.Configuration
{
	[ConfigurationCollection(typeof(ServiceConfigurationElement), AddItemName = "service")]
	class ServiceConfigurationElementCollection : ConfigurationElementCollection
	{
		public void Add(ServiceConfigurationElement element)
		{
			BaseAdd(element);
		}

		protected override ConfigurationElement CreateNewElement()
		{
			return new ServiceConfigurationElement();
		}

		/// <summary>
		/// The Name returned here is what the string indexer below looks entries up by.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((ServiceConfigurationElement)element).Name;
		}

		public new ServiceConfigurationElement this[int index]
		{
			get
			{
				return (ServiceConfigurationElement)BaseGet(index);
			}
		}

		public ServiceConfigurationElement this[string key]
		{
			get
			{
				// BaseGet returns null when no entry has that name, so this indexer then returns
				// null.
				return (ServiceConfigurationElement)BaseGet(key);
			}
		}
	}
}
