/*
 * Sequence-numbered request for RayConst.GET_NEXT_DEFAULT_GROUP_NAME, built empty or parsed from a
 * received buffer.
 */
namespace TalvaTro
{
	public class CWM_GetNextDefaultGroupName : CWM_SequenceNumber
	{
		public CWM_GetNextDefaultGroupName() : base(RayConst.GET_NEXT_DEFAULT_GROUP_NAME)
		{
		}
		public CWM_GetNextDefaultGroupName(byte[] buffer, short length) : base(RayConst.GET_NEXT_DEFAULT_GROUP_NAME, buffer, length)
		{
		}
	}
}
