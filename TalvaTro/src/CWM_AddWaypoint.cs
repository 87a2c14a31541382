/*
 * Ties the ADD_WAYPOINT message ID to the CWM_GUIDAndSequenceNumber layout, either built empty or
 * parsed from a byte buffer.
 */
namespace TalvaTro
{
    public class CWM_AddWaypoint : CWM_GUIDAndSequenceNumber
    {
        public CWM_AddWaypoint()
            : base(RayConst.ADD_WAYPOINT)
        {
        }

        public CWM_AddWaypoint(byte[] buffer, short length)
            : base(RayConst.ADD_WAYPOINT, buffer, length)
        {
        }
    }
}
