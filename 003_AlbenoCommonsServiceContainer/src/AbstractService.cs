/*
 * Base class for services that leaves Initialize, Start and Stop to subclasses and keeps the name,
 * status and manager in plain fields, with no checks or locking.
 */
using System;

namespace Albeno.Commons.ServiceContainer
{
	public abstract class AbstractService : IService
	{
		public abstract void Initialize(IServiceManager manager);

		public abstract void Start();

		public abstract void Stop();

		public override String ToString()
		{
			return String.Format("IService [Name = {0}]", name);
		}

		public String Name
	    {
            get
			{
				return name;
			}
            set
			{
				name = value;
			}
	    }
		private String name;

		/// <summary>
		/// Virtual so that a subclass can override it. ServiceManager writes it before and after
		/// each lifecycle call.
		/// </summary>
		public virtual ServiceStatusType Status 
		{
			get
			{
				return status;
			}
			set
			{
				status = value;
			}
		}
        private ServiceStatusType status;

		/// <summary>
		/// Nothing here assigns Manager, so a subclass's Initialize has to store the manager it
		/// receives.
		/// </summary>
		protected IServiceManager Manager
		{
			get
			{
				return manager;
			}
			set
			{
				manager = value;
			}
		}
        private IServiceManager manager;
    }
}
