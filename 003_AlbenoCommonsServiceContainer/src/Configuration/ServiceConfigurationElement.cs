/*
 * Maps one service entry of the serviceContainer section to typed properties. Name is required and
 * is the collection key. Execution is required and read as ExecutionType. Type, FactoryType and
 * Period are optional.
 */
using System;
using System.Configuration;

namespace Albeno.Commons.ServiceContainer.Configuration
{
	class ServiceConfigurationElement : ConfigurationElement
	{
		[ConfigurationProperty("Name", IsKey = true, IsRequired = true)]
		public string Name
		{
			get { return ((string)this["Name"]); }
			set { this["Name"] = value; }
		}

		[ConfigurationProperty("Type", IsKey = false, IsRequired = false)]
		public string Type
		{
			get { return ((string)this["Type"]); }
			set { this["Type"] = value; }
		}

		[ConfigurationProperty("FactoryType", IsKey = false, IsRequired = false)]
		public string FactoryType
		{
			get { return ((string)this["FactoryType"]); }
			set { this["FactoryType"] = value; }
		}

		[ConfigurationProperty("Execution", IsKey = false, IsRequired = true)]
		public ExecutionType Execution
		{
			get { return ((ExecutionType)this["Execution"]); }
			set { this["Execution"] = value; }
		}

		/// <summary>
		/// ServiceConfigurator copies this only for Periodic entries, and for those the validator
		/// requires it to be above zero.
		/// </summary>
		[ConfigurationProperty("Period", IsKey = false, IsRequired = false)]
		public int Period
		{
			get { return ((int)this["Period"]); }
			set { this["Period"] = value; }
		}
	}
}
