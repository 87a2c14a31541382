/*
 * Confirmation message for RayConst.ADD_GROUP_CONFIRM, created empty or parsed from a buffer by
 * CWM_Confirm.
 */
namespace TalvaTro
{
	public class CWM_AddGroupConfirm : CWM_Confirm
	{
		public CWM_AddGroupConfirm() : base(RayConst.ADD_GROUP_CONFIRM)
		{
		}
		public CWM_AddGroupConfirm(byte[] buffer, short length) : base(RayConst.ADD_GROUP_CONFIRM, buffer, length)
		{
		}
	}
}
