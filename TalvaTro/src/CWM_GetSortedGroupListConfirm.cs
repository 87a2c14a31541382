using System;
using System.IO;
using System.Net.NetworkInformation;

namespace TalvaTro
{
	public class CWM_GetSortedGroupListConfirm : CWM_Confirm
	{
		public CWM_GetSortedGroupListConfirm() : base(983168u)
		{
		}
		public CWM_GetSortedGroupListConfirm(byte[] buffer, short length) : base(983168u, buffer, length)
		{
		}
		internal static byte[] GetUInt32Bytes(uint value)
		{
			return BitConverter.GetBytes(value);
		}
		internal static void WriteToStream(Stream stream, byte[] buffer, int offset, int count)
		{
			stream.Write(buffer, offset, count);
		}
		internal static int GetGatewayCount(GatewayIPAddressInformationCollection gateways)
		{
			return gateways.Count;
		}
	}
}
