/*
 * Ties the GET_WAYPOINT_BY_GUID message ID to the CWM_GUIDAndSequenceNumber layout, built empty or
 * parsed from bytes.
 */
namespace TalvaTro
{
    public class CWM_GetWaypointByGUID : CWM_GUIDAndSequenceNumber
    {
        public CWM_GetWaypointByGUID()
            : base(RayConst.GET_WAYPOINT_BY_GUID)
        {
        }

        public CWM_GetWaypointByGUID(byte[] buffer, short length)
            : base(RayConst.GET_WAYPOINT_BY_GUID, buffer, length)
        {
        }
    }
}
