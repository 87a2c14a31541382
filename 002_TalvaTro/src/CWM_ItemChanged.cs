using System.IO;
using System.Net.NetworkInformation;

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
            m_changeState = CWM_FindByNameConfirm.Ⴃ(buffer, 12, 331, 271);
        }

        internal static NetworkInterface[] Ⴀ(int key1, int key2)
        {
            return NetworkInterface.GetAllNetworkInterfaces();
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
            CWM_GetSortedGroupListConfirm.Ⴐ(memoryStream, buffer, 0, buffer.Length, 474, 474);
            CWM_GetSortedGroupListConfirm.Ⴐ(memoryStream, CWM_GetSortedGroupListConfirm.Ⴗ(m_changeState, 838, 838), 0, 4, 427, 427);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            int size = base.Size() + CWM_DeleteRouteConfirm.Ⴗ(m_changeState, 345, 360);
            return size;
        }
    }
}
