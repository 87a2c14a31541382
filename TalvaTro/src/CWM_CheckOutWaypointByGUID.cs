namespace TalvaTro
{
    public class CWM_CheckOutWaypointByGUID : CWM_GUIDSequenceNumberAndUserID
    {
        public CWM_CheckOutWaypointByGUID()
            : base(983300u)
        {
        }

        public CWM_CheckOutWaypointByGUID(byte[] buffer, short length)
            : base(983300u, buffer, length)
        {
        }
    }
}
