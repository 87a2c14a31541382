/*
 * Runs the archive reader, the archive writer and the GPX conversions against files built by
 * Archive. SampleArchive holds two waypoints, a group of one, a route of two and a one-segment
 * track. The tests read it back directly, convert it to GPX, and convert GPX back into an archive.
 * Other tests build archives with damaged, oversized, truncated or blank records to check where
 * reading resumes and where it stops. ConvertFshToGpx reports through a static progress handler,
 * and the FSH collection runs its tests one at a time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CyvarioToGPX;
using FSHToGPX;
using TalvaTro;
using Xunit;

namespace Tests
{
    [Collection("FSH")]
    public class FshTests
    {
        /// <summary>
        /// ALONE carries a comment and depth 1234. MEMBER is the only group member. ONROUTE appears
        /// on the route but never gets a waypoint record of its own.
        /// </summary>
        static readonly CWaypoint Alone = Archive.Waypoint(0x11, "ALONE", 50.5, -1.25, "first", 1234);
        static readonly CWaypoint Member = Archive.Waypoint(0x12, "MEMBER", 50.75, -1.5);
        static readonly CWaypoint OnRoute = Archive.Waypoint(0x13, "ONROUTE", 51, -2);

        static string SampleArchive()
        {
            // The route record holds ALONE and ONROUTE. Its file copies are the only place
            // ONROUTE's name is stored. Track adds two more records, the track and its segment,
            // each with two points.
            return Archive.Write(new byte[][] {
                Archive.Record(Alone.RayGuid, CFileRayObjectType.Waypoint, Archive.File(Alone).Buffer()),
                Archive.Record(Member.RayGuid, CFileRayObjectType.Waypoint, Archive.File(Member).Buffer()),
                Archive.Record(0x21, CFileRayObjectType.Group, new CFileGroup(0x21, Archive.Group(0x21, "GROUP", Member), new[] { Archive.File(Member) }).Buffer()),
                Archive.Record(0x31, CFileRayObjectType.Route, Archive.Route(0x31, "ROUTE", 3, Alone, OnRoute).Buffer()) }
                .Concat(Archive.Track(0x41, 0x42, "TRACK", new[] { 600000000, 100000000, 28800, 550 }, new[] { 600100000, 100100000, 28800, 560 })).ToArray());
        }

        [Fact]
        public void ConvertFshToGpxWritesWaypointsRoutesAndTracks()
        {
            string fsh = SampleArchive(), gpx = Path.GetTempFileName();
            var progress = new List<double>();
            // Progress is stored as done / total, so a finished run adds 1.0. The handler is
            // static, which is why the finally block clears it even when the conversion throws.
            FSHToGPXClass.OnConvertorProgressEvent = (total, done) => progress.Add(done / total);
            try { Assert.True(FSHToGPXClass.ConvertFshToGpx(fsh, gpx)); }
            finally { FSHToGPXClass.OnConvertorProgressEvent = null; }

            XElement root = XDocument.Load(gpx).Root;
            XNamespace ns = "http://www.topografix.com/GPX/1/1";
            Assert.Equal("gpx", root.Name.LocalName);
            XElement wpt = root.Elements(ns + "wpt").First(w => (string)w.Element(ns + "name") == "ALONE");
            // The stored 505000000 is divided back by 1e7.
            Assert.Equal("50.5", (string)wpt.Attribute("lat"));
            Assert.Equal("first", (string)wpt.Element(ns + "cmt"));
            // Depth 1234 is written divided by 100.
            Assert.Equal("12.34", (string)wpt.Element(ns + "extensions").Element(ns + "depth"));
            // Last is used because MEMBER may appear more than once. The test expects the group
            // name and the group guid in hex on the member.
            XElement member = root.Elements(ns + "wpt").Last(w => (string)w.Element(ns + "name") == "MEMBER");
            // The timestamp comes from the fixed time and date fields that Archive.Waypoint writes
            // into every waypoint.
            Assert.Equal("2022-01-08T01:00:00", (string)wpt.Element(ns + "time"));
            // The symbol Archive.Waypoint sets is written as an image file name.
            Assert.Equal("s1_2.png", (string)wpt.Element(ns + "sym"));
            // The guid is written in hex without leading zeros, so 0x11 becomes "11".
            Assert.Equal("11", (string)wpt.Element(ns + "extensions").Element(ns + "guid"));
            Assert.Equal("GROUP", (string)member.Element(ns + "extensions").Element(ns + "wpt_group"));
            Assert.Equal("21", (string)member.Element(ns + "extensions").Element(ns + "ray_grp"));
            XElement rte = root.Element(ns + "rte");
            Assert.Equal("ROUTE", (string)rte.Element(ns + "name"));
            // Route colour 3 comes out as "blue".
            Assert.Equal("blue", (string)rte.Element(ns + "extensions").Element(ns + "type"));
            // Route points follow route order, and ONROUTE's name comes from the route's own copy.
            Assert.Equal(new[] { "ALONE", "ONROUTE" }, rte.Elements(ns + "rtept").Select(p => (string)p.Element(ns + "name")));
            XElement trk = root.Element(ns + "trk");
            Assert.Equal("TRACK", (string)trk.Element(ns + "name"));
            Assert.Equal(2, trk.Element(ns + "trkseg").Elements(ns + "trkpt").Count());
            // At least one report must show done equal to total.
            Assert.Contains(1.0, progress);
        }
        [Fact]
        public void GpxWriterWritesDocumentFileAndStream()
        {
            var routes = new List<CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CRoute>> {
                new CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CRoute>(Archive.Route(0x31, "ROUTE", 0, Alone).Rte, new List<CWaypoint> { Alone }) };
            var writer = new GpxWriter(new List<CWaypoint> { Alone }, routes, new List<CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CGroup>>(), null);
            XDocument doc = writer.ToXDocument();
            // ALONE is both a waypoint and a route point, so its guid element appears twice.
            Assert.Equal(2, doc.Descendants().Count(e => e.Name.LocalName == "guid" && e.Value == "11"));
            string file = Path.GetTempFileName();
            Assert.True(writer.ToFile(file));
            // ToFile and ToStream must produce the same document as ToXDocument.
            Assert.Equal(doc.ToString(), XDocument.Load(file).ToString());
            Assert.Equal(doc.ToString(), XDocument.Load(writer.ToStream()).ToString());
            // A writer with no lists at all produces no document.
            Assert.Null(new GpxWriter(null, null, null, null).ToXDocument());
        }

        [Fact]
        public void ConvertFshToGpxRejectsMissingPathsAndOtherFiles()
        {
            string gpx = Path.GetTempFileName(), other = Path.GetTempFileName();
            // The file exists but does not start with the archive header.
            File.WriteAllText(other, "not an archive at all, just some text that is long enough");
            // An empty path, a null output path, a missing file and a non-archive file each return
            // false rather than throwing.
            Assert.False(FSHToGPXClass.ConvertFshToGpx("", gpx));
            Assert.False(FSHToGPXClass.ConvertFshToGpx(SampleArchive(), null));
            Assert.False(FSHToGPXClass.ConvertFshToGpx(other + ".missing", gpx));
            Assert.False(FSHToGPXClass.ConvertFshToGpx(other, gpx));
        }

        [Fact]
        public void ReadFshFileReadsObjectsAndTracksWithTheirSegments()
        {
            string fsh = SampleArchive();
            // This overload doesn't return tracks. Waypoints come back in file order, and the
            // route comes with file copies of its waypoints.
            FSHToGPXClass.ReadFSHFile(fsh, out List<CFileWaypoint> wpts, out List<CFileRoute> rtes, out List<CFileGroup> grps);
            Assert.Equal(new ulong[] { 0x11, 0x12 }, wpts.Select(w => w.RayGuid));
            Assert.Equal("first", RayUtils.Iso88591ByteArrayToString(wpts[0].WptComment));
            // RteWaypointList holds only guids, so ONROUTE's name has to come from the route's
            // copies.
            Assert.Equal(new ulong[] { 0x11, 0x13 }, rtes.Single().Rte.RteWaypointList);
            Assert.Equal("ONROUTE", RayUtils.Iso88591ByteArrayToString(rtes.Single().RteWaypointList[1].WptName));
            Assert.Equal(0x12ul, grps.Single().GrpWaypointList.Single().RayGuid);

            // This overload also returns tracks, each joined to the segment record whose guid the
            // track record names.
            FSHToGPXClass.ReadFSHFile(fsh, out wpts, out rtes, out grps, out List<CFileTrack> trks);
            CTrack trk = trks.Single().Trk;
            Assert.Equal(0x42ul, trk.Segments.Single().RayGuid);
            Assert.Equal(new[] { 600000000, 600100000 }, trk.Segments[0].PointList.Select(p => p.North));
            // Reading tracks must not change the waypoint result.
            Assert.Equal(2, wpts.Count);
        }

        [Fact]
        public void WriteFshStartsANewBlockForAnObjectThatDoesNotFit()
        {
            string fsh = Path.GetTempFileName();
            // 1200 waypoints with 24-character comments are more than one block holds.
            var wpts = Enumerable.Range(1, 1200).Select(i => Archive.Waypoint((ulong)i, "W" + i, 50, 1, new string('c', 24))).ToList();
            FSHToGPXClass.WriteFSH(fsh, wpts, null, null);
            byte[] bytes = File.ReadAllBytes(fsh);
            // The test expects 16 bytes before the blocks, then 16 blocks of 65536 bytes each,
            // then 12 more bytes.
            Assert.Equal(16 + 16 * 65536 + 12, bytes.Length);
            // The second block starts with the same marker that Header carries, right after the
            // first 65536 bytes.
            Assert.Equal("RAYFLOB1", System.Text.Encoding.ASCII.GetString(bytes, 16 + 65536, 8));
            // Exactly eight 0xFF bytes close the first block. The next waypoint went whole into
            // the second block instead of being split.
            Assert.Equal(8, bytes.Take(16 + 65536).Reverse().TakeWhile(b => b == 0xFF).Count()); // the pad before the marker is shorter than a header
            FSHToGPXClass.ReadFSHFile(fsh, out List<CFileWaypoint> read, out List<CFileRoute> rtes, out List<CFileGroup> grps);
            // All 1200 come back in their original order across the block boundary.
            Assert.Equal(wpts.Select(w => w.RayGuid), read.Select(w => w.RayGuid));
        }

        [Fact]
        public void ReadFshFileStepsPastWhatItCannotReadAndEndsAtATruncatedEnd()
        {
            // The reader must still take this record as a waypoint rather than as the end of the
            // data.
            CWaypoint edge = Archive.Waypoint(0x14, "EDGE", 50.0039679, -1.25); // its record starts with FF FF, like a blank header
            string fsh = Archive.Write(Archive.Record(edge.RayGuid, CFileRayObjectType.Waypoint, Archive.File(edge).Buffer()),
                Archive.Record(Alone.RayGuid, CFileRayObjectType.Waypoint, Archive.File(Alone).Buffer()),
                Archive.Record(0x15, CFileRayObjectType.Waypoint, new byte[40000]), // longer than the read buffer
                Archive.Record(Member.RayGuid, CFileRayObjectType.Waypoint, Archive.File(Member).Buffer()),
                Archive.Record(0x21, CFileRayObjectType.Group, new byte[] { 0, 0, 100, 0, 0 }), // odd length, fails to parse
                Archive.Record(OnRoute.RayGuid, CFileRayObjectType.Waypoint, Archive.File(OnRoute).Buffer()));
            byte[] bytes = File.ReadAllBytes(fsh);
            // Cutting off the last 64 bytes removes every blank header Write added.
            File.WriteAllBytes(fsh, bytes.Take(bytes.Length - 64).ToArray()); // no blank header at the end
            List<CFileWaypoint> wpts = null, wpts4 = null;
            List<CFileGroup> grps = null;
            // The reads run on a background thread, so a reader that never ends fails the Join
            // timeout instead of hanging the test run.
            var read = new System.Threading.Thread(() =>
            {
                FSHToGPXClass.ReadFSHFile(fsh, out wpts, out List<CFileRoute> rtes, out grps);
                FSHToGPXClass.ReadFSHFile(fsh, out wpts4, out rtes, out grps, out List<CFileTrack> trks);
            }) { IsBackground = true };
            read.Start();
            Assert.True(read.Join(10000), "the reader does not stop at the end of the file");
            // The expected list shows EDGE is read, the oversized record and the broken group are
            // skipped, and the last waypoint is read even though no blank header follows it.
            Assert.Equal(new ulong[] { 0x14, 0x11, 0x12, 0x13 }, wpts.Select(w => w.RayGuid));
            Assert.Equal(new ulong[] { 0x14, 0x11, 0x12, 0x13 }, wpts4.Select(w => w.RayGuid));
            // The group record that can't be parsed yields no group at all.
            Assert.Empty(grps);
        }

        [Fact]
        public void TwoBlankHeadersEndTheScan()
        {
            // One blank header's worth of 0xFF bytes.
            byte[] blank = Enumerable.Repeat((byte)0xFF, 14).ToArray();
            // ALONE is followed by blank headers around a marker-like sequence. MEMBER lies past
            // them and must not be read.
            string fsh = Archive.Write(Archive.Record(Alone.RayGuid, CFileRayObjectType.Waypoint, Archive.File(Alone).Buffer()), blank,
                System.Text.Encoding.ASCII.GetBytes("RAYFLOB1\u0001\0\u0001\0\u00fe\u00ff"), blank,
                Archive.Record(Member.RayGuid, CFileRayObjectType.Waypoint, Archive.File(Member).Buffer()));
            FSHToGPXClass.ReadFSHFile(fsh, out List<CFileWaypoint> read, out List<CFileRoute> rtes, out List<CFileGroup> grps);
            // Only ALONE comes back, so the scan ends at the blanks and never reaches MEMBER.
            Assert.Equal(new ulong[] { 0x11 }, read.Select(w => w.RayGuid));
        }

        [Fact]
        public void ProcessFsh2GpxAndGpx2FshKeepWaypointsRoutesAndGroups()
        {
            XDocument doc = FSHToGPXClass.ProcessFSH2GPX(SampleArchive(), "sample");
            // The name given to ProcessFSH2GPX becomes the document's first name element.
            Assert.Equal("sample", doc.Root.Descendants().First(e => e.Name.LocalName == "name").Value);
            XNamespace fug = "http://www.fugawi.com/schemas/extensions/gpx/v3";
            // Here the guid is matched as 16 hex digits. The inserted temperature checks that an
            // extra extension doesn't break reading the waypoint back.
            doc.Root.Descendants(fug + "guid").First(g => g.Value == Alone.RayGuid.ToString("X16")).AddBeforeSelf(new XElement(fug + "temperature", "17.5"));
            string fsh = Path.GetTempFileName();
            // The edited GPX is written back as an archive and then read with the normal reader.
            FSHToGPXClass.ProcessGpx2FSH(fsh, doc);

            FSHToGPXClass.ReadFSHFile(fsh, out List<CFileWaypoint> wpts, out List<CFileRoute> rtes, out List<CFileGroup> grps);
            Assert.Equal(new ulong[] { 0x11, 0x12 }, wpts.Select(w => w.RayGuid));
            Assert.Equal("MEMBER", RayUtils.Iso88591ByteArrayToString(wpts[1].WptName));
            Assert.Equal("ROUTE", RayUtils.Iso88591ByteArrayToString(rtes.Single().Rte.RteName));
            // The route still refers to ONROUTE by guid 0x13, although ONROUTE has no waypoint
            // record.
            Assert.Equal(new ulong[] { 0x11, 0x13 }, rtes.Single().Rte.RteWaypointList);
            Assert.Equal("GROUP", RayUtils.Iso88591ByteArrayToString(grps.Single().Grp.GrpName));
            Assert.Equal(0x12ul, grps.Single().GrpWaypointList.Single().RayGuid);
        }
        [Fact]
        public void CreateGpxFieldsReadBackThroughGpx2CObjects()
        {
            // Every field differs from the defaults in Archive.Waypoint. The latitude is negative
            // and the name has a byte above 127, so the round trip has to keep both.
            CWaypoint warm = new CWaypoint(0xABCDEF0123456789, -337500000, 1512500000, 0, 0, 0, 0, 0, 7, 29050, 250, 45296, 19500, 0,
                4, 5, 0, 0, new byte[] { 0x4E, 0xC9, 0x26, 0x3C }, new byte[] { 0x68, 0x65, 0x6C, 0x6C, 0x6F }, null, null);
            CRoute route = Archive.Route(0x31, "ROUTE", (byte)RayConst.RayRouteColor.rrcBlack, Alone, warm).Rte;
            var routes = new List<CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CRoute>> {
                new CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CRoute>(route, new List<CWaypoint> { Alone, warm }) };
            var groups = new List<CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CGroup>> {
                new CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CGroup>(Archive.Group(0x21, "GROUP"), new List<CWaypoint> { warm, Alone }) };
            // Reparsing the text makes the checks run on what the written output holds, not on the
            // in-memory tree.
            XDocument doc = XDocument.Parse(CyvarioToGPXTransformClass.CreateGPX("doc", new List<CWaypoint> { warm, Alone, warm }, routes, groups).ToString());
            // The GPX namespace is read from the root's crs attribute in the gpxx namespace.
            XNamespace gpx = doc.Root.Attribute(XName.Get("crs", "gpxx")).Value, fug = "http://www.fugawi.com/schemas/extensions/gpx/v3";

            List<CWaypoint> wpts = CyvarioToGPXTransformClass.GPX2CWaypoints(doc, gpx, fug);
            // warm appears twice in the list and also in the route and the group, yet comes back
            // once. The order of first appearance is kept.
            Assert.Equal(new[] { warm.RayGuid, Alone.RayGuid }, wpts.Select(w => w.RayGuid));
            CWaypointStruct w0 = wpts[0].Wpt;
            // All numeric fields survive exactly, including the negative latitude, temperature
            // 29050 and time 45296.
            Assert.Equal(new object[] { -337500000, 1512500000, (byte)7, (ushort)29050, 250u, 45296u, (ushort)19500 },
                new object[] { w0.Lat, w0.Lon, w0.Symbol, w0.Temp, w0.Depth, w0.Time, w0.Date });
            Assert.Equal(warm.WptName, wpts[0].WptName);
            Assert.Equal("hello", RayUtils.Iso88591ByteArrayToString(wpts[0].WptComment));
            // ALONE was given no temperature, so it reads back as 0.
            Assert.Equal(0, wpts[1].Wpt.Temp);

            CFileRoute rte = CyvarioToGPXTransformClass.GPX2CRoutes2(doc, gpx, fug).Single();
            Assert.Equal(0x31ul, rte.RayGuid);
            Assert.Equal("ROUTE", RayUtils.Iso88591ByteArrayToString(rte.Rte.RteName));
            // rrcBlack is written as this colour string and read back as the same enum value.
            Assert.Equal("ff000000", doc.Descendants(fug + "color").Single().Value);
            Assert.Equal((byte)RayConst.RayRouteColor.rrcBlack, rte.Rte.Rte.Color);
            Assert.Equal(new[] { Alone.RayGuid, warm.RayGuid }, rte.Rte.RteWaypointList);
            Assert.Equal(45296u, rte.RteWaypointList[1].Wpt.Time);
            // Parsing the route's own buffer must reproduce it byte for byte.
            CFileRoute read = new CFileRoute(rte.RayGuid, rte.Buffer(), (short)rte.Size());
            Assert.Equal(rte.Buffer(), read.Buffer());

            CGroup grp = CyvarioToGPXTransformClass.GPX2CGroups(doc, gpx, fug).Single();
            Assert.Equal(0x21ul, grp.RayGuid);
            Assert.Equal("GROUP", RayUtils.Iso88591ByteArrayToString(grp.GrpName));
            // The group keeps its members in their given order, warm first.
            Assert.Equal(new[] { warm.RayGuid, Alone.RayGuid }, grp.GrpWaypointList);
        }
    }
}
