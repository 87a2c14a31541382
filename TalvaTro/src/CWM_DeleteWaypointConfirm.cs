namespace TalvaTro
{
    public class CWM_DeleteWaypointConfirm : CWM_Confirm
    {
        public CWM_DeleteWaypointConfirm()
            : base(983044u)
        {
        }

        public CWM_DeleteWaypointConfirm(byte[] buffer, short length)
            : base(983044u, buffer, length)
        {
        }
    }
}
