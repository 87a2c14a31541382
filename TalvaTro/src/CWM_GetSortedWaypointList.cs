namespace TalvaTro
{
    public class CWM_GetSortedWaypointList : CWM_SequenceNumber
    {
        public CWM_GetSortedWaypointList()
            : base(983296u)
        {
        }

        public CWM_GetSortedWaypointList(byte[] buffer, short length)
            : base(983296u, buffer, length)
        {
        }
    }
}
