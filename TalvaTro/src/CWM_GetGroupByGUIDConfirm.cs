/*
 * Confirmation message for RayConst.GET_GROUP_BY_GUID_CONFIRM, created empty or parsed from a
 * buffer by CWM_Confirm.
 */
namespace TalvaTro
{
	public class CWM_GetGroupByGUIDConfirm : CWM_Confirm
	{
		public CWM_GetGroupByGUIDConfirm() : base(RayConst.GET_GROUP_BY_GUID_CONFIRM)
		{
		}
		public CWM_GetGroupByGUIDConfirm(byte[] buffer, short length) : base(RayConst.GET_GROUP_BY_GUID_CONFIRM, buffer, length)
		{
		}
	}
}
