namespace TalvaTro
{
    public class CWM_GetTotalNumberOfWaypointsConfirm : CWM_GetNumberOfItemsConfirm
    {
        public CWM_GetTotalNumberOfWaypointsConfirm()
            : base(983049u)
        {
        }

        public CWM_GetTotalNumberOfWaypointsConfirm(byte[] buffer, short length)
            : base(983049u, buffer, length)
        {
        }
    }
}
