/*
 * Ties CHECK_OUT_WAYPOINT_BY_GUID to the sequence number, user ID and GUID layout of
 * CWM_GUIDSequenceNumberAndUserID, built empty or parsed from bytes.
 */
namespace TalvaTro
{
    public class CWM_CheckOutWaypointByGUID : CWM_GUIDSequenceNumberAndUserID
    {
        public CWM_CheckOutWaypointByGUID()
            : base(RayConst.CHECK_OUT_WAYPOINT_BY_GUID)
        {
        }

        public CWM_CheckOutWaypointByGUID(byte[] buffer, short length)
            : base(RayConst.CHECK_OUT_WAYPOINT_BY_GUID, buffer, length)
        {
        }
    }
}
