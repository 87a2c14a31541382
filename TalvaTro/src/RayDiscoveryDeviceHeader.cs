/*
 * Decodes a device announcement from a raw discovery datagram into a header object whose
 * properties outside code can only read. CreateInstance checks the buffer length and the first
 * byte, then reads fixed-width fields at a running offset and returns null for any buffer it
 * rejects. A header made with the default constructor keeps zero and null values.
 * RayDiscoveryWorker calls CreateInstance on received datagrams and passes the result out through
 * progress reports.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace TalvaTro
{
    public class RayDiscoveryDeviceHeader
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RayConst.RayUnitType m_unitType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint m_serialNumber;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_softwareVersion;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_ipAddress;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string m_name;
        /// <summary>
        /// Holds the last two-byte field as a signed short, so a value with the high bit set comes
        /// out negative.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short m_dataLength;

        public RayConst.RayUnitType UnitType
        {
            get
            {
                return m_unitType;
            }
            private set
            {
                m_unitType = value;
            }
        }

        public uint SerialNumber
        {
            get
            {
                return m_serialNumber;
            }
            private set
            {
                m_serialNumber = value;
            }
        }

        public string SoftwareVersion
        {
            get
            {
                return m_softwareVersion;
            }
            private set
            {
                m_softwareVersion = value;
            }
        }

        public string IPAddress
        {
            get
            {
                return m_ipAddress;
            }
            private set
            {
                m_ipAddress = value;
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            private set
            {
                m_name = value;
            }
        }

        public short DataLength
        {
            get
            {
                return m_dataLength;
            }
            private set
            {
                m_dataLength = value;
            }
        }

        /// <summary>
        /// Returns null rather than throwing when data is shorter than
        /// RAY_DISCOVERY_DEVICE_HEADER_LEN or its first byte is neither device message ID; a null
        /// array throws on data.Length.
        /// </summary>
        public static RayDiscoveryDeviceHeader CreateInstance(byte[] data)
        {
            if (data.Length >= RayConst.RAY_DISCOVERY_DEVICE_HEADER_LEN && (data[0] == RayConst.RAY_DISCOVERY_DEVICE_MSG_ID1 || data[0] == RayConst.RAY_DISCOVERY_DEVICE_MSG_ID2))
            {
                // Every GetSubArray call gets this flag, which is true only on big-endian hosts,
                // where BitConverter reads multi-byte values in the opposite byte order.
                bool reverseBytes = !BitConverter.IsLittleEndian;
                // Reading starts at offset 4, so bytes 1 to 3 are skipped; fields then sit at 4
                // unit type, 8 serial, 12 version, 16 IP, 20 name and 52 data length, ending at
                // byte 54.
                int curpos = 4;
                byte[] value = RayUtils.GetSubArray(curpos, 4, reverseBytes, data);
                int unitType = BitConverter.ToInt32(value, 0);
                curpos = curpos + 4;
                value = RayUtils.GetSubArray(curpos, 4, reverseBytes, data);
                uint serialNumber = BitConverter.ToUInt32(value, 0);
                curpos = curpos + 4;
                value = RayUtils.GetSubArray(curpos, 4, reverseBytes, data);
                int softwareVersion = BitConverter.ToInt32(value, 0);
                curpos = curpos + 4;
                value = RayUtils.GetSubArray(curpos, 4, reverseBytes, data);
                string ipAddress = $"{value[0]}.{value[1]}.{value[2]}.{value[3]}";
                curpos = curpos + 4;
                value = RayUtils.GetSubArray(curpos, 32, reverseBytes, data);
                // The name field is a fixed 32 bytes; text is cut at the first NUL, so a
                // zero-padded "Plotter" yields "Plotter", while a field with no NUL keeps all 32
                // characters.
                string name = RayUtils.Iso88591ByteArrayToString(value).Split('\0')[0];
                curpos = curpos + 32;
                value = RayUtils.GetSubArray(curpos, 2, reverseBytes, data);
                short dataLength = BitConverter.ToInt16(value, 0);
                RayDiscoveryDeviceHeader rayDiscoveryDeviceHeader = new RayDiscoveryDeviceHeader();
                // The cast is unchecked, so a number with no matching RayUnitType member is kept
                // as is.
                rayDiscoveryDeviceHeader.UnitType = (RayConst.RayUnitType)unitType;
                rayDiscoveryDeviceHeader.SerialNumber = serialNumber;
                // The version is stored as the decimal text of the 32-bit integer, e.g. 1234
                // becomes "1234".
                rayDiscoveryDeviceHeader.SoftwareVersion = softwareVersion.ToString();
                rayDiscoveryDeviceHeader.IPAddress = ipAddress;
                rayDiscoveryDeviceHeader.Name = name;
                rayDiscoveryDeviceHeader.DataLength = dataLength;
                return rayDiscoveryDeviceHeader;
            }

            return null;
        }
    }
}
