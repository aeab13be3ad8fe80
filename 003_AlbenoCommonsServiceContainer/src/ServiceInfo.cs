/*
 * Mutable description of one configured service, built by ServiceConfigurator and read by the
 * validator, the factory and the manager. Name and Execution are fixed in the constructor; Type,
 * FactoryType and Period are filled in afterwards. ToString gives the bracketed form used in the
 * log messages about the service.
 */
using System;
using System.Text;

namespace  Albeno.Commons.ServiceContainer
{
    class ServiceInfo : IServiceInfo
    {
        private readonly string name;
        private string type;
        private string factoryType;
        private readonly ExecutionType execution;
        private int period;

        /// <summary>
        /// Type and FactoryType start as null and Period as 0. The validator reads null as absent,
        /// and rejects 0 for Periodic services.
        /// </summary>
        public ServiceInfo(string name, ExecutionType execution)
        {
            this.execution = execution;
            this.name = name;
        }

        public override string ToString()
        {
            var buffer = new StringBuilder();

            buffer.AppendFormat("ServiceInfo [Name = {0}", name);

            // Only fields that are set get printed. For example, name a and type T with Lifetime
            // execution give ServiceInfo [Name = a, Type = T, Execution = Lifetime].
            if (type != null)
            {
                buffer.AppendFormat(", Type = {0}", type);
            }

            if (factoryType != null)
            {
                buffer.AppendFormat(", FactoryType = {0}", factoryType);
            }

            buffer.AppendFormat(", Execution = {0}", execution);

            // Period appears only for Periodic services, matching the configurator, which copies
            // it only for them.
            if (Execution == ExecutionType.Periodic)
            {
                buffer.AppendFormat(", Period = {0}", Period);
            }
            buffer.Append("]");

            return buffer.ToString();
        }

        public string Name
        {
            get { return name; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public string FactoryType
        {
            get { return factoryType; }
            set { factoryType = value; }
        }

        public ExecutionType Execution
        {
            get { return execution; }
        }

        public int Period
        {
            get { return period; }
            set { period = value; }
        }
    }
}
