namespace TalvaTro
{
	/// <summary>
	/// Define event type.
	/// </summary>
	public enum CEventType
	{
		/// <summary>
		/// default(CEventType) is WptEvent, not Unknown; Unknown must be set explicitly.
		/// </summary>
		Unknown = -1,
		WptEvent = 0,
		RteEvent = 1,
		GrpEvent = 2,
	}
}
