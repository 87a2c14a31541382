namespace TalvaTro
{
    public class CWM_GetTotalNumberOfWaypoints : CWM_SequenceNumber
    {
        public CWM_GetTotalNumberOfWaypoints()
            : base(983309u)
        {
        }

        public CWM_GetTotalNumberOfWaypoints(byte[] buffer, short length)
            : base(983309u, buffer, length)
        {
        }
    }
}
