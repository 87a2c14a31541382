/*
 * Ties the TOUCH_WAYPOINT message ID to the CWM_GUID layout, built empty or parsed from bytes.
 */
namespace TalvaTro
{
    public class CWM_TouchWaypoint : CWM_GUID
    {
        public CWM_TouchWaypoint()
            : base(RayConst.TOUCH_WAYPOINT)
        {
        }

        public CWM_TouchWaypoint(byte[] buffer, short length)
            : base(RayConst.TOUCH_WAYPOINT, buffer, length)
        {
        }
    }
}
