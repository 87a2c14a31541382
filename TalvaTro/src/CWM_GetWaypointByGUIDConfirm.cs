namespace TalvaTro
{
    public class CWM_GetWaypointByGUIDConfirm : CWM_Confirm
    {
        public CWM_GetWaypointByGUIDConfirm()
            : base(983046u)
        {
        }

        public CWM_GetWaypointByGUIDConfirm(byte[] buffer, short length)
            : base(983046u, buffer, length)
        {
        }
    }
}
