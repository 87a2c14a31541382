using System.Net.Sockets;

namespace TalvaTro
{
	public class CWM_MultipleCheckInStarting : CWM_NoProperty
	{
		public CWM_MultipleCheckInStarting() : base(983473u)
		{
		}
		public CWM_MultipleCheckInStarting(byte[] buffer, short length) : base(983473u, buffer, length)
		{
		}
		internal static void SetSendTimeout(Socket socket, int timeout)
		{
			socket.SendTimeout = timeout;
		}
	}
}
