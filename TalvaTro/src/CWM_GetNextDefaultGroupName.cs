namespace TalvaTro
{
	public class CWM_GetNextDefaultGroupName : CWM_SequenceNumber
	{
		public CWM_GetNextDefaultGroupName() : base(983437u)
		{
		}
		public CWM_GetNextDefaultGroupName(byte[] buffer, short length) : base(983437u, buffer, length)
		{
		}
	}
}
