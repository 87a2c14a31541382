/*
 * Adds a 32-bit user ID to the GET_USER_ID_RESPONSE sequence-number message: it is read at byte
 * offset 8 when parsing, appended after the base bytes by Buffer, and counted as 4 extra bytes by
 * Size.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace TalvaTro
{
    public class CWM_GetUserIDResponse : CWM_SequenceNumber
    {
        private uint m_userid;

        public CWM_GetUserIDResponse()
            : base(RayConst.GET_USER_ID_RESPONSE)
        {
            m_userid = 0u;
        }

        public CWM_GetUserIDResponse(byte[] buffer, short length)
            : base(RayConst.GET_USER_ID_RESPONSE, buffer, length)
        {
            // Reading at offset 8 needs a buffer of at least 12 bytes; a message built empty keeps
            // user ID 0 until the setter is used.
            m_userid = BitConverter.ToUInt32(buffer, 8);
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

        public byte[] Buffer()
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = base.Buffer();
            memoryStream.Write(buffer, 0, buffer.Length);
            memoryStream.Write(BitConverter.GetBytes(m_userid), 0, 4);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            return base.Size() + Marshal.SizeOf(m_userid);
        }
    }
}
