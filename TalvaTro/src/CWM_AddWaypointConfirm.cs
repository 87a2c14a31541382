namespace TalvaTro
{
    public class CWM_AddWaypointConfirm : CWM_Confirm
    {
        public CWM_AddWaypointConfirm()
            : base(983043u)
        {
        }

        public CWM_AddWaypointConfirm(byte[] buffer, short length)
            : base(983043u, buffer, length)
        {
        }
    }
}
