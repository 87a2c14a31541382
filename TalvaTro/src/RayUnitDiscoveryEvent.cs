namespace TalvaTro
{
	/// <summary>
	/// Represents a delegate notified on unit discovery.
	/// </summary>
	/// <param name="serialNumber">Serial number of units.</param>
	/// <param name="unitType">Unit type.</param>
    /// <include file='..\..\docs\NET_API.xml' path='//Function[@name="start_discovery_listener"]/Examples/RefrexExample[@name="CFacade_start_discovery_listener"]/*'/>
	public delegate void RayUnitDiscoveryEvent(string serialNumber, string unitType);
}
