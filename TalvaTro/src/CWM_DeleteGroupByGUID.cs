using System;

namespace TalvaTro
{
	public class CWM_DeleteGroupByGUID : CWM_GUIDAndSequenceNumber
	{
		public CWM_DeleteGroupByGUID() : base(983432u)
		{
		}
		public CWM_DeleteGroupByGUID(byte[] buffer, short length) : base(983432u, buffer, length)
		{
		}
		internal static byte[] GetUInt16Bytes(ushort value)
		{
			return BitConverter.GetBytes(value);
		}
	}
}
