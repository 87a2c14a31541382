namespace TalvaTro
{
	public class CWM_CheckInGroupConfirm : CWM_Confirm
	{
		public CWM_CheckInGroupConfirm() : base(983170u)
		{
		}
		public CWM_CheckInGroupConfirm(byte[] buffer, short length) : base(983170u, buffer, length)
		{
		}
		internal static string Replace(string text, string oldValue, string newValue)
		{
			return text.Replace(oldValue, newValue);
		}
	}
}
