/*
 * Sorts progress reports from a background discovery worker by their payload into unit-lost
 * alerts, heartbeats, device records and service records, and turns waypoint, group and route
 * change codes into text notifications. StartDiscoveryListener runs the worker, and
 * StopDiscoveryListener cancels it and empties both dictionaries, so later reports rebuild them.
 * Each handler is raised only when something is subscribed.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Forms;

namespace TalvaTro
{
	public partial class RayExchange : IExchangeInterface
	{

		private void rayDiscovery_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e != null)
			{
				// A negative percentage with an Exception payload means the unit was lost; for
				// example, percentage -1 gives the text "message [-1".
				if (e.UserState is Exception && e.ProgressPercentage < 0)
				{
					if (this.OnRayUnitLost != null)
					{
						this.OnRayUnitLost(((Exception)e.UserState).Message + " [" + e.ProgressPercentage.ToString(), "");
					}
				}
				else if (e.UserState == null && e.ProgressPercentage == 0)
				{
					// A null payload at 0 percent is a bare heartbeat that only refreshes the
					// timestamp.
					lastRayUnitHeartbeat = DateTime.Now; // RayConsole alive
				}
				else if (e.UserState is RayDiscoveryDeviceHeader)
				{
					// device discovery response
					RayDiscoveryDeviceHeader device = (RayDiscoveryDeviceHeader)e.UserState;
					// The rayDevice dictionary is used as its own lock, and the heartbeat timer
					// starts on the first device report.
					lock (rayDevice)
					{
						lastRayUnitHeartbeat = DateTime.Now; // RayConsole alive
						if (!timerRayUnitHeartbeat.IsEnabled)
						{
							timerRayUnitHeartbeat.Start();
						}

						RayDiscoveryDeviceHeader dev;
						// A device's first report only stores it and notifies. A repeat report
						// also sets RayUtils.PlotterType and, when at least one service is known,
						// sets IsConnected and raises OnRayUnitDiscovary, so discovery needs at
						// least two reports from the same serial number.
						if (rayDevice.TryGetValue(device.SerialNumber, out dev))
						{
							if (this.OnRayDiscoveryNotification != null)
							{
								this.OnRayDiscoveryNotification(dev.SerialNumber.ToString() + " -> " + dev.UnitType.ToString(), RayDiscoveryType.rdtDevice);
							}

							if (this.OnRayUnitDiscovary != null && rayWaypointService.Count > 0)
							{
								IsConnected = true;
								this.OnRayUnitDiscovary(dev.SerialNumber.ToString(), dev.UnitType.ToString());
							}

							RayUtils.PlotterType = dev.UnitType;
						}
						else
						{
							rayDevice.Add(device.SerialNumber, device);

							if (this.OnRayDiscoveryNotification != null)
							{
								this.OnRayDiscoveryNotification(device.SerialNumber.ToString() + " -> " + device.UnitType.ToString(), RayDiscoveryType.rdtDevice);
							}
						}
					}
				}

				else if (e.UserState is RayDiscoveryServiceHeader)
				{
					// service discovery response
					RayDiscoveryServiceHeader service = (RayDiscoveryServiceHeader)e.UserState;

					RayDiscoveryServiceHeader srv = null;

					lock (rayWaypointService)
					{
						if (rayWaypointService.TryGetValue(service.SerialNumber, out srv))
						{
							// For a service that is already known, only its expiry is refreshed,
							// and the other fields stay as they were first stored.
							srv.ExpyreAt = service.ExpyreAt; // RayConsole alive
							if (this.OnRayDiscoveryNotification != null)
							{
								this.OnRayDiscoveryNotification(srv.SerialNumber.ToString() + " -> " + srv.ServiceID.ToString() + " -> " + srv.ExpyreAt, RayDiscoveryType.rdtService);
							}
						}
						else
						{
							rayWaypointService.Add(service.SerialNumber, service);
							if (this.OnRayDiscoveryNotification != null)
							{
								this.OnRayDiscoveryNotification(service.SerialNumber.ToString() + " -> " + service.ServiceID.ToString() + " -> " + service.GUID22.ToString() + " -> " + service.ExpyreAt, RayDiscoveryType.rdtService);
							}
						}
					}

				}

			}

		}


		/// <summary>
		/// Returns false when no worker exists or the worker is already busy, so a second call does
		/// not restart it.
		/// </summary>
		public bool StartDiscoveryListener()
		{
			if (rayDiscoveryW != null && !rayDiscoveryW.IsBusy)
			{
				rayDiscoveryW.RunWorkerAsync();
				return true;
			}
			else
			{
				return false;
			}

		}

		/// <summary>
		/// CancelAsync only requests cancellation, so the dictionaries are cleared without waiting
		/// for the worker to end.
		/// </summary>
		public void StopDiscoveryListener()
		{
			if (rayDiscoveryW.IsBusy)
			{
				rayDiscoveryW.CancelAsync();
			}
			if (rayWaypointService.Count > 0) rayWaypointService.Clear();
			if (rayDevice.Count > 0) rayDevice.Clear();
		}

		// ************************************
		// Waypoint (Group) Event
		// ************************************
		private void eventWpt(CEventCode eventCode, ulong wptGuid)
		{
			// Added and Modified both raise OnWptModified, and Deleted raises OnWptDeleted, while
			// every other code is ignored. The GUID is written as 16 uppercase hex digits, so 255
			// gives "WPT -> 00000000000000FF".
			switch (eventCode)
			{
				case CEventCode.Unknown:
				case CEventCode.MCheckOut:
				case CEventCode.MCheckIn:
				case CEventCode.Unlocked:
				case CEventCode.InRoute:
					break;

				case CEventCode.Added:
				case CEventCode.Modified:
					if (this.OnWptModified != null)
					{
						this.OnWptModified("WPT -> " + string.Format("{0:X16}", wptGuid));
					}
					break;

				case CEventCode.Deleted:
					if (this.OnWptDeleted != null)
					{
						this.OnWptDeleted("WPT -> " + string.Format("{0:X16}", wptGuid));
					}
					break;

				default:
					break;
			}


		}

		/// <summary>
		/// Follows the same code mapping as eventWpt, but for groups, with the "GRP -&gt; " prefix.
		/// </summary>
		private void eventGrp(CEventCode eventCode, ulong grpGuid)
		{
			switch (eventCode)
			{
				case CEventCode.Unknown:
				case CEventCode.MCheckOut:
				case CEventCode.MCheckIn:
				case CEventCode.Unlocked:
				case CEventCode.InRoute:
					break;

				case CEventCode.Added:
				case CEventCode.Modified:
					if (this.OnGrpModified != null)
					{
						this.OnGrpModified("GRP -> " + string.Format("{0:X16}", grpGuid));
					}
					break;

				case CEventCode.Deleted:
					if (this.OnGrpDeleted != null)
					{
						this.OnGrpDeleted("GRP -> " + string.Format("{0:X16}", grpGuid));
					}
					break;

				default:
					break;
			}


		}

		/// <summary>
		/// Follows the same code mapping as eventWpt, but for routes, with the "RTE -&gt; " prefix.
		/// </summary>
		private void eventRte(CEventCode eventCode, ulong rteGuid)
		{
			switch (eventCode)
			{
				case CEventCode.Unknown:
				case CEventCode.MCheckOut:
				case CEventCode.MCheckIn:
				case CEventCode.Unlocked:
				case CEventCode.InRoute:
					break;

				case CEventCode.Added:
				case CEventCode.Modified:
					if (this.OnRteModified != null)
					{
						this.OnRteModified("RTE -> " + string.Format("{0:X16}", rteGuid));
					}
					break;

				case CEventCode.Deleted:
					if (this.OnRteDeleted != null)
					{
						this.OnRteDeleted("RTE -> " + string.Format("{0:X16}", rteGuid));
					}
					break;

				default:
					break;
			}
		}


	}
}
