/*
 * Builds a payload from a single fixed 40-byte sort and filter record. The record's fields are, in
 * order, type, range, a 64-bit guid, before, after, include-received, latitude, longitude and
 * filter. All fields are 4 bytes except the 8-byte guid. One constructor sets every field; the
 * other zeroes them all except the sort type and a count.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace TalvaTro
{
    public class CWM_SendDataSortCriteria : CWM_SendData
    {
        private SortCriteria m_sortCriteria;

        public CWM_SendDataSortCriteria(uint sortType, uint range, ulong guid, uint before, uint after, uint includeReceived, uint position_lat, uint position_lon, uint filter) : base(SortCriteria.Size())
        {
            m_sortCriteria = new SortCriteria(sortType, range, guid, before, after, includeReceived, position_lat, position_lon, filter);
            base.AddData(m_sortCriteria.Buffer(), SortCriteria.Size());
        }

        /// <summary>
        /// Every other field is zero. maxCount is stored in m_after, so it is sent at byte offset
        /// 20 (type at 0, range at 4, guid at 8, before at 16).
        /// </summary>
        public CWM_SendDataSortCriteria(uint sortType, uint maxCount) : base(SortCriteria.Size())
        {
            m_sortCriteria = SortCriteria.InitSortCriteria();
            m_sortCriteria.m_sortType = sortType;
            m_sortCriteria.m_after = maxCount;
            base.AddData(m_sortCriteria.Buffer(), SortCriteria.Size());
        }

        /// <summary>
        /// The constructors call base.AddData explicitly because an unqualified call would bind to
        /// this method, which adds nothing and returns false.
        /// </summary>
        private bool AddData(byte[] data, uint dataLength)
        {
            return false;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct SortCriteria
        {
            internal uint m_sortType;
            internal uint m_range;
            internal ulong m_guid;
            internal uint m_before;
            internal uint m_after;
            internal uint m_includeReceived;
            internal uint m_position_lat;
            internal uint m_position_lon;
            internal uint m_filter;

            static internal SortCriteria InitSortCriteria()
            {
                return new SortCriteria(0, 0, 0, 0, 0, 0, 0, 0, 0);
            }

            internal SortCriteria(uint sortType, uint range, ulong guid, uint before, uint after, uint includeReceived, uint position_lat, uint position_lon, uint filter)
            {
                m_sortType = sortType;
                m_range = range;
                m_guid = guid;
                m_before = before;
                m_after = after;
                m_includeReceived = includeReceived;
                m_position_lat = position_lat;
                m_position_lon = position_lon;
                m_filter = filter;
            }

            /// <summary>
            /// Writes the fields in declaration order, each in host byte order, for a total of
            /// 4+4+8+4*6 = 40 bytes.
            /// </summary>
            internal byte[] Buffer()
            {
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                memoryStream.Write(BitConverter.GetBytes(m_sortType), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(m_range), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(m_guid), 0, 8);
                memoryStream.Write(BitConverter.GetBytes(m_before), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(m_after), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(m_includeReceived), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(m_position_lat), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(m_position_lon), 0, 4);
                memoryStream.Write(BitConverter.GetBytes(m_filter), 0, 4);
                return memoryStream.ToArray();
            }

            /// <summary>
            /// Reports the marshaled size of the struct. With its nine fields this is 40 bytes, the
            /// same length Buffer writes and the length the base payload is sized to.
            /// </summary>
            internal static uint Size()
            {
                return (uint)Marshal.SizeOf(typeof(SortCriteria));
            }
        }
    }
}
