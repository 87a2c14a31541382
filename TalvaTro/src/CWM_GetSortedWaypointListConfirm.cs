/*
 * Ties the GET_SORTED_WAYPOINT_LIST_CONFIRM message ID to the CWM_Confirm layout, built empty or
 * parsed from a received buffer.
 */
namespace TalvaTro
{
    public class CWM_GetSortedWaypointListConfirm : CWM_Confirm
    {
        public CWM_GetSortedWaypointListConfirm()
            : base(RayConst.GET_SORTED_WAYPOINT_LIST_CONFIRM)
        {
        }

        public CWM_GetSortedWaypointListConfirm(byte[] buffer, short length)
            : base(RayConst.GET_SORTED_WAYPOINT_LIST_CONFIRM, buffer, length)
        {
        }
    }
}
