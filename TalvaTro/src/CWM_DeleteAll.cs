using System.Globalization;
using System.Net.Sockets;

namespace TalvaTro
{
	public class CWM_DeleteAll : CWM_SequenceNumber
	{
		public CWM_DeleteAll() : base(RayConst.DELETE_ALL)
		{
		}
		public CWM_DeleteAll(byte[] buffer, short length) : base(RayConst.DELETE_ALL, buffer, length)
		{
		}
		internal static int Receive(Socket socket, byte[] buffer, int offset, int size, SocketFlags socketFlags)
		{
			return socket.Receive(buffer, offset, size, socketFlags);
		}
		internal static NumberFormatInfo GetNumberFormat(CultureInfo culture)
		{
			return culture.NumberFormat;
		}
	}
}
