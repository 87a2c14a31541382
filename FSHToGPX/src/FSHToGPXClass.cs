/*
 * Converts between a binary flash file that begins with "RL90 FLASH FILE" and GPX XML, in both
 * directions. To read, ReadFSHFile walks the file as a chain of 14-byte object headers, each
 * followed by a body padded to an even length, and collects waypoints, routes, groups and, in one
 * overload, tracks and segments. ProcessFSH2GPX then joins these by GUID into waypoint lists
 * tagged with their route and group memberships and hands them to CyvarioToGPXTransformClass or
 * GpxWriter. To write, ProcessGpx2FSH extracts waypoints, routes and groups from a GPX document,
 * and WriteFSH lays them out in 65536-byte blocks, each opened by a FLOB marker, then pads the
 * file with 0xFF to a fixed size. Progress goes out through the static OnConvertorProgressEvent,
 * and the static m_doc, m_gpx and m_fug fields hold the state of the latest GPX-to-FSH call.
 */
using TalvaTro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Linq;
using CyvarioToGPX;

namespace FSHToGPX
{
    /// <summary>
    /// All public entry points are static, so callers use the class without creating an instance.
    /// </summary>
    public class FSHToGPXClass
    {

        #region Constants

        private const int FillBuffSize = 1024;

        private const int Archive_max_Waypoints = 40;

        /// <summary>
        /// Total byte length of every written file: 16 header bytes, plus 16 blocks of 65536, plus
        /// 12, which is 16 + 1048576 + 12 = 1048604. The final padding in WriteFSH lands exactly on
        /// this size.
        /// </summary>
        private const int Archive_fsh_Size = 1048604;

        /// <summary>
        /// First 16 bytes of any readable file. IsRayFile compares them byte for byte before
        /// anything else is parsed.
        /// </summary>
        private const string Archive_begin_Header = "RL90 FLASH FILE\0";
        /// <summary>
        /// The version byte sits at offset 16, right after the signature. IsRayFile accepts this
        /// value or Version08 and rejects any other.
        /// </summary>
        private const string Version01 = "\u0010";
        private const string Version08 = "\u0080";
        private const string Archive_begin_Header_Tail = "";
        
        /// <summary>
        /// Byte for byte the same 12 bytes as Archive_Marker. FindRayFileFLOBMarker scans for this
        /// sequence to resume reading after a blank header.
        /// </summary>
        private const string Archive_end_Header = "RAYFLOB1\u0001\u0000\u0001\0";

        /// <summary>
        /// Written at the start of every output file. Its 28 bytes (16 signature bytes, the version
        /// byte and 11 more) equal Archive_Marker_Sart_Pos. The 14-byte FLOB header written next
        /// therefore ends at offset 42, which is the same byte count IsRayFile reads.
        /// </summary>
        private const string Archive_Write_begin_Header = "RL90 FLASH FILE\0\u0010\0\0\0\0\0\u0001\0\u0001\0\u0001\0";
        /// <summary>
        /// The 01 and 08 forms differ only in the version byte after the signature.
        /// </summary>
        private const string Archive_WaypointList_Header01 = "RL90 FLASH FILE\0\u0010\0\0\0\0\0\u0001\0\u0001\0\u0001\0RAYFLOB1\u0001\0\u0001\0";
        private const string Archive_WaypointList_Header08 = "RL90 FLASH FILE\0\u0080\0\0\0\0\0\u0001\0\u0001\0\u0001\0RAYFLOB1\u0001\0\u0001\0";
        private const string Archive_Route_Header = "RL90 FLASH FILE\0SH FILE\0RAYFLOB1\u0001\0\u0001\0";

        /// <summary>
        /// The 12-byte marker that opens each block. WriteFSHFlobHeader and WriteFSHFlobMarker
        /// follow it with a type byte and one 0xFF byte, making 14 bytes, the same size as an
        /// object header.
        /// </summary>
        private const string Archive_Marker         = "RAYFLOB1\u0001\0\u0001\0";
        /// <summary>
        /// Each of these variants adds the type byte. MarkerStart's 0xfc matches the byte
        /// WriteFSHFlobHeader writes in the first block, and MarkerRepeate's 0xfe matches the byte
        /// WriteFSHFlobMarker writes in each later block.
        /// </summary>
        private const string Archive_Marker0        = "RAYFLOB1\u0001\0\u0001\0\xf0";
        private const string Archive_MarkerStart    = "RAYFLOB1\u0001\0\u0001\0\xfc";
        private const string Archive_MarkerRepeate  = "RAYFLOB1\u0001\0\u0001\0\xfe";

        /// <summary>
        /// 0x1c is 28, the length of Archive_Write_begin_Header.
        /// </summary>
        private const byte   Archive_Marker_Sart_Pos  = 0x1c;
        private const uint Archive_Marker_First_Pos  = 65536 + (uint)(Archive_Marker_Sart_Pos);
        /// <summary>
        /// Block size. Block positions are counted from byte 16, just after the signature, as in
        /// (Position - 16) % Archive_Marker_Every in WriteFSHStream and WriteFSH.
        /// </summary>
        private const uint Archive_Marker_Every      = 65536;

        private const uint Archive_Blank = 0xFFFFFFFF;
        private const uint Archive_RecType = 0x00004000;
        private const uint Archive_RecPoint = 0x01;
        private const uint Archive_RecGroup = 0x22;
        private const uint Archive_RecRoute = 0x21;

        const int RayStartDate = 25569;

        private const double Lat_Min = -80.0;
        private const double Lat_Max = 80.0;
        private const double Lon_Min = -180.0;
        private const double Lon_Max = 180.0;
        private const int LL_One_Degree_Int = 10000000;
        private const double Temperature_Min = -10.0;
        private const double Temperature_Max = 50.0;
        private const int Temperature_Base = 27300;
        private const int Depth_Max = 10000;
        private const int Name_Max = 16;
        private const int Comment_Max = 32;

        /// <summary>
        /// Fill byte for padding. IsRayFileEOF recognises a blank header by its first two bytes
        /// both holding this value.
        /// </summary>
        private const byte Archive_BlankByte = 0xFF;

        private const double GR = 57.29577951308;
        private const double KC = 1.0067642927;
        private const double HFPI = 1.570796327;
        private const double RR0F = 6378137.0;
        private const long SCMM = 20038300;
        private const double FugRay_X = 107.173188;
        private const double FugRay_Y = 107.17318763341801;
        #endregion

        /// <summary>
        /// Static, so one copy is shared by every caller. Each ProcessGpx2FSH call replaces the
        /// previous document and both namespaces.
        /// </summary>
        private static XDocument m_doc;
        private static XNamespace m_gpx;
        private static XNamespace m_fug;

        private byte[] FillBuff = new byte[FillBuffSize];

        #region Convertorprogress Event
        /// <summary>
        /// Denominator for reportProgress. ProcessFSH2GPX reports steps 7 through 11 against it, so
        /// its last report reads 11 of 11.
        /// </summary>
        private const int TOTAL = 11;

        /// <summary>
        /// Reports a step out of the fixed TOTAL. Does nothing when no handler is attached.
        /// </summary>
        private static void reportProgress(int done)
        {
            if (OnConvertorProgressEvent != null)
                OnConvertorProgressEvent(TOTAL, done);
        }

        /// <summary>
        /// Passes GpxWriter's own total/done pair through unchanged, so while the document is being
        /// written the total is the writer's, not TOTAL.
        /// </summary>
        private static void onWriterProgressEvent(int total, int done)
        {
            if (OnConvertorProgressEvent != null)
                OnConvertorProgressEvent(total, done);
        }

        /// <summary>
        /// Public static hook shared by all conversions. Leaving it null turns progress reporting
        /// off.
        /// </summary>
        public static ConvertorProgressEvent OnConvertorProgressEvent = null ;
        #endregion

        /// <summary>
        /// Works in three passes over the file lists (standalone waypoints, then groups, then
        /// routes) and then copies the tracks. It returns null when the file yields no objects,
        /// which includes a file IsRayFile rejects, because the lists stay null. With toRay false
        /// the result comes from CreateGPX without tracks; with toRay true, GpxWriter builds it and
        /// includes tracks.
        /// </summary>
        public static XDocument ProcessFSH2GPX(string fileName, string docName, bool toRay = false)
        {
            XDocument doc = null;
            // Flat list of every CWaypoint built from standalone and group waypoints. The route
            // pass later searches it as a fallback for route members.
            List<CWaypoint> waypoints = new List<CWaypoint>();

            // Ray to GPX lists
            List<CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CRoute>> routeToWaypointsLists = new List<CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CRoute>>();
            // Each pair ties one group to the CWaypoint objects built from its embedded waypoints.
            List<CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CGroup>> groupToWaypointsLists = new List<CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CGroup>>();

            List<CTrack> tracks = new List<CTrack>();

            // Ray FileWaypoint lists
            List<CFileWaypoint> fwptList = null;
            List<CFileRoute> frteList = null;
            List<CFileGroup> fgrpList = null;
            List<CFileTrack> ftrkList = null;

            // read Ray FileWaypoint list from FSH
            ReadFSHFile(fileName, out fwptList, out frteList, out fgrpList, out ftrkList);

            // Reading the file counts as the first seven steps of TOTAL.
            reportProgress(7);

            // Waypoints
            if (fwptList != null)
            {
                // Standalone waypoints pass. Each waypoint gets the GUIDs of every route that
                // lists it, and a group count of 0.
                for (int i = 0; i < fwptList.Count; i++)
                {
                    // ReadFSHFile creates all its lists together, so this test holds whenever
                    // fwptList is non-null.
                    if (frteList != null)
                    {
                        List<ulong> routeGuids = new List<ulong>();
                        // compile a list of routes for which the waypoint is a member
                        for (int j = 0; j < frteList.Count; ++j)
                        {
                            // Testing every route for every waypoint costs waypoints × routes ×
                            // route length comparisons.
                            if (IsInRoute(fwptList[i], frteList[j]))
                            {
                                routeGuids.Add(frteList[j].RayGuid);
                            }
                        }

                        CFileWaypoint fwpt = fwptList[i];
                        // Copies every stored field. The two counts give how many route and group
                        // GUIDs the arrays that follow carry.
                        CWaypoint wpt = new CWaypoint(
                            fwpt.RayGuid,
                            fwpt.Wpt.Lat,
                            fwpt.Wpt.Lon,
                            fwpt.Wpt.LatMC,
                            fwpt.Wpt.LonMC,
                            fwpt.Wpt.TD1,
                            fwpt.Wpt.TD2,
                            fwpt.Wpt.RepetionInterval,
                            fwpt.Wpt.Symbol,
                            fwpt.Wpt.Temp,
                            fwpt.Wpt.Depth,
                            fwpt.Wpt.Time,
                            fwpt.Wpt.Date,
                            fwpt.Wpt.StatusFlag,
                            fwpt.Wpt.NameLen,
                            fwpt.Wpt.CommentLen,
                            (ushort)routeGuids.Count, (ushort)0,
                            fwpt.WptName, fwpt.WptComment,
                            routeGuids.ToArray(), null
                            );

                        waypoints.Add(wpt);
                    }
                }
            }

            reportProgress(8);

            // Build Group objects and attendant lists
            // Ray group information spans a Ray group object and N waypoint objects
            if (fgrpList != null)
            {
                // This list is reused across groups and is cleared and refilled with only the
                // current group's GUID, so each group waypoint carries exactly one group GUID.
                // ToArray copies the list, so reusing it does not alter waypoints already built.
                List<ulong> groupGuids = new List<ulong>();

                for (int i = 0; i < fgrpList.Count; ++i)
                {
                    CFileGroup fgrp = fgrpList[i];
                    CGroup group = fgrpList[i].Grp;
                    List<CWaypoint> waypointsInGroup = new List<CWaypoint>();

                    groupGuids.Clear();
                    groupGuids.Add(fgrpList[i].RayGuid);

                    // Group members come embedded in the group object itself, not from fwptList,
                    // so they need their own CWaypoint objects.
                    if (fgrpList[i].Grp.GrpWaypointList != null)
                    {
                        // Loop through all the waypoints that comprise the group
                        for (int j = 0; j < fgrp.Grp.GrpWaypointList.Length; j++)
                        {
                            CFileWaypoint fwpt = fgrp.GrpWaypointList[j];
                            List<ulong> routeGuids = null;

                            if (frteList != null)
                            {
                                // Collects the GUIDs of the routes that list this group member.
                                routeGuids = new List<ulong>();
                                for (int k = 0; k < frteList.Count; ++k)
                                {
                                    if (IsInRoute(fwpt, frteList[k]))
                                    {
                                        routeGuids.Add(frteList[k].RayGuid);
                                    }
                                }
                            }

                            CWaypoint wpt = new CWaypoint(
                                fwpt.RayGuid,
                                fwpt.Wpt.Lat,
                                fwpt.Wpt.Lon,
                                fwpt.Wpt.LatMC,
                                fwpt.Wpt.LonMC,
                                fwpt.Wpt.TD1,
                                fwpt.Wpt.TD2,
                                fwpt.Wpt.RepetionInterval,
                                fwpt.Wpt.Symbol,
                                fwpt.Wpt.Temp,
                                fwpt.Wpt.Depth,
                                fwpt.Wpt.Time,
                                fwpt.Wpt.Date,
                                fwpt.Wpt.StatusFlag,
                                fwpt.Wpt.NameLen,
                                fwpt.Wpt.CommentLen,
                                (ushort)routeGuids.Count, (ushort)groupGuids.Count,
                                fwpt.WptName, fwpt.WptComment,
                                routeGuids.Count > 0 ? routeGuids.ToArray() : null,
                                groupGuids.Count > 0 ? groupGuids.ToArray() : null
                                );

                            // The waypoint goes into both the flat list and the group's own list.
                            // A waypoint embedded in two groups therefore appears once per group.
                            waypoints.Add(wpt);
                            waypointsInGroup.Add(wpt);
                        }
                    }

                    // A group is added even when it has no waypoints, paired with an empty list.
                    groupToWaypointsLists.Add(new CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CGroup>(group, waypointsInGroup));
                }
            }

            reportProgress(9);

            // Build Ray route objects and attendant lists
            // Ray route information spans a Ray route object and N waypoint objects
            if (frteList != null)
            {
                // Route pass. Each route is resolved into an ordered list of CWaypoint objects.
                for (int iRoute = 0; iRoute < frteList.Count; ++iRoute)
                {
                    CFileRoute frte = frteList[iRoute];
                    CRoute route = frte.Rte;
                    List<CWaypoint> waypointsInRoute = new List<CWaypoint>();

                    // A route with no GUID list is left out of routeToWaypointsLists entirely.
                    if (frte.Rte.RteWaypointList != null)
                    {
                        // Walks the route's GUIDs in stored order, so the waypoint order of the
                        // route is kept.
                        for (int i = 0; i < frte.Rte.RteWaypointList.Length; i++)
                        {
                            CWaypoint waypointInRoute = null;

                            // First looks among the CFileWaypoint objects attached to the route
                            // itself. A match becomes a new CWaypoint that is used only in this
                            // route and is not added to the flat list.
                            if (frte.RteWaypointList != null)
                            {
                                CFileWaypoint fwpt = RayUtils.FindRayObjectByGuid<CFileWaypoint>(
                                    frte.Rte.RteWaypointList[i], frte.RteWaypointList.ToList());

                                if (null != fwpt)
                                {
                                    List<ulong> routeGuids = new List<ulong>();
                                    if (frteList != null)
                                    {
                                        for (int j = 0; j < frteList.Count; ++j)
                                        {
                                            if (IsInRoute(fwpt, frteList[j]))
                                            {
                                                routeGuids.Add(frteList[j].RayGuid);
                                            }
                                        }
                                    }

                                    // a waypoint is reported in its first group only
                                    List<ulong> groupGuids = new List<ulong>();
                                    if (fgrpList != null)
                                    {
                                        // Groups are searched in file order, and the loop stops at
                                        // the first one containing the waypoint.
                                        for (int k = 0; k < fgrpList.Count; ++k)
                                        {
                                            if (IsInGroup(fwpt, fgrpList[k]))
                                            {
                                                groupGuids.Add(fgrpList[k].RayGuid);
                                                break;
                                            }
                                        }
                                    }

                                    waypointInRoute = new CWaypoint(
                                        fwpt.RayGuid,
                                        fwpt.Wpt.Lat,
                                        fwpt.Wpt.Lon,
                                        fwpt.Wpt.LatMC,
                                        fwpt.Wpt.LonMC,
                                        fwpt.Wpt.TD1,
                                        fwpt.Wpt.TD2,
                                        fwpt.Wpt.RepetionInterval,
                                        fwpt.Wpt.Symbol,
                                        fwpt.Wpt.Temp,
                                        fwpt.Wpt.Depth,
                                        fwpt.Wpt.Time,
                                        fwpt.Wpt.Date,
                                        fwpt.Wpt.StatusFlag,
                                        fwpt.Wpt.NameLen,
                                        fwpt.Wpt.CommentLen,
                                        (ushort)routeGuids.Count, (ushort)groupGuids.Count,
                                        fwpt.WptName, fwpt.WptComment,
                                        routeGuids.Count > 0 ? routeGuids.ToArray() : null,
                                        groupGuids.Count > 0 ? groupGuids.ToArray() : null
                                        );
                                }
                            }

                            // Fallback: reuses a CWaypoint already built in the flat list, keeping
                            // the memberships it was given in the earlier passes.
                            if (null == waypointInRoute && waypoints != null)
                            {
                                waypointInRoute = RayUtils.FindRayObjectByGuid<CWaypoint>(
                                    frteList[iRoute].Rte.RteWaypointList[i], waypoints);
                            }

                            // A GUID found in neither place is dropped, so the resolved route can
                            // be shorter than its GUID list.
                            if (null != waypointInRoute)
                            {
                                waypointsInRoute.Add(waypointInRoute);
                            }
                        }

                        routeToWaypointsLists.Add(new CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CRoute>(route, waypointsInRoute));
                    }
                }
            }

            reportProgress(10);

            // Build Track objects
            if (ftrkList != null)
            {
                // Only the Trk part of each file track is passed on.
                tracks = new List<CTrack>();
                for (int i = 0; i < ftrkList.Count; ++i)
                {
                    tracks.Add(ftrkList[i].Trk);
                }
            }

            // The last step brings progress to TOTAL of TOTAL before the document is built.
            reportProgress(TOTAL);

            // convert RayObject lists to a GPX document
            if ((waypoints != null && waypoints.Count > 0) ||
                (routeToWaypointsLists != null && routeToWaypointsLists.Count > 0) ||
                (groupToWaypointsLists != null && groupToWaypointsLists.Count > 0) ||
                (tracks != null && tracks.Count > 0))
            {
                // This path passes no tracks, so tracks read from the file are left out of the
                // document.
                if (toRay == false)
                {
                    doc = CyvarioToGPXTransformClass.CreateGPX(docName, waypoints, routeToWaypointsLists, groupToWaypointsLists);
                }
                else
                {
                    GpxWriter gpxW = new GpxWriter(waypoints, routeToWaypointsLists, groupToWaypointsLists, tracks);
                    // The handler is attached before ToXDocument so that the writer's progress is
                    // forwarded while it builds the document.
                    gpxW.OnWriterProgressEvent = onWriterProgressEvent ;

                    doc = gpxW.ToXDocument();
                }
            }

            return doc;
        }


        /// <summary>
        /// Convert a single FSH file to a GPX file
        /// </summary>
        /// <param name="fileFsh">Input FSH to process</param>
        /// <param name="fileGpx">Output GPX file to write</param>
        /// <returns>true on success</returns>
        public static bool ConvertFshToGpx(string fileFsh, string fileGpx)
        {
            // Returns false for an empty path, a missing input file, a file that yields no
            // document, or a failed save. Only the save is inside the try block; exceptions raised
            // while reading are not caught here.
            bool ret = false;
            if (string.IsNullOrEmpty(fileFsh) || string.IsNullOrEmpty(fileGpx))
            {
                ret = false;
            }
            else
            {
                bool pfResult = false;
                if (File.Exists(fileFsh))
                {
                    // Uses the GpxWriter path, so tracks are included; no document name is given.
                    XDocument doc = ProcessFSH2GPX(fileFsh, null, toRay: true);
                    if (null != doc)
                    {
                        try
                        {
                            doc.Save(fileGpx);
                            pfResult = true;
                        }
                        catch
                        {
                            pfResult = false;
                        }
                    }
                    else
                    {
                        pfResult = false;
                    }
                }
                ret = pfResult;
            }
            return ret;
        }

        /// <summary>
        /// The loop bound is the count stored in the route's own header, not the length of the GUID
        /// array.
        /// </summary>
        private static bool IsInRoute(CFileWaypoint wpt, CFileRoute rte)
        {
            bool pfResult = false;
            for (int i = 0; i < rte.Rte.Rte.NumberOfWaypoints; ++i)
            {
                if (wpt.RayGuid == rte.Rte.RteWaypointList[i])
                {
                    pfResult = true;
                    break;
                }
            }
            return pfResult;
        }

        /// <summary>
        /// Matches by GUID against the waypoints embedded in the group. A group without a list
        /// contains nothing.
        /// </summary>
        private static bool IsInGroup(CFileWaypoint wpt, CFileGroup grp)
        {
            bool pfResult = false;
            if (null != grp.GrpWaypointList)
            {
                for (int i = 0;  i < grp.GrpWaypointList.Length; ++i)
                {
                    if (wpt.RayGuid == grp.GrpWaypointList[i].RayGuid)
                    {
                        pfResult = true;
                        break;
                    }
                }
            }
            return pfResult;
        }

        /// <summary>
        /// Same test as the CFileWaypoint overload, for a waypoint that is already converted.
        /// </summary>
        private static bool IsInGroup(CWaypoint wpt, CFileGroup grp)
        {
            bool pfResult = false;
            if (null != grp.GrpWaypointList)
            {
                for (int i = 0; i < grp.GrpWaypointList.Length; ++i)
                {
                    if (wpt.RayGuid == grp.GrpWaypointList[i].RayGuid)
                    {
                        pfResult = true;
                        break;
                    }
                }
            }
            return pfResult;
        }

        /// <summary>
        /// Read a Cyvario FSH waypoint file
        /// </summary>
        /// <param name="fileName">Path + Filename</param>
        public static void ReadFSHFile(string fileName, 
            out List<CFileWaypoint> waypointList, out List<CFileRoute> routeList, out List<CFileGroup> groupList)
        {
            // The lists stay null when the file is not recognised. Otherwise all three are
            // created, possibly empty.
            waypointList = null;
            routeList = null;
            groupList = null;

            // The StreamReader only opens the file. Every read goes through BaseStream as raw
            // bytes, so no text decoding takes place.
            using (System.IO.StreamReader sr = new System.IO.StreamReader(fileName))
            {
                // IsRayFile consumes 42 bytes, which leaves the stream at the first object header.
                if (IsRayFile(sr.BaseStream))
                {
                    // An object body longer than this 32768-byte buffer makes Read throw because
                    // the count exceeds the buffer. The catch below then skips to the next header.
                    byte[] buf = new byte[32768];
                    int ret = -1;
                    long next = 0;
                    // Set while the last header read was blank. Cleared again by the next real
                    // object.
                    bool bbFound = false;
                    waypointList = new List<CFileWaypoint>();
                    routeList = new List<CFileRoute>();
                    groupList = new List<CFileGroup>();
                    do
                    {
                        try
                        {
                            if ((ret = sr.BaseStream.Read(buf, 0, 14)) == 14)
                            {
                                CFileRayObjectHeader objHeader = new CFileRayObjectHeader(buf, 14);
                                // A length of 65535 or more marks a blank (fill) header rather
                                // than an object.
                                if (objHeader.FlobLen < 65535)
                                {
                                    bbFound = false;
                                    // the next header follows the object and its pad byte
                                    next = sr.BaseStream.Position + objHeader.FlobLen + objHeader.FlobLen % 2;
                                    // On a short read near the end of the file the object is not
                                    // parsed and no pad byte is consumed.
                                    ret = sr.BaseStream.Read(buf, 0, (int)objHeader.FlobLen);
                                    if (ret == objHeader.FlobLen)
                                    {
                                        // Object types other than the three handled here are
                                        // ignored, but their bodies have already been consumed, so
                                        // the scan stays aligned.
                                        CFileRayObjectType objType = (CFileRayObjectType)objHeader.FlobType;
                                        switch (objType)
                                        {
                                            case CFileRayObjectType.Waypoint:
                                                CFileWaypoint wpt = new CFileWaypoint(objHeader.RayGuid, buf, (short)objHeader.FlobLen);
                                                waypointList.Add(wpt);
                                                break;
                                            case CFileRayObjectType.Route:
                                                CFileRoute rte = new CFileRoute(objHeader.RayGuid, buf, (short)objHeader.FlobLen);
                                                routeList.Add(rte);
                                                break;
                                            case CFileRayObjectType.Group:
                                                CFileGroup grp = new CFileGroup(objHeader.RayGuid, buf, (short)objHeader.FlobLen);
                                                groupList.Add(grp);
                                                break;
                                            default:
                                                break;
                                        }
                                        // Consumes the pad byte after an odd-length body,
                                        // mirroring the zero byte WriteFSH writes, so the next
                                        // header starts where expected.
                                        if (objHeader.FlobLen % 2 > 0) sr.BaseStream.Read(buf, 0, 1);
                                    }
                                }
                                else if (bbFound)
                                {
                                    // two blank headers in a row end the scan
                                    break;
                                }
                                else
                                {
                                    // The first blank header found. The loop condition then asks
                                    // IsRayFileEOF whether another block with objects follows.
                                    bbFound = true;
                                }
                            }
                            else
                            {
                                // the file ends without a blank header
                                break;
                            }
                        }
                        catch
                        {
                            // an object too long for the buffer or that fails to parse is skipped
                            sr.BaseStream.Position = next;
                        }
                    }
                    while (!bbFound || !IsRayFileEOF(buf, sr.BaseStream));
                }
            }
        }

        /// <summary>
        /// Read a Cyvario FSH waypoint file including tracks
        /// </summary>
        /// <param name="fileName">Path + Filename</param>
        public static void ReadFSHFile(string fileName,
            out List<CFileWaypoint> waypointList, out List<CFileRoute> routeList, out List<CFileGroup> groupList, out List<CFileTrack> trackList)
        {
            // Same scan as the three-list overload, with segment and track objects also collected.
            waypointList = null;
            routeList = null;
            groupList = null;
            // Segments are not returned on their own; they are attached to the tracks after the
            // scan.
            List<CFileSegment> segments = null ;
            trackList = null;
            using (System.IO.StreamReader sr = new System.IO.StreamReader(fileName))
            {
                if (IsRayFile(sr.BaseStream))
                {
                    byte[] buf = new byte[32768];
                    int ret = -1;
                    long next = 0;
                    bool bbFound = false;
                    waypointList = new List<CFileWaypoint>();
                    routeList = new List<CFileRoute>();
                    groupList = new List<CFileGroup>();
                    segments = new List<CFileSegment>() ;
                    trackList = new List<CFileTrack>();
                    do
                    {
                        try
                        {
                            if ((ret = sr.BaseStream.Read(buf, 0, 14)) == 14)
                            {
                                CFileRayObjectHeader objHeader = new CFileRayObjectHeader(buf, 14);
                                if (objHeader.FlobLen < 65535)
                                {
                                    bbFound = false;
                                    // the next header follows the object and its pad byte
                                    next = sr.BaseStream.Position + objHeader.FlobLen + objHeader.FlobLen % 2;
                                    ret = sr.BaseStream.Read(buf, 0, (int)objHeader.FlobLen);
                                    if (ret == objHeader.FlobLen)
                                    {
                                        CFileRayObjectType objType = (CFileRayObjectType)objHeader.FlobType;
                                        switch (objType)
                                        {
                                            case CFileRayObjectType.Waypoint:
                                                waypointList.Add(new CFileWaypoint(objHeader.RayGuid, buf, (short)objHeader.FlobLen));
                                                break;
                                            case CFileRayObjectType.Segment:
                                                segments.Add(new CFileSegment(objHeader.RayGuid, buf, (short)objHeader.FlobLen));
                                                break;
                                            case CFileRayObjectType.Track:
                                                trackList.Add(new CFileTrack(objHeader.RayGuid, buf, (short)objHeader.FlobLen));
                                                break;
                                            case CFileRayObjectType.Route:
                                                routeList.Add(new CFileRoute(objHeader.RayGuid, buf, (short)objHeader.FlobLen));
                                                break;
                                            case CFileRayObjectType.Group:
                                                groupList.Add(new CFileGroup(objHeader.RayGuid, buf, (short)objHeader.FlobLen));
                                                break;
                                            default:
                                                break;
                                        }
                                        if (objHeader.FlobLen % 2 > 0) sr.BaseStream.Read(buf, 0, 1);
                                    }
                                }
                                else if (bbFound)
                                {
                                    // two blank headers in a row end the scan
                                    break;
                                }
                                else
                                {
                                    bbFound = true;
                                }
                            }
                            else
                            {
                                // the file ends without a blank header
                                break;
                            }
                        }
                        catch
                        {
                            // an object too long for the buffer or that fails to parse is skipped
                            sr.BaseStream.Position = next;
                        }
                    }
                    while (!bbFound || !IsRayFileEOF(buf, sr.BaseStream));
                }
            }

            // Each track receives its own copy of every segment in the file, in file order.
            if (segments != null && trackList != null)
            {
                foreach (var track in trackList)
                {
                    track.Segments = segments.ToArray(); 
                }
            }
        }

        /// <summary>
        /// Check if a data stream is a Cyvario Waypoint file
        /// </summary>
        /// <param name="sr">Input data stream to check</param>
        /// <returns>true if it is a Cyvario Waypoint file</returns>
        private static bool IsRayFile(Stream sr)
        {
            // Reads 42 bytes, the 28-byte file header plus the 14-byte FLOB header, so that on
            // return the stream sits at the first object. It checks the 16-byte signature, then
            // the version byte at offset 16, then any tail bytes after it.
            bool pfResult = true;
            byte[] buf = new byte[42];
            sr.Read(buf, 0, buf.Length);
            for (int i = 0; i < Archive_begin_Header.Length; i++)
            {
                if ((byte)Archive_begin_Header[i] != buf[i])
                {
                    pfResult = false;
                    break;
                }
            }
            if (pfResult)
            {
                if (buf[Archive_begin_Header.Length] != Version01[0] && buf[Archive_begin_Header.Length] != Version08[0])
                    pfResult = false;
            }
            if (pfResult)
            {
                string tail = Archive_begin_Header_Tail;
                for (int i = 0; i < tail.Length; i++)
                {
                    if ((byte)tail[i] != buf[Archive_begin_Header.Length + 1 + i])
                    {
                        pfResult = false;
                        break;
                    }
                }
            }
            return pfResult;
        }

        private static bool FindRayFileFLOBMarker(Stream sr)
        {
            bool pfResult = false;
            // Encoding.ASCII gives one byte per character here, because every character of the
            // marker is below 0x80.
            byte[] buf = Encoding.ASCII.GetBytes(Archive_end_Header);
            int bOffset = 0;
            int xStatus;

            // Reads one byte at a time. A mismatch restarts the match from the first marker byte,
            // and reaching the end of the stream returns false.
            while((xStatus = sr.ReadByte()) >= 0)
            {
                if (buf[bOffset] == xStatus)
                {
                    bOffset++;
                    if (bOffset == buf.Length)
                    {
                        pfResult = true;
                        break;
                    }
                }
                else
                {
                    bOffset = 0;
                }
            }
            if (pfResult)
            {
                // skip the two bytes following the marker
                sr.ReadByte();
                sr.ReadByte();
            }
            return pfResult;
        }

        /// <summary>
        /// Returns true to stop the scan, which happens only when no further FLOB marker exists. As
        /// a side effect it moves the stream, so after a false result reading resumes at the header
        /// that follows the marker.
        /// </summary>
        private static bool IsRayFileEOF(byte[] buf, Stream sr)
        {
            bool pfResult = false;
            if (BitConverter.ToUInt16(buf, 0) == 0xffff)
            {
                // a pad shorter than a header puts the FLOB marker inside the blank header just read
                sr.Seek(2 - 14, SeekOrigin.Current);
                if (!FindRayFileFLOBMarker(sr))
                    pfResult = true;
            }
            return pfResult;
        }

        /// <summary>
        /// Write a Cyvario Waypoint file
        /// <param name="fileName">Path + Filename</param>
        /// </summary>
        public static void ProcessGpx2FSH(string fileName, XDocument doc)
        {
            // Converts a GPX document into FSH objects and writes them through WriteFSH. Nothing
            // is written when the document yields no waypoints, routes or groups.
            List<CWaypoint> wpts = null ;
            List<CFileRoute> rtes = null ;
            List<CGroup> grps = null;
            // XDocument's copy constructor makes a deep copy, so the extractors work on m_doc and
            // leave the caller's document untouched.
            m_doc = new XDocument(doc) ;

            // With no file name the method returns without writing; m_doc has already been
            // replaced at this point.
            if (string.IsNullOrEmpty(fileName))
                return ;
            
            bool found = (null != m_doc && !m_doc.Root.IsEmpty);
            if (found)
            {
                // The GPX namespace used for extraction is the value of the root's "crs"
                // attribute, looked up in the "gpxx" namespace.
                string crs = m_doc.Root.Attribute(XName.Get("crs", "gpxx")).Value;
                m_gpx = XNamespace.Get(crs);
                // A fixed extension namespace passed to all three extractors alongside the GPX
                // namespace.
                m_fug = XNamespace.Get("http://www.fugawi.com/schemas/extensions/gpx/v3");

                wpts = CyvarioToGPXTransformClass.GPX2CWaypoints(m_doc, m_gpx, m_fug);

                rtes = CyvarioToGPXTransformClass.GPX2CRoutes2(m_doc, m_gpx, m_fug);
          
                grps = CyvarioToGPXTransformClass.GPX2CGroups(m_doc, m_gpx, m_fug);
            }

            // Write FSH from gpx extraction
            if ((wpts != null && wpts.Count > 0) || (rtes != null && rtes.Count > 0) || (grps != null && grps.Count > 0))
            {
                WriteFSH(fileName, wpts, rtes, grps);
            }
        }

        /// <summary>
        /// Write a Cyvario Waypoint file
        /// </summary>
        /// <param name="fileName">Path + Filename</param>
        public static void WriteFSH(string fileName,
            List<CWaypoint> wpts, List<CFileRoute> rtes, List<CGroup> grps)
        {
            // Converts the waypoints and groups into file form. Routes arrive already in file form
            // and are written unchanged.
            List<CFileWaypoint> waypointList = new List<CFileWaypoint>();
            List<CFileRoute> routeList = rtes; // can be no FSH routes
            List<CFileGroup> groupList = new List<CFileGroup>();

            if (wpts != null)
            {
                for (int i = 0; i < wpts.Count; ++i)
                {
                    CWaypoint wpt = wpts[i];
                    // Route and group counts are written as zero. Groups carry their own embedded
                    // copies of their waypoints instead.
                    CFileWaypoint fse = new CFileWaypoint(wpt.RayGuid,
                        wpt.Wpt.Lat, wpt.Wpt.Lon, wpt.Wpt.LatMC, wpt.Wpt.LonMC,
                        wpt.Wpt.TD1, wpt.Wpt.TD2, wpt.Wpt.RepetionInterval,
                        wpt.Wpt.Symbol, wpt.Wpt.Temp, wpt.Wpt.Depth, wpt.Wpt.Time, wpt.Wpt.Date,
                        wpt.Wpt.StatusFlag, wpt.Wpt.NameLen, wpt.Wpt.CommentLen,
                        (ushort)0, (ushort)0,
                        wpt.WptName, wpt.WptComment
                        );

                    waypointList.Add(fse);
                }
            }

            if (grps != null)
            {
                for (int i = 0; i < grps.Count; ++i)
                {
                    // The array length comes from the group header's count. Each entry is filled
                    // by looking up the group's GUID in wpts.
                    CFileWaypoint[] grpWaypoints = new CFileWaypoint[(int)grps[i].Grp.NumberOfWaypoints];
                    for (int j = 0; j < grps[i].Grp.NumberOfWaypoints; ++j)
                    {
                        CWaypoint wpt = RayUtils.FindRayObjectByGuid<CWaypoint>(grps[i].GrpWaypointList[j], wpts);

                        CFileWaypoint fse = new CFileWaypoint(wpt.RayGuid,
                           wpt.Wpt.Lat, wpt.Wpt.Lon, wpt.Wpt.LatMC, wpt.Wpt.LonMC,
                           wpt.Wpt.TD1, wpt.Wpt.TD2, wpt.Wpt.RepetionInterval,
                           wpt.Wpt.Symbol, wpt.Wpt.Temp, wpt.Wpt.Depth, wpt.Wpt.Time, wpt.Wpt.Date,
                           wpt.Wpt.StatusFlag, wpt.Wpt.NameLen, wpt.Wpt.CommentLen,
                           (ushort)0, (ushort)0,
                           wpt.WptName, wpt.WptComment
                           );

                        grpWaypoints[j] = fse;
                    }

                    CFileGroup fseGrp = new CFileGroup(grps[i].RayGuid, grps[i], grpWaypoints);

                    groupList.Add(fseGrp);
                }
            }


            // Write objects to the file
            StreamWriter sw = new StreamWriter(fileName);
            try
            {
                Stream ms = sw.BaseStream;

                WriteFSHHeader(ms);

                // After the file header and this 14-byte FLOB header the stream is at offset 42,
                // the point where the reader expects the first object header.
                WriteFSHFlobHeader(ms);

                if (waypointList != null)
                {
                    for (int i = 0; i < waypointList.Count; ++i)
                    {
                        CFileWaypoint fse = waypointList[i];
                        UInt16 size = (UInt16)fse.Size();

                        // Header and body go into one buffer so that WriteFSHStream can keep them
                        // together in the same block.
                        byte[] buffer = new byte[size + 14];

                        // Write waypoint Rl90FileObjectHeader
                        CFileRayObjectHeader objHeader = new CFileRayObjectHeader(size, fse.RayGuid, (uint)CFileRayObjectType.Waypoint);
                        Buffer.BlockCopy(objHeader.Buffer(), 0, buffer, 0, 14);

                        // Write waypoint
                        Buffer.BlockCopy(fse.Buffer(), 0, buffer, 14, size);

                        WriteFSHStream(ms, buffer, size + 14);

                        // An odd-length body is followed by one zero byte, the first byte of a
                        // 4-byte zero int, matching the pad byte the reader skips.
                        if (size % 2 > 0)
                            ms.Write(BitConverter.GetBytes(0), 0, 1);
                    }
                }

                if (groupList != null)
                {
                    for (int i = 0; i < groupList.Count; ++i)
                    {
                        CFileGroup fseg = groupList[i];
                        UInt16 size = (UInt16)fseg.Size();

                        byte[] buffer = new byte[size + 14];

                        // Write group Rl90FileObjectHeader
                        Buffer.BlockCopy(
                            new CFileRayObjectHeader(size, fseg.RayGuid, (uint)CFileRayObjectType.Group
                            ).Buffer(), 0, buffer, 0, 14);

                        // write group
                        Buffer.BlockCopy(fseg.Buffer(), 0, buffer, 14, size);

                        WriteFSHStream(ms, buffer, size + 14);

                        if (size % 2 > 0)
                            ms.Write(BitConverter.GetBytes(0), 0, 1);
                    }
                }

                if (routeList != null)
                {
                    for (int i = 0; i < routeList.Count; ++i)
                    {
                        CFileRoute fser = routeList[i];
                        UInt16 size = (UInt16)fser.Size();

                        byte[] buffer = new byte[size + 14];

                        // Write route Rl90FileObjectHeader
                        Buffer.BlockCopy(
                            new CFileRayObjectHeader(size, fser.RayGuid, (uint)CFileRayObjectType.Route
                            ).Buffer(), 0, buffer, 0, 14);

                        // Write route
                        Buffer.BlockCopy(fser.Buffer(), 0, buffer, 14, size);

                        WriteFSHStream(ms, buffer, size + 14);

                        if (size % 2 > 0)
                            ms.Write(BitConverter.GetBytes(0), 0, 1);
                    }
                }

                long p = ms.Length;
                // Fills to the end of the current block plus 12 bytes. For example, at Position
                // 5000: (5000 - 16) % 65536 = 4984, so x = 65536 - 4984 + 12 = 60564, which leaves
                // the position at 65564. Exactly at a block boundary the remainder is 0, so a
                // whole block plus 12 bytes is written.
                long x = Archive_Marker_Every - (ms.Position - 16) % Archive_Marker_Every + 12;

                for (int i = 0; i < x; ++i)
                {
                    ms.WriteByte(Archive_BlankByte);
                }

                // Fill the remaining blocks, each starting with a Flob marker
                long blocks = 16 - (ms.Position - 16) / Archive_Marker_Every;
                for (int i = 0; i < blocks; ++i)
                {
                    WriteFSHFlobMarker(ms);
                    // A 14-byte marker plus 65522 fill bytes makes one full 65536-byte block.
                    for (int j = 0; j < 65522; ++j)
                    {  
                        ms.WriteByte(Archive_BlankByte); 
                    }
                }
            }
            finally
            {
                sw.Dispose();
            }
        }

        /// <summary>
        /// Writes one header plus body. If that does not fit in the rest of the current block, the
        /// block is first filled with 0xFF and a new one is opened with a marker.
        /// </summary>
        private static void WriteFSHStream(Stream sr, byte[] buf, int len)
        {
            // The number of bytes left in the current block. For example, at Position 65540 the
            // offset in the block is 65524, so start is 12. A 60-byte object does not fit, so 12
            // fill bytes reach 65552, the marker follows, and the object starts at 65566. An
            // object that exactly fills the remaining space is written in place.
            long start = Archive_Marker_Every - ((sr.Position - 16) % Archive_Marker_Every);
            if (start < len)
            {
                // object does not fit in the current block: pad and start a new one
                for (int i = 0; i < start; ++i)
                {
                    sr.WriteByte(Archive_BlankByte);
                }
                WriteFSHFlobMarker(sr);
            }

            sr.Write(buf, 0, len);
        }

        private static void WriteFSHHeader(Stream sw)
        {
            // Every character of the header is below 0x80, so Encoding.ASCII produces exactly one
            // byte per character and the string length equals the byte count.
            sw.Write(Encoding.ASCII.GetBytes(Archive_Write_begin_Header), 0, Archive_Write_begin_Header.Length);
        }

        private static void WriteFSHFlobHeader(Stream sw)
        {
            sw.Write(Encoding.ASCII.GetBytes(Archive_Marker), 0, Archive_Marker.Length);
            // 0xfc marks the first block, as in Archive_MarkerStart. With the 0xFF byte after it,
            // the marker totals 14 bytes.
            sw.WriteByte(0xfc);
            sw.WriteByte(Archive_BlankByte);
        }

        /// <summary>
        /// Write a flob marker at the start of a block
        /// </summary>
        /// <param name="sw">Stream to write to</param>
        private static void WriteFSHFlobMarker(Stream sw)
        {
            sw.Write(Encoding.ASCII.GetBytes(Archive_Marker), 0, Archive_Marker.Length);
            // 0xfe marks each later block, as in Archive_MarkerRepeate. FindRayFileFLOBMarker
            // skips this byte and the 0xFF after it, leaving the reader at the next object header.
            sw.WriteByte(0xfe);
            sw.WriteByte(Archive_BlankByte);
        }
    }
}
