namespace TalvaTro
{
    public class CWM_DeleteWaypointByGUID : CWM_GUIDAndSequenceNumber
    {
        public CWM_DeleteWaypointByGUID()
            : base(983304u)
        {
        }

        public CWM_DeleteWaypointByGUID(byte[] buffer, short length)
            : base(983304u, buffer, length)
        {
        }
    }
}
