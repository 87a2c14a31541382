/*
 * Ties the ADD_WAYPOINT_CONFIRM message ID to the CWM_Confirm layout, either built empty or parsed
 * from a received buffer.
 */
namespace TalvaTro
{
    public class CWM_AddWaypointConfirm : CWM_Confirm
    {
        public CWM_AddWaypointConfirm()
            : base(RayConst.ADD_WAYPOINT_CONFIRM)
        {
        }

        public CWM_AddWaypointConfirm(byte[] buffer, short length)
            : base(RayConst.ADD_WAYPOINT_CONFIRM, buffer, length)
        {
        }
    }
}
