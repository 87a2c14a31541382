/*
 * Models a waypoint as a binary record. CWaypointStruct is a 48-byte fixed header that it parses
 * from, and writes to, a byte array at fixed offsets. CWaypoint, a CRayObject tagged Waypoint,
 * pairs that header with a variable tail of name bytes, comment bytes, route ids and group ids.
 * The header's NameLen, CommentLen, NumberOfRoutes and NumberOfGroups decide how much of each tail
 * array CWaypoint.Buffer writes, and CWaypoint.Size computes the same length arithmetically, so
 * those counts must agree with the arrays. Integers go through BitConverter, so byte order follows
 * the host, which is little-endian on common platforms.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TalvaTro
{
    /// <summary>
    /// Carries the 64-bit id and object type shared by every serializable object; subclasses supply
    /// Size and Buffer, so callers can measure and emit an object without knowing its concrete
    /// type.
    /// </summary>
    public abstract class CRayObject
    {
        protected ulong             m_rayguid;
        protected CRayObjectType    m_rayobjecttype;
        
        /// <summary>
        /// Byte length of the serialized form; CWaypoint computes it without building the buffer.
        /// </summary>
        abstract public UInt32 Size();
        abstract public byte[] Buffer();

        /// <summary>
        /// Both values are set only here; the public properties below only read them.
        /// </summary>
        public CRayObject(ulong rayGuid, CRayObjectType rayObjectType)
        {
            m_rayguid = rayGuid;
            m_rayobjecttype = rayObjectType;
        }

        public ulong RayGuid
        {
            get
            { 
                return m_rayguid; 
            }
        }

        public CRayObjectType RayObjectType
        {
            get 
            { 
                return m_rayobjecttype; 
            }
        }
    }


    /// <summary>
    /// Fixed-size waypoint header, with parser and Buffer using the same layout: seven 4-byte
    /// fields fill 0-27, symbol is 28, temp 29-30, depth 31-34, time 35-38, date 39-40, the three
    /// single bytes 41-43 and the two counts 44-47. On a little-endian host, a 48-byte array parsed
    /// here and written back yields the same bytes.
    /// </summary>
    public class CWaypointStruct
    {
        protected Int32 m_lat;              // latitude is shifted < 1 as degree / 10.000.000
        protected Int32 m_lon;              // longitude is shifted < 1 as degree / 10.000.000
        protected Int32 m_latMC;            // latitude mercator is shifted < 1 as degree / 10.000.000 
        protected Int32 m_lonMC;            // longitude mercator is shifted < 1 as degree / 10.000.000 
        protected UInt32 m_td1;             // temperature (K) is shifted < 273.0 * 10000
        protected UInt32 m_td2;             // temperature (K) is shifted < 273.0 * 10000
        protected UInt32 m_repetionInterval;
        protected byte m_symbol;            // wpt symbol / in flag version 
        protected UInt16 m_temp;            // wpt color / in flag version
        protected UInt32 m_depth;           // depth is shifted < 10.000 * 10000
        protected UInt32 m_time;            // time (seconds from head)
        protected UInt16 m_date;            // date (EXCEL day from 1900)
        protected byte m_statusFlag;        // visible / hidden  status
        protected byte m_nameLen;           // UTF-8 length        
        protected byte m_commentLen;        // UTF-8 length
        protected UInt16 m_numberOfRoutes;  // max is 16
        protected UInt16 m_numberOfGroups;  // max is 69
      
        /// <summary>
        /// Stores the values as given; the limits noted on the counts are not checked here.
        /// </summary>
        public CWaypointStruct(Int32 lat, Int32 lon, Int32 latMC, Int32 lonMC, UInt32 td1, UInt32 td2, UInt32 repetionInterval, 
                               byte symbol, UInt16 temp, UInt32 depth, UInt32 time, UInt16 date, byte statusFlag,
                               byte nameLen, byte commentLen, UInt16 numberOfRoutes, UInt16 numberOfGroups)
        {
            m_lat = lat;
            m_lon = lon;
            m_latMC = latMC;
            m_lonMC = lonMC;
            m_td1 = td1;
            m_td2 = td2;
            m_repetionInterval = repetionInterval;
            m_symbol = symbol;
            m_temp = temp;
            m_depth = depth;
            m_time = time;
            m_date = date;
            m_statusFlag = statusFlag;
            m_nameLen = nameLen;
            m_commentLen = commentLen;
            m_numberOfRoutes = numberOfRoutes;
            m_numberOfGroups = numberOfGroups;
        }
        
        // construct from buffer
        public CWaypointStruct(byte[] buffer, Int16 length)
        {
            // Reads offsets 0 through 47 of buffer, so it needs at least 48 bytes, or a
            // BitConverter call throws. The (Int32) casts reinterpret the unsigned bits, so
            // 0xFFFFFFFF becomes -1 and negative coordinates survive the round trip.
            m_lat = (Int32)BitConverter.ToUInt32(buffer, 0);                    // -00-3F
            m_lon = (Int32)BitConverter.ToUInt32(buffer, 4);                    // -04-00
            m_latMC = (Int32)BitConverter.ToUInt32(buffer, 8);                  // -08-90
            m_lonMC = (Int32)BitConverter.ToUInt32(buffer, 12);                 // -0C-40
            m_td1 = BitConverter.ToUInt32(buffer, 16);                          // -10-81
            m_td2 = BitConverter.ToUInt32(buffer, 20);                          // -14-A3
            m_repetionInterval = BitConverter.ToUInt32(buffer, 24);             // -18-36
            // Single-byte fields are read directly, which puts every later multi-byte field at an
            // odd offset; BitConverter accepts unaligned offsets.
            m_symbol = buffer[28];                                              // -1C-08
            m_temp = BitConverter.ToUInt16(buffer, 29);                               // -1D-00-00
            m_depth = BitConverter.ToUInt32(buffer, 31);                        // -1F-6B
            m_time = BitConverter.ToUInt32(buffer, 35);                         // -23-8B
            m_date = BitConverter.ToUInt16(buffer, 39);                         // -27-C8
            m_statusFlag = buffer[41];                                          // -29-C0
            m_nameLen = buffer[42];                                             // -2A-01
            m_commentLen = buffer[43];                                          // -2B-00
            m_numberOfRoutes = BitConverter.ToUInt16(buffer, 44);               // -2C-01 - max is 16
            m_numberOfGroups = BitConverter.ToUInt16(buffer, 46);               // -2E-01 - max is 69
        }

        // struct to buffer
        public byte[] Buffer()
        {
            // Writes the fields in the order and widths the parser reads them, giving a 48-byte
            // array each time.
            MemoryStream memStr = new MemoryStream();

            memStr.Write(BitConverter.GetBytes(m_lat), 0, 4);               // -00-3F
            memStr.Write(BitConverter.GetBytes(m_lon), 0, 4);               // -04-00
            memStr.Write(BitConverter.GetBytes(m_latMC), 0, 4);             // -08-90
            memStr.Write(BitConverter.GetBytes(m_lonMC), 0, 4);             // -0C-40
            memStr.Write(BitConverter.GetBytes(m_td1), 0, 4);               // -10-81
            memStr.Write(BitConverter.GetBytes(m_td2), 0, 4);               // -14-A3
            memStr.Write(BitConverter.GetBytes(m_repetionInterval), 0, 4);  // -18
            // Widening to UInt16 and writing only the first byte emits the byte value on a
            // little-endian host, where the low byte comes first; the other single-byte fields are
            // written the same way.
            memStr.Write(BitConverter.GetBytes((UInt16)m_symbol), 0, 1);    // -1C-08
            memStr.Write(BitConverter.GetBytes(m_temp), 0, 2);              // -1D-00-00
            memStr.Write(BitConverter.GetBytes(m_depth), 0, 4);             // -1F-6B
            memStr.Write(BitConverter.GetBytes(m_time), 0, 4);              // -23-8B
            memStr.Write(BitConverter.GetBytes(m_date), 0, 2);              // -27-C8
            memStr.Write(BitConverter.GetBytes((UInt16)m_statusFlag), 0, 1);// -29-C0
            memStr.Write(BitConverter.GetBytes((UInt16)m_nameLen), 0, 1);   // -2A-01
            memStr.Write(BitConverter.GetBytes((UInt16)m_commentLen), 0, 1);// -2B-00
            memStr.Write(BitConverter.GetBytes(m_numberOfRoutes), 0, 2);    // -2C-01 - max is 16
            memStr.Write(BitConverter.GetBytes(m_numberOfGroups), 0, 2);    // -2E-01 - max is 69

            return memStr.ToArray();
        }

        public Int32 Lat
        {
            get
            {
                return m_lat;
            }
        }

        public Int32 Lon
        {
            get
            {
                return m_lon;
            }
        }

        public Int32 LatMC
        {
            get
            {
                return m_latMC;
            }
        }

        public Int32 LonMC
        {
            get
            {
                return m_lonMC;
            }
        }

        public UInt32 TD1
        {
            get
            {
                return m_td1;
            }
        }

        public UInt32 TD2
        {
            get
            {
                return m_td2;
            }
        }

        public UInt32 RepetionInterval
        {
            get
            {
                return m_repetionInterval;
            }
        }

        public byte Symbol
        {
            get
            {
                return m_symbol; 
            }
        }

        public UInt16 Temp
        {
            get
            {
                return m_temp; 
            }
        }

        public UInt32 Depth
        {
            get
            {
                return m_depth; 
            }
        }

        public UInt32 Time
        {
            get
            {
                return m_time; 
            }
        }

        public UInt16 Date
        {
            get
            {
                return m_date; 
            }
        }

        public byte StatusFlag
        {
            get
            {
                return m_statusFlag; 
            }
        }

        /// <summary>
        /// NameLen, CommentLen and the two counts are the only settable header fields; CWaypoint
        /// reads them to decide how much of each tail array to write.
        /// </summary>
        public byte NameLen
        {
            get
            {
                return m_nameLen; 
            }
            set
            {
                m_nameLen = value;
            }
        }

        public byte CommentLen
        {
            get
            {
                return m_commentLen; 
            }
            set
            {
                m_commentLen = value;
            }
        }

        public UInt16 NumberOfRoutes
        {
            get
            {
                return m_numberOfRoutes; 
            }
            set
            {
                m_numberOfRoutes = value;
            }
        }

        public UInt16 NumberOfGroups
        {
            get
            {
                return m_numberOfGroups; 
            }
            set
            {
                m_numberOfGroups = value;
            }
        }

        /// <summary>
        /// Builds the whole header buffer just to measure it, so it returns 48 each time.
        /// </summary>
        public UInt32 Size()
        {
            return (UInt32)Buffer().Length;
        }
    }


    /// <summary>
    /// Waypoint record: a header plus its own copies of the tail arrays; Buffer skips any tail
    /// array left null.
    /// </summary>
    public class CWaypoint : CRayObject
    {
        // waypoint
        private CWaypointStruct m_wpt;

        // waypoint name (length is in m_wp)
        private byte[] m_wptName;

        // waypoint comment (UTF - 8) (length is in m_wp)
        private byte[] m_wptComment;

        // waypoint route list (max is 16)
        private UInt64[] m_wptRouteList;

        // waypoint group list (max size is 69, but realy allocated min 46) 
        private UInt64[] m_wptGroupList;

        public CWaypoint(UInt64 rayGuid, Int32 lat, Int32 lon, Int32 latMC, Int32 lonMC, UInt32 td1, UInt32 td2, UInt32 repetionInterval,
                         byte symbol, UInt16 temp, UInt32 depth, UInt32 time, UInt16 date, byte statusFlag,
                         byte nameLen, byte commentLen, UInt16 numberOfRoutes, UInt16 numberOfGroups,
                         byte[] wptName, byte[] wptComment, UInt64[] wptRouteList, UInt64[] wptGroupList):
                         base(rayGuid, CRayObjectType.Waypoint)
        {
            // The counts go into the header unchanged and are not compared with the lengths of the
            // arrays that follow.
            m_wpt = new CWaypointStruct(lat, lon, latMC, lonMC, td1, td2, repetionInterval,
                                        symbol, temp, depth, time, date, statusFlag,
                                        nameLen, commentLen, numberOfRoutes, numberOfGroups);
            // Each non-null array is copied into a new one, so later changes to the caller's array
            // do not reach this waypoint; a null argument leaves the field null.
            if (wptName != null)
            {
                m_wptName = new byte[wptName.Length];
                wptName.CopyTo(m_wptName, 0);
            }    
            if (wptComment != null)
            {
                m_wptComment = new byte[wptComment.Length];
                wptComment.CopyTo(m_wptComment, 0);
            }            
            if (wptRouteList != null)
            {
                m_wptRouteList = new UInt64[wptRouteList.Length];
                wptRouteList.CopyTo(m_wptRouteList, 0);
            }           
            if (wptGroupList != null)
            {
                m_wptGroupList = new UInt64[wptGroupList.Length];
                wptGroupList.CopyTo(m_wptGroupList, 0);
            }        
        }

        /// <summary>
        /// Deep copy: the source's properties return its own header and arrays, and the main
        /// constructor builds a new header and new arrays from them, so the two waypoints share no
        /// mutable state.
        /// </summary>
        public CWaypoint(CWaypoint wpt)
            : this(wpt.RayGuid, wpt.Wpt.Lat, wpt.Wpt.Lon, wpt.Wpt.LatMC, wpt.Wpt.LonMC, wpt.Wpt.TD1, wpt.Wpt.TD2, wpt.Wpt.RepetionInterval,
                   wpt.Wpt.Symbol, wpt.Wpt.Temp, wpt.Wpt.Depth, wpt.Wpt.Time, wpt.Wpt.Date, wpt.Wpt.StatusFlag,
                   wpt.Wpt.NameLen, wpt.Wpt.CommentLen, wpt.Wpt.NumberOfRoutes, wpt.Wpt.NumberOfGroups,
                   wpt.WptName, wpt.WptComment, wpt.WptRouteList, wpt.WptGroupList)
        {
        }

        public override byte[] Buffer()
        {
            MemoryStream memStr = new MemoryStream();

            // Layout is the 48-byte header, then NameLen name bytes, CommentLen comment bytes,
            // then NumberOfRoutes route ids and NumberOfGroups group ids at 8 bytes each, with
            // nothing between the sections.
            byte[] buffer = m_wpt.Buffer();

            memStr.Write(buffer, 0, buffer.Length);

            if (m_wptName != null)
            {
                // Writes exactly NameLen bytes: extra bytes in the array are dropped, and a count
                // larger than the array makes MemoryStream.Write throw ArgumentException.
                memStr.Write(m_wptName, 0, m_wpt.NameLen);
            }

            if (m_wptComment != null)
            {
                memStr.Write(m_wptComment, 0, m_wpt.CommentLen);
            }

            if (m_wptRouteList != null)
            {
                // The loop runs to NumberOfRoutes, not to the array length: a shorter array throws
                // IndexOutOfRangeException, and a longer one has its extra elements ignored. Each
                // id is 8 bytes in host byte order.
                for (int i = 0; i < m_wpt.NumberOfRoutes; ++i)
                {
                    memStr.Write(BitConverter.GetBytes(m_wptRouteList[i]), 0, 8);
                }
            }

            // Follows the same rule as routes, driven by NumberOfGroups, which the WptGroupList
            // setter keeps equal to the array length.
            if (m_wptGroupList != null)
            {
                for (int i = 0; i < m_wpt.NumberOfGroups; ++i)
                {
                    memStr.Write(BitConverter.GetBytes(m_wptGroupList[i]), 0, 8);
                }
            }

            buffer = memStr.ToArray();

            return buffer;
        }


        /// <summary>
        /// Returns the live header, so setting its counts through this reference changes what
        /// Buffer and Size produce.
        /// </summary>
        public CWaypointStruct Wpt
        {
            get
            {
                return m_wpt;
            }
        }

        /// <summary>
        /// Returns the internal array itself, so writing into it alters the stored name.
        /// </summary>
        public byte[] WptName
        {
            get
            {
                return m_wptName;
            }
        }

        public byte[] WptComment
        {
            get
            {
                return m_wptComment;
            }
        }

        public UInt64[] WptRouteList
        {
            get
            {
                return m_wptRouteList;
            }
        }

        public UInt64[] WptGroupList
        {
            get
            {
                return m_wptGroupList;
            }
            // Replaces the group list with a copy and sets NumberOfGroups to its length, so Buffer
            // writes every element; null clears both. The cast keeps only the low 16 bits, so an
            // array of 65,536 elements would record 0.
            set
            { 
                if (value == null)
                {
                    m_wptGroupList = null;
                    m_wpt.NumberOfGroups = 0;
                }
                else
                {
                    m_wptGroupList = new UInt64[value.Length];
                    value.CopyTo(m_wptGroupList, 0);
                    m_wpt.NumberOfGroups = (UInt16)value.Length;
                }
            }
        }

        /// <summary>
        /// Equals Buffer().Length only when each tail array is non-null and at least as long as its
        /// count, since it adds the counts without looking at the arrays. Example: a 5-byte name,
        /// no comment, 1 route and 2 groups give 48 + 5 + 0 + 8 + 16 = 77.
        /// </summary>
        public override UInt32 Size()
        {
            return m_wpt.Size() + m_wpt.NameLen + m_wpt.CommentLen + (UInt32)(m_wpt.NumberOfRoutes * Marshal.SizeOf(typeof(UInt64))) + (UInt32)(m_wpt.NumberOfGroups * Marshal.SizeOf(typeof(UInt64)));
        }
    }
}
