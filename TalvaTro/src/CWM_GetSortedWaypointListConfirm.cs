namespace TalvaTro
{
    public class CWM_GetSortedWaypointListConfirm : CWM_Confirm
    {
        public CWM_GetSortedWaypointListConfirm()
            : base(983040u)
        {
        }

        public CWM_GetSortedWaypointListConfirm(byte[] buffer, short length)
            : base(983040u, buffer, length)
        {
        }
    }
}
