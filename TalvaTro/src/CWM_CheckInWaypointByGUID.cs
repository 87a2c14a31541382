/*
 * Ties CHECK_IN_WAYPOINT_BY_GUID to the sequence number, user ID and GUID layout of
 * CWM_GUIDSequenceNumberAndUserID, built empty or parsed from bytes.
 */
namespace TalvaTro
{
    public class CWM_CheckInWaypointByGUID : CWM_GUIDSequenceNumberAndUserID
    {
        public CWM_CheckInWaypointByGUID()
            : base(RayConst.CHECK_IN_WAYPOINT_BY_GUID)
        {
        }

        public CWM_CheckInWaypointByGUID(byte[] buffer, short length)
            : base(RayConst.CHECK_IN_WAYPOINT_BY_GUID, buffer, length)
        {
        }
    }
}
