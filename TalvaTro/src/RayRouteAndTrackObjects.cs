/*
 * Reads and writes binary route and track records. CRouteStruct and CRoute turn a route header
 * plus its name, comment, waypoint GUIDs and tail bytes into one byte buffer and back.
 * CTrackStruct, CSegmentStruct and CTrackPoint parse track headers, segment headers and fixed-size
 * points out of raw buffers. CFileTrack and CFileSegment wrap those parsed buffers. Their Segments
 * setters link segment objects to a track by matching each GUID in the track's SegmentList. All
 * multi-byte values use BitConverter, so they follow the machine's byte order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace TalvaTro
{
    /// <summary>
    /// Fixed 8-byte route header: bytes 0-1 current waypoint, 2 name length, 3 comment length, 4-5
    /// waypoint count, 6 status flag, 7 color.
    /// </summary>
    public class CRouteStruct
    {
        protected ushort m_currentWaypoint;
        protected byte m_nameLen;
        protected byte m_commentLen;
        protected ushort m_numberOfWaypoints;
        protected byte m_statusFlag;
        protected byte m_color;

        public CRouteStruct(ushort currentWaypoint, byte nameLen, byte commentLen, ushort numberOfWaypoints, byte statusFlag, byte color)
        {
            m_currentWaypoint = currentWaypoint;
            m_nameLen = nameLen;
            m_commentLen = commentLen;
            m_numberOfWaypoints = numberOfWaypoints;
            m_statusFlag = statusFlag;
            m_color = color;
        }

        /// <summary>
        /// The length argument is not read; the buffer must hold at least 8 bytes or BitConverter
        /// and the indexer throw.
        /// </summary>
        public CRouteStruct(byte[] buffer, short length)
        {
            m_currentWaypoint = BitConverter.ToUInt16(buffer, 0);
            m_nameLen = buffer[2];
            m_commentLen = buffer[3];
            m_numberOfWaypoints = BitConverter.ToUInt16(buffer, 4);
            m_statusFlag = buffer[6];
            m_color = buffer[7];
        }

        /// <summary>
        /// Writes the fields in the same order and at the same offsets that the parsing constructor
        /// reads them, so parsing the result gives back the same header. Each byte field is
        /// converted to a 2-byte value and only its first byte is written; with little-endian order
        /// that byte is the field itself, so the output is 8 bytes.
        /// </summary>
        public byte[] Buffer()
        {
            MemoryStream stream = new MemoryStream();

            stream.Write(BitConverter.GetBytes(m_currentWaypoint), 0, 2);
            stream.Write(BitConverter.GetBytes(m_nameLen), 0, 1);
            stream.Write(BitConverter.GetBytes(m_commentLen), 0, 1);
            stream.Write(BitConverter.GetBytes(m_numberOfWaypoints), 0, 2);
            stream.Write(BitConverter.GetBytes((short)m_statusFlag), 0, 1);
            stream.Write(BitConverter.GetBytes((short)m_color), 0, 1);

            return stream.ToArray();
        }

        public ushort CurrentWaypoint
        {
            get
            {
                return m_currentWaypoint;
            }
        }

        public byte StatusFlag
        {
            get
            {
                return m_statusFlag;
            }
        }

        public byte Color
        {
            get
            {
                return m_color;
            }
        }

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

        public ushort NumberOfWaypoints
        {
            get
            {
                return m_numberOfWaypoints;
            }

            set
            {
                m_numberOfWaypoints = value;
            }
        }

        /// <summary>
        /// Measures by serializing, so the result stays equal to the Buffer() length; with the
        /// current layout that is 8.
        /// </summary>
        public uint Size()
        {
            return (uint)Buffer().Length;
        }
    }

    /// <summary>
    /// Route record: the 8-byte header followed by the name bytes, the comment bytes, one 8-byte
    /// GUID per waypoint, and any trailing bytes kept as they are.
    /// </summary>
    public class CRoute : CRayObject
    {
        private CRouteStruct m_rte = null;
        private byte[] m_rteName = null;
        private byte[] m_rteComment = null;
        private ulong[] m_rteWaypointList = null;
        private byte[] m_rteTail = null;

        /// <summary>
        /// Each non-null array is copied, so later changes to the caller's arrays do not reach this
        /// route; null arguments leave the matching field null.
        /// </summary>
        public CRoute(ulong rayGuid, ushort currentWaypoint, byte nameLen, byte commentLen, ushort numberOfWaypoints, byte statusFlag, byte color, byte[] rteName, byte[] rteComment, ulong[] rteWaypointList, byte[] rteTail)
            : base(rayGuid, CRayObjectType.Route)
        {
            m_rte = new CRouteStruct(currentWaypoint, nameLen, commentLen, numberOfWaypoints, statusFlag, color);

            if (rteName != null)
            {
                m_rteName = new byte[rteName.Length];
                Array.Copy(rteName, m_rteName, rteName.Length);
            }
            if (rteComment != null)
            {
                m_rteComment = new byte[rteComment.Length];
                Array.Copy(rteComment, m_rteComment, rteComment.Length);
            }
            if (rteWaypointList != null)
            {
                m_rteWaypointList = new ulong[rteWaypointList.Length];
                Array.Copy(rteWaypointList, m_rteWaypointList, rteWaypointList.Length);
            }
            if (rteTail != null)
            {
                m_rteTail = new byte[rteTail.Length];
                rteTail.CopyTo(m_rteTail, 0);
            }
        }

        /// <summary>
        /// Copy constructor: it rebuilds the header from the source's properties, and the main
        /// constructor copies every array again, so the new route shares no arrays with the source.
        /// </summary>
        public CRoute(CRoute rte)
            : this(rte.RayGuid, rte.Rte.CurrentWaypoint, rte.Rte.NameLen, rte.Rte.CommentLen, rte.Rte.NumberOfWaypoints, rte.Rte.StatusFlag, rte.Rte.Color, rte.RteName, rte.RteComment, rte.RteWaypointList, rte.RteTail)
        {

        }

        /// <summary>
        /// How many bytes each part contributes comes from the header fields, not from the array
        /// lengths. Example: NameLen 5, CommentLen 0, NumberOfWaypoints 2 and a 3-byte tail give 8
        /// + 5 + 0 + 16 + 3 = 32 bytes. A null name, comment, waypoint list or tail is skipped
        /// entirely.
        /// </summary>
        public override byte[] Buffer()
        {
            MemoryStream stream = new MemoryStream();
            byte[] b = m_rte.Buffer();
            stream.Write(b, 0, b.Length);
            if (m_rteName != null)
                stream.Write(m_rteName, 0, m_rte.NameLen);
            if (m_rteComment != null)
                stream.Write(m_rteComment, 0, m_rte.CommentLen);
            if (m_rteWaypointList != null)
                for (int i = 0; i < m_rte.NumberOfWaypoints; i++)
                    stream.Write(BitConverter.GetBytes(m_rteWaypointList[i]), 0, 8);
            if (m_rteTail != null)
                stream.Write(m_rteTail, 0, m_rteTail.Length);
            return stream.ToArray();
        }

        public CRouteStruct Rte
        {
            get
            {
                return m_rte;
            }
        }


        public byte[] RteName
        {
            get
            {
                return m_rteName;
            }
        }

        public byte[] RteComment
        {
            get
            {
                return m_rteComment;
            }
        }

        public ulong[] RteWaypointList
        {
            get
            {
                return m_rteWaypointList;
            }
        }

        public byte[] RteTail
        {
            get
            {
                return m_rteTail;
            }
        }

        /// <summary>
        /// Computes the same total as Buffer() arithmetically instead of building the buffer. Like
        /// Buffer(), it takes the lengths from the header fields, so it matches when all arrays are
        /// present; for the example above it gives 32.
        /// </summary>
        public override uint Size()
        {
            return m_rte.Size() + m_rte.NameLen + m_rte.CommentLen + (uint)(m_rte.NumberOfWaypoints * sizeof(ulong)) + (uint)(m_rteTail != null ? m_rteTail.Length : 0);
        }
    }

    /// <summary>
    /// Parsed track header: summary values, a fixed 16-byte name and the GUIDs of the track's
    /// segments in order.
    /// </summary>
    public class CTrackStruct
    {
        public short TotalPoints
        {
            get
            {
                return m_totalCount;
            }
        }

        public byte Color
        {
            get
            {
                return m_color;
            }
        }

        public byte[] Name
        {
            get
            {
                return m_name;
            }
        }

        public byte SgmmentCount
        {
            get
            {
                return m_segmentCount;
            }
        }

        public ulong[] SegmentList
        {
            get
            {
                return m_segmentList;
            }
        }

        /// <summary>
        /// Keeps the name and segmentList arrays by reference, so later changes to them by the
        /// caller show through Name and SegmentList.
        /// </summary>
        public CTrackStruct(byte a, short lastSegmentCount, short totalCount, int distance, short block, int startNorth, int startEast, ushort startTemperature, int startDepth, int finishNorth, int finishEast, ushort finishTemperature, int finishDepth, byte color, byte[] name, byte b, byte segmentCount, ulong[] segmentList)
        {
            m_a = a;
            m_lastSegmentCount = lastSegmentCount;
            m_totalCount = totalCount;
            m_distance = distance;
            m_block = block;
            m_startNorth = startNorth;
            m_startEast = startEast;
            m_startTemperature = startTemperature;
            m_startDepth = startDepth;
            m_finishNorth = finishNorth;
            m_finishEast = finishEast;
            m_finishTemperature = finishTemperature;
            m_finishDepth = finishDepth;
            m_color = color;
            m_name = name;
            m_b = b;
            m_segmentCount = segmentCount;
            m_segmentList = segmentList;
        }

        /// <summary>
        /// Layout: 0 a, 1-2 last segment count, 3-4 total points, 5-8 distance, 9-10 block, 11-14
        /// start north, 15-18 start east, 19-20 start temperature, 21-24 start depth, 25-28 finish
        /// north, 29-32 finish east, 33-34 finish temperature, 35-38 finish depth, 39 color, 40-55
        /// name, 56 b, 57 segment count, then 8-byte GUIDs from offset 58. The length argument is
        /// not read; the loop is bounded by buffer.Length.
        /// </summary>
        public CTrackStruct(byte[] buffer, short length)
        {
            m_a = buffer[0];
            m_lastSegmentCount = BitConverter.ToInt16(buffer, 1);
            m_totalCount = BitConverter.ToInt16(buffer, 3);
            m_distance = BitConverter.ToInt32(buffer, 5);
            m_block = BitConverter.ToInt16(buffer, 9);
            m_startNorth = BitConverter.ToInt32(buffer, 11);
            m_startEast = BitConverter.ToInt32(buffer, 15);
            m_startTemperature = BitConverter.ToUInt16(buffer, 19);
            m_startDepth = BitConverter.ToInt32(buffer, 21);
            m_finishNorth = BitConverter.ToInt32(buffer, 25);
            m_finishEast = BitConverter.ToInt32(buffer, 29);
            m_finishTemperature = BitConverter.ToUInt16(buffer, 33);
            m_finishDepth = BitConverter.ToInt32(buffer, 35);
            m_color = buffer[39];
            m_name = new byte[16];
            Array.Copy(buffer, 40, m_name, 0, 16);
            m_b = buffer[56];
            m_segmentCount = buffer[57];
            m_segmentList = new ulong[m_segmentCount];

            // Reads GUIDs until segmentCount are stored or the buffer ends. Example: count 3 reads
            // offsets 58, 66 and 74. Entries with no bytes left for them stay zero.
            int t = 0;
            for (int i = 58; i < buffer.Length; i += 8)
            {
                m_segmentList[t++] = BitConverter.ToUInt64(buffer, i);
                if (t == m_segmentCount)
                    break;
            }
        }

        private byte m_a;
        private short m_lastSegmentCount;
        private short m_totalCount;
        private int m_distance;
        private short m_block;
        private int m_startNorth;
        private int m_startEast;
        private ushort m_startTemperature;
        private int m_startDepth;
        private int m_finishNorth;
        private int m_finishEast;
        private ushort m_finishTemperature;
        private int m_finishDepth;
        private byte m_color;
        private byte[] m_name;
        private byte m_b;
        private byte m_segmentCount;
        private ulong[] m_segmentList;
    }

    /// <summary>
    /// 14-byte track point: bytes 0-3 north, 4-7 east, 8-9 temperature, 10-11 depth. Bytes 12-13
    /// are not read, and m_a stays zero when parsing.
    /// </summary>
    public class CTrackPoint
    {
        /// <summary>
        /// Also serves as the stride between points in CSegmentStruct. Because the field is public
        /// and static, changing it alters both parsers.
        /// </summary>
        public static int TRKPT_LEN = 14;

        public CTrackPoint(int north, int east, ushort temperature, short depth, short a)
        {
            m_north = north;
            m_east = east;
            m_temperature = temperature;
            m_depth = depth;
            m_a = a;
        }

        /// <summary>
        /// Parses only a buffer of exactly TRKPT_LEN bytes; any other length leaves every field at
        /// zero. The values are copied into fields, so the buffer is not kept.
        /// </summary>
        public CTrackPoint(byte[] buffer)
        {
            if (buffer.Length == TRKPT_LEN)
            {
                m_north = BitConverter.ToInt32(buffer, 0);
                m_east = BitConverter.ToInt32(buffer, 4);
                m_temperature = BitConverter.ToUInt16(buffer, 8);
                m_depth = BitConverter.ToInt16(buffer, 10);
            }
        }

        public int North
        {
            get
            {
                return m_north;
            }
        }

        public int East
        {
            get
            {
                return m_east;
            }
        }

        public ushort Temperature
        {
            get
            {
                return m_temperature;
            }
        }

        /// <summary>
        /// Widens the stored 16-bit depth to int.
        /// </summary>
        public int Depth
        {
            get
            {
                return m_depth;
            }
        }

        private int m_north;
        private int m_east;
        private ushort m_temperature;
        private short m_depth;
        private short m_a;
    }

    /// <summary>
    /// Parsed segment: an 8-byte header (0-3 a, 4-5 point count, 6-7 b) followed by consecutive
    /// 14-byte track points.
    /// </summary>
    public class CSegmentStruct
    {
        public CSegmentStruct(byte[] buffer, short length)
        {
            m_a = BitConverter.ToInt32(buffer, 0);
            m_count = BitConverter.ToInt16(buffer, 4);
            m_b = BitConverter.ToInt16(buffer, 6);
            m_pointList = new CTrackPoint[m_count];
            byte[] tempBuffer = new byte[CTrackPoint.TRKPT_LEN];
            int count = 0;

            // Bounded by the length argument rather than buffer.Length, and stops after count
            // points. Example: count 2 and length 36 read points at offsets 8 and 22. tempBuffer
            // can be reused because each CTrackPoint copies its values out at once.
            for (int i = 8; i < length; i += CTrackPoint.TRKPT_LEN)
            {
                Array.Copy(buffer, i, tempBuffer, 0, CTrackPoint.TRKPT_LEN);
                m_pointList[count++] = new CTrackPoint(tempBuffer);
                if (count == m_count)
                    break;
            }
        }

        public short Count
        {
            get
            {
                return m_count;
            }
        }

        public CTrackPoint[] PointList
        {
            get
            {
                return m_pointList;
            }
        }

        private int m_a;
        private short m_count;
        private short m_b;
        private CTrackPoint[] m_pointList;
    }

    /// <summary>
    /// Segment object registered under a GUID. Buffer() returns null and Size() returns 0, so a
    /// segment does not serialize like a route.
    /// </summary>
    public class CSegment : CRayObject
    {
        public override byte[] Buffer()
        {
            return null;
        }

        public override uint Size()
        {
            return 0;
        }

        public CSegment(CSegmentStruct segment, ulong guid)
            : base(guid, CRayObjectType.Segment)
        {
            m_sgm = segment;
        }

        public CTrackPoint[] PointList
        {
            get
            {
                // Null when the segment was built without a parsed struct.
                return (m_sgm != null) ? m_sgm.PointList : null;
            }
        }

        public CSegmentStruct Sgm
        {
            get
            {
                return m_sgm;
            }
        }

        CSegmentStruct m_sgm;
    }

    /// <summary>
    /// Parses a raw segment buffer and wraps it in a CSegment that carries the same GUID.
    /// </summary>
    public class CFileSegment : CRayObject
    {
        public override byte[] Buffer()
        {
            return null;
        }

        public override uint Size()
        {
            return 0;
        }

        private CSegment m_sgm = null;
        public CFileSegment(ulong guid, byte[] buffer, short length)
            : base(guid, CRayObjectType.Segment)
        {
            m_sgm = new CSegment(new CSegmentStruct(buffer, length), guid);
        }

        public CSegment Sgm
        {
            get
            {
                return m_sgm;
            }
        }
    }

    /// <summary>
    /// Track object that joins a parsed header with its segment objects. Like CSegment, Buffer() is
    /// null and Size() is 0.
    /// </summary>
    public class CTrack : CRayObject
    {
        private CTrackStruct m_trk;
        private CSegment[] m_segments;

        public override byte[] Buffer()
        {
            return null;
        }

        public override uint Size()
        {
            return 0;
        }

        /// <summary>
        /// The segments array gets one null slot per GUID in the header; the slots fill only when
        /// Segments is set, or when CFileTrack.Segments fills them in place.
        /// </summary>
        public CTrack(CTrackStruct track, ulong guid)
            : base(guid, CRayObjectType.Track)
        {
            m_trk = track;

            if (m_trk != null)
                m_segments = new CSegment[m_trk.SgmmentCount];
        }

        public CTrackStruct Trk
        {
            get
            {
                return m_trk;
            }
        }

        public CSegment[] Segments
        {
            get
            {
                return m_segments;
            }

            // Builds a new array in SegmentList order. Each slot takes the first candidate whose
            // RayGuid equals that slot's GUID; a slot with no match stays null, and extra
            // candidates are ignored. Example: SegmentList [A, B] with value [B, A, C] gives [A,
            // B]. With no header or a null value, the array becomes null.
            set
            {

                if ((m_trk != null) && (value != null))
                {
                    m_segments = new CSegment[m_trk.SgmmentCount];

                    for (int i = 0; i < m_trk.SgmmentCount; i++)
                    {
                        for (int j = 0; j < value.Length; j++)
                        {
                            if (Trk.SegmentList[i].Equals(value[j].RayGuid))
                            {
                                m_segments[i] = value[j];
                                break;
                            }
                        }
                    }

                }
                else
                    m_segments = null;
            }

        }

        /// <summary>
        /// Cuts the fixed 16-byte name at its first zero byte. Example: "ABC" followed by zeros
        /// gives 3 bytes; a name with no zero byte gives all 16.
        /// </summary>
        public byte[] Name
        {
            get
            {
                int count = Trk.Name.Length;

                for (int i = 0; i < Trk.Name.Length; i++)
                {
                    if (Trk.Name[i] == 0)
                    {
                        count = i;
                        break;
                    }
                }

                byte[] bytes = new byte[count];
                Array.Copy(Trk.Name, 0, bytes, 0, count);

                return bytes;

            }
        }
    }

    /// <summary>
    /// Parses a raw track buffer into a CTrack that carries the same GUID.
    /// </summary>
    public class CFileTrack : CRayObject
    {
        public override byte[] Buffer()
        {
            return null;
        }

        public override uint Size()
        {
            return 0;
        }

        private CTrack m_trk = null;
        public CFileTrack(ulong guid, byte[] buffer, short length)
            : base(guid, CRayObjectType.Track)
        {
            m_trk = new CTrack(new CTrackStruct(buffer, length), guid);
        }

        public CTrack Trk
        {
            get
            {
                return m_trk;
            }
        }

        /// <summary>
        /// Unlike CTrack.Segments, this fills the existing slots of the inner track's array in
        /// place rather than replacing the array. Each CFileSegment is unwrapped to its CSegment,
        /// and matching is by GUID in SegmentList order, first match winning. A null value, or a
        /// null inner array, leaves the segments as they were.
        /// </summary>
        public CFileSegment[] Segments
        {
            set
            {

                if ((m_trk.Segments != null) && (value != null))
                {

                    for (int i = 0; i < m_trk.Trk.SgmmentCount; i++)
                    {
                        for (int j = 0; j < value.Length; j++)
                        {
                            if (m_trk.Trk.SegmentList[i].Equals(value[j].RayGuid))
                            {
                                m_trk.Segments[i] = value[j].Sgm;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
