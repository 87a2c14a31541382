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
            m_event = CWM_FindByNameConfirm.Ⴃ(buffer, 4, 331, 271);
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
            CWM_GetSortedGroupListConfirm.Ⴐ(memoryStream, buffer, 0, buffer.Length, 474, 474);
            CWM_GetSortedGroupListConfirm.Ⴐ(memoryStream, CWM_GetSortedGroupListConfirm.Ⴗ(m_event, 838, 838), 0, 4, 427, 427);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            int size = base.Size() + CWM_DeleteRouteConfirm.Ⴗ(m_event, 345, 360);
            return size;
        }
    }
}
