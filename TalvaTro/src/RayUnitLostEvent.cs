using System;

namespace TalvaTro
{
	/// <summary>
	/// Represents a delegate notified on loss of a specific discovered unit.
	/// </summary>
	/// <param name="serialNumber">Serial number of the lost unit.</param>
	/// <param name="unitType">Type of the lost unit.</param>
    /// <include file='..\..\docs\NET_API.xml' path='//Function[@name="start_discovery_listener"]/Examples/RefrexExample[@name="CFacade_start_discovery_listener"]/*'/>
	public delegate void RayUnitLostEvent(
		string serialNumber,
		string unitType);
}
