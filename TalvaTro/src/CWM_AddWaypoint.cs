namespace TalvaTro
{
    public class CWM_AddWaypoint : CWM_GUIDAndSequenceNumber
    {
        public CWM_AddWaypoint()
            : base(983303u)
        {
        }

        public CWM_AddWaypoint(byte[] buffer, short length)
            : base(983303u, buffer, length)
        {
        }
    }
}
