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
            uint userIdResult = uint.MinValue;
            Socket socket = rayEventW.RayClient;

            //
            // Send request and get response
            //
            CWM_GetUserID request = new CWM_GetUserID();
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
                        dataStream.Write(BitConverter.GetBytes(buffer.Length), 0, 2);
                        dataStream.Write(buffer, 0, buffer.Length);

                        WaitForResponseResult waitResult = WaitForResponse(
                            (uint)CRayObjectMessageType.ConfirmGetUserIDPayload, request.SequenceNumber, out response, out responseLength);

                        //
                        // Process response
                        //
                        if (waitResult == WaitForResponseResult.Success)
                        {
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
            if (errCode > 0x00040000)
            {
                switch (errCode)
                {
                    case 0x80040001:
                        message = CWM_CheckInGroupByGUID.Ⴅ(1762947991);
                        break;
                    case 0x00040002:
                        message = CWM_CheckInGroupByGUID.Ⴐ(336687039);
                        break;
                    case 0x80040003:
                        message = CWM_CheckInGroupByGUID.Ⴅ(1762947992);
                        break;
                    case 0x80040004:
                        message = CWM_CheckInGroupByGUID.ႠႣ(663775578);
                        break;
                    case 0x80040005:
                        message = CWM_CheckInGroupByGUID.ႠႨ(490410906);
                        break;
                    case 0x80040006:
                        message = CWM_CheckInGroupByGUID.Ⴜ(28530624);
                        break;
                    case 0x80040007:
                        message = CWM_CheckInGroupByGUID.Ⴍ(1097504243);
                        break;
                    case 0x80040B01:
                        message = CWM_CheckInGroupByGUID.Ⴐ(336687024);
                        break;
                    case 0x80040B02:
                        message = CWM_CheckInGroupByGUID.Ⴅ(1762947993);
                        break;
                    case 0x80040B03:
                        message = CWM_CheckInGroupByGUID.ႠႣ(663775577);
                        break;
                    case 0x80040B04:
                        message = CWM_CheckInGroupByGUID.ႠႨ(490410901);
                        break;
                    case 0x80040B05:
                        message = CWM_CheckInGroupByGUID.Ⴜ(28530631);
                        break;
                    case 0x80040B06:
                        message = CWM_CheckInGroupByGUID.Ⴍ(1097504242);
                        break;
                    case 0x80040B07:
                        message = CWM_CheckInGroupByGUID.Ⴐ(336687025);
                        break;
                    case 0x80040B08:
                        message = CWM_CheckInGroupByGUID.Ⴅ(1762947994);
                        break;
                    case 0x80040B09:
                        message = CWM_CheckInGroupByGUID.ႠႣ(663775576);
                        break;
                    case 0x80040B10:
                        message = CWM_CheckInGroupByGUID.ႠႨ(490410900);
                        break;
                    case 0x80040B11:
                        message = CWM_CheckInGroupByGUID.Ⴜ(28530630);
                        break;
                    case 0x80040B12:
                        message = CWM_CheckInGroupByGUID.Ⴍ(1097504245);
                        break;
                    case 0x80040B13:
                        message = CWM_CheckInGroupByGUID.Ⴐ(336687026);
                        break;
                    case 0x80040B14:
                        message = CWM_CheckInGroupByGUID.Ⴅ(1762947995);
                        break;
                    case 0x80040B15:
                        message = CWM_CheckInGroupByGUID.ႠႣ(663775583);
                        break;
                    case 0x80040B16:
                        message = CWM_CheckInGroupByGUID.ႠႨ(490410903);
                        break;
                    case 0x80040B17:
                        message = CWM_CheckInGroupByGUID.Ⴜ(28530629);
                        break;
                    case 0x80040B18:
                        message = CWM_CheckInGroupByGUID.Ⴍ(1097504244);
                        break;
                    case 0x80040B19:
                        message = CWM_CheckInGroupByGUID.Ⴐ(336687027);
                        break;
                    case 0x80040B20:
                        message = CWM_CheckInGroupByGUID.Ⴅ(1762947996);
                        break;
                    case 0x80040B21:
                        message = CWM_CheckInGroupByGUID.ႠႣ(663775582);
                        break;
                    case 0x80040B22:
                        message = CWM_CheckInGroupByGUID.ႠႨ(490410902);
                        break;
                    case 0x80040B23:
                        message = CWM_CheckInGroupByGUID.Ⴅ(1762947997);
                        break;
                    case 0x80040B24:
                        message = CWM_CheckInGroupByGUID.Ⴍ(1097504247);
                        break;
                    case 0x80040B25:
                        message = CWM_CheckInGroupByGUID.ႠႨ(490410897);
                        break;
                    case 0x80040B26:
                        message = CWM_CheckInGroupByGUID.Ⴅ(1762947998);
                        break;
                    case 0x80040B27:
                        message = CWM_CheckInGroupByGUID.Ⴍ(1097504246);
                        break;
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
            uint errCode = DeleteRayObjectByGUID(CRayObjectType.Waypoint, System.UInt32.Parse(guid, System.Globalization.NumberStyles.HexNumber));
            return errCode;
        }

        /// <summary>
        /// Deletes a Route, given its GUID.
        /// </summary>
        /// <param name="guid">Route GUID.</param>
        /// <returns>A RayMessage.Err value.</returns>
        public uint DeleteRouteByGUID(string guid)
        {
            uint errCode = DeleteRayObjectByGUID(CRayObjectType.Route, System.UInt32.Parse(guid, System.Globalization.NumberStyles.HexNumber));
            return errCode;
        }

        private uint GetRayObjectFLOBType(CRayObjectType rayObjectType)
        {

            uint flobTypeResult = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    flobTypeResult = 1;
                    break;

                case CRayObjectType.Route:
                    flobTypeResult = 2;
                    break;

                case CRayObjectType.Group:
                    flobTypeResult = 3;
                    break;
            }

            return flobTypeResult;
        }

        private uint GetTotalNumberOfRayObjectsMessagetType(CRayObjectType rayObjectType)
        {

            uint messageTypeResult = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    messageTypeResult = (uint)CRayObjectMessageType.GetTotalNumberOfWaypointsCommand;
                    break;

                case CRayObjectType.Route:
                    messageTypeResult = (uint)CRayObjectMessageType.GetTotalNumberOfRoutesCommand;
                    break;

                case CRayObjectType.Group:
                    messageTypeResult = (uint)CRayObjectMessageType.GetTotalNumberOfGroupsCommand;
                    break;
            }

            return messageTypeResult;
        }

        private uint GetTotalNumberOfRayObjectsConfirmMessagetType(CRayObjectType rayObjectType)
        {

            uint messageTypeResult = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    messageTypeResult = (uint)CRayObjectMessageType.ConfirmGetTotalNumberOfWaypointsPayload;
                    break;

                case CRayObjectType.Route:
                    messageTypeResult = (uint)CRayObjectMessageType.ConfirmGetTotalNumberOfRoutesPayload;
                    break;

                case CRayObjectType.Group:
                    messageTypeResult = (uint)CRayObjectMessageType.ConfirmGetTotalNumberOfGroupsPayload;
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
            uint returnValue = RayMessage.ERR_CANT_CONNECT_TO_MFD;
            totalNumberOfRayObjects = -1;

            Socket socket = rayEventW.RayClient;

            //
            // Send request and get response
            //
            CWM_SequenceNumber request = new CWM_SequenceNumber(GetTotalNumberOfRayObjectsMessagetType(rayObjectType));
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
                        dataStream.Write(BitConverter.GetBytes(buffer.Length), 0, 2);
                        dataStream.Write(buffer, 0, buffer.Length);

                        uint responsePayloadType = GetTotalNumberOfRayObjectsConfirmMessagetType(rayObjectType);

                        WaitForResponseResult waitResult = WaitForResponse(
                            responsePayloadType, request.SequenceNumber, out response, out responseLength);

                        // 
                        // Process response
                        //
                        if (waitResult == WaitForResponseResult.Success)
                        {
                            CWM_GetNumberOfItemsConfirm getNumberOfItemsConfirm = new CWM_GetNumberOfItemsConfirm(responsePayloadType, response, (Int16)responseLength);
                            if (getNumberOfItemsConfirm.IsValid)
                            {
                                totalNumberOfRayObjects = (int)getNumberOfItemsConfirm.NumberOfItems;
                                returnValue = RayMessage.RAY_NO_ERROR;
                            }

                        }
                    }
                }
            }
            catch
            {
                returnValue = RayMessage.ERR_CANT_CONNECT_TO_MFD;
            }

            return returnValue;
        }

        private uint GetSortedListOfRayObjectsMessageType(CRayObjectType rayObjectType)
        {
            uint messageTypeResult = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    messageTypeResult = (uint)CRayObjectMessageType.GetSortedWaypointListCommand;
                    break;

                case CRayObjectType.Route:
                    messageTypeResult = (uint)CRayObjectMessageType.GetSortedRouteListCommand;
                    break;

                case CRayObjectType.Group:
                    messageTypeResult = (uint)CRayObjectMessageType.GetSortedGroupListCommand;
                    break;
            }

            return messageTypeResult;
        }

        private uint GetSortedListOfRayObjectsConfirmMessageType(CRayObjectType rayObjectType)
        {
            uint messageTypeResult = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    messageTypeResult = (uint)CRayObjectMessageType.ConfirmGetSortedWaypointListPayload;
                    break;

                case CRayObjectType.Route:
                    messageTypeResult = (uint)CRayObjectMessageType.ConfirmGetSortedRouteListPayload;
                    break;

                case CRayObjectType.Group:
                    messageTypeResult = (uint)CRayObjectMessageType.ConfirmGetSortedGroupListPayload;
                    break;
            }

            return messageTypeResult;
        }
    }
}
