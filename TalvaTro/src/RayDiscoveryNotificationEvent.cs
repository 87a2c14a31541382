using System;

namespace TalvaTro
{
	/// <summary>
	/// Notifies about device or service discovery and loss of connections.
	/// </summary>
	/// <param name="notifyMsg">Message string describing the event.</param>
	/// <param name="discoveryType">Type of discovery notification.</param>
    /// <include file='..\..\docs\NET_API.xml' path='//Function[@name="start_discovery_listener"]/Examples/RefrexExample[@name="CFacade_start_discovery_listener"]/*'/>
	public delegate void RayDiscoveryNotificationEvent(
		String notifyMsg,
		RayDiscoveryType discoveryType
		);

	/// <summary>
	/// Defines the type of discovery notification.
	/// </summary>
	public enum RayDiscoveryType
	{
		/// <summary>
		/// Device discovery notification type.
		/// </summary>
		rdtDevice = 0,
		/// <summary>
		/// Service discovery notification type.
		/// </summary>
		rdtService = 1
	};
}
