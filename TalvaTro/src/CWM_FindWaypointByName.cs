/*
 * Ties FIND_WAYPOINT_BY_NAME to the CWM_Name layout; the empty form passes
 * WAYPOINT_NAME_MAX_NUM_CHARS, which CWM_Name checks against its maximum.
 */
namespace TalvaTro
{
    public class CWM_FindWaypointByName : CWM_Name
    {
        public CWM_FindWaypointByName()
            : base(RayConst.FIND_WAYPOINT_BY_NAME, RayConst.WAYPOINT_NAME_MAX_NUM_CHARS)
        {
        }

        public CWM_FindWaypointByName(byte[] buffer, short length)
            : base(RayConst.FIND_WAYPOINT_BY_NAME, buffer, length)
        {
        }
    }
}
