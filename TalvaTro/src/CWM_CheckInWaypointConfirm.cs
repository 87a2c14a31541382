namespace TalvaTro
{
    public class CWM_CheckInWaypointConfirm : CWM_Confirm
    {
        public CWM_CheckInWaypointConfirm()
            : base(983042u)
        {
        }

        public CWM_CheckInWaypointConfirm(byte[] buffer, short length)
            : base(983042u, buffer, length)
        {
        }
    }
}
