/*
 * Serializes a waypoint, route or group into a send-data payload, parses such a payload back into
 * one of those objects, and cuts the raw payload into frames of at most frameSize bytes. The
 * object constructor copies the object and appends its bytes. On the receiving path, the buffer
 * constructor is followed by GetRayObject, whose caller names the object type. Each parser copies
 * the payload, reads a fixed header of lengths and counts, and checks them with FitsIn. It then
 * slices out name bytes, comment bytes and 8-byte GUID lists in that order. Split prefixes each
 * chunk with a 12-byte header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TalvaTro
{
    public class CWM_SendDataRayObject : CWM_SendData
    {
        /// <summary>
        /// Fixed header sizes in bytes for each object type. In every payload the header is
        /// followed by the name bytes, the comment bytes, and then the GUIDs at 8 bytes each.
        /// </summary>
        private const int WaypointStructSize = 48;
        private const int RouteStructSize = 8;
        private const int GroupStructSize = 4;

        CRayObject m_robj;

        public CWM_SendDataRayObject(uint length) : base(length) { }

        /// <summary>
        /// The base capacity comes from rayObject.Size(). The object is copied through the copy
        /// constructor that matches its RayObjectType, and that copy's serialized bytes become the
        /// payload.
        /// </summary>
        public CWM_SendDataRayObject(CRayObject rayObject) : base(rayObject.Size())
        {
            switch (rayObject.RayObjectType)
            {
                case CRayObjectType.Waypoint:
                    m_robj = new CWaypoint(rayObject as CWaypoint);
                    break;
                case CRayObjectType.Route:
                    m_robj = new CRoute(rayObject as CRoute);
                    break;
                case CRayObjectType.Group:
                    m_robj = new CGroup(rayObject as CGroup);
                    break;
            }
            AddData(m_robj.Buffer(), m_robj.Size());
        }

        public CWM_SendDataRayObject(byte[] buffer, short length) : base(buffer, length) { }

        public byte[] Buffer()
        {
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
            byte[] buffer = base.Buffer();
            memoryStream.Write(buffer, 0, buffer.Length);
            return memoryStream.ToArray();
        }

        /// <summary>
        /// The type comes from the caller, not from the payload, and rayGUID is not read from the
        /// data but handed straight to the rebuilt object. The result is null for a type outside
        /// the three cases or when the parser rejects the payload.
        /// </summary>
        public CRayObject GetRayObject(ulong rayGUID, CRayObjectType rayObjectType)
        {
            CRayObject retVal = null;

            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    retVal = GetRayWaypoint(rayGUID);
                    break;
                case CRayObjectType.Route:
                    retVal = GetRayRoute(rayGUID);
                    break;
                case CRayObjectType.Group:
                    retVal = GetRayGroup(rayGUID);
                    break;
            }

            return retVal;
        }

        private CWaypoint GetRayWaypoint(ulong rayGUID)
        {
            CWaypoint retVal = null;

            int size = (int)GetDataLength();
            byte[] source = GetData();
            // Rejects a missing buffer, one shorter than the declared data length, or one too
            // short for the header. After this check, the copy of size bytes and the header read
            // stay inside the source array.
            if (source == null || size < WaypointStructSize || source.Length < size)
                return null;
            byte[] buffer;
            byte[] data = new byte[size];
            System.Buffer.BlockCopy(source, 0, data, 0, size);

            buffer = new byte[WaypointStructSize];
            System.Buffer.BlockCopy(data, 0, buffer, 0, WaypointStructSize);
            CWaypointStruct waypointStruct = new CWaypointStruct(buffer, (short)WaypointStructSize);

            // The long arithmetic keeps the sum from overflowing int. For example, with size 100,
            // NameLen 10, CommentLen 6, 2 routes and 1 group, the total is 48+10+6+24=88, which is
            // at most 100 and passes; with 5 groups the total is 112 and the method returns null.
            if ((long)waypointStruct.NumberOfRoutes < 0 || (long)waypointStruct.NumberOfGroups < 0 ||
                !FitsIn(size, WaypointStructSize, (long)waypointStruct.NameLen, (long)waypointStruct.CommentLen,
                        (long)waypointStruct.NumberOfRoutes + (long)waypointStruct.NumberOfGroups))
                return null;

            byte[] name = null;
            if (waypointStruct.NameLen > 0)
            {
                name = new byte[waypointStruct.NameLen];
                System.Buffer.BlockCopy(data, WaypointStructSize, name, 0, waypointStruct.NameLen);
            }

            byte[] comment = null;
            if (waypointStruct.CommentLen > 0)
            {
                comment = new byte[waypointStruct.CommentLen];
                System.Buffer.BlockCopy(data, WaypointStructSize + waypointStruct.NameLen, comment, 0, waypointStruct.CommentLen);
            }

            // One 8-byte scratch array is reused for every GUID read below.
            byte[] data64 = new byte[8];

            ulong[] routeGUIDS = null;
            if (waypointStruct.NumberOfRoutes > 0)
                routeGUIDS = new ulong[waypointStruct.NumberOfRoutes];

            for (int r = 0; r < waypointStruct.NumberOfRoutes; ++r)
            {
                // Route r starts at 48 + NameLen + CommentLen + 8r. With NameLen 10 and CommentLen
                // 6, route 1 is read from offset 72.
                System.Buffer.BlockCopy(data, WaypointStructSize + waypointStruct.NameLen + waypointStruct.CommentLen + (8 * r), data64, 0, 8);
                routeGUIDS[r] = BitConverter.ToUInt64(data64, 0);
            }

            ulong[] groupGUIDS = null;
            // The counts were checked as non-negative above, so this test behaves like the > 0
            // test used for routes.
            if (waypointStruct.NumberOfGroups != 0)
                groupGUIDS = new ulong[waypointStruct.NumberOfGroups];

            for (int r = 0; r < waypointStruct.NumberOfGroups; ++r)
            {
                // Group GUIDs follow all the route GUIDs. With NameLen 10, CommentLen 6 and 2
                // routes, group 0 is read from offset 48+16+16=80.
                System.Buffer.BlockCopy(data, WaypointStructSize + waypointStruct.NameLen + waypointStruct.CommentLen + (int)(waypointStruct.NumberOfRoutes * 8) + (8 * r), data64, 0, 8);
                groupGUIDS[r] = BitConverter.ToUInt64(data64, 0);
            }

            // The name, comment and GUID arrays are null rather than empty when their length or
            // count is zero, so the new waypoint receives nulls in those cases.
            retVal = new CWaypoint(rayGUID, waypointStruct.Lat, waypointStruct.Lon, waypointStruct.LatMC,
                                   waypointStruct.LonMC, waypointStruct.TD1, waypointStruct.TD2, waypointStruct.RepetionInterval,
                                   waypointStruct.Symbol, waypointStruct.Temp, waypointStruct.Depth, waypointStruct.Time,
                                   waypointStruct.Date, waypointStruct.StatusFlag, waypointStruct.NameLen, waypointStruct.CommentLen,
                                   waypointStruct.NumberOfRoutes, waypointStruct.NumberOfGroups, name, comment, routeGUIDS, groupGUIDS);

            return retVal;
        }

        /// <summary>
        /// Same layout as a waypoint but with an 8-byte header and one waypoint GUID list. Any
        /// bytes left after the GUIDs are kept as padding instead of being dropped.
        /// </summary>
        private CRoute GetRayRoute(ulong rayGUID)
        {
            CRoute retVal = null;

            int size = (int)GetDataLength();
            byte[] source = GetData();
            if (source == null || size < RouteStructSize || source.Length < size)
                return null;
            byte[] buffer;
            byte[] data = new byte[size];
            System.Buffer.BlockCopy(source, 0, data, 0, size);

            buffer = new byte[RouteStructSize];
            System.Buffer.BlockCopy(data, 0, buffer, 0, RouteStructSize);
            CRouteStruct routeStruct = new CRouteStruct(buffer, (short)RouteStructSize);

            if (!FitsIn(size, RouteStructSize, (long)routeStruct.NameLen, (long)routeStruct.CommentLen, (long)routeStruct.NumberOfWaypoints))
                return null;

            byte[] name = null;
            if (routeStruct.NameLen > 0)
            {
                name = new byte[routeStruct.NameLen];
                System.Buffer.BlockCopy(data, RouteStructSize, name, 0, routeStruct.NameLen);
            }

            byte[] comment = null;
            if (routeStruct.CommentLen > 0)
            {
                comment = new byte[routeStruct.CommentLen];
                System.Buffer.BlockCopy(data, RouteStructSize + routeStruct.NameLen, comment, 0, routeStruct.CommentLen);
            }

            byte[] data64 = new byte[8];
            ulong[] waypointGUIDS = null;
            if (routeStruct.NumberOfWaypoints > 0)
                waypointGUIDS = new ulong[routeStruct.NumberOfWaypoints];

            for (int r = 0; r < routeStruct.NumberOfWaypoints; ++r)
            {
                System.Buffer.BlockCopy(data, RouteStructSize + routeStruct.NameLen + routeStruct.CommentLen + (8 * r), data64, 0, 8);
                waypointGUIDS[r] = BitConverter.ToUInt64(data64, 0);
            }

            // FitsIn guarantees this is not negative. For example, with size 40, NameLen 4,
            // CommentLen 4 and 2 waypoints, the padding is 40-8-4-4-16=8 bytes, copied from offset
            // 32. An exact fit gives an empty array.
            int paddingSize = size - RouteStructSize - routeStruct.NameLen - routeStruct.CommentLen - (8 * routeStruct.NumberOfWaypoints);
            byte[] padding = new byte[paddingSize];
            System.Buffer.BlockCopy(data, size - paddingSize, padding, 0, paddingSize);

            retVal = new CRoute(rayGUID, (ushort)0, routeStruct.NameLen, routeStruct.CommentLen,
                                routeStruct.NumberOfWaypoints, routeStruct.StatusFlag, routeStruct.Color, name,
                                comment, waypointGUIDS, padding);

            return retVal;
        }

        /// <summary>
        /// Uses a 4-byte header followed by the name, comment and waypoint GUIDs. Trailing bytes
        /// beyond the GUIDs are not kept, unlike in the route parser.
        /// </summary>
        private CGroup GetRayGroup(ulong rayGUID)
        {
            CGroup retVal = null;

            int size = (int)GetDataLength();
            byte[] source = GetData();
            if (source == null || size < GroupStructSize || source.Length < size)
                return null;
            byte[] buffer;
            byte[] data = new byte[size];
            System.Buffer.BlockCopy(source, 0, data, 0, size);

            buffer = new byte[GroupStructSize];
            System.Buffer.BlockCopy(data, 0, buffer, 0, GroupStructSize);
            CGroupStruct groupStruct = new CGroupStruct(buffer, (short)GroupStructSize);

            if (!FitsIn(size, GroupStructSize, (long)groupStruct.NameLen, (long)groupStruct.CommentLen, (long)groupStruct.NumberOfWaypoints))
                return null;

            byte[] name = null;
            if (groupStruct.NameLen > 0)
            {
                name = new byte[groupStruct.NameLen];
                System.Buffer.BlockCopy(data, GroupStructSize, name, 0, groupStruct.NameLen);
            }

            byte[] comment = null;
            if (groupStruct.CommentLen > 0)
            {
                comment = new byte[groupStruct.CommentLen];
                System.Buffer.BlockCopy(data, GroupStructSize + groupStruct.NameLen, comment, 0, groupStruct.CommentLen);
            }

            byte[] data64 = new byte[8];
            ulong[] waypointGUIDS = null;
            if (groupStruct.NumberOfWaypoints > 0)
                waypointGUIDS = new ulong[groupStruct.NumberOfWaypoints];

            for (int r = 0; r < groupStruct.NumberOfWaypoints; ++r)
            {
                System.Buffer.BlockCopy(data, GroupStructSize + groupStruct.NameLen + groupStruct.CommentLen + (8 * r), data64, 0, 8);
                waypointGUIDS[r] = BitConverter.ToUInt64(data64, 0);
            }

            retVal = new CGroup(rayGUID, groupStruct.NameLen, groupStruct.CommentLen, groupStruct.NumberOfWaypoints, name, comment, waypointGUIDS);

            return retVal;
        }

        /// <summary>
        /// Negative lengths or counts fail first. The count is then capped at size/8, since no more
        /// GUIDs than that can fit. For example, with size 64, header 8, name 10 and comment 6, 5
        /// GUIDs give 8+10+6+40=64 and pass, while 6 GUIDs give 72 and fail.
        /// </summary>
        private static bool FitsIn(int size, int structSize, long nameLen, long commentLen, long guidCount)
        {
            if (nameLen < 0 || commentLen < 0 || guidCount < 0 || guidCount > size / 8)
                return false;
            return (long)structSize + nameLen + commentLen + (8 * guidCount) <= size;
        }

        /// <summary>
        /// Each frame carries the message id at offset 0, the sequence number at offset 4 and the
        /// chunk length at offset 8, each 4 bytes in BitConverter order. Up to frameSize-12 data
        /// bytes follow. Empty data yields an empty list.
        /// </summary>
        public List<byte[]> Split(int frameSize)
        {
            List<byte[]> frames = new List<byte[]>();

            byte[] data = GetData();

            uint dataLength = GetDataLength();
            // Read once, so every frame of this payload carries the same id and sequence number;
            // only the chunk length varies between frames.
            uint sequenceNumber = SequenceNumber;
            uint msgID = m_id;

            uint maxDataLength = (uint)(frameSize - 12); 
            uint startPos = 0;
            uint remaining = dataLength;
            while (remaining != 0)
            {
                // For example, with 1001 data bytes and frameSize 512, the chunks are 500, 500 and
                // 1 bytes, giving frames of 512, 512 and 13 bytes.
                uint currentLength = remaining < maxDataLength ? remaining : maxDataLength;
                byte[] frameData = new byte[currentLength + 12];
                System.Buffer.BlockCopy(BitConverter.GetBytes(msgID), 0, frameData, 0, 4);
                System.Buffer.BlockCopy(BitConverter.GetBytes(sequenceNumber), 0, frameData, 4, 4);
                System.Buffer.BlockCopy(BitConverter.GetBytes(currentLength), 0, frameData, 8, 4);
                System.Buffer.BlockCopy(data, (int)startPos, frameData, 12, (int)currentLength);
                frames.Add(frameData);
                startPos += currentLength;
                remaining -= currentLength;
            }

            return frames;
        }

        /// <summary>
        /// Adds the size of the object copied in the constructor on top of base.Size().
        /// </summary>
        public ulong Size()
        {
            return (ulong)base.Size() + m_robj.Size();
        }
    }
}
