/*
 * Sequence-numbered message for RayConst.DELETE_ALL, built empty or parsed from a buffer.
 */
namespace TalvaTro
{
	public class CWM_DeleteAll : CWM_SequenceNumber
	{
		public CWM_DeleteAll() : base(RayConst.DELETE_ALL)
		{
		}
		public CWM_DeleteAll(byte[] buffer, short length) : base(RayConst.DELETE_ALL, buffer, length)
		{
		}
	}
}
