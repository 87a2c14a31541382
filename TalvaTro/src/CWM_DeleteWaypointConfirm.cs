/*
 * Ties the DELETE_WAYPOINT_CONFIRM message ID to the CWM_Confirm layout, built empty or parsed
 * from a received buffer.
 */
namespace TalvaTro
{
    public class CWM_DeleteWaypointConfirm : CWM_Confirm
    {
        public CWM_DeleteWaypointConfirm()
            : base(RayConst.DELETE_WAYPOINT_CONFIRM)
        {
        }

        public CWM_DeleteWaypointConfirm(byte[] buffer, short length)
            : base(RayConst.DELETE_WAYPOINT_CONFIRM, buffer, length)
        {
        }
    }
}
