namespace TalvaTro
{
	/// <summary>
	/// Waypoint organization file type.
	/// </summary>
	public enum CFileRayObjectType : int
	{
		/// <summary>
		/// Values differ from CRayObjectType, so map between the two by name, not by casting.
		/// </summary>
		Waypoint = 1073741825,
		Segment = 1073741837,
		Track = 1073741838,
		Route = 1073741857,
		Group = 1073741858
	}
}
