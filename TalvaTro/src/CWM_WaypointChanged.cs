/*
 * Ties WAYPOINT_CHANGED to the GUID plus change-state layout of CWM_ItemChanged, built empty or
 * parsed from bytes.
 */
namespace TalvaTro
{
    public class CWM_WaypointChanged : CWM_ItemChanged
    {
        public CWM_WaypointChanged()
            : base(RayConst.WAYPOINT_CHANGED)
        {
        }

        public CWM_WaypointChanged(byte[] buffer, short length)
            : base(RayConst.WAYPOINT_CHANGED, buffer, length)
        {
        }
    }
}
