/*
 * Ties the GET_WAYPOINT_BY_GUID_CONFIRM message ID to the CWM_Confirm layout, built empty or
 * parsed from a received buffer.
 */
namespace TalvaTro
{
    public class CWM_GetWaypointByGUIDConfirm : CWM_Confirm
    {
        public CWM_GetWaypointByGUIDConfirm()
            : base(RayConst.GET_WAYPOINT_BY_GUID_CONFIRM)
        {
        }

        public CWM_GetWaypointByGUIDConfirm(byte[] buffer, short length)
            : base(RayConst.GET_WAYPOINT_BY_GUID_CONFIRM, buffer, length)
        {
        }
    }
}
