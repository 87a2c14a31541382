/*
 * Turns a raw discovery message into a RayDiscoveryServiceHeader by reading fixed-offset fields
 * for serial number, service ID, unit type, expiry, instance and payload length. Depending on the
 * requested format, it then reads either a UDP and TCP endpoint or a TCP endpoint alone.
 * CreateInstance returns null when the buffer is shorter than the header length or its first byte
 * is not the discovery message ID. The WptService setter of RayEventListener connects its socket
 * to TcpAddress and TcpPort.
 */
using System;

namespace TalvaTro
{
    public class RayDiscoveryServiceHeader
    {
        public RayConst.RayServiceMessageFormat ServiceFormat { get; private set; }

        public uint SerialNumber { get; private set; }

        public int ServiceID { get; private set; }

        public int GUID22 { get; private set; }

        public RayConst.RayUnitType OriginalUnitType { get; private set; }

        /// <summary>
        /// Absolute expiry time in DateTime ticks, based on local time. Unlike the other
        /// properties, it has a public setter.
        /// </summary>
        public long ExpyreAt { get; set; }

        public short Instance { get; private set; }

        public int DataLength { get; private set; }

        public string UdpAddress { get; private set; }

        public int UdpPort { get; private set; }

        public string TcpAddress { get; private set; }

        public int TcpPort { get; private set; }

        public static RayDiscoveryServiceHeader CreateInstance(byte[] data, RayConst.RayServiceMessageFormat serviceFormat)
        {
            if (data.Length >= RayConst.RAY_DISCOVERY_SERVICE_HEADER_LEN)
            {
                if (data[0] == RayConst.RAY_DISCOVERY_SERVICE_MSG_ID)
                {
                    // True on a big-endian host. The flag is passed to every GetSubArray call
                    // along with the offset and length.
                    bool swapBytes = !BitConverter.IsLittleEndian;

                    // Traced offsets: serial number at 4, service ID at 8, unit type at 12, expiry
                    // at 14, instance at 16 and payload length at 18.
                    int index = 4;
                    byte[] buffer = RayUtils.GetSubArray(index, 4, swapBytes, data);
                    uint serialNumber = BitConverter.ToUInt32(buffer, 0);
                    int guid22 = RayUtils.GetRightBits(BitConverter.ToInt32(buffer, 0), 10, 0x16);
                    buffer = RayUtils.GetSubArray(index += 4, 4, swapBytes, data);
                    int serviceId = BitConverter.ToInt32(buffer, 0);
                    buffer = RayUtils.GetSubArray(index += 4, 2, swapBytes, data);
                    short unitType = BitConverter.ToInt16(buffer, 0);
                    buffer = RayUtils.GetSubArray(index += 2, 2, swapBytes, data);
                    short expiry = BitConverter.ToInt16(buffer, 0);
                    long expiryTicks = 0L;
                    // Expiry counts half-seconds, because a tick is 100 ns. For example, an expiry
                    // of 4 gives 20,000,000 ticks, which is two seconds. Zero or a negative value
                    // falls back to 1.5 seconds.
                    if (expiry > 0)
                    {
                        expiryTicks = expiry * 5000000L;
                    }
                    else
                    {
                        expiryTicks = 15000000L;
                    }
                    long expireAt = DateTime.Now.Ticks + expiryTicks;
                    index += 2;
                    buffer = RayUtils.GetSubArray(index, 2, swapBytes, data);
                    short instance = BitConverter.ToInt16(buffer, 0);
                    index += 2;
                    buffer = RayUtils.GetSubArray(index, 2, swapBytes, data);
                    short dataLength = BitConverter.ToInt16(buffer, 0);
                    // Addresses stay empty and ports stay -1 when the format matches neither
                    // branch or a length check fails.
                    string udpAddress = string.Empty;
                    string tcpAddress = string.Empty;
                    int udpPort = -1;
                    int tcpPort = -1;
                    if (serviceFormat == RayConst.RayServiceMessageFormat.rsmfCServiceInfo)
                    {
                        // The payload starts at offset 20, so this branch needs at least 36 bytes:
                        // UDP address at 20, UDP port at 24, TCP address at 28 and TCP port at 32.
                        if (dataLength >= 0x10 && data.Length >= index + 2 + 0x10)
                        {
                            index += 2;
                            buffer = RayUtils.GetSubArray(index, 4, swapBytes, data);
                            udpAddress = string.Format("{0}.{1}.{2}.{3}", new object[] { buffer[0], buffer[1], buffer[2], buffer[3] });
                            index += 4;
                            buffer = RayUtils.GetSubArray(index, 4, swapBytes, data);
                            udpPort = BitConverter.ToInt32(buffer, 0);
                            index += 4;
                            buffer = RayUtils.GetSubArray(index, 4, swapBytes, data);
                            tcpAddress = string.Format("{1}.{0}.{3}.{2}", new object[] { buffer[3], buffer[2], buffer[1], buffer[0] });
                            index += 4;
                            buffer = RayUtils.GetSubArray(index, 4, swapBytes, data);
                            tcpPort = BitConverter.ToInt32(buffer, 0);
                        }
                    }
                    else if (serviceFormat == RayConst.RayServiceMessageFormat.rsmfCTCPServiceInfo)
                    {
                        // The payload again starts at offset 20, so this branch needs at least 28
                        // bytes: TCP address at 20 and TCP port at 24.
                        if (dataLength >= 8 && data.Length >= index + 2 + 8)
                        {
                            index += 2;
                            buffer = RayUtils.GetSubArray(index, 4, swapBytes, data);
                            // The address is written with its four bytes in reverse order, last
                            // byte first.
                            tcpAddress = string.Format("{0}.{1}.{2}.{3}", new object[] { buffer[3], buffer[2], buffer[1], buffer[0] });
                            index += 4;
                            buffer = RayUtils.GetSubArray(index, 4, swapBytes, data);
                            tcpPort = BitConverter.ToInt32(buffer, 0);
                        }
                    }
                    return new RayDiscoveryServiceHeader { ServiceFormat = serviceFormat, SerialNumber = serialNumber, GUID22 = guid22, ServiceID = serviceId, OriginalUnitType = (RayConst.RayUnitType)unitType, ExpyreAt = expireAt, Instance = instance, DataLength = dataLength, UdpAddress = udpAddress, UdpPort = udpPort, TcpAddress = tcpAddress, TcpPort = tcpPort };
                }
            }
            return null;
        }
    }
}
