/*
 * Adds a 32-bit event value after the CWM_NoProperty fields. The buffer constructor reads it at
 * byte offset 4, Buffer appends it after the base bytes in BitConverter's host byte order, and
 * Size grows by 4.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace TalvaTro
{
    public class CWM_Event : CWM_NoProperty
    {
        private uint m_event;

        public CWM_Event(uint messageID)
            : base(messageID)
        {
            m_event = 0u;
        }

        public CWM_Event(uint messageID, byte[] buffer, short length)
            : base(messageID, buffer, length)
        {
            // Offset 4 must equal the length of the base encoding for a round trip through Buffer
            // to read back the same value; ToUInt32 throws if the buffer holds fewer than 8 bytes.
            m_event = BitConverter.ToUInt32(buffer, 4);
        }

        public uint Event
        {
            get
            {
                return m_event;
            }
            set
            {
                m_event = value;
            }
        }

        public byte[] Buffer()
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = base.Buffer();
            memoryStream.Write(buffer, 0, buffer.Length);
            memoryStream.Write(BitConverter.GetBytes(m_event), 0, 4);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            return base.Size() + Marshal.SizeOf(m_event);
        }
    }
}
