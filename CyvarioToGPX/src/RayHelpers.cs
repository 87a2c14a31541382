/*
 * Wraps single calls to XML, string, culture, time and Ray exchange APIs, plus field reads from
 * waypoint, track and group structs, behind static methods. Every method takes two integer keys
 * and proceeds only once key2 XOR key1 equals its own constant. Methods with several possible
 * results pick one by that XOR value. No state is shared between calls. A key pair matching none
 * of a method's values makes the call spin forever.
 */
using System;
using TalvaTro;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace CyvarioToGPX
{
	internal sealed class RayHelpers
	{
		internal static CGroupStruct GetGroup(CGroup group, int key1, int key2)
		{
			// Spins until the keys XOR to 104, so any other pair never returns.
			while ((key2 ^ key1) != 104)
			{
			}
			return group.Grp;
		}

		/// <summary>
		/// Picks the operation from key2 XOR key1: 76 escapes text for XML, 77 strips directory and
		/// extension from a path, 78 unescapes; for example keys 70 and 10 give 76, so the text is
		/// escaped.
		/// </summary>
		internal static string ConvertXmlText(string text, int key1, int key2)
		{
			for (;;)
			{
				switch (key2 ^ key1)
				{
				case 76:
					return RayUtils.EscapeXmlString(text);
				case 77:
					return Path.GetFileNameWithoutExtension(text);
				case 78:
					return RayUtils.UnescapeXmlString(text);
				}
			}
		}

		/// <summary>
		/// An XOR of 111 reads latitude and 112 reads longitude; any other value loops.
		/// </summary>
		internal static int GetPosition(CWaypointStruct waypoint, int key1, int key2)
		{
			for (;;)
			{
				switch (key2 ^ key1)
				{
				case 111:
					return waypoint.Lat;
				case 112:
					return waypoint.Lon;
				}
			}
		}

		internal static string GetAttributeValue(XAttribute attribute, int key1, int key2)
		{
			while ((key2 ^ key1) != 59)
			{
			}
			return attribute.Value;
		}

		internal static XName MakeXName(XNamespace ns, string localName, int key1, int key2)
		{
			while ((key2 ^ key1) != 83)
			{
			}
			return ns + localName;
		}

		internal static XElement FindElement(XContainer container, XName name, int key1, int key2)
		{
			while ((key2 ^ key1) != 63)
			{
			}
			return container.Element(name);
		}

		internal static void BeginElement(XmlWriter writer, string name, int key1, int key2)
		{
			while ((key2 ^ key1) != 121)
			{
			}
			writer.WriteStartElement(name);
		}

		internal static CultureInfo GetInvariantCulture(int key1, int key2)
		{
			while ((key2 ^ key1) != 70)
			{
			}
			return CultureInfo.InvariantCulture;
		}

		/// <summary>
		/// An XOR of 87 returns the waypoint time and 88 its depth.
		/// </summary>
		internal static uint GetWaypointValue(CWaypointStruct waypoint, int key1, int key2)
		{
			for (;;)
			{
				switch (key2 ^ key1)
				{
				case 87:
					return waypoint.Time;
				case 88:
					return waypoint.Depth;
				}
			}
		}

		internal static string FormatText(string format, object[] args, int key1, int key2)
		{
			while ((key2 ^ key1) != 49)
			{
			}
			return string.Format(format, args);
		}

		/// <summary>
		/// Forwards the range straight to the exchange; ids is replaced by that call's output array
		/// and its uint result is returned unchanged.
		/// </summary>
		internal static uint GetSortedRayObjects(RayExchange exchange, CRayObjectType type, uint first, uint count, ref ulong[] ids, int key1, int key2)
		{
			while ((key2 ^ key1) != 31)
			{
			}
			return exchange.GetSortedListOfRayObjects(type, first, count, out ids);
		}

		internal static bool IsBlank(string text, int key1, int key2)
		{
			while ((key2 ^ key1) != 62)
			{
			}
			return string.IsNullOrEmpty(text);
		}

		/// <summary>
		/// Closes the reader, so callers must not read from it afterwards.
		/// </summary>
		internal static void CloseReader(TextReader reader, int key1, int key2)
		{
			while ((key2 ^ key1) != 107)
			{
			}
			reader.Close();
		}

		internal static string FormatId(ref ulong id, string format, int key1, int key2)
		{
			while ((key2 ^ key1) != 58)
			{
			}
			return id.ToString(format);
		}

		internal static byte[] GetTrackBytes(CTrack track, int key1, int key2)
		{
			while ((key2 ^ key1) != 107)
			{
			}
			return track.Name;
		}

		/// <summary>
		/// An XOR of 63 gives north, 64 east and 65 depth; for example keys 60 and 124 give 64, so
		/// east is returned.
		/// </summary>
		internal static int GetPointCoordinate(CTrackPoint point, int key1, int key2)
		{
			for (;;)
			{
				switch (key2 ^ key1)
				{
				case 63:
					return point.North;
				case 64:
					return point.East;
				case 65:
					return point.Depth;
				}
			}
		}

		internal static string ConcatStrings(string first, string second, string third, int key1, int key2)
		{
			while ((key2 ^ key1) != 56)
			{
			}
			return first + second + third;
		}

		internal static XElement GetDocumentRoot(XDocument document, int key1, int key2)
		{
			while ((key2 ^ key1) != 120)
			{
			}
			return document.Root;
		}

		internal static bool IsElementEmpty(XElement element, int key1, int key2)
		{
			while ((key2 ^ key1) != 67)
			{
			}
			return element.IsEmpty;
		}

		/// <summary>
		/// The default is passed through to RayUtils.DoubleFromString, which decides when it
		/// applies.
		/// </summary>
		internal static double ParseDouble(string text, double defaultValue, int key1, int key2)
		{
			while ((key2 ^ key1) != 81)
			{
			}
			return RayUtils.DoubleFromString(text, defaultValue);
		}

		/// <summary>
		/// The time is passed by reference but only read; ToUniversalTime converts Local or
		/// Unspecified kinds and leaves Utc values as they are.
		/// </summary>
		internal static DateTime ToUtcTime(ref DateTime time, int key1, int key2)
		{
			while ((key2 ^ key1) != 124)
			{
			}
			return time.ToUniversalTime();
		}

		internal static double GetTotalSeconds(ref TimeSpan span, int key1, int key2)
		{
			while ((key2 ^ key1) != 78)
			{
			}
			return span.TotalSeconds;
		}

		/// <summary>
		/// The flag goes to the exchange as its last argument, and rayObject is set by that call.
		/// </summary>
		internal static uint CheckOutRayObject(RayExchange exchange, ulong guid, CRayObjectType type, out CRayObject rayObject, bool flag, int key1, int key2)
		{
			while ((key2 ^ key1) != 72)
			{
			}
			return exchange.CheckOutRayObjectByGUID(guid, type, out rayObject, flag);
		}
	}
}
