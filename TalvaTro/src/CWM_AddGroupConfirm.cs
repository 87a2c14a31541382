using System;

namespace TalvaTro
{
	public class CWM_AddGroupConfirm : CWM_Confirm
	{
		public CWM_AddGroupConfirm() : base(983171u)
		{
		}
		public CWM_AddGroupConfirm(byte[] buffer, short length) : base(983171u, buffer, length)
		{
		}
		internal static void ReverseArray(Array array)
		{
			Array.Reverse(array);
		}
	}
}
