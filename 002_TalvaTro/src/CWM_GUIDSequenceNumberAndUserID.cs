using System;
using System.IO;
using System.Net.NetworkInformation;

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
            m_userid = CWM_FindByNameConfirm.Ⴃ(buffer, 8, 987, 927);
            m_guid = BitConverter.ToUInt64(buffer, 12);
        }

        internal static bool Ⴓ(NetworkInterface networkInterface, NetworkInterfaceComponent component, int key1, int key2)
        {
            return networkInterface.Supports(component);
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

        public byte[] Buffer()
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] buffer = base.Buffer();
            CWM_GetSortedGroupListConfirm.Ⴐ(memoryStream, buffer, 0, buffer.Length, 786, 786);
            CWM_GetSortedGroupListConfirm.Ⴐ(memoryStream, CWM_GetSortedGroupListConfirm.Ⴗ(m_userid, 650, 650), 0, 4, 2, 2);
            memoryStream.Write(CWM_FindGroupByName.Ⴗ(m_guid, 116, 72), 0, 8);
            return memoryStream.ToArray();
        }

        public int Size()
        {
            int size = base.Size() + CWM_DeleteRouteConfirm.Ⴗ(m_userid, 59, 10) + CWM_DeleteRouteConfirm.Ⴗ(m_guid, 719, 766);
            return size;
        }
    }
}
