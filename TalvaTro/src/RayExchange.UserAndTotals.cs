/*
 * Runs request/response exchanges with the MFD over the socket held by rayEventW.RayClient, and
 * maps object types and error codes to the protocol constants and texts those exchanges use.
 * GetUserID and GetTotalNumberOfRayObjects follow the same path: build a request stamped with a
 * fresh sequence number, write a 2-byte length prefix and then the request bytes, call
 * WaitForResponse for the expected reply type and sequence number, and accept the parsed reply
 * only if it reports IsValid. UserID keeps the result of GetUserID in the userId field so later
 * reads skip the network round trip. The private mappers turn a CRayObjectType into matching
 * request and confirm message types, and these must be used in pairs so the awaited reply fits the
 * request sent.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace TalvaTro
{
    /// <summary>
    /// Class used to exchange data with Cyvario MFD. Implements IExchangeInterface.
    /// </summary>
    public partial class RayExchange : IExchangeInterface
    {
        /// <summary>
        /// Gets the currently logged-in user's UserID if available. Actually this method invokes GetUserID.
        /// When the property is accessed for the 1st time, after connecting via
        /// RayEventListener.Connect, the UserID is cached for subsequent invocations.
        /// </summary>
        public uint UserID
        {
            get
            {
                // A stored value of 0 counts as "not cached". Because GetUserID also returns 0 on
                // any failure, a failed lookup is retried on the next read, and a genuine UserID
                // of 0 would be fetched again on every access.
                if (userId == uint.MinValue)
                {
                    // UserID is not cached yet. Retrieve it from MFD
                    userId = GetUserID();
                }

                return userId;
            }
        }

        /// <summary>
        /// Gets the logged-in user's UserID.
        /// </summary>
        /// <returns>UserID or 0u if an error occurs.</returns>
        public uint GetUserID()
        {
            // Starts at 0 and is only replaced by a valid reply, so every failure path returns 0:
            // socket not connected, stream not writable, wait not successful, reply not valid, or
            // an exception.
            uint userIdResult = uint.MinValue;
            Socket socket = rayEventW.RayClient;

            //
            // Send request and get response
            //
            CWM_GetUserID request = new CWM_GetUserID();
            // WaitForResponse is given this same sequence number, so only the reply to this
            // request is accepted and not one meant for another request of the same type.
            request.SequenceNumber = RayUtils.GetNextSequenceNumber();
            byte[] buffer = request.Buffer();

            byte[] response = null;
            UInt16 responseLength = 0;
            try
            {
                if (socket.Connected)
                {
                    // Passing false means the stream does not own the socket, so the connection
                    // stays with rayEventW and is still usable by the other exchanges.
                    NetworkStream dataStream = new NetworkStream(socket, false);

                    if (dataStream.CanWrite)
                    {
                        // BitConverter.GetBytes on an int yields 4 bytes, and only the first 2 are
                        // written as the length prefix. On a little-endian machine, a 12-byte
                        // request gives 0C 00 00 00 and sends 0C 00. Lengths above 65535 would
                        // lose their high bytes.
                        dataStream.Write(BitConverter.GetBytes(buffer.Length), 0, 2);
                        dataStream.Write(buffer, 0, buffer.Length);

                        // Blocks until WaitForResponse returns a result for GET_USER_ID_RESPONSE
                        // and this sequence number. Any result other than Success leaves
                        // userIdResult at 0.
                        WaitForResponseResult waitResult = WaitForResponse(
                            RayConst.GET_USER_ID_RESPONSE, request.SequenceNumber, out response, out responseLength);

                        //
                        // Process response
                        //
                        if (waitResult == WaitForResponseResult.Success)
                        {
                            // The UInt16 length is cast to Int16, so a length above 32767 reaches
                            // the parser as a negative number.
                            CWM_GetUserIDResponse getUserIDResponse = new CWM_GetUserIDResponse(response, (Int16)responseLength);
                            if (getUserIDResponse.IsValid)
                                userIdResult = getUserIDResponse.UserID;
                        }
                    }
                }

                return userIdResult;
            }
            catch
            {
                // Exceptions from the socket, the wait or the parser are swallowed here, and the
                // caller sees the same 0 as for any other failure.
                return userIdResult;
            }
        }

        /// <summary>
        /// Gets an error message description (to be displayed to the user) for a RayMessage.Err value. 
        /// </summary>
        /// <param name="errCode">RayMessage.Err.</param>
        /// <returns>Error message description, or an empty string for an unknown code.</returns>
        public string GetRayMessageErrorMessage(uint errCode)
        {
            string message;
            // Only codes strictly greater than S_RAY_OK are looked up. S_RAY_OK itself and
            // anything at or below it yield an empty string without entering the switch.
            if (errCode > RayConst.S_RAY_OK)
            {
                // Each listed code maps one-to-one to its ERD_ description constant. S_RAY_NOTIMPL
                // and S_WAYPOINT_DUPLICATE_REMOVED are reached here only if their values exceed
                // S_RAY_OK.
                switch (errCode)
                {
                    case RayConst.E_RAY_FAIL:
                        message = RayConst.ERD_E_RAY_FAIL;
                        break;
                    case RayConst.S_RAY_NOTIMPL:
                        message = RayConst.ERD_S_RAY_NOTIMPL;
                        break;
                    case RayConst.E_RAY_INVALIDARG:
                        message = RayConst.ERD_E_RAY_INVALIDARG;
                        break;
                    case RayConst.E_RAY_POINTER:
                        message = RayConst.ERD_E_RAY_POINTER;
                        break;
                    case RayConst.E_RAY_NOINTERFACE:
                        message = RayConst.ERD_E_RAY_NOINTERFACE;
                        break;
                    case RayConst.E_RAY_OUTOFMEMORY:
                        message = RayConst.ERD_E_RAY_OUTOFMEMORY;
                        break;
                    case RayConst.E_RAY_NOTIMPL:
                        message = RayConst.ERD_E_RAY_NOTIMPL;
                        break;
                    case RayConst.W_WAYPOINT_ITEM_LOCKRD:
                        message = RayConst.ERD_W_WAYPOINT_ITEM_LOCKRD;
                        break;
                    case RayConst.W_WAYPOINT_ITEM_NOT_LOCKED:
                        message = RayConst.ERD_W_WAYPOINT_ITEM_NOT_LOCKED;
                        break;
                    case RayConst.W_WAYPOINT_ITEM_NOT_FOUND:
                        message = RayConst.ERD_W_WAYPOINT_ITEM_NOT_FOUND;
                        break;
                    case RayConst.W_WAYPOINT_ITEM_ALREADY_IN_LIST:
                        message = RayConst.ERD_W_WAYPOINT_ITEM_ALREADY_IN_LIST;
                        break;
                    case RayConst.W_WAYPOINT_ITEM_NOT_VALID:
                        message = RayConst.ERD_W_WAYPOINT_ITEM_NOT_VALID;
                        break;
                    case RayConst.W_WAYPOINT_WAYPOINT_USED:
                        message = RayConst.ERD_W_WAYPOINT_WAYPOINT_USED;
                        break;
                    case RayConst.W_WAYPOINT_LIST_LOCKED:
                        message = RayConst.ERD_W_WAYPOINT_LIST_LOCKED;
                        break;
                    case RayConst.W_WAYPOINT_LIST_ALREADY_LOCKED:
                        message = RayConst.ERD_W_WAYPOINT_LIST_ALREADY_LOCKED;
                        break;
                    case RayConst.W_WAYPOINT_LIST_NOT_LOCKED:
                        message = RayConst.ERD_W_WAYPOINT_LIST_NOT_LOCKED;
                        break;
                    case RayConst.E_WAYPOINT_REMOTE_TIMEOUT:
                        message = RayConst.ERD_E_WAYPOINT_REMOTE_TIMEOUT;
                        break;
                    case RayConst.E_WAYPOINT_INVALID_MESSAGE:
                        message = RayConst.ERD_E_WAYPOINT_INVALID_MESSAGE;
                        break;
                    case RayConst.E_WAYPOINT_INDEX_OUT_OF_RANGE:
                        message = RayConst.ERD_E_WAYPOINT_INDEX_OUT_OF_RANGE;
                        break;
                    case RayConst.W_WAYPOINT_END_OF_ROUTE:
                        message = RayConst.ERD_W_WAYPOINT_END_OF_ROUTE;
                        break;
                    case RayConst.W_WAYPOINT_ITEM_LOCKED_BY_ANOTHER_USER:
                        message = RayConst.ERD_W_WAYPOINT_ITEM_LOCKED_BY_ANOTHER_USER;
                        break;
                    case RayConst.W_WAYPOINT_NOT_IN_GROUP:
                        message = RayConst.ERD_W_WAYPOINT_NOT_IN_GROUP;
                        break;
                    case RayConst.E_WAYPOINT_UNKNOWN_SORT_TYPE:
                        message = RayConst.ERD_E_WAYPOINT_UNKNOWN_SORT_TYPE;
                        break;
                    case RayConst.W_WAYPOINT_ROUTE_TOO_SHORT:
                        message = RayConst.ERD_W_WAYPOINT_ROUTE_TOO_SHORT;
                        break;
                    case RayConst.W_WAYPOINT_NAME_NOT_UNIQUE:
                        message = RayConst.ERD_W_WAYPOINT_NAME_NOT_UNIQUE;
                        break;
                    case RayConst.W_WAYPOINT_ROUTE_FULL:
                        message = RayConst.ERD_W_WAYPOINT_ROUTE_FULL;
                        break;
                    case RayConst.W_WAYPOINT_ALREADY_IN_A_GROUP:
                        message = RayConst.ERD_W_WAYPOINT_ALREADY_IN_A_GROUP;
                        break;
                    case RayConst.W_WAYPOINT_ALREADY_IN_ROUTE:
                        message = RayConst.ERD_W_WAYPOINT_ALREADY_IN_ROUTE;
                        break;
                    case RayConst.E_WAYPOINT_UNKNOWN_INTERFACE:
                        message = RayConst.ERD_E_WAYPOINT_UNKNOWN_INTERFACE;
                        break;
                    case RayConst.W_WAYPOINT_STORAGE_FULL:
                        message = RayConst.ERD_W_WAYPOINT_STORAGE_FULL;
                        break;
                    case RayConst.S_WAYPOINT_DUPLICATE_REMOVED:
                        message = RayConst.ERD_S_WAYPOINT_DUPLICATE_REMOVED;
                        break;
                    case RayConst.E_WAYPOINT_STOPPED_SAVING_WAYPOINTS:
                        message = RayConst.ERD_E_WAYPOINT_STOPPED_SAVING_WAYPOINTS;
                        break;
                    case RayConst.E_WAYPOINT_STOPPED_RECEIVING_WAYPOINTS:
                        message = RayConst.ERD_E_WAYPOINT_STOPPED_RECEIVING_WAYPOINTS;
                        break;
                    case RayConst.E_WAYPOINT_LOAD_CALLBACK_NO_MATCH:
                        message = RayConst.ERD_E_WAYPOINT_LOAD_CALLBACK_NO_MATCH;
                        break;
                    // Codes above S_RAY_OK that match no case also return an empty string, so
                    // callers cannot tell an unknown code from success by the text alone.
                    default:
                        message = string.Empty;
                        break;
                }
            }
            else
            {
                message = string.Empty;
            }

            return message;
        }

        /// <summary>
        /// Deletes a Waypoint, given its GUID.
        /// </summary>
        /// <param name="guid">Waypoint GUID.</param>
        /// <returns>A RayMessage.Err value.</returns>
        public uint DeleteWaypointByGUID(string guid)
        {
            // The GUID string is read as hexadecimal, so "00000000000000FF" becomes 255. Leading
            // and trailing whitespace is allowed, but a "0x" prefix is not. Parse exceptions
            // (null, non-hex text, more than 16 hex digits) are not caught and reach the caller
            // before any message is sent.
            return DeleteRayObjectByGUID(CRayObjectType.Waypoint, System.UInt64.Parse(guid, System.Globalization.NumberStyles.HexNumber));
        }

        /// <summary>
        /// Deletes a Route, given its GUID.
        /// </summary>
        /// <param name="guid">Route GUID.</param>
        /// <returns>A RayMessage.Err value.</returns>
        public uint DeleteRouteByGUID(string guid)
        {
            // Same hex parsing as DeleteWaypointByGUID, so "1A" selects the route whose GUID is
            // 26. Only the object type passed on differs.
            return DeleteRayObjectByGUID(CRayObjectType.Route, System.UInt64.Parse(guid, System.Globalization.NumberStyles.HexNumber));
        }

        /// <summary>
        /// Returns the FLOB type constant for Waypoint, Route or Group. Any other CRayObjectType
        /// value leaves the result at 0.
        /// </summary>
        private uint GetRayObjectFLOBType(CRayObjectType rayObjectType)
        {

            uint flobTypeResult = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    flobTypeResult = RayConst.FLOB_TYPE_WAYPOINT;
                    break;

                case CRayObjectType.Route:
                    flobTypeResult = RayConst.FLOB_TYPE_ROUTE;
                    break;

                case CRayObjectType.Group:
                    flobTypeResult = RayConst.FLOB_TYPE_GROUP;
                    break;
            }

            return flobTypeResult;
        }

        /// <summary>
        /// Request message type for counting objects. It is paired with
        /// GetTotalNumberOfRayObjectsConfirmMessageType for the same object type. Types other than
        /// the three listed give 0.
        /// </summary>
        private uint GetTotalNumberOfRayObjectsMessageType(CRayObjectType rayObjectType)
        {

            uint messageTypeResult = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    messageTypeResult = RayConst.GET_TOTAL_NUMBER_OF_WAYPOINTS;
                    break;

                case CRayObjectType.Route:
                    messageTypeResult = RayConst.GET_TOTAL_NUMBER_OF_ROUTES;
                    break;

                case CRayObjectType.Group:
                    messageTypeResult = RayConst.GET_TOTAL_NUMBER_OF_GROUPS;
                    break;
            }

            return messageTypeResult;
        }

        /// <summary>
        /// Confirm message type that GetTotalNumberOfRayObjects waits for and parses. It must be
        /// taken for the same rayObjectType as the request, or WaitForResponse would look for a
        /// reply type the MFD does not send for that request.
        /// </summary>
        private uint GetTotalNumberOfRayObjectsConfirmMessageType(CRayObjectType rayObjectType)
        {

            uint messageTypeResult = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    messageTypeResult = RayConst.GET_TOTAL_NUMBER_OF_WAYPOINTS_CONFIRM;
                    break;

                case CRayObjectType.Route:
                    messageTypeResult = RayConst.GET_TOTAL_NUMBER_OF_ROUTES_CONFIRM;
                    break;

                case CRayObjectType.Group:
                    messageTypeResult = RayConst.GET_TOTAL_NUMBER_OF_GROUPS_CONFIRM;
                    break;
            }

            return messageTypeResult;
        }

        /// <summary>
        /// Gets the total number of objects of a certain type currently available in MFD.
        /// GetRayMessageErrorMessage may be used to get a more detailed error description
        /// </summary>
        /// <param name="rayObjectType">Type of object</param>
        /// <param name="totalNumberOfRayObjects">Out. Total number of objects, or -1 if
        /// it could not be retrieved.</param>
        /// <returns>A RayMessage.Err value.</returns> 
        public uint GetTotalNumberOfRayObjects(CRayObjectType rayObjectType, out int totalNumberOfRayObjects)
        {
            // Both outputs start in their failure state, E_RAY_FAIL and -1. Only a valid confirm
            // sets both, to the count and S_RAY_OK, so a caller never gets a count together with a
            // failure code.
            uint returnValue = RayConst.E_RAY_FAIL;
            totalNumberOfRayObjects = -1;

            // The socket is taken before the try block. An exception from reading
            // rayEventW.RayClient therefore reaches the caller, while one from socket.Connected is
            // caught.
            Socket socket = rayEventW.RayClient;

            //
            // Send request and get response
            //
            CWM_SequenceNumber request = new CWM_SequenceNumber(GetTotalNumberOfRayObjectsMessageType(rayObjectType));
            // The sequence number is stored on the request so the later WaitForResponse call can
            // match the confirm to this request.
            request.SequenceNumber = RayUtils.GetNextSequenceNumber();
            byte[] buffer = request.Buffer();

            byte[] response = null;
            UInt16 responseLength = 0;
            try
            {
                if (socket.Connected)
                {
                    NetworkStream dataStream = new NetworkStream(socket, false);

                    if (dataStream.CanWrite)
                    {
                        // Uses the same 2-byte length prefix as GetUserID, so a 12-byte request is
                        // preceded by 0C 00 on a little-endian machine.
                        dataStream.Write(BitConverter.GetBytes(buffer.Length), 0, 2);
                        dataStream.Write(buffer, 0, buffer.Length);

                        // Computed once and passed both to WaitForResponse and to the parser, so
                        // the wait and the parse check the same payload type.
                        uint responsePayloadType = GetTotalNumberOfRayObjectsConfirmMessageType(rayObjectType);

                        WaitForResponseResult waitResult = WaitForResponse(
                            responsePayloadType, request.SequenceNumber, out response, out responseLength);

                        // 
                        // Process response
                        //
                        if (waitResult == WaitForResponseResult.Success)
                        {
                            // The parser is given the expected payload type as well as the raw
                            // bytes and the Int16-cast length. IsValid decides whether the count
                            // is used.
                            CWM_GetNumberOfItemsConfirm getNumberOfItemsConfirm = new CWM_GetNumberOfItemsConfirm(responsePayloadType, response, (Int16)responseLength);
                            if (getNumberOfItemsConfirm.IsValid)
                            {
                                // The count is cast to int for the out parameter, where -1 is kept
                                // free to signal failure.
                                totalNumberOfRayObjects = (int)getNumberOfItemsConfirm.NumberOfItems;
                                returnValue = RayConst.S_RAY_OK;
                            }

                        }
                    }
                }
            }
            catch
            {
                // Any exception during the write, the wait or the parsing is reported as
                // E_RAY_FAIL. The count stays -1 because it is assigned only after a valid
                // confirm.
                returnValue = RayConst.E_RAY_FAIL;
            }

            return returnValue;
        }

        /// <summary>
        /// Request message type for a sorted list of Waypoints, Routes or Groups. Other
        /// CRayObjectType values give 0.
        /// </summary>
        private uint GetSortedListOfRayObjectsMessageType(CRayObjectType rayObjectType)
        {
            uint messageTypeResult = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    messageTypeResult = RayConst.GET_SORTED_WAYPOINT_LIST;
                    break;

                case CRayObjectType.Route:
                    messageTypeResult = RayConst.GET_SORTED_ROUTE_LIST;
                    break;

                case CRayObjectType.Group:
                    messageTypeResult = RayConst.GET_SORTED_GROUP_LIST;
                    break;
            }

            return messageTypeResult;
        }

        /// <summary>
        /// Confirm message type matching GetSortedListOfRayObjectsMessageType for the same object
        /// type. Other CRayObjectType values give 0, which a wait would not match to any real reply
        /// type.
        /// </summary>
        private uint GetSortedListOfRayObjectsConfirmMessageType(CRayObjectType rayObjectType)
        {
            uint messageTypeResult = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    messageTypeResult = RayConst.GET_SORTED_WAYPOINT_LIST_CONFIRM;
                    break;

                case CRayObjectType.Route:
                    messageTypeResult = RayConst.GET_SORTED_ROUTE_LIST_CONFIRM;
                    break;

                case CRayObjectType.Group:
                    messageTypeResult = RayConst.GET_SORTED_GROUP_LIST_CONFIRM;
                    break;
            }

            return messageTypeResult;
        }
    }
}
