/*
 * Item-change notification for RayConst.GROUP_CHANGED, with fields and parsing from
 * CWM_ItemChanged.
 */
namespace TalvaTro
{
	public class CWM_GroupChanged : CWM_ItemChanged
	{
		public CWM_GroupChanged() : base(RayConst.GROUP_CHANGED)
		{
		}
		public CWM_GroupChanged(byte[] buffer, short length) : base(RayConst.GROUP_CHANGED, buffer, length)
		{
		}
	}
}
