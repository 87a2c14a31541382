namespace TalvaTro
{
	public class CWM_GetTotalNumberOfGroupsConfirm : CWM_GetNumberOfItemsConfirm
	{
		public CWM_GetTotalNumberOfGroupsConfirm() : base(983178u)
		{
		}
		public CWM_GetTotalNumberOfGroupsConfirm(byte[] buffer, short length) : base(983178u, buffer, length)
		{
		}
	}
}
