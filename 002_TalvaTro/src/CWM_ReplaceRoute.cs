using System.IO;

namespace TalvaTro
{
    public class CWM_ReplaceRoute : CWM_GUIDAndSequenceNumber
    {
        private ulong m_routeGUIDToReplace;

        public CWM_ReplaceRoute()
            : base(983375u)
        {
        }

        public CWM_ReplaceRoute(byte[] buffer, short length)
            : base(983375u, buffer, length)
        {
            m_routeGUIDToReplace = CWM_GetUserID.Ⴗ(buffer, 16, 331, 282);
        }

        public ulong RouteGUIDToReplace
        {
            get
            {
                return m_routeGUIDToReplace;
            }
            set
            {
                m_routeGUIDToReplace = value;
            }
        }

        public byte[] Buffer()
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = base.Buffer();
            CWM_GetSortedGroupListConfirm.Ⴐ(memoryStream, buffer, 0, buffer.Length, 474, 474);
            CWM_GetSortedGroupListConfirm.Ⴐ(memoryStream, CWM_FindGroupByName.Ⴗ(m_routeGUIDToReplace, 838, 890), 0, 8, 427, 427);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            int size = base.Size() + CWM_DeleteRouteConfirm.Ⴗ(m_routeGUIDToReplace, 345, 360);
            return size;
        }
    }
}
