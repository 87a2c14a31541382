using System.IO;

namespace TalvaTro
{
    public class CWM_GetUserIDResponse : CWM_SequenceNumber
    {
        private uint m_userid;

        public CWM_GetUserIDResponse()
            : base(983216u)
        {
            m_userid = 0u;
        }

        public CWM_GetUserIDResponse(byte[] buffer, short length)
            : base(983216u, buffer, length)
        {
            m_userid = CWM_FindByNameConfirm.Ⴃ(buffer, 8, 331, 271);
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
            CWM_GetSortedGroupListConfirm.Ⴐ(memoryStream, buffer, 0, buffer.Length, 474, 474);
            CWM_GetSortedGroupListConfirm.Ⴐ(memoryStream, CWM_GetSortedGroupListConfirm.Ⴗ(m_userid, 838, 838), 0, 4, 427, 427);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            int size = base.Size() + CWM_DeleteRouteConfirm.Ⴗ(m_userid, 345, 360);
            return size;
        }
    }
}
