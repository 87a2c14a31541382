namespace TalvaTro
{
	/// <summary>
	/// Defines object type.
	/// </summary>
	public enum CRayObjectType : int
	{
		/// <summary>
		/// Event has no CFileRayObjectType counterpart, and default(CRayObjectType) is Waypoint,
		/// not Unknown.
		/// </summary>
		Unknown = -1,
		Waypoint = 0,
		Route = 1,
		Group = 2,
		Event = 3,
		Segment = 4,
		Track = 5,
	}
}
