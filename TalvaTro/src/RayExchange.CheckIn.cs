/*
 * Checks in waypoints, routes and groups on the server, and builds route and group edits on top of
 * that check-in. CheckInRayObjectByGUID sends four kinds of length-prefixed messages over the
 * socket held by rayEventW: a check-in request, a start-transaction, one or more data pieces and
 * an end-transaction. All of them carry the same sequence number, and the method then waits for a
 * confirm that matches that number. The route and group helpers first read the waypoint and its
 * container by GUID and build a new waypoint GUID list. They then check the container out with the
 * flag set and check in a rebuilt object, so the result is the first non-success code met along
 * the way. The group helpers that take strings parse their GUIDs as hexadecimal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Globalization;

namespace TalvaTro
{
    public partial class RayExchange : IExchangeInterface
    {
        #region private functions

        /// <summary>
        /// Picks the confirm message that WaitForResponse should expect for a check-in; any type
        /// other than Waypoint, Route or Group leaves the value at 0, which is still passed on as
        /// the expected type.
        /// </summary>
        private UInt32 CheckInRayObjectByGUIDConfirmMessageType(CRayObjectType rayObjectType)
        {
            UInt32 confirmMessageType = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    confirmMessageType = RayConst.CHECK_IN_WAYPOINT_CONFIRM;
                    break;
                case CRayObjectType.Route:
                    confirmMessageType = RayConst.CHECK_IN_ROUTE_CONFIRM;
                    break;
                case CRayObjectType.Group:
                    confirmMessageType = RayConst.CHECK_IN_GROUP_CONFIRM;
                    break;
                default:
                    // default for other types of objects
                    break;
            }
            return confirmMessageType;
        }

        #endregion private functions

        #region public functions

        /// <summary>
        /// The result stays CWM_ERROR_INTERNAL unless every step succeeds: the socket is connected,
        /// the stream is writable, WaitForResponse returns Success and the confirm parses as valid;
        /// only then does the server's own error code become the return value.
        /// </summary>
        public UInt32 CheckInRayObjectByGUID(UInt32 userID, CRayObject rayObject)
        {
            // This function checks in a new waypoint, route or group
            // referenced by GUID to the Cyvario server. This causes
            // the addition of a new waypoint, route or group to the 
            // Cyvario server database.

            // Returns CWM_ERROR_INTERNAL if an exception is raised during
            // the connection and exchange with the waypoint server

            UInt32 retVal = RayExchange.CWM_ERROR_INTERNAL;
            // The socket belongs to rayEventW; this method neither connects nor closes it, so it
            // relies on a connection already being open.
            System.Net.Sockets.Socket s = rayEventW.RayClient;
            byte[] checkInRayObjectBuffer;
            CWM_GUIDSequenceNumberAndUserID checkInRayObject =
                new CWM_GUIDSequenceNumberAndUserID(CheckInRayObjectByGUIDMessageType(rayObject.RayObjectType));
            // One sequence number is drawn here and copied into the start, data and end messages,
            // which is how WaitForResponse ties the confirm to this transaction.
            checkInRayObject.SequenceNumber = RayUtils.GetNextSequenceNumber();
            checkInRayObject.GUID = rayObject.RayGuid;
            checkInRayObject.UserID = userID;
            checkInRayObjectBuffer = checkInRayObject.Buffer();
            CWM_StartTransaction cwm_StartTransaction = new CWM_StartTransaction();
            cwm_StartTransaction.FLOB = GetRayObjectFLOBType(rayObject.RayObjectType);
            cwm_StartTransaction.GUID = checkInRayObject.GUID;
            cwm_StartTransaction.SequenceNumber = checkInRayObject.SequenceNumber;
            byte[] cwm_StartTransactionBuffer = cwm_StartTransaction.Buffer();
            CWM_SendDataRayObject cwm_SendDataRayObject = new CWM_SendDataRayObject(rayObject);
            cwm_SendDataRayObject.SequenceNumber = checkInRayObject.SequenceNumber;
            // The serialized object is cut into pieces no longer than MaxFrameSize, and each piece
            // becomes its own framed write between the start and end messages, in list order.
            List<byte[]> cwm_SendDataRayObjectPDUList = cwm_SendDataRayObject.Split(MaxFrameSize);
            CWM_EndTransaction cwm_EndTransaction = new CWM_EndTransaction();
            cwm_EndTransaction.SequenceNumber = checkInRayObject.SequenceNumber;
            cwm_EndTransaction.GUID = checkInRayObject.GUID;
            byte[] cwm_EndTransactionBuffer = cwm_EndTransaction.Buffer();
            byte[] pdu = null;
            try
            {
                if (s.Connected)
                {
                    // Create the NetworkStream for writing data on
                    //      the RayEventClient
                    NetworkStream n = new NetworkStream(s, false);
                    // The stream was created with ownsSocket set to false, so disposing or
                    // dropping it leaves the shared socket open for later exchanges.
                    if (n.CanWrite)
                    {
                        // Send the data down the network, each buffer
                        // preceded by its length
                        n.Write(BitConverter.GetBytes((UInt16)checkInRayObjectBuffer.Length), 0, 2);
                        n.Write(checkInRayObjectBuffer, 0, checkInRayObjectBuffer.Length);
                        n.Write(BitConverter.GetBytes((UInt16)cwm_StartTransactionBuffer.Length), 0, 2);
                        n.Write(cwm_StartTransactionBuffer, 0, cwm_StartTransactionBuffer.Length);
                        for (int i = 0; i < cwm_SendDataRayObjectPDUList.Count; i++)
                        {
                            byte[] dataPDU = cwm_SendDataRayObjectPDUList[i];
                            n.Write(BitConverter.GetBytes((UInt16)dataPDU.Length), 0, 2);
                            n.Write(dataPDU, 0, dataPDU.Length);
                        }
                        n.Write(BitConverter.GetBytes((UInt16)cwm_EndTransactionBuffer.Length), 0, 2);
                        n.Write(cwm_EndTransactionBuffer, 0, cwm_EndTransactionBuffer.Length);

                        // The confirm type is derived from the same object type used to build the
                        // request, so a waypoint check-in waits for CHECK_IN_WAYPOINT_CONFIRM and
                        // so on.
                        UInt32 confirmMessageType = CheckInRayObjectByGUIDConfirmMessageType(rayObject.RayObjectType);
                        UInt16 pduSequenceNumberMinWord;
                        // WaitForResponse hands back the received pdu and a 16-bit sequence word
                        // through its out parameters; pdu stays null if nothing usable arrives.
                        WaitForResponseResult result = WaitForResponse(confirmMessageType,
                                                                         checkInRayObject.SequenceNumber,
                                                                         out pdu,
                                                                         out pduSequenceNumberMinWord);
                        if (result == WaitForResponseResult.Success)
                        {
                            // Received the confirm message
                            // Confirm the error code
                            CWM_Confirm cw_Confirm = new CWM_Confirm(confirmMessageType, pdu, (Int16)pduSequenceNumberMinWord);
                            // The confirm is decoded from the pdu, with the sequence word
                            // reinterpreted as Int16; when IsValid is false the method keeps
                            // CWM_ERROR_INTERNAL instead of reading an error code.
                            if (cw_Confirm.IsValid == true)
                            {
                                retVal = cw_Confirm.ErrorCode;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception from the writes, the wait or the confirm decoding is turned into
                // CWM_ERROR_INTERNAL, so callers only ever see a code, never an exception, from
                // this method.
                retVal = RayExchange.CWM_ERROR_INTERNAL;
            }
            return retVal;
        }

        /// <summary>
        /// Uses the exchange's own UserID; the route and group helpers below check in through this
        /// overload.
        /// </summary>
        public UInt32 CheckInRayObjectByGUID(CRayObject rayObject)
        {
            return CheckInRayObjectByGUID(this.UserID, rayObject);
        }

        /// <summary>
        /// The waypoint is fetched only to prove that it exists, and the route is fetched to read
        /// its current list. After that the route is checked out with the flag set and a new route
        /// with one more waypoint is checked in under the same GUID.
        /// </summary>
        public UInt32 AddWaypointToRoute(UInt64 rayWaypointGuid, UInt64 rayRouteGuid,
                                             int pos)
        {
            // This function adds a waypoint to a route at a specific position.
            UInt32 retVal = RayExchange.CWM_ERROR_INTERNAL;
            CRayObject obj = null;
            // Does the waypoint exist?
            retVal = GetRayObjectByGUID(rayWaypointGuid, CRayObjectType.Waypoint, out obj);
            if (retVal == CWM_ERROR_SUCCESSS && obj != null)
            {
                // Get the route with the specified rayRouteGuid
                obj = null;
                retVal = GetRayObjectByGUID(rayRouteGuid, CRayObjectType.Route, out obj);
                if (retVal == CWM_ERROR_SUCCESSS && obj != null)
                {
                    CRoute route = obj as CRoute;
                    // Out-of-range positions are clamped rather than rejected: for a route with 3
                    // waypoints, pos 7 becomes 3 (append at the end) and pos -2 becomes 0 (insert
                    // at the front).
                    if (pos > route.Rte.NumberOfWaypoints)
                    {
                        pos = route.Rte.NumberOfWaypoints;
                    }
                    if (pos < 0)
                    {
                        pos = 0;
                    }
                    UInt64[] rteWaypointGuidList = null;
                    // An empty route gets a fresh one-element list, so RayUtils.InsertAt is only
                    // called when a list already exists.
                    if (route.Rte.NumberOfWaypoints == 0)
                    {
                        // Create a new ray route waypoint guid list
                        rteWaypointGuidList = new UInt64[1];
                        rteWaypointGuidList[0] = rayWaypointGuid;
                    }
                    else
                    {
                        // Insert the new waypoint guid into the
                        // waypoint list
                        rteWaypointGuidList = RayUtils.InsertAt(rayWaypointGuid,
                            route.RteWaypointList, pos);
                    }
                    // The GUID list was built from the copy read above, while the remaining fields
                    // come from the checked-out copy; if the route changed in between, the list
                    // and the count written below come from different reads.
                    retVal = CheckOutRayObjectByGUID(rayRouteGuid, CRayObjectType.Route, out obj, true);
                    if (retVal == CWM_ERROR_SUCCESSS && obj != null)
                    {
                        route = obj as CRoute;
                        // The count is the checked-out count plus one, cast to UInt16; for
                        // example, 3 becomes 4. Name, comment, colour, status and current waypoint
                        // are carried over, and a new zeroed 46-byte array is passed as the final
                        // argument.
                        obj = new CRoute(rayRouteGuid,
                                         route.Rte.CurrentWaypoint,
                                         route.Rte.NameLen,
                                         route.Rte.CommentLen,
                                         (UInt16)(route.Rte.NumberOfWaypoints + 1),
                                         route.Rte.StatusFlag,
                                         route.Rte.Color,
                                         route.RteName,
                                         route.RteComment,
                                         rteWaypointGuidList,
                                         new Byte[46]);
                        retVal = CheckInRayObjectByGUID(obj);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Only the first occurrence of the waypoint GUID is removed; the waypoint must also exist
        /// as an object on the server, or its lookup code is returned before the route is read.
        /// </summary>
        public UInt32 DeleteWaypointFromRoute(UInt64 rayWaypointGuid, UInt64 rayRouteGuid)
        {
            // This function checks in a route referenced by GUID to the
            // Cyvario server without the specified waypoint. This causes
            // the removal of the waypoint from the route.

            // Returns CWM_ERROR_INTERNAL if the waypoint is not part of the route
            UInt32 retVal = RayExchange.CWM_ERROR_INTERNAL;
            CRayObject obj = null;
            // Does the waypoint exist?
            retVal = GetRayObjectByGUID(rayWaypointGuid, CRayObjectType.Waypoint, out obj);
            if (retVal == CWM_ERROR_SUCCESSS && obj != null)
            {
                // Get the route with the specified rayRouteGuid
                obj = null;
                retVal = GetRayObjectByGUID(rayRouteGuid, CRayObjectType.Route, out obj);
                if (retVal == CWM_ERROR_SUCCESSS && obj != null)
                {
                    CRoute route = obj as CRoute;
                    Int32 waypointIndex = -1;
                    int count = 0;
                    // The search is bounded by the header's NumberOfWaypoints rather than by the
                    // list's length, and it stops at the first match.
                    while (count < route.Rte.NumberOfWaypoints)
                    {
                        // Does the waypoint exist in the route's waypoint list
                        if (rayWaypointGuid == route.RteWaypointList[count])
                        {
                            waypointIndex = count;
                            break;
                        }
                        count++;
                    }
                    if (waypointIndex > -1)
                    {
                        // When the route holds exactly one waypoint the list stays null, so the
                        // route is checked in with a count of 0 and no GUID list.
                        UInt64[] rteWaypointGuidList = null;
                        // Found the waypoint in the route's waypoint list
                        if (route.Rte.NumberOfWaypoints > 1)
                        {
                            // Create a new ray route waypoint guid list
                            // without the specific guid
                            rteWaypointGuidList = RayUtils.RemoveAt(route.RteWaypointList,
                                waypointIndex);
                        }
                        // The check-out happens only after the waypoint has been found, so a
                        // waypoint missing from the route never leaves a route checked out by this
                        // method.
                        retVal = CheckOutRayObjectByGUID(rayRouteGuid, CRayObjectType.Route, out obj, true);
                        if (retVal == CWM_ERROR_SUCCESSS && obj != null)
                        {
                            route = obj as CRoute;
                            // The count is the checked-out count minus one; for example, 4 becomes
                            // 3, matching the one entry dropped by RayUtils.RemoveAt.
                            obj = new CRoute(rayRouteGuid,
                                             route.Rte.CurrentWaypoint,
                                             route.Rte.NameLen,
                                             route.Rte.CommentLen,
                                             (UInt16)(route.Rte.NumberOfWaypoints - 1),
                                             route.Rte.StatusFlag,
                                             route.Rte.Color,
                                             route.RteName,
                                             route.RteComment,
                                             rteWaypointGuidList,
                                             new Byte[46]);
                            retVal = CheckInRayObjectByGUID(obj);
                        }
                    }
                    else
                    {
                        // A waypoint that exists but is not in the route is reported as
                        // CWM_ERROR_INTERNAL, the same code used for transport failures.
                        retVal = RayExchange.CWM_ERROR_INTERNAL;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// The string is read as hexadecimal, so "1A" becomes GUID 26; invalid, null or too-long
        /// strings make UInt64.Parse throw, and nothing here catches it.
        /// </summary>
        public UInt32 DeleteGroupByGUID(String guid)
        {
            return DeleteRayObjectByGUID(CRayObjectType.Group,
                            UInt64.Parse(guid, NumberStyles.HexNumber));
        }

        /// <summary>
        /// The group is created with no waypoints; the name length is the character count cast to
        /// Byte, and ASCII encoding gives one byte per character, so "Harbor" yields length 6 and 6
        /// bytes. A null name gives length 0 and no name bytes.
        /// </summary>
        public UInt32 AddNewGroup(String guid, String name)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            CGroup rayGroup = new CGroup(UInt64.Parse(guid, NumberStyles.HexNumber),
                                     name == null ? (Byte)0 :
                                                (Byte)name.Length,
                                     (Byte)0,
                                     (UInt16)0,
                                     name == null ? null :
                                                encoding.GetBytes(name),
                                     null,
                                     null);
            // Creation goes through AddRayObject, not through the check-out and check-in path used
            // for edits.
            return AddRayObject(rayGroup);
        }

        /// <summary>
        /// The group is checked out with the flag set, and then an object with the same GUID,
        /// NameLen and GrpName but zero waypoints and a null list is checked in.
        /// </summary>
        public UInt32 EmptyGroup(String guid, String name)
        {
            // This function empties or clears the contents of a group without changing
            // the name or guid.
            UInt32 retVal = CWM_ERROR_INTERNAL;
            CRayObject rayObject = null;
            UInt64 rayGuid = UInt64.Parse(guid, NumberStyles.HexNumber);
            retVal = CheckOutRayObjectByGUID(rayGuid, CRayObjectType.Group, out rayObject, true);

            // Found the group
            if (retVal == CWM_ERROR_SUCCESSS && rayObject != null)
            {
                CGroup rayGroup = rayObject as CGroup;
                CGroup emptyRayGroup = new CGroup(rayGuid,
                                              rayGroup.Grp.NameLen,
                                              (Byte)0,
                                              (UInt16)0,
                                              rayGroup.GrpName,
                                              null,
                                              null);
                // Check-in is only attempted when the check-out returned success and a group
                // object; otherwise the check-out code is returned.
                retVal = CheckInRayObjectByGUID(emptyRayGroup);
            }
            return retVal;
        }

        /// <summary>
        /// Unlike EmptyGroup, only the check-out code is tested, and the checked-out object is
        /// discarded; the replacement is built entirely from the new name, as in AddNewGroup.
        /// </summary>
        public UInt32 RenameEmptyGroup(String guid, String name)
        {
            // This function gives a group a new name and clears its contents
            // without changing the guid.
            System.Text.ASCIIEncoding cwm_encoding = new System.Text.ASCIIEncoding();
            UInt32 retVal = CWM_ERROR_INTERNAL;
            CRayObject rayObject = null;
            UInt64 rayGuid = UInt64.Parse(guid, NumberStyles.HexNumber);
            UInt32 cwm_returnValue = CheckOutRayObjectByGUID(rayGuid, CRayObjectType.Group, out rayObject, true);

            // Found the group
            if (cwm_returnValue == CWM_ERROR_SUCCESSS)
            {
                // The name length and bytes follow the same rules as in AddNewGroup: character
                // count as Byte, ASCII bytes, and 0 with null for a null name.
                CGroup rayGroup = new CGroup(rayGuid,
                                              name == null ? (Byte)0 :
                                                        (Byte)name.Length,
                                              (Byte)0,
                                              (UInt16)0,
                                              name == null ? null :
                                                        cwm_encoding.GetBytes(name),
                                              null,
                                              null);
                rayObject = rayGroup;
                retVal = CheckInRayObjectByGUID(rayObject);
            }
            else
            {
                // A failed check-out is passed through unchanged rather than mapped to
                // CWM_ERROR_INTERNAL.
                retVal = cwm_returnValue;
            }
            return retVal;
        }

        /// <summary>
        /// NumberOfWaypoints is passed to RayUtils.InsertAt as the insertion position, so the GUID
        /// goes after the existing ones; for example, a group with 2 waypoints receives the new one
        /// at index 2.
        /// </summary>
        public UInt32 AddWaypointToGroup(UInt64 waypointGuid, UInt64 rayGroupGuid)
        {
            // This function appends a waypoint to the end of a group.
            UInt32 retVal = RayExchange.CWM_ERROR_INTERNAL;
            CRayObject obj = null;
            // Does the waypoint exist?
            retVal = GetRayObjectByGUID(waypointGuid, CRayObjectType.Waypoint, out obj);
            if (retVal == CWM_ERROR_SUCCESSS && obj != null)
            {
                // Get the group with the specified rayGroupGuid
                obj = null;
                retVal = GetRayObjectByGUID(rayGroupGuid, CRayObjectType.Group, out obj);
                if (retVal == CWM_ERROR_SUCCESSS && obj != null)
                {
                    CGroup group = obj as CGroup;
                    UInt64[] grpWaypointGuidList = null;
                    if (group.Grp.NumberOfWaypoints == 0)
                    {
                        // Create a new ray group waypoint guid list
                        grpWaypointGuidList = new UInt64[1];
                        grpWaypointGuidList[0] = waypointGuid;
                    }
                    else
                    {
                        // Insert the new waypoint guid into the
                        // waypoint list
                        grpWaypointGuidList = RayUtils.InsertAt(waypointGuid,
                            group.GrpWaypointList, group.Grp.NumberOfWaypoints);
                    }
                    // As with routes, the list comes from the first read and the name fields from
                    // the checked-out copy.
                    retVal = CheckOutRayObjectByGUID(rayGroupGuid, CRayObjectType.Group, out obj, true);
                    if (retVal == CWM_ERROR_SUCCESSS && obj != null)
                    {
                        group = obj as CGroup;
                        // Here the count is taken from the new list's length rather than from the
                        // old count plus one, and the byte argument is reset to 0 instead of being
                        // copied from the checked-out group.
                        obj = new CGroup(rayGroupGuid,
                                              group.Grp.NameLen,
                                              (Byte)0,
                                              (UInt16)grpWaypointGuidList.Length,
                                              group.GrpName,
                                              null,
                                              grpWaypointGuidList);
                        retVal = CheckInRayObjectByGUID(obj);
                    }
                }
            }
            return retVal;
        }

        #endregion public functions
    }
}
