using System;

namespace TalvaTro
{
	/// <summary>
	/// Occurs when the group, route or waypoint database reported change.
	/// </summary>
	/// <param name="guidStr">String GUID of object.</param>
	public delegate void RayObjectModifiedEvent(string guidStr);
}
