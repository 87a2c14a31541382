/*
 * Extends the sequence-number message with a 32-bit user ID and a 64-bit GUID. The buffer
 * constructor reads them at byte offsets 8 and 12; Buffer writes them in that same order after the
 * base bytes, and Size adds 4 + 8 = 12 to the base size.
 */
using System.Runtime.InteropServices;
using System;
using System.IO;

namespace TalvaTro
{
    public class CWM_GUIDSequenceNumberAndUserID : CWM_SequenceNumber
    {
        private uint m_userid;

        private ulong m_guid;

        public CWM_GUIDSequenceNumberAndUserID(uint messageID)
            : base(messageID)
        {
            m_userid = 0u;
            m_guid = 0uL;
        }

        public CWM_GUIDSequenceNumberAndUserID(uint messageID, byte[] buffer, short length)
            : base(messageID, buffer, length)
        {
            // These offsets line up with Buffer only if the base encoding is 8 bytes long, and
            // parsing needs at least 12 + 8 = 20 bytes or BitConverter throws.
            m_userid = BitConverter.ToUInt32(buffer, 8);
            m_guid = BitConverter.ToUInt64(buffer, 12);
        }

        public uint UserID
        {
            get
            {
                return m_userid;
            }
            set
            {
                m_userid = value;
            }
        }

        public ulong GUID
        {
            get
            {
                return m_guid;
            }
            set
            {
                m_guid = value;
            }
        }

        /// <summary>
        /// This method hides the base one, so only a reference typed as this class (or a subclass)
        /// adds the user ID and GUID to the output.
        /// </summary>
        public byte[] Buffer()
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = base.Buffer();
            memoryStream.Write(buffer, 0, buffer.Length);
            memoryStream.Write(BitConverter.GetBytes(m_userid), 0, 4);
            memoryStream.Write(BitConverter.GetBytes(m_guid), 0, 8);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            // Marshal.SizeOf gives 4 for the uint and 8 for the ulong, matching the byte counts
            // Buffer writes.
            return base.Size() + Marshal.SizeOf(m_userid) + Marshal.SizeOf(m_guid);
        }
    }
}
