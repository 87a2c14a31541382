/*
 * Ties the CHECK_IN_WAYPOINT_CONFIRM message ID to the CWM_Confirm layout, built empty or parsed
 * from a received buffer.
 */
namespace TalvaTro
{
    public class CWM_CheckInWaypointConfirm : CWM_Confirm
    {
        public CWM_CheckInWaypointConfirm()
            : base(RayConst.CHECK_IN_WAYPOINT_CONFIRM)
        {
        }

        public CWM_CheckInWaypointConfirm(byte[] buffer, short length)
            : base(RayConst.CHECK_IN_WAYPOINT_CONFIRM, buffer, length)
        {
        }
    }
}
