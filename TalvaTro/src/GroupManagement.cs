using System;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Windows.Threading;

namespace TalvaTro
{
    /// <summary>
    /// CWM_GetGroupByGUID is sent from the TZ Touch to the ClientWaypointManager when an existing group is to be checked out and edited
    /// The payload should contain GUID and sequence number.
    /// </summary>
    public class CWM_GetGroupByGUID : CWM_GUIDAndSequenceNumber
    {
        public CWM_GetGroupByGUID() : base(
              RayConst.GET_GROUP_BY_GUID)
        {
        }

        /// <summary>
        /// Adds no fields. All parsing happens in the base class under the GET_GROUP_BY_GUID ID.
        /// </summary>
        public CWM_GetGroupByGUID(byte[] buffer, Int16 length)
            : base(RayConst.GET_GROUP_BY_GUID, buffer, length)
        {
    }

    }
    /// <summary>
    /// CWM_CheckOutGroupByGUID is sent from the the TZ Touch to the ClientWaypointManager when an existing group is to be checked out and edited
    /// The payload should contain the userID, the sequence number, and the GUID
    /// </summary>
    public class CWM_CheckOutGroupByGUID : CWM_GUIDSequenceNumberAndUserID
    {
        public CWM_CheckOutGroupByGUID() : base(
              RayConst.CHECK_OUT_GROUP_BY_GUID)
        {
        }

        /// <summary>
        /// Adds no fields. The base class parses the user ID, sequence number and GUID.
        /// </summary>
        public CWM_CheckOutGroupByGUID(byte[] buffer, Int16 length) : base(RayConst.CHECK_OUT_GROUP_BY_GUID, buffer, length)
        {
        }

    }

    /// <summary>
    /// CWM_UnlockGroupByGUID is sent from the TZ Touch to the ClientWaypointManager to unlock a group upon abandoning the changes made to it.
    /// The payload should contain sequence number and guid
    /// </summary>

    public class CWM_UnlockGroupByGUID : CWM_GUID
    {
        public CWM_UnlockGroupByGUID() : base(
              RayConst.UNLOCK_GROUP_BY_GUID)
        {
        }
        /// <summary>
        /// Derives from CWM_GUID, so only the fields that class handles are parsed here.
        /// </summary>
        public CWM_UnlockGroupByGUID(byte[] buffer, Int16 length) : base(RayConst.UNLOCK_GROUP_BY_GUID,
            buffer, length)
        {
        }
    }
}
