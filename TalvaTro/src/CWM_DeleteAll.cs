using System.Globalization;
using System.Net.Sockets;

namespace TalvaTro
{
	public class CWM_DeleteAll : CWM_SequenceNumber
	{
		public CWM_DeleteAll() : base(983475u)
		{
		}
		public CWM_DeleteAll(byte[] buffer, short length) : base(983475u, buffer, length)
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
