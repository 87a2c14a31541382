/*
 * Builds the objects, raw records and temporary archive files that the tests read. Waypoint, Group
 * and Route create objects from test values. File converts a waypoint into its file form. Track
 * and Record lay out raw record bytes behind a header built by CFileRayObjectHeader. Write puts
 * the fixed Header first, joins the records in the order given, and ends the file with 64 bytes of
 * 0xFF, so each test decides which records a reader meets and in what order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TalvaTro;

namespace Tests
{
    /// <summary>Builds the Cyvario objects and Archive.FSH files that the tests read.</summary>
    static class Archive
    {
        /// <summary>
        /// Write turns each char into one byte with a plain cast, so every char here must stay
        /// below 256 for the bytes to come out as written.
        /// </summary>
        public const string Header = "RL90 FLASH FILE\0\u0010\0\0\0\0\0\u0001\0\u0001\0\u0001\0RAYFLOB1\u0001\0\u0001\0\u00fc\u00ff";

        /// <summary>
        /// Latitude and longitude are scaled by 1e7 and truncated to int, so 50.5 becomes
        /// 505000000. Name and comment lengths are stored as bytes, so both strings must stay
        /// within 255 ASCII characters.
        /// </summary>
        public static CWaypoint Waypoint(ulong guid, string name, double lat, double lon, string comment = "", uint depth = 0, ulong[] groups = null)
        {
            byte[] n = Encoding.ASCII.GetBytes(name), c = Encoding.ASCII.GetBytes(comment);
            return new CWaypoint(guid, (int)(lat * 1e7), (int)(lon * 1e7), 0, 0, 0, 0, 0, 3, 0, depth, 3600, 19000, 0,
                (byte)n.Length, (byte)c.Length, 0, (ushort)(groups == null ? 0 : groups.Length), n, c, null, groups);
        }

        public static CFileWaypoint File(CWaypoint w)
        {
            // Position, symbol, temperature, depth, time, date, name and comment are copied from
            // the waypoint. The group count is passed as 0, so group links don't reach the file
            // form.
            return new CFileWaypoint(w.RayGuid, w.Wpt.Lat, w.Wpt.Lon, 0, 0, 0, 0, 0, w.Wpt.Symbol, w.Wpt.Temp, w.Wpt.Depth, w.Wpt.Time, w.Wpt.Date, 0,
                w.Wpt.NameLen, w.Wpt.CommentLen, 0, 0, w.WptName, w.WptComment);
        }

        public static CGroup Group(ulong guid, string name, params CWaypoint[] members)
        {
            // Only member guids are stored, in the order given, and duplicates are kept:
            // FrameTests passes the same waypoint twice.
            return new CGroup(guid, (byte)name.Length, 0, (ushort)members.Length, Encoding.ASCII.GetBytes(name), null, members.Select(m => m.RayGuid).ToArray());
        }

        public static CFileRoute Route(ulong guid, string name, byte color, params CWaypoint[] wpts)
        {
            // The trailing zero-filled array grows by 10 bytes per waypoint on a base of 46, so
            // one waypoint gives 56 bytes and two give 66.
            CRoute rte = new CRoute(guid, 0, (byte)name.Length, 0, (ushort)wpts.Length, 0, color, Encoding.ASCII.GetBytes(name), null,
                wpts.Select(w => w.RayGuid).ToArray(), new byte[46 + 10 * wpts.Length]);
            // The file route carries the route plus a full file copy of each waypoint in route
            // order, so a reader can name route points that have no waypoint record of their own.
            return new CFileRoute(guid, rte, (uint)wpts.Length, wpts.Select(File).ToArray());
        }

        /// <summary>A track record with one segment, and the segment record with its points (north, east, temperature, depth).</summary>
        public static byte[][] Track(ulong guid, ulong segmentGuid, string name, params int[][] points)
        {
            // In this 66-byte track record the point count is a short at offset 3, the name starts
            // at offset 40, and the segment guid sits at offset 58, so a name fits in front of the
            // guid only up to 18 bytes.
            byte[] trk = new byte[66];
            BitConverter.GetBytes((short)points.Length).CopyTo(trk, 3);
            trk[39] = 2;
            Encoding.ASCII.GetBytes(name).CopyTo(trk, 40);
            trk[57] = 1;
            BitConverter.GetBytes(segmentGuid).CopyTo(trk, 58);
            // The segment has 4 zero bytes, the point count as a short, 2 zero bytes, then 14
            // bytes per point. Two points therefore give 8 + 28 = 36 bytes.
            MemoryStream sgm = new MemoryStream();
            sgm.Write(new byte[4], 0, 4);
            sgm.Write(BitConverter.GetBytes((short)points.Length), 0, 2);
            sgm.Write(new byte[2], 0, 2);
            foreach (int[] p in points)
            {
                sgm.Write(BitConverter.GetBytes(p[0]), 0, 4);
                sgm.Write(BitConverter.GetBytes(p[1]), 0, 4);
                sgm.Write(BitConverter.GetBytes((ushort)p[2]), 0, 2);
                sgm.Write(BitConverter.GetBytes((short)p[3]), 0, 2);
                sgm.Write(new byte[2], 0, 2);
            }
            // The segment record follows its track and is stored under the segment guid that the
            // track record points to.
            return new[] { Record(guid, CFileRayObjectType.Track, trk), Record(segmentGuid, CFileRayObjectType.Segment, sgm.ToArray()) };
        }

        public static byte[] Record(ulong guid, CFileRayObjectType type, byte[] data)
        {
            // The header holds the data length as a ushort, so data must stay under 65536 bytes.
            byte[] header = new CFileRayObjectHeader((ushort)data.Length, guid, (uint)type).Buffer();
            // Odd-length data gets one zero byte so the next record starts on an even offset. For
            // example, 5 data bytes become 6.
            return header.Concat(data).Concat(new byte[data.Length % 2]).ToArray();
        }

        /// <summary>Writes an archive of the given records, the way ReadFSHFile reads them, ended by blank headers.</summary>
        public static string Write(params byte[][] records)
        {
            string path = Path.GetTempFileName();
            byte[] header = Header.Select(ch => (byte)ch).ToArray();
            // The 64 trailing 0xFF bytes stand where further record headers would be, giving the
            // reader blank headers to stop at.
            System.IO.File.WriteAllBytes(path, header.Concat(records.SelectMany(r => r)).Concat(Enumerable.Repeat((byte)0xFF, 64)).ToArray());
            return path;
        }
    }
}
