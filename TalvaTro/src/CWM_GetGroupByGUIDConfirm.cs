namespace TalvaTro
{
	public class CWM_GetGroupByGUIDConfirm : CWM_Confirm
	{
		public CWM_GetGroupByGUIDConfirm() : base(983174u)
		{
		}
		public CWM_GetGroupByGUIDConfirm(byte[] buffer, short length) : base(983174u, buffer, length)
		{
		}
	}
}
