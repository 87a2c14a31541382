// Stand-in for a Cyvario chart plotter (MFD). The MFD is a device and is not rebuilt here:
// this small program only speaks the discovery and waypoint-service protocol as TalvaTro writes
// and reads it, on 127.0.0.1 only, and keeps in memory the waypoints, routes and groups it is sent.
// No locks, no route computation, no other messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TalvaTro;

namespace CyvarioMfd
{
    public class Mfd
    {
        public const uint SerialNumber = 1234567;
        const uint UserId = 1;

        // the objects held, per FLOB type (1 waypoint, 2 route, 3 group), in order of arrival
        readonly Dictionary<uint, List<KeyValuePair<ulong, byte[]>>> store = new Dictionary<uint, List<KeyValuePair<ulong, byte[]>>>
        {
            { RayConst.FLOB_TYPE_WAYPOINT, new List<KeyValuePair<ulong, byte[]>>() },
            { RayConst.FLOB_TYPE_ROUTE, new List<KeyValuePair<ulong, byte[]>>() },
            { RayConst.FLOB_TYPE_GROUP, new List<KeyValuePair<ulong, byte[]>>() },
        };
        TcpListener listener;
        Thread discovery;
        volatile bool running;

        public int Port { get; private set; }

        public static void Main()
        {
            Mfd mfd = new Mfd();
            mfd.Start();
            Console.WriteLine("Cyvario MFD stand-in: waypoint service on 127.0.0.1:{0}, discovery to 127.0.0.1:{1}. Enter stops it.", mfd.Port, RayConst.listenPort);
            Console.ReadLine();
            mfd.Stop();
        }

        public void Start()
        {
            running = true;
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
            discovery = new Thread(Announce) { IsBackground = true };
            discovery.Start();
        }

        public void Stop()
        {
            running = false;
            listener.Stop();
            discovery.Join();
        }

        // About once a second: a device datagram and a waypoint-service datagram to the discovery port.
        void Announce()
        {
            byte[] device = new byte[54];
            device[0] = 2;
            BitConverter.GetBytes((int)RayConst.RayUnitType.e127).CopyTo(device, 4);
            BitConverter.GetBytes(SerialNumber).CopyTo(device, 8);
            BitConverter.GetBytes(1).CopyTo(device, 12);
            IPAddress.Loopback.GetAddressBytes().CopyTo(device, 16);
            Encoding.ASCII.GetBytes("Cyvario MFD stand-in").CopyTo(device, 20);
            byte[] service = new byte[28];
            BitConverter.GetBytes(SerialNumber).CopyTo(service, 4);
            BitConverter.GetBytes(RayConst.RAY_DISCOVERY_WAYPOINT_SERVICE_ID).CopyTo(service, 8);
            BitConverter.GetBytes((short)RayConst.RayUnitType.e127).CopyTo(service, 12);
            BitConverter.GetBytes((short)8).CopyTo(service, 18);
            IPAddress.Loopback.GetAddressBytes().Reverse().ToArray().CopyTo(service, 20);
            BitConverter.GetBytes(Port).CopyTo(service, 24);
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                while (running)
                {
                    udp.Send(device, device.Length, new IPEndPoint(IPAddress.Loopback, RayConst.listenPort));
                    udp.Send(service, service.Length, new IPEndPoint(IPAddress.Loopback, RayConst.listenPort));
                    for (int i = 0; i < 10 && running; i++)
                        Thread.Sleep(100);
                }
            }
        }

        void Accept()
        {
            try
            {
                while (running)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        static byte[] ReadFrame(Stream stream)
        {
            byte[] length = ReadBytes(stream, 2);
            return length == null ? null : ReadBytes(stream, BitConverter.ToUInt16(length, 0));
        }

        static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) <= 0)
                    return null;
            return buffer;
        }

        static void Send(Stream stream, params object[] fields)
        {
            MemoryStream frame = new MemoryStream();
            foreach (object field in fields)
            {
                byte[] bytes = field is uint ? BitConverter.GetBytes((uint)field) : field is ulong ? BitConverter.GetBytes((ulong)field) : (byte[])field;
                frame.Write(bytes, 0, bytes.Length);
            }
            stream.Write(BitConverter.GetBytes((ushort)frame.Length), 0, 2);
            frame.WriteTo(stream);
        }

        // A confirm, then START_TRANSACTION, SEND_DATA frames with the data and END_TRANSACTION.
        static void SendTransaction(Stream stream, uint confirm, uint seq, ulong guid, uint flob, byte[] data)
        {
            Send(stream, confirm, seq, RayConst.S_RAY_OK);
            Send(stream, RayConst.START_TRANSACTION, seq, guid, flob);
            for (int start = 0; start < data.Length; start += 500)
            {
                byte[] part = data.Skip(start).Take(500).ToArray();
                Send(stream, RayConst.SEND_DATA, seq, (uint)part.Length, part);
            }
            Send(stream, RayConst.END_TRANSACTION, seq, guid);
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte[] request = null;
                    MemoryStream data = null;
                    byte[] frame;
                    while ((frame = ReadFrame(stream)) != null)
                    {
                        uint id = BitConverter.ToUInt32(frame, 0);
                        if (id == RayConst.START_TRANSACTION)
                            data = new MemoryStream();
                        else if (id == RayConst.SEND_DATA)
                            data.Write(frame, 12, (int)BitConverter.ToUInt32(frame, 8));
                        else if (id == RayConst.END_TRANSACTION)
                            Answer(stream, request, data.ToArray());
                        else if (IsTransactionRequest(id))
                            request = frame;
                        else
                            Answer(stream, frame, null);
                    }
                }
                catch (IOException) { }
            }
        }

        // Requests followed by a transaction: sorted lists, add and check-in.
        static bool IsTransactionRequest(uint id)
        {
            uint op = id & 0x3F;
            return id >= RayConst.GET_SORTED_WAYPOINT_LIST && (op == 0x00 || op == 0x06 || op == 0x07);
        }

        void Answer(Stream stream, byte[] frame, byte[] data)
        {
            uint id = BitConverter.ToUInt32(frame, 0), seq = BitConverter.ToUInt32(frame, 4);
            uint kind = (id >> 6) & 3;                  // 0 waypoint, 1 route, 2 group
            uint flob = kind + 1, op = id & 0x3F;
            uint confirm = RayConst.GET_SORTED_WAYPOINT_LIST_CONFIRM + (kind << 6) + (op == 0x00 ? 0 : op == 0x03 ? 6 : op == 0x04 ? 1 : op - 4);
            uint changed = RayConst.WAYPOINT_CHANGED + (kind << 6);
            lock (store)
            {
                List<KeyValuePair<ulong, byte[]>> items = store.ContainsKey(flob) ? store[flob] : null;
                if (id == RayConst.GET_USER_ID)
                    Send(stream, RayConst.GET_USER_ID_RESPONSE, seq, UserId);
                else if (op == 0x0d || op == 0x0e)      // GET_TOTAL_NUMBER_OF_*
                    Send(stream, confirm, seq, (uint)items.Count);
                else if (op == 0x00)                    // GET_SORTED_*_LIST
                {
                    IEnumerable<KeyValuePair<ulong, byte[]>> sorted = items;
                    if (BitConverter.ToUInt32(data, 0) == RayConst.SORT_TYPE_ALPHA)
                        sorted = items.OrderBy(item => Name(flob, item.Value), StringComparer.Ordinal);
                    byte[] list = BitConverter.GetBytes((uint)items.Count).Concat(sorted.SelectMany(item => BitConverter.GetBytes(item.Key))).ToArray();
                    SendTransaction(stream, confirm, seq, RayConst.SORT_RAYGUID, RayConst.GUID_LIST, list);
                }
                else if (op == 0x03 || op == 0x04)      // GET_*_BY_GUID, CHECK_OUT_*_BY_GUID
                {
                    ulong guid = BitConverter.ToUInt64(frame, op == 0x03 ? 8 : 12);
                    int index = items.FindIndex(item => item.Key == guid);
                    if (index < 0)
                        Send(stream, confirm, seq, RayConst.W_WAYPOINT_ITEM_NOT_FOUND);
                    else
                        SendTransaction(stream, confirm, seq, guid, flob, items[index].Value);
                }
                else if (op == 0x07 || op == 0x06)      // ADD_*, CHECK_IN_*_BY_GUID
                {
                    ulong guid = BitConverter.ToUInt64(frame, op == 0x07 ? 8 : 12);
                    int index = items.FindIndex(item => item.Key == guid);
                    uint result = (op == 0x07) == (index < 0) ? RayConst.S_RAY_OK : op == 0x07 ? RayConst.W_WAYPOINT_ITEM_ALREADY_IN_LIST : RayConst.W_WAYPOINT_ITEM_NOT_FOUND;
                    if (result == RayConst.S_RAY_OK && index < 0)
                        items.Add(new KeyValuePair<ulong, byte[]>(guid, data));
                    else if (result == RayConst.S_RAY_OK)
                        items[index] = new KeyValuePair<ulong, byte[]>(guid, data);
                    Send(stream, confirm, seq, result);
                    if (result == RayConst.S_RAY_OK)
                        Send(stream, changed, guid, op == 0x07 ? RayConst.CHANGE_STATE_NEW : RayConst.CHANGE_STATE_CHANGED);
                }
                else if (op == 0x08)                    // DELETE_*_BY_GUID
                {
                    ulong guid = BitConverter.ToUInt64(frame, 8);
                    int removed = items.RemoveAll(item => item.Key == guid);
                    Send(stream, confirm, seq, removed > 0 ? RayConst.S_RAY_OK : RayConst.W_WAYPOINT_ITEM_NOT_FOUND);
                    if (removed > 0)
                        Send(stream, changed, guid, RayConst.CHANGE_STATE_DELETED);
                }
            }
        }

        // The name an object's bytes hold: waypoint name after 48 bytes, route after 8, group after 4.
        static string Name(uint flob, byte[] bytes)
        {
            int offset = flob == RayConst.FLOB_TYPE_WAYPOINT ? 48 : flob == RayConst.FLOB_TYPE_ROUTE ? 8 : 4;
            int length = flob == RayConst.FLOB_TYPE_WAYPOINT ? bytes[42] : flob == RayConst.FLOB_TYPE_ROUTE ? bytes[2] : bytes[0];
            return Encoding.GetEncoding(28591).GetString(bytes, offset, length);
        }
    }
}
