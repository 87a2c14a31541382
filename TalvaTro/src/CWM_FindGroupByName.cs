/*
 * Name-carrying message for RayConst.FIND_GROUP_BY_NAME, with GROUP_NAME_MAX_NUM_CHARS as its
 * capacity when built empty.
 */
namespace TalvaTro
{
	public class CWM_FindGroupByName : CWM_Name
	{
		public CWM_FindGroupByName() : base(RayConst.FIND_GROUP_BY_NAME, RayConst.GROUP_NAME_MAX_NUM_CHARS)
		{
		}
		public CWM_FindGroupByName(byte[] buffer, short length) : base(RayConst.FIND_GROUP_BY_NAME, buffer, length)
		{
		}
	}
}
