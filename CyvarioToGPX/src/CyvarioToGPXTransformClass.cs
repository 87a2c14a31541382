using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using TalvaTro;

namespace CyvarioToGPX
{
	/// <summary>
	/// Transformation of Cyvario waypoints, routes and groups into a GPX document and back.
	/// What GPX cannot hold (GUIDs, depth, temperature, route colour, groups) goes into fug extensions.
	/// </summary>
	public class CyvarioToGPXTransformClass
	{
		/// <summary>
		/// The fug namespace is where the GUID, depth, temperature, colour and group extension
		/// elements are written and later looked up by the readers below.
		/// </summary>
		private const string gpxNamespace = "http://www.topografix.com/GPX/1/1";
		private const string fugNamespace = "http://www.fugawi.com/schemas/extensions/gpx/v3";
		/// <summary>
		/// 'Z' is not a format specifier, so it is written literally and the stamp is always marked
		/// UTC. gpxWaypoint parses it back with AdjustToUniversal.
		/// </summary>
		private const string timeFormat = "yyyy-MM-ddTHH:mm:ssZ";
		/// <summary>
		/// Waypoint dates count days from this instant and times count seconds of the day. For
		/// example, Date 2 and Time 3661 give 1970-01-03T01:01:01Z.
		/// </summary>
		private static readonly DateTime epoch = new DateTime(1970, 1, 1);

		/// <summary>
		/// A Cyvario route or group together with its waypoints
		/// </summary>
		public class CRayObjectWaypointsPair<T> where T : CRayObject
		{
			public CRayObjectWaypointsPair(T rayObject, List<CWaypoint> wpts)
			{
				RayObject = rayObject;
				Wpts = wpts;
			}

			public T RayObject { get; private set; }

			public List<CWaypoint> Wpts { get; private set; }
		}

		/// <summary>
		/// Creates a GPX document from Cyvario waypoints, routes and groups. A waypoint is written once per GUID.
		/// </summary>
		public static XDocument CreateGPX(string docName, List<CWaypoint> waypoints, List<CRayObjectWaypointsPair<CRoute>> routes, List<CRayObjectWaypointsPair<CGroup>> groups)
		{
			XNamespace gpx = gpxNamespace;
			XNamespace fug = fugNamespace;
			XElement root = new XElement(gpx + GpxTag.gpx,
				new XAttribute("version", "1.1"),
				new XAttribute("creator", "CyvarioToGPX V2.0"),
				new XAttribute(XName.Get("crs", "gpxx"), gpxNamespace),
				new XAttribute(XNamespace.Xmlns + "fug", fugNamespace),
				new XElement(gpx + "metadata", new XElement(gpx + GpxTag.name, docName ?? string.Empty)));

			// Deduplication covers only the wpt list. Route points are written inside each rte
			// every time they occur.
			HashSet<ulong> written = new HashSet<ulong>();
			if(waypoints != null)
			{
				foreach(CWaypoint point in waypoints)
				{
					// Add returns false for a GUID already seen, so only the first waypoint with a
					// given GUID is written.
					if(written.Add(point.RayGuid))
						root.Add(waypointElement(gpx, fug, GpxTag.wpt, point));
				}
			}

			if(routes != null)
			{
				foreach(var routePair in routes)
				{
					CRoute route = routePair.RayObject;
					XElement rte = new XElement(gpx + GpxTag.rte);
					// The name buffer can be longer than the text, so only the first NameLen bytes
					// are converted.
					if(route.Rte.NameLen > 0)
						rte.Add(new XElement(gpx + GpxTag.name, RayUtils.Iso88591ByteArrayToString(route.RteName.Take(route.Rte.NameLen).ToArray())));
					if(route.Rte.CommentLen > 0)
						rte.Add(new XElement(gpx + GpxTag.desc, RayUtils.Iso88591ByteArrayToString(route.RteComment.Take(route.Rte.CommentLen).ToArray())));
					rte.Add(new XElement(gpx + GpxTag.extensions,
						new XElement(fug + GpxTag.fug_guid, route.RayGuid.ToString("X16")),
						new XElement(fug + GpxTag.fug_color, RayConst.RayColorArgb((RayConst.RayRouteColor)route.Rte.Color))));
					// GPX 1.1 puts rtept after extensions inside rte, so the points are added
					// last.
					foreach(CWaypoint point in routePair.Wpts)
						rte.Add(waypointElement(gpx, fug, GpxTag.rtept, point));
					root.Add(rte);
				}
			}

			// The gpx-level extensions element must come after all wpt and rte children, so groups
			// are added at the end. With no groups it is left out.
			if(groups != null && groups.Count > 0)
			{
				XElement extensions = new XElement(gpx + GpxTag.extensions);
				foreach(var groupPair in groups)
				{
					CGroup group = groupPair.RayObject;
					XElement members = new XElement(fug + GpxTag.fug_grppoits);
					foreach(CWaypoint point in groupPair.Wpts)
						members.Add(new XElement(fug + GpxTag.fug_guid, point.RayGuid.ToString("X16")));
					extensions.Add(new XElement(fug + GpxTag.fug_raygrp,
						new XElement(fug + GpxTag.name, group.Grp.NameLen > 0 ? RayUtils.Iso88591ByteArrayToString(group.GrpName.Take(group.Grp.NameLen).ToArray()) : string.Empty),
						new XElement(fug + GpxTag.fug_guid, group.RayGuid.ToString("X16")),
						members));
				}
				root.Add(extensions);
			}

			return new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root);
		}

		/// <summary>
		/// Builds a wpt or rtept element. gpxWaypoint reads the same layout back.
		/// </summary>
		private static XElement waypointElement(XNamespace gpx, XNamespace fug, string tagName, CWaypoint point)
		{
			CWaypointStruct wpt = point.Wpt;
			DateTime date = epoch.AddDays(wpt.Date) + SecondsToTimeSpan(wpt.Time, 0, 0);
			XElement element = new XElement(gpx + tagName,
				new XAttribute(GpxTag.lat, (wpt.Lat / RayTypes.OneDegreeInt).ToString(CultureInfo.InvariantCulture)),
				new XAttribute(GpxTag.lon, (wpt.Lon / RayTypes.OneDegreeInt).ToString(CultureInfo.InvariantCulture)),
				new XElement(gpx + GpxTag.time, date.ToString(timeFormat, CultureInfo.InvariantCulture)));
			if(wpt.NameLen > 0)
				element.Add(new XElement(gpx + GpxTag.name, RayUtils.Iso88591ByteArrayToString(point.WptName.Take(wpt.NameLen).ToArray())));
			if(wpt.CommentLen > 0)
				element.Add(new XElement(gpx + GpxTag.cmt, RayUtils.Iso88591ByteArrayToString(point.WptComment.Take(wpt.CommentLen).ToArray())));
			element.Add(new XElement(gpx + GpxTag.sym, RayUtils.GetIconName(wpt.Symbol)));

			XElement extensions = new XElement(gpx + GpxTag.extensions);
			// Depth is stored in hundredths, so 1234 is written as 12.34. Values outside
			// 0..MaxDepth are omitted rather than written.
			double depth = (double)wpt.Depth / 100;
			if(depth >= 0 && depth <= RayTypes.MaxDepth)
				extensions.Add(new XElement(fug + GpxTag.fug_depth, depth.ToString(CultureInfo.InvariantCulture)));
			// Temp is in hundredths, offset by BaseTemperature. gpxWaypoint reverses this as (t +
			// BaseTemperature) * 100.
			double temperature = (double)wpt.Temp / 100 - RayTypes.BaseTemperature;
			if(temperature >= RayTypes.MinTemperature && temperature <= RayTypes.MaxTemperature)
				extensions.Add(new XElement(fug + GpxTag.fug_temperature, temperature.ToString(CultureInfo.InvariantCulture)));
			extensions.Add(new XElement(fug + GpxTag.fug_guid, point.RayGuid.ToString("X16")));
			element.Add(extensions);
			return element;
		}

		/// <summary>
		/// Both lat and lon attributes are required, because a missing one makes Attribute return
		/// null and .Value throw. A missing time, sym, depth or temperature becomes the epoch or 0.
		/// </summary>
		private static CWaypoint gpxWaypoint(XElement element, XNamespace gpx, XNamespace fug)
		{
			double lat = double.Parse(element.Attribute(GpxTag.lat).Value, CultureInfo.InvariantCulture);
			double lon = double.Parse(element.Attribute(GpxTag.lon).Value, CultureInfo.InvariantCulture);
			int latMC, lonMC;
			RayUtils.LatLonToMercatorCycles(lat, lon, out latMC, out lonMC);

			DateTime time = epoch;
			XElement timeElement = element.Element(gpx + GpxTag.time);
			if(timeElement != null)
				time = DateTime.Parse(timeElement.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);

			// Text is cut to the byte limit before its length is taken, so NameLen and CommentLen
			// count the bytes actually stored.
			byte[] name = textBytes(element.Element(gpx + GpxTag.name), RayConst.WAYPOINT_NAME_MAX_NUM_CHARS);
			byte[] comment = textBytes(element.Element(gpx + GpxTag.cmt), RayConst.MAX_COMMENT_LENGTH);
			XElement sym = element.Element(gpx + GpxTag.sym);
			XElement extensions = element.Element(gpx + GpxTag.extensions);
			XElement depth = extensions == null ? null : extensions.Element(fug + GpxTag.fug_depth);
			XElement temperature = extensions == null ? null : extensions.Element(fug + GpxTag.fug_temperature);
			XElement guid = extensions == null ? null : extensions.Element(fug + GpxTag.fug_guid);

			return new CWaypoint(RayUtils.ConvertGUID(guid == null ? null : guid.Value),
				(int)Math.Round(lat * RayTypes.OneDegreeInt), (int)Math.Round(lon * RayTypes.OneDegreeInt), latMC, lonMC, 0, 0, 0,
				(byte)(sym == null ? 0 : RayUtils.GetIconCode(sym.Value)),
				(ushort)(temperature == null ? 0 : Math.Round((double.Parse(temperature.Value, CultureInfo.InvariantCulture) + RayTypes.BaseTemperature) * 100)),
				(uint)(depth == null ? 0 : Math.Round(double.Parse(depth.Value, CultureInfo.InvariantCulture) * 100)),
				(uint)time.TimeOfDay.TotalSeconds, (ushort)(time.Date - epoch).Days, 0,
				(byte)name.Length, (byte)comment.Length, 0, 0, name, comment, null, null);
		}

		/// <summary>
		/// A missing element gives an empty array, so the stored length is 0.
		/// </summary>
		private static byte[] textBytes(XElement element, int maxLength)
		{
			if(element == null)
				return new byte[0];
			return RayUtils.StringToIso88591ByteArray(element.Value).Take(maxLength).ToArray();
		}

		/// <summary>
		/// Reads the waypoints (wpt) of a GPX document
		/// </summary>
		public static List<CWaypoint> GPX2CWaypoints(XDocument doc, XNamespace gpx, XNamespace fug)
		{
			return doc.Root.Elements(gpx + GpxTag.wpt).Select(element => gpxWaypoint(element, gpx, fug)).ToList();
		}

		/// <summary>
		/// Reads the routes (rte) of a GPX document, each with its route points, in the form an FSH archive holds them
		/// </summary>
		public static List<CFileRoute> GPX2CRoutes2(XDocument doc, XNamespace gpx, XNamespace fug)
		{
			List<CFileRoute> routes = new List<CFileRoute>();
			foreach(XElement rte in doc.Root.Elements(gpx + GpxTag.rte))
			{
				// Each rtept is parsed as a waypoint, then copied field by field into a
				// CFileWaypoint with the same GUID.
				CFileWaypoint[] wpts = rte.Elements(gpx + GpxTag.rtept).Select(element => gpxWaypoint(element, gpx, fug)).Select(wpt => new CFileWaypoint(wpt.RayGuid,
					wpt.Wpt.Lat, wpt.Wpt.Lon, wpt.Wpt.LatMC, wpt.Wpt.LonMC, wpt.Wpt.TD1, wpt.Wpt.TD2, wpt.Wpt.RepetionInterval,
					wpt.Wpt.Symbol, wpt.Wpt.Temp, wpt.Wpt.Depth, wpt.Wpt.Time, wpt.Wpt.Date, wpt.Wpt.StatusFlag,
					wpt.Wpt.NameLen, wpt.Wpt.CommentLen, 0, 0, wpt.WptName, wpt.WptComment)).ToArray();
				byte[] name = textBytes(rte.Element(gpx + GpxTag.name), RayConst.ROUTE_NAME_MAX_NUM_CHARS);
				byte[] comment = textBytes(rte.Element(gpx + GpxTag.desc), RayConst.MAX_COMMENT_LENGTH);
				XElement extensions = rte.Element(gpx + GpxTag.extensions);
				XElement guid = extensions == null ? null : extensions.Element(fug + GpxTag.fug_guid);
				XElement color = extensions == null ? null : extensions.Element(fug + GpxTag.fug_color);
				ulong rayGuid = RayUtils.ConvertGUID(guid == null ? null : guid.Value);

				// The route refers to its points only by a GUID list in rtept order. The last
				// buffer is 46 bytes plus 10 per point, for example 76 bytes for 3 points.
				CRoute route = new CRoute(rayGuid, 0, (byte)name.Length, (byte)comment.Length, (ushort)wpts.Length, 0,
					color == null ? (byte)0 : RayConst.RayColorValue(color.Value), name, comment,
					wpts.Select(wpt => wpt.RayGuid).ToArray(), new byte[46 + 10 * wpts.Length]);
				routes.Add(new CFileRoute(rayGuid, route, (uint)wpts.Length, wpts));
			}
			return routes;
		}

		/// <summary>
		/// Reads the groups (fug extension of the gpx element) of a GPX document
		/// </summary>
		public static List<CGroup> GPX2CGroups(XDocument doc, XNamespace gpx, XNamespace fug)
		{
			List<CGroup> groups = new List<CGroup>();
			// Groups are read only from the gpx-level extensions. Without that element the list is
			// empty.
			XElement extensions = doc.Root.Element(gpx + GpxTag.extensions);
			if(extensions == null)
				return groups;
			foreach(XElement grp in extensions.Elements(fug + GpxTag.fug_raygrp))
			{
				byte[] name = textBytes(grp.Element(fug + GpxTag.name), RayConst.GROUP_NAME_MAX_NUM_CHARS);
				XElement guid = grp.Element(fug + GpxTag.fug_guid);
				XElement members = grp.Element(fug + GpxTag.fug_grppoits);
				// A group without a member list gets zero members.
				ulong[] wpts = members == null ? new ulong[0] : members.Elements(fug + GpxTag.fug_guid).Select(member => RayUtils.ConvertGUID(member.Value)).ToArray();
				groups.Add(new CGroup(RayUtils.ConvertGUID(guid == null ? null : guid.Value), (byte)name.Length, 0, (ushort)wpts.Length, name, null, wpts));
			}
			return groups;
		}

		/// <summary>
		/// These three wrappers ignore their key arguments.
		/// </summary>
		internal static int GetGroupStringLength(CGroupStruct group, int key1, int key2)
		{
			return group.NameLen;
		}

		internal static TimeSpan SecondsToTimeSpan(uint seconds, int key1, int key2)
		{
			return TimeSpan.FromSeconds(seconds);
		}

		internal static int GetSegmentCount(CSegmentStruct segment, int key1, int key2)
		{
			return segment.Count;
		}
	}
}
