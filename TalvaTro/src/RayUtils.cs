using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TalvaTro
{
    public static class RayUtils
    {
        private static object lockerUtil = new object();
        /// <summary>
        /// Guarded by lockerUtil. The first value handed out is 1, and the counter wraps to 0 after
        /// uint.MaxValue.
        /// </summary>
        private static uint sequenceNumber = 0;

        private static string m_SerialNumber = string.Empty;
        private static Int16 m_ProductID = 0;
        private static uint m_LastGuidIndex = 0;
        private static bool m_GuidInitialized = false;

        private static RayConst.RayUnitType plotterType = RayConst.RayUnitType.C140W;

        private const int MAX_IT = 32;
        private const double IT_ACCURACY = 0.000000015;
        private const double FSH_LAT_SCALE = 107.1709342;
        /// <summary>
        /// Equals int.MaxValue, so an east value of int.MaxValue maps to exactly 180 degrees.
        /// </summary>
        private const double FSH_LON_SCALE = 2147483647.0;
        private const double PI_DEG = 180.0;

        /// <summary>
        /// This function creates a sub-array from a given array.
        /// Returns null if the requested range does not fit in the source array.
        /// </summary>
        public static byte[] GetSubArray(Int32 offset, Int32 size, bool reverse, byte[] srcArray)
        {
            if (offset + size > srcArray.Length)
            {
                return null;
            }

            byte[] messageBytes = new byte[size];
            Array.Copy(srcArray, offset, messageBytes, 0, size);

            if (reverse)
            {
                // The whole sub-array is reversed, so this swaps byte order only when the range
                // holds a single field.
                Array.Reverse(messageBytes);
            }
            
            return messageBytes;
        }

         /// <summary>
        /// Returns a bit field masking all but the size LSBs of src starting from the offset bit [msb...lsb].
        ///
        /// Eg.  If src is binary 00100111
        ///      If offset = 1 and count = 4, then the return value is binary 00011110
        /// </summary>
        public static int GetLeftBits(int src, int offset, int count)
        {
            // Shifts right by offset, then keeps the low count bits. For example, src 0x2C
            // (101100), offset 2, count 3 gives 1011 & 111 = 3. C# masks shift counts to 5 bits,
            // so count 32 yields a mask of 0 and the result is 0.
            return (src >> offset) & ~(-1 << count);
        }

        /// <summary>
        /// Returns a bit field masking all but the size MSBs of src starting from the offset bit [msb...lsb].
        ///
        /// Eg.  If src is binary 00100111
        ///      If offset = 1 and count = 4, then the return value is binary 00001001
        /// </summary>
        public static int GetRightBits(int src, int offset, int count)
        {
            // Here offset counts from the most significant bit of the 32-bit value. For example,
            // src 0x12345678 with offset 0 and count 8 returns 0x12.
            return GetLeftBits(src, 32 - offset - count, count);
        }

        /// <summary>
        /// Given an object, it convert it into a byte array.
        /// </summary>
        public static byte[] StructureToByteArray(object obj)
        {
            // The marshalled size and layout come from the type's StructLayout, not from its
            // managed size.
            Int32 size = Marshal.SizeOf(obj);
            byte[] bytes = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(obj, ptr, true);
            Marshal.Copy(ptr, bytes, 0, size);
            Marshal.FreeHGlobal(ptr);
            return bytes;
        }

        /// <summary>
        /// Given a byte array, it returns an object from type T.
        /// </summary>
        public static T ByteArrayToStructure<T>(byte[] bytes)
        {
            // Pinning stops the GC from moving the array while PtrToStructure reads it. The array
            // must hold at least Marshal.SizeOf(T) bytes.
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            T stuff = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();
            return stuff;
        }

        /// <summary>
        /// Returns a string from a ISO8859-1 byte array.
        /// </summary>
        public static string Iso88591ByteArrayToString(byte[] characters)
        {
            //This is ISO8859-1
            Encoding iso = Encoding.GetEncoding(28591);
            // Code page 28591 maps each byte to the character with the same value, so any byte
            // array round-trips through a string unchanged.
            return iso.GetString(characters);
        }

        /// <summary>
        /// Converts an XML string into a byte array using ISO8859-1 encoding.
        /// </summary>
        public static byte[] StringToIso88591ByteArray(string pXmlString)
        {
            Encoding iso = Encoding.GetEncoding(28591);
            return iso.GetBytes(pXmlString);
        }

        /// <summary>
        /// This function removes an element from the given array.
        /// </summary>
        public static T[] RemoveAt<T>(T[] array, int idx)
        {
            // Returns a new array and leaves the source as it is. An idx outside the array throws
            // ArgumentOutOfRangeException.
            List<T> templist = new List<T>(array);
            templist.RemoveAt(idx);
            return templist.ToArray();
        }
        
        /// <summary>
        /// This function inserts an element in the given array.
        /// </summary>
        public static T[] InsertAt<T>(T t, T[] array, int idx)
        {
            List<T> templist = new List<T>(array);
            // idx may equal array.Length, which appends the element.
            templist.Insert(idx, t);
            return templist.ToArray();
        }
        
        /// <summary>
        /// This function thread-safely returns the next sequence number.
        /// </summary>
        public static uint GetNextSequenceNumber()
        {
            object locker = lockerUtil;
            bool lockWasTaken = false;

            try
            {
                // This is the same pattern the lock statement expands to. Exit runs only if Enter
                // actually took the lock, and the read and write of sequenceNumber happen under
                // the lock so two callers never get the same number.
                System.Threading.Monitor.Enter(locker, ref lockWasTaken);
                uint result = sequenceNumber + 1;
                sequenceNumber = result;
                return result;
            }
            finally
            {
                if (lockWasTaken) System.Threading.Monitor.Exit(locker);
            }
        }

        /// <summary>
        /// This function returns the message ID from the given message buffer.
        /// </summary>
        public static uint GetMessageID(byte[] msgBuffer)
        {
            uint messageID;
            // Buffers shorter than 4 bytes yield 0. BitConverter reads bytes 0 to 3 in the
            // platform's byte order.
            if (msgBuffer.Length < 4)
            {
                messageID = 0;
            }
            else
            {
                messageID = Convert.ToUInt32(BitConverter.ToUInt32(msgBuffer, 0));
            }
            return messageID;
        }

        /// <summary>
        /// This function returns the sequence number from the given message buffer.
        /// </summary>
        public static uint GetSequenceNumber(byte[] msgBuffer)
        {
            uint seqNo;
            // The sequence number is bytes 4 to 7, and buffers shorter than 8 bytes yield 0.
            if (msgBuffer.Length < 8)
            {
                seqNo = 0;
            }
            else
            {
                seqNo = Convert.ToUInt32(BitConverter.ToUInt32(msgBuffer, 4));
            }
            return seqNo;
        }

        /// <summary>
        /// Returns the last GUID index used.
        /// </summary>
        public static uint LastGuidIndex
        {
            get { return m_LastGuidIndex; }
        }

        /// <summary>
        /// This function initializes the next GUID.
        /// </summary>
        public static void InitializeGuid(string serialNumber, Int16 productID, uint lastIndex)
        {
            // Only the first call takes effect, and later calls are ignored even when they pass
            // different values.
            if (m_GuidInitialized)
            {
                return;
            }
            m_SerialNumber = serialNumber;
            m_ProductID = productID;
            m_LastGuidIndex = lastIndex;
            m_GuidInitialized = true;
        }

        /// <summary>
        /// Computes a 22-bit hash of the given string.
        /// </summary>
        private static uint GetHash22(string s)
        {
            uint hash = 0;

            for (int i = 0; i < s.Length; i++)
            {
                // (hash << 6) + (hash << 16) - hash equals hash * 65599, so each step is hash = c
                // + hash * 65599 mod 2^32.
                hash = unchecked((uint)(s[i] + (hash << 6) + (hash << 16) - hash));
            }
            // Keeps the top 22 bits of the 32-bit hash, giving a range of 0 to 4194303.
            return (hash >> 10);
        }

        /// <summary>
        /// Returns the next GUID, built from the product ID (shifted by 54 bits),
        /// the hash of the serial number (shifted by 44 bits) and the next GUID index.
        /// </summary>
        public static UInt64 GetNextGUID()
        {
            uint localIndex = m_LastGuidIndex;
            // The index is incremented before use, so after InitializeGuid(..., 7, ...) the first
            // GUID ends in 8 and LastGuidIndex reports 8.
            m_LastGuidIndex = ++localIndex;

            UInt64 upper = ((UInt64)m_ProductID) << 54;
            UInt64 hash = ((UInt64)GetHash22(m_SerialNumber)) << 44;
            // The three parts are combined with OR, and the index occupies the low bits. For
            // example, product ID 1 gives an upper part of 0x0040000000000000.
            return upper | hash | m_LastGuidIndex;
        }

        /// <summary>
        /// This function returns the next GUID in the form of a string instead of an Int64.
        /// </summary>
        public static string GetNextGuidStr()
        {
            UInt64 newGuid = RayUtils.GetNextGUID();
            // "X16" pads to 16 uppercase hex digits, e.g. 0x2A becomes "000000000000002A", which
            // ConvertGUID parses back.
            return newGuid.ToString("X16");
        }

        /// <summary>
        /// This function converts the input GUID into an Int64.
        /// </summary>
        public static UInt64 ConvertGUID(string guid)
        {
            // This is a special code for a new waypoint that does not have a GUID
            UInt64 longGuID; 
            if (!String.IsNullOrEmpty(guid))
            {
                // Spaces are stripped so that grouped hex digits still parse. HexNumber accepts no
                // "0x" prefix, and Parse throws on non-hex text or on more than 16 significant
                // digits.
                longGuID = UInt64.Parse(guid.Replace(" ", ""),
                                System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                // A null or empty input consumes a fresh GUID and advances LastGuidIndex.
                longGuID = RayUtils.GetNextGUID();
            }
            return longGuID;
        }

        /// <summary>
        /// WGS84 ellipsoid parameters.
        /// </summary>
        private static Ellipsoid WGS84 = new Ellipsoid {
            a = 6378137,
            b = 6356752.3142,
            e = 0 };

        /// <summary>
        /// Earth radius and latitude scale constants for the old chart format.
        /// </summary>
        private const int RR0F = 6_378_388;
        private const double KC = 1.006764293;
        private const double MC_PER_MM = 107.1689538533708;

        /// <summary>
        /// Earth radius and latitude scale constants for the new chart format.
        /// </summary>
        private const int RR0F_RightOne = 6_378_137;
        private const double KC_RightOne = 1.00336408983;
        /// <summary>
        /// Equals 2^31 = 2147483648 cycles per 180 degrees, so 90 degrees becomes 1073741824.
        /// </summary>
        private static double LON_CYCLES_180 = 2.0 * Math.Pow(2, 30);

        private static double SQRT_E2 = Math.Sqrt(6.3890560989306495);

        /**
         * Converts latitude/longitude coordinates to Cyvario's Mercator cycle coordinates.
         */

        public static void LatLonToMercatorCycles(double lat, double lon, out int latCycles, out int lonCycles){
            // Divides tan(latitude) by KC_RightOne, then applies ln(tan(pi/4 + phi/2)) scaled so
            // that pi maps to 2^31. Latitude 0 gives 0. The int cast truncates toward zero,
            // whereas lonCycles is rounded.
            double phiSph = Math.Atan(Math.Tan((lat / 180.0) * Math.PI) / KC_RightOne);
            latCycles = (int)((Math.Log(Math.Tan((phiSph + (Math.PI / 2)) / 2)) * Math.Pow(2, 31)) / Math.PI);


            lonCycles = (int)Math.Round((lon * LON_CYCLES_180 / 180));
        }


        public static int ConvertSphericalLatToMercatorLat(int Latitude)
        {
            int lat_cycles; //lat_m
            // Dividing an int by a double gives a double, so no fraction is lost. This variant
            // scales by KC, while the _RightOne variant uses KC_RightOne.
            double lat_deg = Latitude / RayTypes.OneDegreeInt;
            double phi = Math.Tan(lat_deg * Math.PI / 180);
            phi /= KC;
            double phiSphiricalLat = Math.Atan(phi);
            lat_cycles = (int)(Math.Log(Math.Tan((phiSphiricalLat + (Math.PI / 2)) / 2)) * Math.Pow(2, 31) / Math.PI);
            return lat_cycles;
        }

        public static int ConvertSphericalLatToMercatorLat_RightOne(int Latitude)
        {
            int lat_cycles; //lat_m
            double lat_deg = Latitude / RayTypes.OneDegreeInt;
            double phi = Math.Tan(lat_deg * Math.PI / 180);
            phi /= KC_RightOne;
            double phiSphiricalLat = Math.Atan(phi);
            lat_cycles = (int)(Math.Log(Math.Tan((phiSphiricalLat + (Math.PI / 2)) / 2)) * Math.Pow(2, 31) / Math.PI);
            return lat_cycles;
        }


        /// <summary>
        /// Using a guid, this function finds a RayObject object in the given list.
        /// </summary>
        public static T FindRayObjectByGuid<T>(UInt64 guid, List<T> robjList) where T : CRayObject
        {
            // Returns default(T) (null) when the list is null or has no match. With duplicate
            // GUIDs, the first match wins.
            T robj = default(T);
            if (robjList != null)
            {
                for (int i = 0; i < robjList.Count; ++i)
                {
                    if (robjList[i].RayGuid == guid)
                    {
                        robj = robjList[i];
                        break;
                    }
                }
            }
            return robj;
        }

        /// <summary>
        /// This function escapes the XML special characters of a string.
        /// </summary>
        public static string EscapeXmlString(string unescaped)
        {
            String escaped;
            // Null and empty strings are returned unchanged. SecurityElement.Escape replaces the
            // characters < > " ' and &.
            if (String.IsNullOrEmpty(unescaped))
            {
                escaped = unescaped;
            }
            else
            {
                escaped = System.Security.SecurityElement.Escape(unescaped);
            }
            return escaped;
        }

        /// <summary>
        /// This function unescapes an XML string.
        /// </summary>
        public static string UnescapeXmlString(string escaped)
        {
            //need to correctly replace XML escaped chars
            string unescapedString;
            if (!String.IsNullOrEmpty(escaped))
            {
                // Only these five named entities are replaced; numeric character references stay
                // as they are.
                String tempStr = escaped.Replace("&amp;", "&");
                tempStr = tempStr.Replace("&lt;", "<");
                tempStr = tempStr.Replace("&gt;", ">");
                tempStr = tempStr.Replace("&quot;", "\"");
                tempStr = tempStr.Replace("&apos;", "'");
                unescapedString = tempStr;
            }
            else
            {
                unescapedString = escaped;
            }

            return unescapedString;
        }

        /// <summary>
        /// Returns the default IPv4 address based on these criteria:
        /// A network adapter:
        /// 1. that is in the Up state
        /// 2. that has a default gateway address other than 0.0.0.0
        /// 3. that has at least one IPv4 unicast address bound
        /// The last matching non-loopback IPv4 address of that adapter is returned.
        /// </summary>  
        public static IPAddress GetDefaultIPv4Address()
        {
            // Stays null unless exactly one adapter passes the filter.
            IPAddress localIpAddress = null;
            
            // Query all network interfaces that are up and have an IPv4 gateway
            var adapters = NetworkInterface.GetAllNetworkInterfaces().Where( adapter => 
                                adapter.OperationalStatus == OperationalStatus.Up
                                && adapter.Supports( NetworkInterfaceComponent.IPv4 )
                                && adapter.GetIPProperties().UnicastAddresses.Count > 0
                                && adapter.GetIPProperties().GatewayAddresses.Count > 0
                                && adapter.GetIPProperties().GatewayAddresses[0].Address.ToString() != "0.0.0.0" );

            // there is usually exactly one after the above filtering
            if(adapters.Count() == 1)
            {                
                UnicastIPAddressInformationCollection addresses = adapters.First().GetIPProperties().UnicastAddresses;
                // The loop keeps overwriting the result, so the last matching address of the
                // adapter is returned.
                foreach (UnicastIPAddressInformation ipAddress in addresses)
                {
                    if ((ipAddress.Address.AddressFamily == AddressFamily.InterNetwork) &&
                       (ipAddress.Address.ToString() != "192.168.") &&
                       !IPAddress.IsLoopback(ipAddress.Address))
                    {
                        localIpAddress = ipAddress.Address;
                    }
                }
            }
            
            return localIpAddress;
        }

        public static String GetIconName(int Code)
        {
            // Returned when no entry has the given code.
            String iconFileName = "transparent.jpg";
            for (int i = 0; i < RayTypes.CyvarioIcons.Length; i++)
            {
                if (RayTypes.CyvarioIcons[i].Code == Code)
                {
                    iconFileName = RayTypes.CyvarioIcons[i].FileName;
                    break;
                }
            }
            return iconFileName;
        }

        public static RayConst.RayUnitType PlotterType
        {
            get { return plotterType; }
            set { plotterType = value; } 
        }
        
        public static Int32 GetIconCode(string name)
        {
            Int32 iconCode = 0;
            Int32 numIcons;
            // This relies on the declaration order of RayUnitType, so reordering that enum changes
            // which icon count applies.
            if (PlotterType > RayConst.RayUnitType.C140W)
            {
                numIcons = RayTypes.CyvarioIcons.Length;
            }
            else
            {
                numIcons = RayTypes.CyvarioIconCountC140W;
            }
            //REMOVE the & signs from the name
            name = name.Replace("&", "");
            // File names are compared exactly and case-sensitively. An unknown name returns 0,
            // which is also the code of the first icon.
            for (int i = 0; i < numIcons; i++)
            {
                if (RayTypes.CyvarioIcons[i].FileName == name)
                {
                    iconCode = RayTypes.CyvarioIcons[i].Code;
                    break;
                }
            }
            return iconCode;
        }

        /// <summary>
        /// This function converts a string into a double.
        /// </summary>
        public static double DoubleFromString(string doubleStr, double defaultValue)
        {
            double result;
            if (String.IsNullOrEmpty(doubleStr))
            {
                result = defaultValue;
            }
            else
            {
                double parsedDouble;
                bool canConvert;
                
                //try to parse it in the current culture
                canConvert = double.TryParse(doubleStr, System.Globalization.NumberStyles.Float, 
                    System.Globalization.CultureInfo.CurrentCulture, out parsedDouble);

                //if that fails, parse it with the other decimal separator
                if (!canConvert)
                {
                    // Example: under a culture that uses '.' as the separator, "3,5" fails with
                    // NumberStyles.Float, which disallows group separators, and then parses as 3.5
                    // with es-ES. If both attempts fail, Parse throws FormatException, and
                    // defaultValue applies only to null or empty input.
                    bool isDotSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".";
                    if (isDotSeparator)
                    {
                        parsedDouble = double.Parse(doubleStr, new System.Globalization.CultureInfo("es-ES"));
                    }
                    else
                    {
                        parsedDouble = double.Parse(doubleStr, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                result = parsedDouble;
            }
            return result;
        }

        /// <summary>
        /// This function converts a string into a double.
        /// </summary>
        public static double? DoubleFromString(string doubleStr)
        {
            double? result;
            if (String.IsNullOrEmpty(doubleStr))
            {
                // Null or empty input gives null rather than 0, and the 0 passed below is never
                // used because the string is non-empty.
                result = null;
            }
            else
            {
                result = DoubleFromString(doubleStr, 0);
            }
            return result;
        }

        ////////////////
        //  Converts MMB track/geo points to normal lat/lon.
        //  The track points are using a modified Mercator projection.
        ////////////////

        public static double TrackPointLatitude(int north)
        {
            // north / FSH_LAT_SCALE gives the Mercator N in the same units as the ellipsoid's a.
            // The iteration returns radians, which are then converted to degrees.
            return phi_iterate_merc(WGS84, north / FSH_LAT_SCALE) * PI_DEG / Math.PI;
        }
        public static double TrackPointLongitude(int east)
        {
            // int.MinValue maps to about -180.0000000838 degrees, just past -180.
            return east / FSH_LON_SCALE * PI_DEG;
        }

        private struct Ellipsoid
        {
            internal double a, b, e;
        }

        /**
         * Converts a Mercator north value to latitude in radians, starting from the given latitude.
         */
        private static double phi_rev_merc(Ellipsoid el, double N, double phi0)
        {
            double sin_phi0 = el.e * Math.Sin(phi0);
            // Inverse Mercator: phi = pi/2 - 2*atan(exp(-N/a) * ((1 - e*sin phi0)/(1 + e*sin
            // phi0))^(e/2)). For example, N = 0 with e = 0 gives pi/2 - 2*atan(1) = 0.
            double phi = Math.PI / 2 - 2 * Math.Atan(
                Math.Exp(-N / el.a)
                * Math.Pow((1 - sin_phi0) / (1 + sin_phi0),
                           el.e / 2));

            return phi;
        }
        
        private static double phi_iterate_merc(Ellipsoid el, double N){
            double phi = 0;
            double phi0 = Math.PI;
            // Starts from phi = 0 and stops once the change is at most IT_ACCURACY radians. After
            // MAX_IT passes the last estimate is returned even if it has not converged.
            for(int it = 0; it < MAX_IT; it++)
            {
                phi0 = phi;
                phi = phi_rev_merc(el, N, phi0);
                
                if(Math.Abs(phi - phi0) <= IT_ACCURACY)
                    break;
            }

            return phi;
        }
    }
}
