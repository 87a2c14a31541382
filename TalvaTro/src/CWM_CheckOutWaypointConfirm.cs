namespace TalvaTro
{
    public class CWM_CheckOutWaypointConfirm : CWM_Confirm
    {
        public CWM_CheckOutWaypointConfirm()
            : base(983041u)
        {
        }

        public CWM_CheckOutWaypointConfirm(byte[] buffer, short length)
            : base(983041u, buffer, length)
        {
        }
    }
}
