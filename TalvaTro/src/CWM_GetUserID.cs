using System;
using System.Security;
using System.Text;

namespace TalvaTro
{
	public class CWM_GetUserID : CWM_SequenceNumber
	{
		public CWM_GetUserID() : base(983472u)
		{
		}
		public CWM_GetUserID(byte[] buffer, short length) : base(983472u, buffer, length)
		{
		}
		internal static ulong ToUInt64(byte[] value, int startIndex)
		{
			return BitConverter.ToUInt64(value, startIndex);
		}
		internal static string GetString(Encoding encoding, byte[] bytes)
		{
			return encoding.GetString(bytes);
		}
		internal static string EscapeXml(string text)
		{
			return SecurityElement.Escape(text);
		}
	}
}
