namespace TalvaTro
{
	/// <summary>
	/// Defines event code.
	/// </summary>
	public enum CEventCode
	{
		/// <summary>
		/// default(CEventCode) is MCheckOut, not Unknown; Unknown must be set explicitly.
		/// </summary>
		Unknown = -1,
		MCheckOut = 0,
		MCheckIn = 1,
		Added = 2,
		Deleted = 3,
		Modified = 4,
		Unlocked = 5,
		InRoute = 6,
	}
}
