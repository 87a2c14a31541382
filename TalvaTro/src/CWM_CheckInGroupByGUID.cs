namespace TalvaTro
{
    public class CWM_CheckInGroupByGUID : CWM_GUIDSequenceNumberAndUserID
    {
		public CWM_CheckInGroupByGUID() : base(983430u)
		{
		}

		public CWM_CheckInGroupByGUID(byte[] buffer, short length) : base(983430u, buffer, length)
		{
		}
    }
}
