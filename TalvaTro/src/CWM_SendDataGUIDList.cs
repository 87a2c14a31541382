/*
 * Packs an array of 64-bit GUIDs into a send-data payload. The base is sized at 8 bytes per GUID,
 * and each value is appended in BitConverter byte order, which is the host's endianness. For
 * example, three GUIDs give a 24-byte payload.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace TalvaTro
{
    public class CWM_SendDataGUIDList : CWM_SendData
    {
        ulong[] m_guidlist;

        public CWM_SendDataGUIDList(ulong[] guidlist) : base((uint)(guidlist.Length * Marshal.SizeOf(typeof(ulong))))
        {
            m_guidlist = guidlist;

            for (int i = 0; i < m_guidlist.Length; ++i)
                AddData(BitConverter.GetBytes(m_guidlist[i]), 8);
        }

        public CWM_SendDataGUIDList(byte[] buffer, short length) : base((uint)length) { }

        public byte[] Buffer()
        {
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();

            byte[] buffer = base.Buffer();
            memoryStream.Write(buffer, 0, buffer.Length);

            return memoryStream.ToArray();
        }

        public ulong Size()
        {
            // Adds 8 bytes per stored GUID on top of whatever base.Size() reports, so two GUIDs
            // add 16.
            return (ulong)base.Size() + (uint)(m_guidlist.Length * Marshal.SizeOf(typeof(ulong)));
        }
    }
}
