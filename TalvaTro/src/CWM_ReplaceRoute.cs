/*
 * Adds the 64-bit GUID of the route to replace after the CWM_GUIDAndSequenceNumber fields under
 * REPLACE_ROUTE. Parsing reads it at offset 16, Buffer appends its 8 bytes after the base bytes,
 * and Size adds 8.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace TalvaTro
{
    public class CWM_ReplaceRoute : CWM_GUIDAndSequenceNumber
    {
        private ulong m_routeGUIDToReplace;

        public CWM_ReplaceRoute()
            : base(RayConst.REPLACE_ROUTE)
        {
        }

        public CWM_ReplaceRoute(byte[] buffer, short length)
            : base(RayConst.REPLACE_ROUTE, buffer, length)
        {
            // Needs at least 24 bytes in the buffer, and the offset matches Buffer only if the
            // base encoding is 16 bytes; a message built empty keeps the field's default 0 until
            // set.
            m_routeGUIDToReplace = BitConverter.ToUInt64(buffer, 16);
        }

        public ulong RouteGUIDToReplace
        {
            get
            {
                return m_routeGUIDToReplace;
            }
            set
            {
                m_routeGUIDToReplace = value;
            }
        }

        public byte[] Buffer()
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = base.Buffer();
            memoryStream.Write(buffer, 0, buffer.Length);
            memoryStream.Write(BitConverter.GetBytes(m_routeGUIDToReplace), 0, 8);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            return base.Size() + Marshal.SizeOf(m_routeGUIDToReplace);
        }
    }
}
