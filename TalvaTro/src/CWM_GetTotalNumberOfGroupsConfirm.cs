/*
 * Count-reply message for RayConst.GET_TOTAL_NUMBER_OF_GROUPS_CONFIRM, whose fields and parsing
 * come from CWM_GetNumberOfItemsConfirm.
 */
namespace TalvaTro
{
	public class CWM_GetTotalNumberOfGroupsConfirm : CWM_GetNumberOfItemsConfirm
	{
		public CWM_GetTotalNumberOfGroupsConfirm() : base(RayConst.GET_TOTAL_NUMBER_OF_GROUPS_CONFIRM)
		{
		}
		public CWM_GetTotalNumberOfGroupsConfirm(byte[] buffer, short length) : base(RayConst.GET_TOTAL_NUMBER_OF_GROUPS_CONFIRM, buffer, length)
		{
		}
	}
}
