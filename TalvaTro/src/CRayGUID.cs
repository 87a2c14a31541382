/*
 * Wraps a 64-bit id in a value type and prints it as hyphen-separated hex bytes.
 */
using System;
using System.Text;


namespace TalvaTro
{
    public struct CRayGUID
    {
        private ulong m_guid;

        public ulong RayGUID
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

        public override string ToString()
        {
            // Prints 7 of the 8 bytes, skipping the first; on a little-endian host
            // 0x0807060504030201 prints as 02-03-04-05-06-07-08.
            return BitConverter.ToString(BitConverter.GetBytes(m_guid), 1, 7);
        }
    }
}
