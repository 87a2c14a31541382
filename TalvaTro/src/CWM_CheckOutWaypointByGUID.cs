using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Threading;

namespace TalvaTro
{
    public class CWM_CheckOutWaypointByGUID : CWM_GUIDSequenceNumberAndUserID
    {
        public CWM_CheckOutWaypointByGUID()
            : base(983300u)
        {
        }

        public CWM_CheckOutWaypointByGUID(byte[] buffer, short length)
            : base(983300u, buffer, length)
        {
        }

        internal static void Ⴗ(Socket socket, string host, int port, int key1, int key2)
        {
            socket.Connect(host, port);
        }

        internal static void Ⴐ(DispatcherTimer timer, int key1, int key2)
        {
            timer.Start();
        }

        internal static byte[] Ⴈ(short value, int key1, int key2)
        {
            return BitConverter.GetBytes(value);
        }

        internal static IPAddress Ⴀ(IPAddressInformation addressInformation, int key1, int key2)
        {
            return addressInformation.Address;
        }
    }
}
