/*
 * Ties the UNLOCK_WAYPOINT_BY_GUID message ID to the CWM_GUID layout, built empty or parsed from a
 * byte buffer.
 */
namespace TalvaTro
{
    public class CWM_UnlockWaypointByGUID : CWM_GUID
    {
        public CWM_UnlockWaypointByGUID()
            : base(RayConst.UNLOCK_WAYPOINT_BY_GUID)
        {
        }

        public CWM_UnlockWaypointByGUID(byte[] buffer, short length)
            : base(RayConst.UNLOCK_WAYPOINT_BY_GUID, buffer, length)
        {
        }
    }
}
