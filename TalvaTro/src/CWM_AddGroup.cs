/*
 * Message object for RayConst.ADD_GROUP, built empty or parsed from a received buffer.
 */
namespace TalvaTro
{
	public class CWM_AddGroup : CWM_GUIDAndSequenceNumber
	{
		public CWM_AddGroup() : base(RayConst.ADD_GROUP)
		{
		}
		public CWM_AddGroup(byte[] buffer, short length) : base(RayConst.ADD_GROUP, buffer, length)
		{
		}
	}
}
