/*
 * Event message for RayConst.GROUP_EVENT, with fields and parsing from CWM_Event.
 */
namespace TalvaTro
{
	public class CWM_GroupEvent : CWM_Event
	{
		public CWM_GroupEvent() : base(RayConst.GROUP_EVENT)
		{
		}
		public CWM_GroupEvent(byte[] buffer, short length) : base(RayConst.GROUP_EVENT, buffer, length)
		{
		}
	}
}
