/*
 * Confirmation message for RayConst.DELETE_GROUP_CONFIRM, created empty or parsed from a buffer by
 * CWM_Confirm.
 */
namespace TalvaTro
{
	public class CWM_DeleteGroupConfirm : CWM_Confirm
	{
		public CWM_DeleteGroupConfirm() : base(RayConst.DELETE_GROUP_CONFIRM)
		{
		}
		public CWM_DeleteGroupConfirm(byte[] buffer, short length) : base(RayConst.DELETE_GROUP_CONFIRM, buffer, length)
		{
		}
	}
}
