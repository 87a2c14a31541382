/*
 * Adds a 32-bit change state after the CWM_GUID fields, read from byte offset 12 and appended by
 * Buffer in host byte order. Subclasses such as CWM_WaypointChanged supply the message ID.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace TalvaTro
{
    public class CWM_ItemChanged : CWM_GUID
    {
        private uint m_changeState;

        public CWM_ItemChanged(uint messageID)
            : base(messageID)
        {
            m_changeState = 0u;
        }

        public CWM_ItemChanged(uint messageID, byte[] buffer, short length)
            : base(messageID, buffer, length)
        {
            // Offset 12 matches Buffer's output only if the base encoding is 12 bytes long, and
            // parsing needs at least 16 bytes.
            m_changeState = BitConverter.ToUInt32(buffer, 12);
        }

        public uint ChangeState
        {
            get
            {
                return m_changeState;
            }
            set
            {
                m_changeState = value;
            }
        }

        public byte[] Buffer()
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = base.Buffer();
            memoryStream.Write(buffer, 0, buffer.Length);
            memoryStream.Write(BitConverter.GetBytes(m_changeState), 0, 4);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            // Marshal.SizeOf of the uint is 4, the same count Buffer writes.
            return base.Size() + Marshal.SizeOf(m_changeState);
        }
    }
}
