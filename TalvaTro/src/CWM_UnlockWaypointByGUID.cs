namespace TalvaTro
{
    public class CWM_UnlockWaypointByGUID : CWM_GUID
    {
        public CWM_UnlockWaypointByGUID()
            : base(983301u)
        {
        }

        public CWM_UnlockWaypointByGUID(byte[] buffer, short length)
            : base(983301u, buffer, length)
        {
        }
    }
}
