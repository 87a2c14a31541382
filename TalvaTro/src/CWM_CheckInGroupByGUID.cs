/*
 * Both constructors pass the RayConst.CHECK_IN_GROUP_BY_GUID code to the base class, which handles
 * everything else.
 */
namespace TalvaTro
{
    public class CWM_CheckInGroupByGUID : CWM_GUIDSequenceNumberAndUserID
    {
		public CWM_CheckInGroupByGUID() : base(RayConst.CHECK_IN_GROUP_BY_GUID)
		{
		}

		public CWM_CheckInGroupByGUID(byte[] buffer, short length) : base(RayConst.CHECK_IN_GROUP_BY_GUID, buffer, length)
		{
		}
    }
}
