/*
 * Confirmation message for RayConst.GET_SORTED_GROUP_LIST_CONFIRM, created empty or parsed from a
 * received buffer by CWM_Confirm.
 */
namespace TalvaTro
{
	public class CWM_GetSortedGroupListConfirm : CWM_Confirm
	{
		public CWM_GetSortedGroupListConfirm() : base(RayConst.GET_SORTED_GROUP_LIST_CONFIRM)
		{
		}
		public CWM_GetSortedGroupListConfirm(byte[] buffer, short length) : base(RayConst.GET_SORTED_GROUP_LIST_CONFIRM, buffer, length)
		{
		}
	}
}
