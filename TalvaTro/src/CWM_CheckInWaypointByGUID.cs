namespace TalvaTro
{
    public class CWM_CheckInWaypointByGUID : CWM_GUIDSequenceNumberAndUserID
    {
        public CWM_CheckInWaypointByGUID()
            : base(983302u)
        {
        }

        public CWM_CheckInWaypointByGUID(byte[] buffer, short length)
            : base(983302u, buffer, length)
        {
        }
    }
}
