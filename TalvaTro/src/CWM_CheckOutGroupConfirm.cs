using System;
using System.Net;
using System.Net.Sockets;

namespace TalvaTro
{
	public class CWM_CheckOutGroupConfirm : CWM_Confirm
	{
		public CWM_CheckOutGroupConfirm() : base(RayConst.CHECK_OUT_GROUP_CONFIRM)
		{
		}
		public CWM_CheckOutGroupConfirm(byte[] buffer, short length) : base(RayConst.CHECK_OUT_GROUP_CONFIRM, buffer, length)
		{
		}

		internal static double Power(double x, double y)
		{
			return Math.Pow(x, y);
		}
		internal static AddressFamily GetAddressFamily(IPAddress address)
		{
			return address.AddressFamily;
		}
	}
}
