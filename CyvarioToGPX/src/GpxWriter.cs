/*
 * Builds a GPX 1.1 document from waypoint, route and track objects and returns it as an XDocument,
 * a saved file or a memory stream. The constructor stores the lists and computes a progress total
 * once. ToXDocument then writes the header, all waypoints, all routes and all tracks through one
 * XmlTextWriter into memory, and reparses that text. Waypoints and route points share
 * writeWaypointRay, which resolves group names from the group list; track points are written
 * inline in writeTracks. Each written item raises a shared done counter and, if a listener is
 * attached, reports done against the total.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Text;
using System.Globalization;
using TalvaTro;

namespace CyvarioToGPX
{
	/// <summary>
	/// Generation of a GPX file with Cyvario waypoints, routes and tracks
	/// </summary>
	public class GpxWriter
	{
		private List<CWaypoint>                                                      m_points;                    //Cyvario waypoints
		/// <summary>
		/// Each pair's RayObject is the route, and its Wpts list holds the points written as rtept
		/// children of that route.
		/// </summary>
		private List<CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CRoute>>   m_routes;                    //Cyvario routes
		private List<CTrack>                                                         m_tracks;                    //Cyvario tracks
		/// <summary>
		/// Searched only by groupName to resolve a waypoint's first group. Groups add nothing to
		/// m_total.
		/// </summary>
		private List<CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CGroup>>   m_groups;                    //Cyvario groups
		/// <summary>
		/// Counts one per waypoint, one per route plus its points, and one per track plus its
		/// TotalPoints. This matches the progress reports the write methods issue.
		/// </summary>
		private int                                        m_total = 0;                        //Total number of waypoints, routes and track points to write to file
		/// <summary>
		/// Shared by all write methods and pre-incremented just before each progress report.
		/// </summary>
		private int                                        m_done = 0;                         //Number of written things
		public WriterProgressEvent                         OnWriterProgressEvent = null;       //Write progression events. Ignored if null

		
		/// <summary>
		/// Constructor providing the Cyvario data to be exported to a GPX file
		/// </summary>
		/// <param name="waypoints">Cyvario waypoints</param>
		/// <param name="routes">Cyvario routes</param>
		/// <param name="groups">Cyvario groups</param>
		/// <param name="tracks">Cyvario tracks</param>
		public GpxWriter(List<CWaypoint> waypoints, List<CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CRoute>> routes, 
			List<CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CGroup>> groups, List<CTrack> tracks)
		{
			// The lists are held by reference, but m_total below is computed only from their sizes
			// at this moment.
			m_points = waypoints;
			m_routes = routes;
			m_tracks = tracks;
			m_groups = groups;

			// Example: 3 waypoints and one route of 4 points give 3 + 1 + 4 = 8. That matches one
			// report per wpt, one per rtept and one per route.
			if(m_points != null) m_total = m_points.Count;

			if (m_routes != null)
			{
				m_total += m_routes.Count;
				foreach (var route in m_routes)
					m_total += route.Wpts.Count;
			}

			// Each track adds one for itself and Trk.TotalPoints for its trkpt elements.
			if(m_tracks != null)
			{
				m_total += m_tracks.Count;
				foreach (var track in tracks)
					m_total += track.Trk.TotalPoints;
			}
		}
        
		/// <summary>
		/// Leaves the gpx root element open so the later sections become its children. ToXDocument
		/// closes it with WriteEndDocument, so this must be called first.
		/// </summary>
		public static void writeHeader(XmlTextWriter gpxWriter)
		{
			gpxWriter.Formatting  = Formatting.Indented;
			// Passing true marks the XML declaration as standalone.
			gpxWriter.WriteStartDocument(true);
			gpxWriter.WriteStartElement("gpx");
			gpxWriter.WriteAttributeString("version", "1.1"); 
			gpxWriter.WriteAttributeString("creator", "CyvarioToGPX V2.0");
			gpxWriter.WriteAttributeString("xsi:schemaLocation", "http://www.topografix.com/GPX/1/1 http://www.topografix.com/GPX/1/1/gpx.xsd");
			// Makes GPX 1.1 the default namespace and binds the fug and cyvario prefixes used by
			// the extension tags.
			gpxWriter.WriteAttributeString("xmlns", "http://www.topografix.com/GPX/1/1");
			gpxWriter.WriteAttributeString("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
			gpxWriter.WriteAttributeString("xmlns:fug", GpxTag.fug_namespace);
			gpxWriter.WriteAttributeString("xmlns:cyvario", GpxTag.ray_namespace);
			// Under the GPX 1.1 schema, metadata must precede wpt, rte and trk. Both the link
			// element and the metadata element are closed before returning.
			gpxWriter.WriteStartElement("metadata");
			gpxWriter.WriteElementString(GpxTag.desc, "Cyvario waypoints, routes and tracks");
			gpxWriter.WriteStartElement(GpxTag.link);
			gpxWriter.WriteAttributeString(GpxTag.href, "http://www.w3.org/2001/XMLSchema-instance");
			gpxWriter.WriteElementString(StringTable.DecodeString(182639864), "CyvarioToGPX");
			gpxWriter.WriteEndElement();
			gpxWriter.WriteEndElement();
		}

		/// <summary>
		/// Receives the name of a Cyvario group, given the GUID of the group
		/// </summary>
		/// <param name="guid">GUID of the group</param>
		/// <returns>Name of the group, or null if not found or unnamed</returns>
		private string groupName(UInt64 guid)
		{
			bool found = false;
			UInt64 guid1;
			string name = null, groupName = null;
			CGroup rayGroup = null;

			// Linear search by RayGuid. The break keeps rayGroup pointing at the first match.
			foreach(CyvarioToGPXTransformClass.CRayObjectWaypointsPair<CGroup> group in m_groups)
			{
				rayGroup = group.RayObject;
				guid1 = rayGroup.RayGuid;
				if(guid1.Equals(guid))
				{
					found = true;
					break;
				}
			}
			if(found)
			{
				// A zero group string length leaves name null even when the group exists. Callers
				// therefore get null both for a missing group and for an unnamed one.
				if(CyvarioToGPXTransformClass.GetGroupStringLength(RayHelpers.GetGroup(rayGroup, 943, 967), 1003, 991) > 0)
					name = RayHelpers.ConvertXmlText(RayUtils.Iso88591ByteArrayToString(rayGroup.GrpName), 185, 245);
				groupName = name;
			}

			return groupName;
		}

		/// <summary>
		/// Writes one point as a tagName element with lat/lon, time, optional name, comment and
		/// symbol, and an extensions block, then reports progress. A null point writes nothing and
		/// reports nothing.
		/// </summary>
		private void writeWaypointRay(XmlTextWriter gpxWriter, string tagName, CWaypoint point)
		{
			if(point != null)
			{
				//Coordinates
				double latitude  = point.Wpt.Lat  / RayTypes.OneDegreeInt;
				// Stored coordinates are integers in RayTypes.OneDegreeInt units per degree.
				// Dividing gives decimal degrees, written with the invariant culture so the
				// decimal separator is a dot.
				double longitude = point.Wpt.Lon / RayTypes.OneDegreeInt;

				//Name
				string name = null;
				// The length fields gate the conversions. A zero length leaves the string null,
				// and then no element is written for it.
				if(point.Wpt.NameLen > 0)
					name = RayHelpers.ConvertXmlText(RayUtils.Iso88591ByteArrayToString(point.WptName), 960, 908);

				//Comment
				string comment = null;
				if(point.Wpt.CommentLen > 0)
				{
					comment = RayHelpers.ConvertXmlText(RayUtils.Iso88591ByteArrayToString(point.WptComment), 556, 608); 
				}

				gpxWriter.WriteStartElement(tagName);
				gpxWriter.WriteAttributeString("lat", latitude.ToString(CultureInfo.InvariantCulture));
				gpxWriter.WriteAttributeString("lon", longitude.ToString(CultureInfo.InvariantCulture));

				//Timestamp UTC
				TimeSpan timeOfDay = CyvarioToGPXTransformClass.SecondsToTimeSpan(RayHelpers.GetWaypointValue(point.Wpt, 388, 467), 362, 292);
				// Wpt.Date counts days from 1 January 1970; the time of day comes separately from
				// a seconds value. Example: Date 2 with a span of 1 h 2 min 5 s gives
				// 1970-01-03T01:02:05.
				DateTime epoch = new DateTime(1970, 1,1);
				DateTime date = epoch.AddDays(point.Wpt.Date);
				// Only the span's Hours, Minutes and Seconds are formatted, so any whole days in
				// it are dropped. No time-zone suffix is appended.
				string time = String.Format("{0:d4}-{1:d2}-{2:d2}T{3:d2}:{4:d2}:{5:d2}", date.Year, date.Month, date.Day, timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds);  

				// The order time, name, comment, sym, extensions follows the GPX 1.1 waypoint
				// child sequence.
				gpxWriter.WriteElementString("time", time);

				if(!string.IsNullOrEmpty(name))
				{
					gpxWriter.WriteElementString("name", name);
				}

				if(!string.IsNullOrEmpty(comment))
				{
					gpxWriter.WriteElementString(StringTable.DecodeString(182639832), comment);
				}

				//Symbol
				if(!tagName.Equals("trkpt"))
				{
					// An empty icon name from the lookup also produces no sym element.
					string symbol = StringTable.GetIconNameFor(point.Wpt.Symbol, 25, 96);
					if(!string.IsNullOrEmpty(symbol))
					{
						gpxWriter.WriteElementString("sym", symbol);
					}
				}

				// Depth is stored in hundredths: 1250 becomes 12.5 and is written only within 0 to
				// RayTypes.MaxDepth. Temperature is hundredths minus BaseTemperature and is kept
				// only between MinTemperature and MaxTemperature.
				double depth  = (double)(point.Wpt.Depth) / 100;
				bool hasDepth = depth >= 0 && depth <= RayTypes.MaxDepth;
				double temperature = ((double)point.Wpt.Temp / 100 - RayTypes.BaseTemperature);
				bool hasTemperature = temperature >= RayTypes.MinTemperature && temperature <= RayTypes.MaxTemperature;

				// The extensions element is emitted even when depth, temperature, GUID and group
				// are all absent.
				gpxWriter.WriteStartElement("extensions");
				if(hasDepth)
				{
					gpxWriter.WriteElementString("depth", depth.ToString(CultureInfo.InvariantCulture));
				}
				if(hasTemperature)
				{
					gpxWriter.WriteElementString("temperature", temperature.ToString(CultureInfo.InvariantCulture));
				}

				//GUID and group
				if(tagName.Equals("wpt") || tagName.Equals(GpxTag.rtept))
				{
					// The GUID uses the same format string as the route, track and segment GUIDs.
					gpxWriter.WriteElementString(GpxTag.fug_guid, point.RayGuid.ToString(StringTable.DecodeString(182639815)));
					if(point.Wpt.NumberOfGroups > 0)
					{
						// Only the first entry of WptGroupList is exported, once as the group name
						// and once as the group GUID.
						string groupGuid = point.WptGroupList[0].ToString(StringTable.DecodeString(182639815));
						string group = groupName(point.WptGroupList[0]);
						gpxWriter.WriteElementString(GpxTag.fug_wptgroup, group);
						gpxWriter.WriteElementString(GpxTag.fug_raygrp, groupGuid);
					}
				}
				// The first call closes extensions, the second closes the point element.
				gpxWriter.WriteEndElement();
				gpxWriter.WriteEndElement();

				if(OnWriterProgressEvent != null)
				{
					// Pre-incrementing means the listener's count includes this point.
					OnWriterProgressEvent(m_total, ++m_done);
				}
			}
		}

		/// <summary>
		/// Write Cyvario waypoints to the GPX writer
		/// </summary>
		/// <param name="gpxWriter"></param>
		private void writeWaypointsRay(XmlTextWriter gpxWriter)
		{
			if(m_points != null && m_points.Count > 0)
			{
				foreach (var point in m_points)
				{
					writeWaypointRay(gpxWriter, "wpt", point);
				}
			}
		}
		///<summary>
		/// <c>writeRoutes</c>
		/// <para>Write Cyvario routes to the GPX writer</para>
		/// <para>A route contains a name, a comment, a color and list of waypoints</para>
		///</summary>
		/// <param name="gpxWriter"></param>
		private void writeRoutes(XmlTextWriter gpxWriter)
		{
			CRoute route = null;
			if (m_routes != null && m_routes.Count > 0)
			{
				foreach(var routePair in m_routes)
				{
					route = routePair.RayObject;

					if(route != null)
					{
						// Opens the route element, which stays open until all its rtept children
						// are written.
						gpxWriter.WriteStartElement(StringTable.DecodeString(182639870));

						string name = null;
						// A name is written only when the length field is nonzero and the
						// converted text is non-empty. The comment below follows the same rule and
						// goes out as desc.
						if (route.Rte.NameLen > 0)
						{
							name = RayHelpers.ConvertXmlText(RayUtils.Iso88591ByteArrayToString(route.RteName), 226, 174);
							if (!string.IsNullOrEmpty(name))
							{
								gpxWriter.WriteElementString("name", name);
							}
						}

						string comment = null;
						if (route.Rte.CommentLen > 0)
						{
							comment = RayHelpers.ConvertXmlText(RayUtils.Iso88591ByteArrayToString(route.RteComment), 212, 152);
							if (!string.IsNullOrEmpty(comment))
							{
								gpxWriter.WriteElementString(GpxTag.desc, comment);
							}
						}

						// Route extensions must precede the rtept children in GPX 1.1. The colour
						// byte is cast to RayRouteColor and written as its name under type.
						gpxWriter.WriteStartElement("extensions");
						gpxWriter.WriteElementString("type", RayConst.RayColorName((RayConst.RayRouteColor)route.Rte.Color));
						gpxWriter.WriteElementString(GpxTag.fug_guid, route.RayGuid.ToString(StringTable.DecodeString(182639815)));
						gpxWriter.WriteEndElement();

						// Route points go through writeWaypointRay, so each reports its own
						// progress and gets a GUID and group like a waypoint.
						foreach(var point in routePair.Wpts)
						{
							writeWaypointRay(gpxWriter, GpxTag.rtept, point);
						}

						gpxWriter.WriteEndElement();

						// The route itself is counted after its points, matching the extra one per
						// route in m_total.
						if(OnWriterProgressEvent != null)
						{
							OnWriterProgressEvent(m_total, ++m_done);
						}
					}
				}
			}
		}

		/// <summary>
		/// Cyvario tracks
		/// <para>track: name, type, segments</para>
		/// <para>trackSeg: trkpt sequence</para>
		/// <para>trkpt fields : latitude, longitude, depth, temperature</para>
		/// </summary>
		/// <param name="gpxWriter"></param>
		private void writeTracks(XmlTextWriter gpxWriter)
		{
			CTrack track = null;
			CSegment[] trackSegs;
			CSegment trackSeg;
			CTrackPoint[] pts;
			CTrackPoint pt;
			Double latitude, longitude, depth, temperature;
			bool hasDepth, hasTemperature;

			if(m_tracks != null && m_tracks.Count > 0)
			{
				foreach(var track1 in m_tracks)
				{
					track = track1;

					if(track != null)
					{
						gpxWriter.WriteStartElement(StringTable.DecodeString(182639868));
						// The name bytes from GetTrackBytes become a string directly, without the
						// ConvertXmlText step used for routes and waypoints.
						gpxWriter.WriteElementString("name", RayUtils.Iso88591ByteArrayToString(RayHelpers.GetTrackBytes(track, 617, 514)));

						gpxWriter.WriteStartElement("extensions");
						gpxWriter.WriteElementString("type", RayConst.RayColorName((RayConst.RayRouteColor)track.Trk.Color));
						gpxWriter.WriteElementString(GpxTag.fug_guid, track.RayGuid.ToString(StringTable.DecodeString(182639815)));
						gpxWriter.WriteEndElement();

						// Segments are walked only when the array exists and the header count is
						// positive. The loop itself is bounded by the array length.
						if(track.Segments != null && track.Trk.SgmmentCount > 0)
						{
							trackSegs = track.Segments;

							for(int j = 0; j < trackSegs.Length; j++)
							{
								trackSeg = trackSegs[j];

								// A segment whose GetSegmentCount result is zero produces no
								// trkseg element at all.
								if(CyvarioToGPXTransformClass.GetSegmentCount(StringTable.GetSegmentStruct(trackSeg, 824, 842), 378, 335) > 0)
								{
									gpxWriter.WriteStartElement("trkseg");
									gpxWriter.WriteStartElement("extensions");
									gpxWriter.WriteElementString(GpxTag.fug_guid, trackSeg.RayGuid.ToString(StringTable.DecodeString(182639815)));
									gpxWriter.WriteEndElement();

									// Points are written inline rather than through
									// writeWaypointRay, so they carry no time, name, symbol or
									// GUID.
									pts = StringTable.GetSegmentStruct(trackSeg, 201, 187).PointList;
									foreach(var pt1 in pts)
									{
										pt = pt1;

										gpxWriter.WriteStartElement("trkpt");
										// North and East are turned into degrees by RayUtils
										// helpers, not by the OneDegreeInt division used for
										// waypoints.
										latitude = RayUtils.TrackPointLatitude(pt.North);
										gpxWriter.WriteAttributeString("lat", latitude.ToString(CultureInfo.InvariantCulture));
										longitude = RayUtils.TrackPointLongitude(pt.East);
										gpxWriter.WriteAttributeString("lon", longitude.ToString(CultureInfo.InvariantCulture));

										// Same hundredths scaling and range checks as for
										// waypoints; the 100d divisor forces floating-point
										// division.
										depth = pt.Depth / 100d;
										hasDepth = depth >= 0 && depth <= RayTypes.MaxDepth;
										temperature = ((double)pt.Temperature / 100 - RayTypes.BaseTemperature);
										hasTemperature = temperature >= RayTypes.MinTemperature && temperature <= RayTypes.MaxTemperature;

										gpxWriter.WriteStartElement("extensions");
										if(hasDepth)
										{
											gpxWriter.WriteElementString("depth", depth.ToString(CultureInfo.InvariantCulture));
										}
										if(hasTemperature)
										{
											gpxWriter.WriteElementString("temperature", temperature.ToString(CultureInfo.InvariantCulture));
										}
										gpxWriter.WriteEndElement();
										gpxWriter.WriteEndElement();

										if(OnWriterProgressEvent != null)
										{
											OnWriterProgressEvent(m_total, ++m_done);
										}
									}
									gpxWriter.WriteEndElement();
								}
							}

							// One report per track, issued after all its points and only when its
							// segments were walked.
							if(OnWriterProgressEvent != null)
							{
								OnWriterProgressEvent(m_total, ++m_done);
							}
						}
						// Closes the track element opened at the start of the iteration.
						gpxWriter.WriteEndElement();
					}
				}
			}
		}

		/// <summary>
		/// Returns an XDocument representing the GPX file to be produced with all the Cyvario data
		/// </summary>
		/// <returns></returns>
		public XDocument ToXDocument()
		{
			// Returns null only when waypoints, routes and tracks are all null. Empty lists still
			// yield a document holding just the header.
			if(m_points == null && m_tracks == null && m_routes == null)
				return null;

			MemoryStream stream = new MemoryStream();
			XDocument doc = null;
			using(XmlTextWriter gpxWriter = new XmlTextWriter(stream, Encoding.UTF8))
			{
				// The header, waypoints, routes, tracks order follows the child sequence GPX 1.1
				// requires inside gpx.
				writeHeader(gpxWriter);
				writeWaypointsRay(gpxWriter);
				writeRoutes(gpxWriter);
				writeTracks(gpxWriter);
				// Closes the gpx root left open by writeHeader. Flush then pushes buffered text
				// into the stream before it is rewound.
				gpxWriter.WriteEndDocument();
				gpxWriter.Flush();

				// Rewinding lets Load read from the first byte instead of the end of the written
				// data.
				stream.Seek(0, SeekOrigin.Begin);
				try
				{
					doc = XDocument.Load(stream);
				}
				finally
				{
					// Runs even if parsing throws, so the writer is released while the exception
					// still propagates to the caller.
					gpxWriter.Close();
				}
			}
			return doc;
		}

		/// <summary>
		/// Saves the result of the generation of the GPX document to a file
		/// <param name="fileName"></param>
		/// </summary>
		/// <returns></returns>
		public bool ToFile(string fileName)
		{
			XDocument doc;
			bool ret;

			// The document is built before the file name is checked. Exceptions raised while
			// building are not caught here.
			doc = ToXDocument();
			if (doc == null || string.IsNullOrEmpty(fileName))
				return false;


			// Any exception from Save is swallowed and reported as false.
			try
			{
				doc.Save(fileName);
				ret = true;
			}
			catch
			{
				ret = false;
			}

			return ret;
		}

		/// <summary>
		/// Returns a Stream representing the GPX file to be produced with all the Cyvario data
		/// </summary>
		/// <returns></returns>
		public Stream ToStream()
		{
			XDocument doc;
			Stream retval = null;
			bool ret;

			doc = ToXDocument();
			if (doc == null)
				return null;
			try
			{
				// The caller owns the returned MemoryStream, which is rewound so reading starts at
				// the beginning.
				retval = new MemoryStream();
				doc.Save(retval);
				retval.Position = 0;
				// An empty stream or any exception during Save makes the method return null.
				ret = (retval.Length > 0);
			}
			catch
			{
				ret = false;
			}

			return ret ? retval : null;
		}
	}
}
