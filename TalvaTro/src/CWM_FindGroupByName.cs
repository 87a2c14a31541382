using System;

namespace TalvaTro
{
	public class CWM_FindGroupByName : CWM_Name
	{
		public CWM_FindGroupByName() : base(983436u, 16u)
		{
		}
		public CWM_FindGroupByName(byte[] buffer, short length) : base(983436u, buffer, length)
		{
		}
		internal static byte[] GetUInt64Bytes(ulong value)
		{
			return BitConverter.GetBytes(value);
		}
	}
}
