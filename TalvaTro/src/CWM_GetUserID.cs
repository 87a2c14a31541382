using System;
using System.Security;
using System.Text;

namespace TalvaTro
{
	public class CWM_GetUserID : CWM_SequenceNumber
	{
		public CWM_GetUserID() : base(RayConst.GET_USER_ID)
		{
		}
		public CWM_GetUserID(byte[] buffer, short length) : base(RayConst.GET_USER_ID, buffer, length)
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
