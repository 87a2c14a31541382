/*
 * Ties GET_SORTED_WAYPOINT_LIST to the plain CWM_SequenceNumber layout, built empty or parsed from
 * a received byte buffer.
 */
namespace TalvaTro
{
    public class CWM_GetSortedWaypointList : CWM_SequenceNumber
    {
        public CWM_GetSortedWaypointList()
            : base(RayConst.GET_SORTED_WAYPOINT_LIST)
        {
        }

        public CWM_GetSortedWaypointList(byte[] buffer, short length)
            : base(RayConst.GET_SORTED_WAYPOINT_LIST, buffer, length)
        {
        }
    }
}
