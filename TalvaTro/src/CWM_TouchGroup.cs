namespace TalvaTro
{
	/// <summary>
	/// Message carrying only the base GUID fields, tagged with TOUCH_GROUP.
	/// </summary>
	public class CWM_TouchGroup : CWM_GUID
	{
		public CWM_TouchGroup() : base(RayConst.TOUCH_GROUP)
		{
		}
		public CWM_TouchGroup(byte[] buffer, short length) : base(RayConst.TOUCH_GROUP, buffer, length)
		{
		}
	}
}
