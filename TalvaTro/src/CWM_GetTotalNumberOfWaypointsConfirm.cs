/*
 * Ties GET_TOTAL_NUMBER_OF_WAYPOINTS_CONFIRM to the CWM_GetNumberOfItemsConfirm layout, either
 * built empty or parsed from a received byte buffer.
 */
namespace TalvaTro
{
    public class CWM_GetTotalNumberOfWaypointsConfirm : CWM_GetNumberOfItemsConfirm
    {
        public CWM_GetTotalNumberOfWaypointsConfirm()
            : base(RayConst.GET_TOTAL_NUMBER_OF_WAYPOINTS_CONFIRM)
        {
        }

        public CWM_GetTotalNumberOfWaypointsConfirm(byte[] buffer, short length)
            : base(RayConst.GET_TOTAL_NUMBER_OF_WAYPOINTS_CONFIRM, buffer, length)
        {
        }
    }
}
