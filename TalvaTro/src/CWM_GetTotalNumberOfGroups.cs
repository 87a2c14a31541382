/*
 * Sequence-numbered request for RayConst.GET_TOTAL_NUMBER_OF_GROUPS, built empty or parsed from a
 * received buffer.
 */
namespace TalvaTro
{
	public class CWM_GetTotalNumberOfGroups : CWM_SequenceNumber
	{
		public CWM_GetTotalNumberOfGroups() : base(RayConst.GET_TOTAL_NUMBER_OF_GROUPS)
		{
		}
		public CWM_GetTotalNumberOfGroups(byte[] buffer, short length) : base(RayConst.GET_TOTAL_NUMBER_OF_GROUPS, buffer, length)
		{
		}
	}
}
