/*
 * Confirmation for RayConst.FIND_GROUP_BY_NAME_CONFIRM, whose fields and parsing come entirely
 * from CWM_FindByNameConfirm.
 */
namespace TalvaTro
{
	public class CWM_FindGroupByNameConfirm : CWM_FindByNameConfirm
	{
		public CWM_FindGroupByNameConfirm() : base(RayConst.FIND_GROUP_BY_NAME_CONFIRM)
		{
		}
		public CWM_FindGroupByNameConfirm(byte[] buffer, short length) : base(RayConst.FIND_GROUP_BY_NAME_CONFIRM, buffer, length)
		{
		}
	}
}
