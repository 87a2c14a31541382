using System;
using System.IO;
using System.Net.NetworkInformation;

namespace TalvaTro
{
	public class CWM_GetSortedGroupListConfirm : CWM_Confirm
	{
		public CWM_GetSortedGroupListConfirm() : base(RayConst.GET_SORTED_GROUP_LIST_CONFIRM)
		{
		}
		public CWM_GetSortedGroupListConfirm(byte[] buffer, short length) : base(RayConst.GET_SORTED_GROUP_LIST_CONFIRM, buffer, length)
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
