/*
 * Ties WAYPOINT_EVENT to the CWM_Event layout with its 32-bit event value, built empty or parsed.
 */
namespace TalvaTro
{
    public class CWM_WaypointEvent : CWM_Event
    {
        public CWM_WaypointEvent()
            : base(RayConst.WAYPOINT_EVENT)
        {
        }

        public CWM_WaypointEvent(byte[] buffer, short length)
            : base(RayConst.WAYPOINT_EVENT, buffer, length)
        {
        }
    }
}
