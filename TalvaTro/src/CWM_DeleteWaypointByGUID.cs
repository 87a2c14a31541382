/*
 * Ties DELETE_WAYPOINT_BY_GUID to the CWM_GUIDAndSequenceNumber layout, built empty or parsed from
 * a received byte buffer.
 */
namespace TalvaTro
{
    public class CWM_DeleteWaypointByGUID : CWM_GUIDAndSequenceNumber
    {
        public CWM_DeleteWaypointByGUID()
            : base(RayConst.DELETE_WAYPOINT_BY_GUID)
        {
        }

        public CWM_DeleteWaypointByGUID(byte[] buffer, short length)
            : base(RayConst.DELETE_WAYPOINT_BY_GUID, buffer, length)
        {
        }
    }
}
