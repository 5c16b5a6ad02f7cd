/*
 * Wraps the ServiceController for the service named in UwsServiceName so it can be queried,
 * started and stopped. The constructor resolves the controller through ServiceUtilities. Each
 * later start or stop first re-resolves the controller if it is still null, or refreshes its
 * cached status.
 */
using System.ServiceProcess;

namespace ZalvoLio.Tool.IntallLogic
{
	public class UWSServiceUtility
	{
		public UWSServiceUtility()
		{
			this.CheckService();
		}

		private void InitService()
		{
			this.service = ServiceUtilities.ServiceFromName(UwsServiceName);
		}

		public bool CanStartService
		{
			get
			{
				return this.service != null && ServiceUtilities.CanStartService(this.service);
			}
		}

		public bool CanStopService
		{
			get
			{
				return this.service != null && ServiceUtilities.CanStopService(this.service);
			}
		}

		/// <summary>
		/// Refresh makes the status checks below use the current service state rather than the
		/// state cached when the controller was created.
		/// </summary>
		private void CheckService()
		{
			if (this.service == null)
			{
				this.InitService();
			}
			else
			{
				this.service.Refresh();
			}
		}

		public void StartService()
		{
			this.CheckService();
			// Start is called only when ServiceUtilities reports that the refreshed service can be
			// started.
			if (ServiceUtilities.CanStartService(this.service))
			{
				this.service.Start();
			}
		}

		public void StopService()
		{
			this.CheckService();
			if (ServiceUtilities.CanStopService(this.service))
			{
				this.service.Stop();
			}
		}

		private const string UwsServiceName = "UltiDev Web Server Pro";

		private ServiceController service;
	}
}
