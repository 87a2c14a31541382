/*
 * GUID and sequence-number message for RayConst.DELETE_GROUP_BY_GUID, built empty or parsed from a
 * buffer.
 */
namespace TalvaTro
{
	public class CWM_DeleteGroupByGUID : CWM_GUIDAndSequenceNumber
	{
		public CWM_DeleteGroupByGUID() : base(RayConst.DELETE_GROUP_BY_GUID)
		{
		}
		public CWM_DeleteGroupByGUID(byte[] buffer, short length) : base(RayConst.DELETE_GROUP_BY_GUID, buffer, length)
		{
		}
	}
}
