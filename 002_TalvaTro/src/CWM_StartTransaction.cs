using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace TalvaTro
{
    public class CWM_StartTransaction : CWM_GUIDAndSequenceNumber
    {
        private uint m_flob;

        public CWM_StartTransaction()
            : base(983552u)
        {
        }

        public CWM_StartTransaction(byte[] buffer, short length)
            : base(983552u, buffer, length)
        {
            m_flob = CWM_FindByNameConfirm.Ⴃ(buffer, 16, 331, 271);
        }

        internal static ulong Ⴄ(string text, NumberStyles styles, int key1, int key2)
        {
            return ulong.Parse(text, styles);
        }

        internal static object Ⴈ(IntPtr pointer, Type structureType, int key1, int key2)
        {
            return Marshal.PtrToStructure(pointer, structureType);
        }

        internal static int Ⴓ(string text, int key1, int key2)
        {
            return text.Length;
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
            CWM_GetSortedGroupListConfirm.Ⴐ(memoryStream, buffer, 0, buffer.Length, 474, 474);
            CWM_GetSortedGroupListConfirm.Ⴐ(memoryStream, CWM_GetSortedGroupListConfirm.Ⴗ(m_flob, 838, 838), 0, 4, 427, 427);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            int size = base.Size() + CWM_DeleteRouteConfirm.Ⴗ(m_flob, 345, 360);
            return size;
        }
    }
}
