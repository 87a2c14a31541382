namespace TalvaTro
{
    public class CWM_GetWaypointByGUID : CWM_GUIDAndSequenceNumber
    {
        public CWM_GetWaypointByGUID()
            : base(983299u)
        {
        }

        public CWM_GetWaypointByGUID(byte[] buffer, short length)
            : base(983299u, buffer, length)
        {
        }
    }
}
