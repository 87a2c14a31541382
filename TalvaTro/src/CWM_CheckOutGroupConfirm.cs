/*
 * Confirmation message for RayConst.CHECK_OUT_GROUP_CONFIRM, created empty or parsed from a buffer
 * by CWM_Confirm.
 */
namespace TalvaTro
{
	public class CWM_CheckOutGroupConfirm : CWM_Confirm
	{
		public CWM_CheckOutGroupConfirm() : base(RayConst.CHECK_OUT_GROUP_CONFIRM)
		{
		}
		public CWM_CheckOutGroupConfirm(byte[] buffer, short length) : base(RayConst.CHECK_OUT_GROUP_CONFIRM, buffer, length)
		{
		}
	}
}
