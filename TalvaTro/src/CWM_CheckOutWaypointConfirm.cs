/*
 * Ties the CHECK_OUT_WAYPOINT_CONFIRM message ID to the CWM_Confirm layout, built empty or parsed
 * from a received buffer.
 */
namespace TalvaTro
{
    public class CWM_CheckOutWaypointConfirm : CWM_Confirm
    {
        public CWM_CheckOutWaypointConfirm()
            : base(RayConst.CHECK_OUT_WAYPOINT_CONFIRM)
        {
        }

        public CWM_CheckOutWaypointConfirm(byte[] buffer, short length)
            : base(RayConst.CHECK_OUT_WAYPOINT_CONFIRM, buffer, length)
        {
        }
    }
}
