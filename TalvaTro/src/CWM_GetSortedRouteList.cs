using System;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Windows.Threading;

namespace TalvaTro
{
    /// <summary>
    /// CWM_GetSortedRouteList is sent from the TZ Touch to the ClientWaypointManager when the list of routes needs to be updated
    /// The payload should contain sequence number.
    /// </summary>
    public class CWM_GetSortedRouteList : CWM_SequenceNumber
    {
        /// <summary>
        /// No fields of its own. Outgoing instances carry only what CWM_SequenceNumber holds, under
        /// GET_SORTED_ROUTE_LIST.
        /// </summary>
        public CWM_GetSortedRouteList() : base(
              RayConst.GET_SORTED_ROUTE_LIST)
        {
        }
        public CWM_GetSortedRouteList(byte[] buffer, Int16 length) : base(RayConst.GET_SORTED_ROUTE_LIST,
            buffer, length)
        {
        }
    }
}
