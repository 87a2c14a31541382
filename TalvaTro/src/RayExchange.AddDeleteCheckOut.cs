/*
 * Sends add, delete and check-out requests for waypoints, routes and groups over the socket held
 * by rayEventW, and turns the peer's confirm messages into uint error codes. Each public operation
 * builds its request with a fresh sequence number. It writes every message as a two-byte length
 * prefix followed by the message bytes, then calls WaitForResponse with the expected confirm type
 * and that same sequence number. Small private switch methods map CRayObjectType to the request
 * and confirm message types, giving 0 for any other type. Adding streams the object as a
 * start-transaction, data frames and an end-transaction, while checking out reads the same shape
 * back; any exception, closed socket or unwritable stream ends as E_RAY_FAIL.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Linq;

namespace TalvaTro
{
    public partial class RayExchange : IExchangeInterface
    {
        /// <summary>
        /// Picks the confirm message type that the peer answers a delete with, so WaitForResponse
        /// can match it; types other than Waypoint, Route and Group get 0.
        /// </summary>
        private uint DeleteRayObjectByGUIDConfirmMessageType(CRayObjectType rayObjectType)
        {
            uint confirmMessageType = 0;

            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    confirmMessageType = RayConst.DELETE_WAYPOINT_CONFIRM;
                    break;

                case CRayObjectType.Route:
                    confirmMessageType = RayConst.DELETE_ROUTE_CONFIRM;
                    break;

                case CRayObjectType.Group:
                    confirmMessageType = RayConst.DELETE_GROUP_CONFIRM;
                    break;

                default:
                    break;
            }

            return confirmMessageType;
        }

        /// <summary>
        /// Deletes one object on the peer by GUID and returns the confirm's error code. It returns
        /// E_RAY_FAIL when the socket is closed, the wait does not succeed, the confirm is invalid
        /// or anything throws.
        /// </summary>
        public uint DeleteRayObjectByGUID(CRayObjectType rayObjectType, ulong rayGUID)
        {
            // Starts as failure so every path that does not reach a valid confirm, including a
            // disconnected socket, returns E_RAY_FAIL.
            uint errorCode = RayConst.E_RAY_FAIL;
            Socket rayClient;

            CWM_GUIDAndSequenceNumber deleteRayObject;

            // The socket belongs to rayEventW and is shared by every request in this file; this
            // method never closes it.
            rayClient = rayEventW.RayClient;
            deleteRayObject = new CWM_GUIDAndSequenceNumber(DeleteRayObjectByGUIDMessageType(rayObjectType));
            // The sequence number is what WaitForResponse later uses to tie the confirm to this
            // request.
            deleteRayObject.SequenceNumber = RayUtils.GetNextSequenceNumber();
            deleteRayObject.GUID = rayGUID;

            // Serialized once, before the socket is touched, so the write below sends exactly
            // these bytes.
            byte[] deleteRayObjectBuffer = deleteRayObject.Buffer();

            byte[] deleteRayObjectConfirmBuffer = null;

            try
            {
                if (rayClient.Connected)
                {
                    // ownsSocket is false, so the stream does not take ownership of the shared
                    // socket.
                    NetworkStream networkStream = new NetworkStream(rayClient, false);

                    if (networkStream.CanWrite)
                    {
                        // Frames the message with a two-byte length. BitConverter gives the int as
                        // four bytes in machine order and only the first two go out, so a 20-byte
                        // buffer sends 0x14 0x00 on a little-endian host; a message must stay
                        // under 65536 bytes for the prefix to hold its length.
                        networkStream.Write(BitConverter.GetBytes(deleteRayObjectBuffer.Length), 0, 2);
                        networkStream.Write(deleteRayObjectBuffer, 0, deleteRayObjectBuffer.Length);

                        UInt32 deleteRayObjectConfirmMessageType;
                        UInt16 errorCodeData;

                        deleteRayObjectConfirmMessageType = DeleteRayObjectByGUIDConfirmMessageType(rayObjectType);

                        // Any result other than Success, such as a timeout or a reply with the
                        // wrong id or sequence number, falls to default and fails.
                        switch (WaitForResponse(deleteRayObjectConfirmMessageType, deleteRayObject.SequenceNumber, out deleteRayObjectConfirmBuffer, out errorCodeData))
                        {
                            case WaitForResponseResult.Success:
                                CWM_Confirm deleteRayObjectConfirm;

                                // The unsigned value from the wait is cast to Int16 as CWM_Confirm
                                // takes it; outside a checked context a value such as 0xFFFF
                                // becomes -1.
                                deleteRayObjectConfirm = new CWM_Confirm(deleteRayObjectConfirmMessageType, deleteRayObjectConfirmBuffer, (Int16)errorCodeData);
                                if (deleteRayObjectConfirm.IsValid)
                                {
                                    // The peer's own code is passed through, so a valid confirm
                                    // can still report a failure.
                                    errorCode = deleteRayObjectConfirm.ErrorCode;
                                }
                                else
                                {
                                    errorCode = RayConst.E_RAY_FAIL;
                                }
                                break;

                            default:
                                errorCode = RayConst.E_RAY_FAIL;
                                break;
                        }
                    }
                }
            }
            catch
            {
                // Socket and stream errors are not rethrown; the caller only sees E_RAY_FAIL.
                errorCode = RayConst.E_RAY_FAIL;
            }

            return errorCode;
        }

        /// <summary>
        /// Maps the type to the add request id that goes into the CWM_GUIDAndSequenceNumber header,
        /// which AddRayObject sends first.
        /// </summary>
        private uint AddRayObjectMessageType(CRayObjectType rayObjectType)
        {
            uint messageType = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    messageType = RayConst.ADD_WAYPOINT;
                    break;

                case CRayObjectType.Route:
                    messageType = RayConst.ADD_ROUTE;
                    break;

                case CRayObjectType.Group:
                    messageType = RayConst.ADD_GROUP;
                    break;

                default:
                    // Not supported. Do nothing...
                    break;
            }
            return messageType;
        }
        /// <summary>
        /// Gives the confirm id that AddRayObject waits for after the end-transaction; it must pair
        /// with the request id above for the same type.
        /// </summary>
        private uint AddRayObjectConfirmMessageType(CRayObjectType rayObjectType)
        {
            uint confirmMessageType = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    confirmMessageType = RayConst.ADD_WAYPOINT_CONFIRM;
                    break;

                case CRayObjectType.Route:
                    confirmMessageType = RayConst.ADD_ROUTE_CONFIRM;
                    break;

                case CRayObjectType.Group:
                    confirmMessageType = RayConst.ADD_GROUP_CONFIRM;
                    break;

                default:
                    // Not supported. Do nothing...
                    break;
            }
            return confirmMessageType;
        }

        /// <summary>
        /// Uploads one object by sending the add request, then a start-transaction, the object's
        /// data frames and an end-transaction. Only after all of these are written does it wait for
        /// the confirm.
        /// </summary>
        public uint AddRayObject(CRayObject rayObject)
        {
            uint errorCode = RayConst.E_RAY_FAIL;
            Socket rayClient;

            CWM_GUIDAndSequenceNumber addRayObject;

            rayClient = rayEventW.RayClient;
            addRayObject = new CWM_GUIDAndSequenceNumber(AddRayObjectMessageType(rayObject.RayObjectType));
            // One sequence number is drawn here and copied into the start, data and end messages,
            // so the peer can group the whole transaction and the confirm can be matched.
            addRayObject.SequenceNumber = RayUtils.GetNextSequenceNumber();
            addRayObject.GUID = rayObject.RayGuid;

            byte[] addRayObjectBuffer = addRayObject.Buffer();

            CWM_StartTransaction startTransaction;

            startTransaction = new CWM_StartTransaction();
            // The FLOB type tells the peer what kind of object the following data frames carry;
            // CheckOutRayObjectByGUID compares the same value on the way back.
            startTransaction.FLOB = GetRayObjectFLOBType(rayObject.RayObjectType);
            startTransaction.GUID = addRayObject.GUID;
            startTransaction.SequenceNumber = addRayObject.SequenceNumber;

            byte[] startTransactionBuffer = startTransaction.Buffer();

            CWM_SendDataRayObject addRayObjectData = new CWM_SendDataRayObject(rayObject);

            List<byte[]> data;

            // The shared sequence number is assigned before Split is called, so the frames are
            // produced after it is in place.
            addRayObjectData.SequenceNumber = addRayObject.SequenceNumber;
            // Splits the serialized object into frames of at most MaxFrameSize; each frame is sent
            // in order with its own length prefix.
            data = addRayObjectData.Split(MaxFrameSize);

            CWM_EndTransaction endTransaction;

            endTransaction = new CWM_EndTransaction();
            endTransaction.SequenceNumber = addRayObject.SequenceNumber;
            endTransaction.GUID = addRayObject.GUID;

            byte[] endTransactionBuffer = endTransaction.Buffer();

            byte[] addRayObjectConfirmBuffer = null;

            try
            {
                if (rayClient.Connected)
                {
                    NetworkStream networkStream = new NetworkStream(rayClient, false);

                    if (networkStream.CanWrite)
                    {
                        networkStream.Write(BitConverter.GetBytes(addRayObjectBuffer.Length), 0, 2);
                        networkStream.Write(addRayObjectBuffer, 0, addRayObjectBuffer.Length);

                        // Checked again before the transaction messages. If the stream stops
                        // accepting writes, only the add request has gone out and the method
                        // returns E_RAY_FAIL without waiting.
                        if (networkStream.CanWrite)
                        {
                            networkStream.Write(BitConverter.GetBytes(startTransactionBuffer.Length), 0, 2);
                            networkStream.Write(startTransactionBuffer, 0, startTransactionBuffer.Length);

                            // Frames are written back to back with no per-frame acknowledgement;
                            // the single confirm after the end-transaction covers all of them.
                            for (int dataIndex = 0; dataIndex < data.Count; dataIndex += 1)
                            {
                                byte[] buffer = data.ElementAt(dataIndex);

                                networkStream.Write(BitConverter.GetBytes(buffer.Length), 0, 2);
                                networkStream.Write(buffer, 0, buffer.Length);
                            }

                            // The end-transaction carries the same GUID and sequence number as the
                            // start, so the peer can close the right transaction.
                            networkStream.Write(BitConverter.GetBytes(endTransactionBuffer.Length), 0, 2);
                            networkStream.Write(endTransactionBuffer, 0, endTransactionBuffer.Length);

                            UInt32 addRayObjectConfirmMessageType;
                            UInt16 errorCodeData;

                            addRayObjectConfirmMessageType = AddRayObjectConfirmMessageType(rayObject.RayObjectType);

                            // Waiting starts only after every frame is written, so the confirm
                            // answers the whole transaction, not the add request alone.
                            switch (WaitForResponse(addRayObjectConfirmMessageType, addRayObject.SequenceNumber, out addRayObjectConfirmBuffer, out errorCodeData))
                            {
                                case WaitForResponseResult.Success:
                                    CWM_Confirm addRayObjectConfirm;

                                    addRayObjectConfirm = new CWM_Confirm(addRayObjectConfirmMessageType, addRayObjectConfirmBuffer, (Int16)errorCodeData);
                                    if (addRayObjectConfirm.IsValid)
                                    {
                                        errorCode = addRayObjectConfirm.ErrorCode;
                                    }
                                    else
                                    {
                                        errorCode = RayConst.E_RAY_FAIL;
                                    }
                                    break;

                                default:
                                    errorCode = RayConst.E_RAY_FAIL;
                                    break;
                            }
                        }
                    }
                }
            }
            catch
            {
                errorCode = RayConst.E_RAY_FAIL;
            }

            return errorCode;
        }
        /// <summary>
        /// Maps the type to the check-out request id sent by CheckOutRayObjectByGUID; unsupported
        /// types give 0.
        /// </summary>
        private uint CheckOutRayObjectByGUIDMessageType(CRayObjectType rayObjectType)
        {
            uint messageType = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    messageType = RayConst.CHECK_OUT_WAYPOINT_BY_GUID;
                    break;

                case CRayObjectType.Route:
                    messageType = RayConst.CHECK_OUT_ROUTE_BY_GUID;
                    break;

                case CRayObjectType.Group:
                    messageType = RayConst.CHECK_OUT_GROUP_BY_GUID;
                    break;

                default:
                    // Not supported. Do nothing...
                    break;
            }
            return messageType;
        }
        /// <summary>
        /// Gives the confirm id that must arrive first in a check-out, before the start-transaction
        /// and the data frames.
        /// </summary>
        private uint CheckOutRayObjectByGUIDConfirmMessageType(CRayObjectType rayObjectType)
        {
            uint confirmMessageType = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    confirmMessageType = RayConst.CHECK_OUT_WAYPOINT_CONFIRM;
                    break;

                case CRayObjectType.Route:
                    confirmMessageType = RayConst.CHECK_OUT_ROUTE_CONFIRM;
                    break;

                case CRayObjectType.Group:
                    confirmMessageType = RayConst.CHECK_OUT_GROUP_CONFIRM;
                    break;

                default:
                    // Not supported. Do nothing...
                    break;
            }
            return confirmMessageType;
        }

        /// <summary>
        /// Checks out one object for a user and rebuilds it from the data the peer sends back.
        /// After the confirm reports S_RAY_OK, it waits for a start-transaction with the same
        /// sequence number and checks its FLOB against the requested type. It then collects
        /// SEND_DATA frames and stops on an end-transaction whose GUID matches; rayObject stays
        /// null unless that whole exchange succeeds.
        /// </summary>
        public uint CheckOutRayObjectByGUID(uint userID, ulong rayGUID, CRayObjectType rayObjectType, out CRayObject rayObject)
        {
            uint errorCode = RayConst.E_RAY_FAIL;
            Socket rayClient;
            // Set first because out parameters must be assigned on every path, including the
            // exception path.
            rayObject = null;

            CWM_GUIDSequenceNumberAndUserID checkOutRayObject;

            rayClient = rayEventW.RayClient;
            checkOutRayObject = new CWM_GUIDSequenceNumberAndUserID(CheckOutRayObjectByGUIDMessageType(rayObjectType));
            checkOutRayObject.SequenceNumber = RayUtils.GetNextSequenceNumber();
            checkOutRayObject.GUID = rayGUID;
            checkOutRayObject.UserID = userID;

            byte[] checkOutRayObjectBuffer = checkOutRayObject.Buffer();

            byte[] checkOutRayObjectConfirmBuffer = null;

            try
            {
                if (rayClient.Connected)
                {
                    NetworkStream networkStream = new NetworkStream(rayClient, false);

                    if (networkStream.CanWrite)
                    {
                        networkStream.Write(BitConverter.GetBytes(checkOutRayObjectBuffer.Length), 0, 2);
                        networkStream.Write(checkOutRayObjectBuffer, 0, checkOutRayObjectBuffer.Length);

                        UInt32 checkOutRayObjectConfirmMessageType;
                        UInt16 errorCodeData;

                        checkOutRayObjectConfirmMessageType = CheckOutRayObjectByGUIDConfirmMessageType(rayObjectType);

                        switch (WaitForResponse(checkOutRayObjectConfirmMessageType, checkOutRayObject.SequenceNumber, out checkOutRayObjectConfirmBuffer, out errorCodeData))
                        {
                            case WaitForResponseResult.Success:
                                CWM_Confirm checkOutRayObjectConfirm;

                                checkOutRayObjectConfirm = new CWM_Confirm(checkOutRayObjectConfirmMessageType, checkOutRayObjectConfirmBuffer, (Int16)errorCodeData);
                                if (checkOutRayObjectConfirm.IsValid)
                                {
                                    // A non-OK code from the peer is returned as is, and no
                                    // transaction is read.
                                    if (checkOutRayObjectConfirm.ErrorCode == RayConst.S_RAY_OK)
                                    {
                                        // The out buffer is reused for each later message, and
                                        // each wait replaces its earlier contents.
                                        switch (WaitForResponse(RayConst.START_TRANSACTION, checkOutRayObject.SequenceNumber, out checkOutRayObjectConfirmBuffer, out errorCodeData))
                                        {
                                            case WaitForResponseResult.Success:

                                                CWM_StartTransaction startTransaction;

                                                startTransaction = new CWM_StartTransaction(checkOutRayObjectConfirmBuffer, (Int16)errorCodeData);
                                                if (startTransaction.IsValid)
                                                {
                                                    // A FLOB mismatch or an invalid start message leaves
                                                    // errorCode at its initial E_RAY_FAIL.
                                                    if (startTransaction.FLOB == GetRayObjectFLOBType(rayObjectType))
                                                    {
                                                        CWM_SendDataRayObject checkOutRayObjectData;

                                                        // The collecting object is sized by MaxDataLen, and
                                                        // each received frame is appended to it in arrival
                                                        // order.
                                                        checkOutRayObjectData = new CWM_SendDataRayObject(RayExchange.MaxDataLen);

                                                        bool sentCheckOutRayObjectDataReceived = false;
                                                        bool receivedStartTransactionTimeout = false;
                                                        WaitForResponseResult sendDataResult;

                                                        // Loops once per incoming message, and a valid
                                                        // SEND_DATA frame is appended before the loop
                                                        // continues. The loop ends successfully only on a
                                                        // message that is not SEND_DATA but carries this
                                                        // sequence number and parses as an end-transaction
                                                        // with the requested GUID. A timeout, an unknown
                                                        // result, an invalid frame or any other mismatch
                                                        // sets receivedStartTransactionTimeout and ends it.
                                                        while (true)
                                                        {
                                                            sendDataResult = WaitForResponse(RayConst.SEND_DATA, checkOutRayObject.SequenceNumber, out checkOutRayObjectConfirmBuffer, out errorCodeData);

                                                            // Unknown and Timeout skip every parse and go
                                                            // straight to the failure flag below.
                                                            if ((sendDataResult != WaitForResponseResult.Unknown) && (sendDataResult != WaitForResponseResult.Timeout))
                                                            {
                                                                if (sendDataResult == WaitForResponseResult.Success)
                                                                {
                                                                    CWM_SendData checkOutRayObjectDataReceived;

                                                                    checkOutRayObjectDataReceived = new CWM_SendData(checkOutRayObjectConfirmBuffer, (Int16)errorCodeData);
                                                                    if (checkOutRayObjectDataReceived.IsValid)
                                                                    {
                                                                        checkOutRayObjectData.AddData(checkOutRayObjectDataReceived.GetData(), checkOutRayObjectDataReceived.GetDataLength());
                                                                    }
                                                                    else
                                                                    {
                                                                        // A corrupt data frame abandons the whole check-out,
                                                                        // since the collected data would be incomplete.
                                                                        receivedStartTransactionTimeout = true;
                                                                        break;
                                                                    }
                                                                    continue;
                                                                }

                                                                // The result is tested as bit flags. WrongMessageId
                                                                // set with WrongSequenceNumber clear means another
                                                                // message of this same transaction arrived, which is
                                                                // then tried as the end-transaction; a result with
                                                                // both flags set fails.
                                                                if (((sendDataResult & WaitForResponseResult.WrongMessageId) == WaitForResponseResult.WrongMessageId) && ((sendDataResult & WaitForResponseResult.WrongSequenceNumber) == 0))
                                                                {
                                                                    CWM_EndTransaction endTransaction;

                                                                    // The buffer returned by that non-matching wait is
                                                                    // parsed here as an end-transaction.
                                                                    endTransaction = new CWM_EndTransaction(checkOutRayObjectConfirmBuffer, (Int16)errorCodeData);
                                                                    if (endTransaction.IsValid)
                                                                    {
                                                                        // The GUID check keeps an end-transaction for
                                                                        // another object from closing this one.
                                                                        if (endTransaction.GUID == checkOutRayObject.GUID)
                                                                        {
                                                                            sentCheckOutRayObjectDataReceived = true;
                                                                            receivedStartTransactionTimeout = false;
                                                                        }
                                                                        else
                                                                        {
                                                                            receivedStartTransactionTimeout = true;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        receivedStartTransactionTimeout = true;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    receivedStartTransactionTimeout = true;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                receivedStartTransactionTimeout = true;
                                                            }

                                                            // Either flag stops the loop; after a matching
                                                            // end-transaction the failure flag has just been
                                                            // cleared, so the data below is used.
                                                            if (sentCheckOutRayObjectDataReceived || receivedStartTransactionTimeout)
                                                            {
                                                                break;
                                                            }
                                                        }

                                                        // Only after a matching end-transaction is the
                                                        // buffered data turned into an object with the
                                                        // requested GUID and type.
                                                        if (!receivedStartTransactionTimeout)
                                                        {
                                                            rayObject = checkOutRayObjectData.GetRayObject(rayGUID, rayObjectType);
                                                            errorCode = RayConst.S_RAY_OK;
                                                        }
                                                    }
                                                }
                                                break;

                                            default:
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        errorCode = checkOutRayObjectConfirm.ErrorCode;
                                    }
                                }
                                else
                                {
                                    errorCode = RayConst.E_RAY_FAIL;
                                }
                                break;

                            default:
                                errorCode = RayConst.E_RAY_FAIL;
                                break;
                        }
                    }
                }
            }
            catch
            {
                // An exception mid-stream discards any partly collected data, and rayObject stays
                // null.
                errorCode = RayConst.E_RAY_FAIL;
            }

            return errorCode;
        }
        /// <summary>
        /// Forwards to the overload that takes a user, passing the instance's UserID.
        /// </summary>
        public uint CheckOutRayObjectByGUID(ulong rayGUID, CRayObjectType rayObjectType, out CRayObject rayObject, bool keepConnected)
        {
            return CheckOutRayObjectByGUID(UserID, rayGUID, rayObjectType, out rayObject);
        }
        /// <summary>
        /// Maps the type to the check-in request id, in the same pattern as the other mapping
        /// methods; unsupported types give 0.
        /// </summary>
        private uint CheckInRayObjectByGUIDMessageType(CRayObjectType rayObjectType)
        {
            uint messageType = 0;
            switch (rayObjectType)
            {
                case CRayObjectType.Waypoint:
                    messageType = RayConst.CHECK_IN_WAYPOINT_BY_GUID;
                    break;

                case CRayObjectType.Route:
                    messageType = RayConst.CHECK_IN_ROUTE_BY_GUID;
                    break;

                case CRayObjectType.Group:
                    messageType = RayConst.CHECK_IN_GROUP_BY_GUID;
                    break;

                default:
                    // Not supported. Do nothing...
                    break;
            }
            return messageType;
        }
    }
}
