namespace TalvaTro
{
	public class CWM_GroupEvent : CWM_Event
	{
		public CWM_GroupEvent() : base(983173u)
		{
		}
		public CWM_GroupEvent(byte[] buffer, short length) : base(983173u, buffer, length)
		{
		}
	}
}
