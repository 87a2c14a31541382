/*
 * Wraps single field reads, stream calls, byte conversions and XML lookups used by the converter
 * behind static methods that each take an extra key and selector pair. Every method loops on a
 * switch over selector XOR key and returns or acts only when that value equals one of its case
 * labels, so the pair chooses the operation. Where a method has several labels, the pair also
 * picks which field or test is used. No state is shared between calls; each helper just forwards
 * to the stream, XML node, struct or ray object passed to it.
 */
using System;
using System.Text;
using TalvaTro;
using System.IO;
using CyvarioToGPX;
using System.Xml.Linq;

namespace FSHToGPX
{
    /// <summary>
    /// Callback signature for reporting conversion progress as a done amount against a total, both
    /// passed as doubles.
    /// </summary>
    public delegate void ConvertorProgressEvent(double total, double done);

    /// <summary>
    /// Stateless accessors over streams, strings, XML nodes and ray objects, each gated by the key
    /// and selector XOR.
    /// </summary>
    internal sealed class StreamAndXmlHelpers
    {
        /// <summary>
        /// The pair picks one of two tests. For example, key 5 and selector 44 give 5 XOR 44 = 41
        /// and return true for a null or empty path without touching the disk. Key 5 and selector
        /// 47 give 42 and ask the file system whether the path exists.
        /// </summary>
        internal static bool FileExists(string path,
                              int key, int selector)
        {
            // The loop body changes neither argument, so a pair whose XOR matches no case never
            // returns; callers must pass a matching pair.
            while (true)
            {
                switch (selector ^ key)
                {
                    case 41:
                        return string.IsNullOrEmpty(path);
                    case 42:
                        return File.Exists(path);
                }
            }
        }

        /// <summary>
        /// Returns the header's FlobLen as a ushort when selector XOR key is 3.
        /// </summary>
        internal static ushort GetFlobLength(CFileRayObjectHeader header,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 3:
                        return header.FlobLen;
                }
            }
        }

        /// <summary>
        /// Gives the stream under the reader, so callers can read or seek bytes directly; data the
        /// reader has already buffered is not reflected in that stream's position.
        /// </summary>
        internal static Stream GetReaderBaseStream(StreamReader reader,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 88:
                        return reader.BaseStream;
                }
            }
        }

        /// <summary>
        /// Returns the attribute's string value; a null attribute, as returned by an absent lookup,
        /// throws rather than giving an empty value.
        /// </summary>
        internal static string GetAttributeValue(XAttribute attribute,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 43:
                        return attribute.Value;
                }
            }
        }

        /// <summary>
        /// XNamespace.Get returns the same namespace instance for equal strings, so names built
        /// from repeated calls compare equal.
        /// </summary>
        internal static XNamespace GetNamespace(string name,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 108:
                        return XNamespace.Get(name);
                }
            }
        }

        /// <summary>
        /// Returns the object's Size() result as a uint, for use alongside the bytes from
        /// GetRayObjectBuffer.
        /// </summary>
        internal static uint GetRayObjectSize(CRayObject rayObject,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 70:
                        return rayObject.Size();
                }
            }
        }

        /// <summary>
        /// Returns whatever byte array the ray object's Buffer() gives when the XOR is 16.
        /// </summary>
        internal static byte[] GetRayObjectBuffer(CRayObject rayObject,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 16:
                        return rayObject.Buffer();
                }
            }
        }

        /// <summary>
        /// Returns the next byte as 0 to 255, or -1 once the stream is at its end, so callers must
        /// check for -1 before narrowing to byte.
        /// </summary>
        internal static int ReadNextByte(Stream stream,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 126:
                        return stream.ReadByte();
                }
            }
        }

        /// <summary>
        /// Writes count bytes from buffer starting at offset; offset plus count must not exceed the
        /// buffer length or the stream throws.
        /// </summary>
        internal static void WriteBytes(Stream stream,
                              byte[] buffer, int offset, int count,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 10:
                        stream.Write(buffer, offset, count);
                        return;
                }
            }
        }

        /// <summary>
        /// Reads the current position, which throws on streams that do not support seeking.
        /// </summary>
        internal static long GetStreamPosition(Stream stream,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 94:
                        return stream.Position;
                }
            }
        }

        /// <summary>
        /// Delegates to RayUtils to encode the text as ISO 8859-1 bytes when the XOR is 99.
        /// </summary>
        internal static byte[] GetIso88591Bytes(string text,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 99:
                        return RayUtils.StringToIso88591ByteArray(text);
                }
            }
        }

        /// <summary>
        /// Same string length as WaypointAccessors.GetStringLength but gated by 24 instead of 108,
        /// so the two are not interchangeable for a given pair.
        /// </summary>
        internal static int GetStringLength(string text,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 24:
                        return text.Length;
                }
            }
        }

        /// <summary>
        /// Index must lie in 0 to length minus 1, otherwise the string indexer throws.
        /// </summary>
        internal static char GetCharAt(string text,
                              int index, int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 112:
                        return text[index];
                }
            }
        }

    }

    /// <summary>
    /// Accessors over waypoint, group and route structures, plus raw byte reads and XML lookups,
    /// again selected by key XOR selector.
    /// </summary>
    internal sealed class WaypointAccessors
    {
        /// <summary>
        /// Four labels pick latitude, longitude, LatMC or LonMC. For example, key 1 and selector
        /// 124 give 125 and return Lat, while key 1 and selector 129 give 128 and return LonMC.
        /// </summary>
        internal static int GetWaypointCoordinate(CWaypointStruct waypoint,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 125:
                        return waypoint.Lat;
                    case 126:
                        return waypoint.Lon;
                    case 127:
                        return waypoint.LatMC;
                    case 128:
                        return waypoint.LonMC;
                }
            }
        }

        /// <summary>
        /// Labels 72 to 76 select TD1, TD2, RepetionInterval, Depth or Time, all returned as uint.
        /// </summary>
        internal static uint GetWaypointTimeField(CWaypointStruct waypoint,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 72:
                        return waypoint.TD1;
                    case 73:
                        return waypoint.TD2;
                    case 74:
                        return waypoint.RepetionInterval;
                    case 75:
                        return waypoint.Depth;
                    case 76:
                        return waypoint.Time;
                }
            }
        }

        /// <summary>
        /// Labels 69 to 71 select Temp, Date or NumberOfGroups as a ushort; for example, key 2 and
        /// selector 69 give 71 and return NumberOfGroups.
        /// </summary>
        internal static ushort GetWaypointHeaderField(CWaypointStruct waypoint,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 69:
                        return waypoint.Temp;
                    case 70:
                        return waypoint.Date;
                    case 71:
                        return waypoint.NumberOfGroups;
                }
            }
        }

        /// <summary>
        /// Unwraps the file group to its Grp object, which GetGroupWaypointIds and GetGroupStruct
        /// take next.
        /// </summary>
        internal static CGroup GetGroup(CFileGroup fileGroup,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 118:
                        return fileGroup.Grp;
                }
            }
        }

        /// <summary>
        /// Returns the group's waypoint list as ulong identifiers, distinct from the CFileWaypoint
        /// array that GetGroupWaypoints returns for the file group.
        /// </summary>
        internal static ulong[] GetGroupWaypointIds(CGroup group,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 45:
                        return group.GrpWaypointList;
                }
            }
        }

        internal static CFileWaypoint[] GetGroupWaypoints(CFileGroup fileGroup,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 63:
                        return fileGroup.GrpWaypointList;
                }
            }
        }

        /// <summary>
        /// Unwraps a file route to its Rte object when the XOR is 59.
        /// </summary>
        internal static CRoute GetRoute(CFileRoute fileRoute,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 59:
                        return fileRoute.Rte;
                }
            }
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than count, and returns 0 at end of stream, so
        /// callers needing a full block must loop on the result.
        /// </summary>
        internal static int ReadBytes(Stream stream,
                              byte[] buffer, int offset, int count,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 28:
                        return stream.Read(buffer, offset, count);
                }
            }
        }

        internal static int GetStringLength(string text,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 108:
                        return text.Length;
                }
            }
        }

        /// <summary>
        /// Encodes the whole string with the given encoding; the byte count depends on that
        /// encoding, not on the string length.
        /// </summary>
        internal static byte[] GetEncodedBytes(Encoding encoding,
                              string text,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 47:
                        return encoding.GetBytes(text);
                }
            }
        }

        /// <summary>
        /// Reads two bytes at startIndex in the machine's byte order; startIndex plus 2 must not
        /// exceed the buffer length.
        /// </summary>
        internal static ushort ReadUInt16(byte[] buffer, int startIndex,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 31:
                        return BitConverter.ToUInt16(buffer, startIndex);
                }
            }
        }

        /// <summary>
        /// Root is null for a document with no root element, so callers must check before reading
        /// attributes.
        /// </summary>
        internal static XElement GetRootElement(XDocument document,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 110:
                        return document.Root;
                }
            }
        }

        /// <summary>
        /// IsEmpty is true only for an element written without content, as a self-closing tag, not
        /// for one that merely has no child elements.
        /// </summary>
        internal static bool IsElementEmpty(XElement element,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 28:
                        return element.IsEmpty;
                }
            }
        }

        /// <summary>
        /// Returns null when the element has no attribute with that name, which GetAttributeValue
        /// does not accept.
        /// </summary>
        internal static XAttribute GetAttribute(XElement element, XName name,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 93:
                        return element.Attribute(name);
                }
            }
        }

        /// <summary>
        /// Label 8 returns the waypoint's name bytes and label 9 its comment bytes; both are raw
        /// byte arrays, so decoding is left to the caller.
        /// </summary>
        internal static byte[] GetWaypointText(CWaypoint waypoint,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 8:
                        return waypoint.WptName;
                    case 9:
                        return waypoint.WptComment;
                }
            }
        }

        internal static CGroupStruct GetGroupStruct(CGroup group,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 34:
                        return group.Grp;
                }
            }
        }

        /// <summary>
        /// Gives the waypoint count stored in the group structure, reached through GetGroup then
        /// GetGroupStruct.
        /// </summary>
        internal static ushort GetNumberOfWaypoints(CGroupStruct groupStruct,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 35:
                        return groupStruct.NumberOfWaypoints;
                }
            }
        }

        internal static Stream GetWriterBaseStream(StreamWriter writer,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 127:
                        return writer.BaseStream;
                }
            }
        }

        internal static byte[] GetHeaderBuffer(CFileRayObjectHeader header,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 16:
                        return header.Buffer();
                }
            }
        }

        /// <summary>
        /// Buffer.BlockCopy counts offsets and length in bytes, not elements, and accepts only
        /// arrays of primitive types.
        /// </summary>
        internal static void CopyArray(Array source, int sourceOffset, Array destination, int destinationOffset, int count,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 117:
                        Buffer.BlockCopy(source, sourceOffset, destination, destinationOffset, count);
                        return;
                }
            }
        }

        /// <summary>
        /// Produces the four bytes of the int in the machine's byte order, the inverse of the
        /// layout ReadUInt16 assumes for its two bytes.
        /// </summary>
        internal static byte[] GetIntBytes(int value,
                              int key, int selector)
        {
            while (true)
            {
                switch (selector ^ key)
                {
                    case 127:
                        return BitConverter.GetBytes(value);
                }
            }
        }

    }

}
