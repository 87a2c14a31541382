/*
 * Sequence-numbered message for RayConst.GET_USER_ID, built empty or parsed from a buffer.
 */
namespace TalvaTro
{
	public class CWM_GetUserID : CWM_SequenceNumber
	{
		public CWM_GetUserID() : base(RayConst.GET_USER_ID)
		{
		}
		public CWM_GetUserID(byte[] buffer, short length) : base(RayConst.GET_USER_ID, buffer, length)
		{
		}
	}
}
