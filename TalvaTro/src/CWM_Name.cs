/*
 * Carries a fixed 17-byte name field after the sequence-number fields. Parsing copies up to
 * MAX_NAME_LENGTH bytes from offset 8, and the setter rejects longer names and zero-fills before
 * copying. Buffer always writes all 17 bytes, so Size is the base size plus 17 whatever the name's
 * length.
 */
using System;
using System.IO;

namespace TalvaTro
{
    public class CWM_Name : CWM_SequenceNumber
    {
        private byte[] m_name = new byte[17];

        public CWM_Name(uint messageID, uint maxNameLength)
            : base(messageID)
        {
            // Throws when the requested maximum is greater than MAX_NAME_LENGTH, before any name
            // is stored.
            if (maxNameLength > RayConst.MAX_NAME_LENGTH)
            {
                throw new Exception("A Name cannot be greater than 16 chars");
            }
            m_name[0] = 0;
        }

        public CWM_Name(uint messageID, byte[] buffer, short length)
            : base(messageID, buffer, length)
        {
            // Everything after the 8-byte prefix is treated as the name: a length of 14 copies 6
            // bytes, and a longer message is cut at MAX_NAME_LENGTH. A length below 8 gives a
            // negative count, and Array.Copy throws.
            int nameLength = length - 8;
            nameLength = ((nameLength <= RayConst.MAX_NAME_LENGTH) ? nameLength : RayConst.MAX_NAME_LENGTH);
            Array.Copy(buffer, 8, m_name, 0, nameLength);
        }

        public byte[] Name
        {
            get
            {
                // Returns the internal array itself, so a caller writing into it changes the
                // message directly.
                return m_name;
            }
            set
            {
                if (value.Length > RayConst.MAX_NAME_LENGTH)
                {
                    throw new Exception("A Name cannot be greater than 16 chars");
                }
                // Clearing first ensures no bytes of a longer previous name remain past the end of
                // the new one.
                Array.Clear(m_name, 0, m_name.Length);
                Array.Copy(value, m_name, value.Length);
            }
        }

        public byte[] Buffer()
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = base.Buffer();
            memoryStream.Write(buffer, 0, buffer.Length);
            memoryStream.Write(m_name, 0, m_name.Length);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            return base.Size() + m_name.Length;
        }
    }
}
