using System;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Windows.Threading;

namespace TalvaTro
{
    /// <summary>
    /// CWM_GetSortedGroupList is sent from the TZ Touch to the ClientWaypointManager when the list of groups needs to be updated
    /// The payload should contain sequence number.
    /// </summary>
    public class CWM_GetSortedGroupList : CWM_SequenceNumber
    {
        /// <summary>
        /// No fields of its own. Outgoing instances carry only what CWM_SequenceNumber holds, under
        /// GET_SORTED_GROUP_LIST.
        /// </summary>
        public CWM_GetSortedGroupList() : base(
              RayConst.GET_SORTED_GROUP_LIST)
        {
        }

        public CWM_GetSortedGroupList(byte[] buffer, Int16 length) : base(RayConst.GET_SORTED_GROUP_LIST,
            buffer, length)
        {
        }
    }
}
