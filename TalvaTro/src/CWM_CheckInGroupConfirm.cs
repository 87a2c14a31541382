/*
 * Confirmation message for RayConst.CHECK_IN_GROUP_CONFIRM, created empty or parsed from a buffer
 * by CWM_Confirm.
 */
namespace TalvaTro
{
	public class CWM_CheckInGroupConfirm : CWM_Confirm
	{
		public CWM_CheckInGroupConfirm() : base(RayConst.CHECK_IN_GROUP_CONFIRM)
		{
		}
		public CWM_CheckInGroupConfirm(byte[] buffer, short length) : base(RayConst.CHECK_IN_GROUP_CONFIRM, buffer, length)
		{
		}
	}
}
