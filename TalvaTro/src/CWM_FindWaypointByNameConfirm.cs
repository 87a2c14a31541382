/*
 * Ties FIND_WAYPOINT_BY_NAME_CONFIRM to the CWM_FindByNameConfirm layout, built empty or parsed
 * from a received byte buffer.
 */
namespace TalvaTro
{
    public class CWM_FindWaypointByNameConfirm : CWM_FindByNameConfirm
    {
        public CWM_FindWaypointByNameConfirm()
            : base(RayConst.FIND_WAYPOINT_BY_NAME_CONFIRM)
        {
        }

        public CWM_FindWaypointByNameConfirm(byte[] buffer, short length)
            : base(RayConst.FIND_WAYPOINT_BY_NAME_CONFIRM, buffer, length)
        {
        }
    }
}
