using System;

namespace TalvaTro
{
	public class CWM_GroupChanged : CWM_ItemChanged
	{
		public CWM_GroupChanged() : base(983175u)
		{
		}
		public CWM_GroupChanged(byte[] buffer, short length) : base(983175u, buffer, length)
		{
		}
		internal static int GetTickCount()
		{
			return Environment.TickCount;
		}
	}
}
