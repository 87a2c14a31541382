/*
 * Adds a 32-bit FLOB value after the CWM_GUIDAndSequenceNumber fields for START_TRANSACTION. It is
 * read at offset 16, appended by Buffer as 4 bytes, and counted by Size.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace TalvaTro
{
    public class CWM_StartTransaction : CWM_GUIDAndSequenceNumber
    {
        private uint m_flob;

        public CWM_StartTransaction()
            : base(RayConst.START_TRANSACTION)
        {
        }

        public CWM_StartTransaction(byte[] buffer, short length)
            : base(RayConst.START_TRANSACTION, buffer, length)
        {
            // Requires at least 20 bytes; the offset matches Buffer's output only if the base
            // encoding is 16 bytes, and a message built empty leaves FLOB at 0.
            m_flob = BitConverter.ToUInt32(buffer, 16);
        }

        public uint FLOB
        {
            get
            {
                return m_flob;
            }
            set
            {
                m_flob = value;
            }
        }

        public byte[] Buffer()
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = base.Buffer();
            memoryStream.Write(buffer, 0, buffer.Length);
            memoryStream.Write(BitConverter.GetBytes(m_flob), 0, 4);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            return base.Size() + Marshal.SizeOf(m_flob);
        }
    }
}
