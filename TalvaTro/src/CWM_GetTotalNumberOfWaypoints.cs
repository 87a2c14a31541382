/*
 * Ties GET_TOTAL_NUMBER_OF_WAYPOINTS to the plain CWM_SequenceNumber layout, built empty or parsed
 * from a received byte buffer.
 */
namespace TalvaTro
{
    public class CWM_GetTotalNumberOfWaypoints : CWM_SequenceNumber
    {
        public CWM_GetTotalNumberOfWaypoints()
            : base(RayConst.GET_TOTAL_NUMBER_OF_WAYPOINTS)
        {
        }

        public CWM_GetTotalNumberOfWaypoints(byte[] buffer, short length)
            : base(RayConst.GET_TOTAL_NUMBER_OF_WAYPOINTS, buffer, length)
        {
        }
    }
}
