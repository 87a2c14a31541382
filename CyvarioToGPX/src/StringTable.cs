/*
 * Turns integer ids into strings and wraps framework calls and members of route, track, segment
 * and ray objects in pass-through helpers. DecodeString maps an id to a slot by XOR with a fixed
 * constant and returns the cached string if that slot is filled. Otherwise it takes the stored
 * characters for that slot from GetEncodedString, XORs them with a repeating key, caches the
 * result and returns it. Every helper takes two trailing int arguments. Most ignore them, but
 * WriteAttributeOrElement and FinishWriting choose their action from the XOR of the pair. Cache is
 * shared static state that is filled lazily and never cleared.
 */
namespace CyvarioToGPX
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using TalvaTro;

    internal sealed class StringTable {
        /// <summary>
        /// Eight characters, applied cyclically: character i of a stored string is XORed with
        /// Key[(i + id) % 8], so the offset into the key depends on the caller's id rather than on
        /// the slot index.
        /// </summary>
        private static readonly char[] Key;

        /// <summary>
        /// One slot per index 0 to 101, matching the cases in GetEncodedString; null means the slot
        /// has not been decoded yet.
        /// </summary>
        private static readonly string[] Cache;

        /// <summary>
        /// The static constructor runs before first use, so Key and Cache are always set before
        /// DecodeString reads them.
        /// </summary>
        static StringTable() {
            Key = new char[] { '⠙', 'ࣽ', '\u0C4F', 'ـ', 'ㅻ', 'ᇊ', '㡀', 'ඃ' };
            Cache = new string[102];
        }

        internal static string DecodeString(int id)
        {
            // An id whose XOR with the constant falls outside 0..101 makes the Cache lookup throw
            // IndexOutOfRangeException before any decoding starts. A negative id always gives a
            // negative index, so the modulo below never sees a negative id.
            int index = id ^ 182639827;
            string value = Cache[index];
            // Slots that decode to an empty string hold "" rather than null, so they count as
            // cached after their first call.
            if (value != null)
                return value;

            // Because Cache has exactly 102 slots, only indices 0..101 get this far, so the null
            // from GetEncodedString's default case is never reached from here.
            string encoded = GetEncodedString(index);
            int length;
            char[] chars = new char[length = encoded.Length];
            char[] key = Key;
            int keyLength = key.Length;
            for (int i = 0; i < length; i++)
                chars[i] = (char)(ushort)(encoded[i] ^ key[(i + id) % keyLength]);

            value = new string(chars);
            // Unsynchronized write; two threads decoding the same slot compute the same value, so
            // whichever store lands last leaves the same result.
            Cache[index] = value;
            return value;
        }

        private static string GetEncodedString(int index)
        {
            // Many cases share an empty-string return, so those ids all decode to "" whatever the
            // key.
            switch (index)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    return "";
                case 6: return "ᆦ㠡\u0DF7";
                case 7: return "ㄗᆥ㠮";
                case 8:
                case 9:
                case 10:
                    return "";
                case 11: return "⡺\u0890\u0C3B";
                case 12: return "\u0DF7⡫\u0896ిش";
                case 13: return "㠳\u0DFA⡴";
                case 14:
                case 15:
                case 16:
                    return "";
                case 17: return "సذㄏ";
                case 18:
                case 19:
                    return "";
                case 20: return "ෛ";
                case 21:
                case 22:
                    return "";
                case 23: return "ㄜᆺ㠸";
                case 24:
                    return "";
                case 25: return "౾ٮㅊ";
                case 26:
                case 27:
                    return "";
                case 28: return "\u0DFB⡴\u0891డس";
                case 29:
                case 30:
                case 31:
                case 32:
                case 33:
                case 34:
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                    return "";
                case 43: return "⡭࢘షش";
                case 44:
                    return "";
                case 45: return "㠲\u0DF7⡼";
                case 46:
                    return "";
                case 47: return "ㄏᆸ㠫";
                case 48:
                    return "";
                case 49: return "పجㄞ";
                case 50:
                case 51:
                    return "";
                case 52: return "\u0DE4⡬\u0894ఫ";
                case 53:
                case 54:
                    return "";
                case 55: return "ㄗᆣ㠮෦";
                case 56:
                case 57:
                case 58:
                case 59:
                    return "";
                case 60: return "\u0DBF⡾ࢍష٠";
                case 61:
                case 62:
                case 63:
                case 64:
                case 65:
                case 66:
                case 67:
                case 68:
                    return "";
                case 69: return "㡬";
                case 70: return "ᇶ";
                case 71:
                    return "";
                case 72: return "٢ㅛᆦ㠯෭⠤ࣟ";
                case 73: return "౭پ";
                case 74:
                case 75:
                    return "";
                case 76: return "\u0DBF⡺\u0890\u0C3Bپ";
                case 77:
                    return "";
                case 78: return "ᇶ㠴෪⡴࢘\u0C71";
                case 79:
                case 80:
                case 81:
                case 82:
                case 83:
                case 84:
                case 85:
                case 86:
                case 87:
                case 88:
                case 89:
                case 90:
                case 91:
                    return "";
                case 92: return "\u0DBF⠶";
                case 93: return "㡾";
                case 94:
                case 95:
                case 96:
                case 97:
                case 98:
                case 99:
                case 100:
                case 101:
                    return "";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The token pair is ignored; the result is string.Format with the given provider.
        /// </summary>
        internal static string FormatString(IFormatProvider provider, string format, object[] args, int token1, int token2)
        {
            return string.Format(provider, format, args);
        }

        internal static ulong GetRayGuid(CRayObject rayObject, int token1, int token2)
        {
            return rayObject.RayGuid;
        }

        internal static void WriteAttributeOrElement(XmlWriter writer, string name, string value, int token1, int token2)
        {
            // Writes an element only when the tokens XOR to 95 and an attribute for every other
            // pair. For example, token1 5 and token2 90 give 5 ^ 90 = 95, which selects an
            // element.
            if ((token2 ^ token1) == 95)
                writer.WriteElementString(name, value);
            else
                writer.WriteAttributeString(name, value);
        }

        /// <summary>
        /// date is passed by reference but not changed; AddDays returns a new DateTime.
        /// </summary>
        internal static DateTime AddDays(ref DateTime date, double days, int token1, int token2)
        {
            return date.AddDays(days);
        }

        internal static ulong ParseUInt64(string text, NumberStyles styles, int token1, int token2)
        {
            // ulong.Parse throws FormatException or OverflowException on text that does not fit
            // the styles or the range of a ulong.
            return ulong.Parse(text, styles);
        }

        internal static ulong[] GetRouteWaypoints(CRoute route, int token1, int token2)
        {
            return route.RteWaypointList;
        }

        internal static string GetIconNameFor(int icon, int token1, int token2)
        {
            return RayUtils.GetIconName(icon);
        }

        internal static void SetFormatting(XmlTextWriter writer, Formatting formatting, int token1, int token2)
        {
            writer.Formatting = formatting;
        }

        internal static void WriteText(TextWriter writer, string text, int token1, int token2)
        {
            writer.Write(text);
        }

        internal static void WriteDocumentStart(XmlWriter writer, bool standalone, int token1, int token2)
        {
            writer.WriteStartDocument(standalone);
        }

        internal static void CloseWriter(TextWriter writer, int token1, int token2)
        {
            writer.Close();
        }

        /// <summary>
        /// XDocument.Load throws XmlException when the reader's text is not well-formed XML.
        /// </summary>
        internal static XDocument LoadDocument(TextReader reader, int token1, int token2)
        {
            return XDocument.Load(reader);
        }

        internal static void FinishWriting(XmlWriter writer, int token1, int token2)
        {
            // The token XOR picks one action: 59 closes the current element, 60 ends the document
            // and 61 flushes. Any other value does nothing.
            switch (token2 ^ token1)
            {
                case 59:
                    writer.WriteEndElement();
                    break;
                case 60:
                    writer.WriteEndDocument();
                    break;
                case 61:
                    writer.Flush();
                    break;
            }
        }

        internal static CSegment[] GetTrackSegments(CTrack track, int token1, int token2)
        {
            return track.Segments;
        }

        internal static CSegmentStruct GetSegmentStruct(CSegment segment, int token1, int token2)
        {
            return segment.Sgm;
        }

        internal static void SetStreamPosition(Stream stream, long position, int token1, int token2)
        {
            // Setting Position throws NotSupportedException on a stream that cannot seek.
            stream.Position = position;
        }

        internal static void SaveDocument(XDocument document, Stream stream, int token1, int token2)
        {
            // The document is written at the stream's current position, so a caller that wants it
            // at the start sets Position first.
            document.Save(stream);
        }

        internal static long GetStreamLength(Stream stream, int token1, int token2)
        {
            return stream.Length;
        }

        internal static string ConcatStrings(string[] values, int token1, int token2)
        {
            return string.Concat(values);
        }

        internal static DateTime GetUtcNow(int token1, int token2)
        {
            return DateTime.UtcNow;
        }

        internal static TimeSpan GetTimeSpanBetween(DateTime end, DateTime start, int token1, int token2)
        {
            // The result is end minus start, so it is negative when start is later than end.
            return end - start;
        }

        internal static string[] SplitString(string text, char[] separators, int token1, int token2)
        {
            // With no split options, adjacent separators produce empty entries in the result.
            return text.Split(separators);
        }

        internal static int ToMercatorLatitude(int latitude, int token1, int token2)
        {
            return RayUtils.ConvertSphericalLatToMercatorLat(latitude);
        }
    }
}
