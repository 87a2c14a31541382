/*
 * Fetches Ray objects from a server over an already opened TCP socket, either as a sorted list of
 * GUIDs or as one object by GUID, and maps each object kind to its protocol message ids. Each
 * request writes length-prefixed messages that share one sequence number. It then reads replies in
 * a fixed order: a confirm, a start-transaction, a run of data messages gathered into one buffer,
 * and an end-transaction. A message with a different id but the same sequence number ends the data
 * run. Failures inside the exchange are caught and reported as E_RAY_FAIL, while a non-OK confirm
 * code is returned as it is.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace TalvaTro
{
	public partial class RayExchange : IExchangeInterface
	{
		// -------------------------------------------
		// Helper functions for the High Level Methods
		// -------------------------------------------

		/*  GetListOfRayObjects */
		public uint GetSortedListOfRayObjects(CRayObjectType rayObjectType, uint sortType, uint maxCount, out ulong[] guidList)
		{
			// Early exits such as a dropped connection or an unwritable stream return this default
			// failure code without throwing.
			uint errorCode = RayConst.E_RAY_FAIL;
			guidList = null;
			byte[] readBuf;

			uint wmMaxCount = maxCount;
			// If the max count number was not provided, then we need to get the total number of objects
			if (maxCount == 0)
			{
				uint totalErrorCode = GetTotalNumberOfRayObjects(rayObjectType, out int totalNo);
				if ((totalErrorCode == RayConst.S_RAY_OK) && (totalNo > 0))
					wmMaxCount = (uint)totalNo;
			}

			// Get an opened TCP connection
			Socket rayClient = rayEventW.RayClient;

			// Create a structured CWM_SequenceNumber message from the desired Message Type
			CWM_SequenceNumber msgStartSeq = new CWM_SequenceNumber(GetSortedListOfRayObjectsMessageType(rayObjectType));
			// One sequence number tags all four outgoing messages, and every later WaitForResponse
			// call matches replies against it.
			msgStartSeq.SequenceNumber = RayUtils.GetNextSequenceNumber();
			byte[] writeBuf = msgStartSeq.Buffer();

			// Create a structured CWM_StartTransaction message
			CWM_StartTransaction msgStart = new CWM_StartTransaction();
			msgStart.SequenceNumber = msgStartSeq.SequenceNumber;
			// The start and end transaction messages carry the same SORT_RAYGUID, so the sort
			// criteria sent between them belong to that transaction.
			msgStart.GUID = RayConst.SORT_RAYGUID;
			msgStart.FLOB = RayConst.FLOB_TYPE_SORT_PARAMETERS;
			byte[] startBuf = msgStart.Buffer();

			// Create a structured CWM_SendDataSortCriteria message
			CWM_SendDataSortCriteria msgSortCriteria = new CWM_SendDataSortCriteria(sortType, 4135u);
			msgSortCriteria.SequenceNumber = msgStartSeq.SequenceNumber;
			byte[] sortCriteriaBuf = msgSortCriteria.Buffer();

			// Create a structured CWM_EndTransaction message
			CWM_EndTransaction msgEnd = new CWM_EndTransaction();
			msgEnd.SequenceNumber = msgStartSeq.SequenceNumber;
			msgEnd.GUID = RayConst.SORT_RAYGUID;
			byte[] endBuf = msgEnd.Buffer();

			readBuf = null;

			try
			{
				// A disconnected socket fails right away, before any bytes are written.
				if (!rayClient.Connected)
					return errorCode;

				// Wrap the TCP/IP connection into a stream
				NetworkStream rayStream = new NetworkStream(rayClient, false);
				if (!rayStream.CanWrite)
					return errorCode;

				// Send the get sorted list of objects message
				rayStream.Write(BitConverter.GetBytes((ushort)writeBuf.Length), 0, 2);
				rayStream.Write(writeBuf, 0, writeBuf.Length);
				if (!rayStream.CanWrite)
					return errorCode;

				// Send Start to Server
				rayStream.Write(BitConverter.GetBytes((ushort)startBuf.Length), 0, 2);
				rayStream.Write(startBuf, 0, startBuf.Length);

				// Send the sort criteria
				rayStream.Write(BitConverter.GetBytes((ushort)sortCriteriaBuf.Length), 0, 2);
				rayStream.Write(sortCriteriaBuf, 0, sortCriteriaBuf.Length);

				// Send End to Server
				rayStream.Write(BitConverter.GetBytes((ushort)endBuf.Length), 0, 2);
				rayStream.Write(endBuf, 0, endBuf.Length);

				// Receive Confirm from server
				uint waitFor = GetSortedListOfRayObjectsConfirmMessageType(rayObjectType);
				// The first reply must be the confirm id for this object kind with this sequence
				// number. Any other result throws and ends as E_RAY_FAIL.
				WaitForResponseResult waitResult = WaitForResponse(waitFor, msgStartSeq.SequenceNumber, out readBuf, out ushort readByteCount);
				if (waitResult != WaitForResponseResult.Success)
					throw new Exception();

				CWM_Confirm msgConfirm = new CWM_Confirm(waitFor, readBuf, (short)readByteCount);
				if (msgConfirm.IsValid == false)
					throw new Exception();
				// A server-side error code is passed back to the caller unchanged, and guidList
				// stays null.
				if (msgConfirm.ErrorCode != RayConst.S_RAY_OK)
				{
					errorCode = msgConfirm.ErrorCode;
					return errorCode;
				}

				waitResult = WaitForResponse(RayConst.START_TRANSACTION, msgStartSeq.SequenceNumber, out readBuf, out readByteCount);
				if (waitResult != WaitForResponseResult.Success)
					throw new Exception();

				CWM_StartTransaction msgStartConfirm = new CWM_StartTransaction(readBuf, (short)readByteCount);
				if (msgStartConfirm.IsValid == false)
					throw new Exception();
				// The server's start transaction must announce a GUID list. Any other FLOB aborts
				// the exchange.
				if (msgStartConfirm.FLOB != RayConst.GUID_LIST)
					throw new Exception();

				// List of waypoints is actually distributed trough 1 CWM_SendData();
				// This is necessary because total number of waypoints is not known
				CWM_SendData msgSendData = new CWM_SendData((ushort)RayExchange.MaxDataLen);

				bool cwMessageEOSent = false;
				bool errorOccural = false;
				// SEND_DATA messages are read one by one until a valid end transaction arrives or
				// an error flag is set.
				while ((cwMessageEOSent == false) && (errorOccural == false))
				{
					waitResult = WaitForResponse(RayConst.SEND_DATA, msgStartSeq.SequenceNumber, out readBuf, out readByteCount);
					// Unknown and Timeout stop the loop at once, and the stop is reported as
					// failure after the loop.
					if ((waitResult == WaitForResponseResult.Unknown) || (waitResult == WaitForResponseResult.Timeout))
					{
						errorOccural = true;
					}
					else if (waitResult == WaitForResponseResult.Success)
					{
						// Each valid payload is appended in arrival order, so payloads split over
						// several messages form one contiguous buffer.
						CWM_SendData msgSendDataReceived = new CWM_SendData(readBuf, (short)readByteCount);
						if (msgSendDataReceived.IsValid == true)
						{
							// All data shall be in the same stream
							msgSendData.AddData(msgSendDataReceived.GetData(), msgSendDataReceived.GetDataLength());
						}
						else
							errorOccural = true;
					}
					else if (((waitResult & WaitForResponseResult.WrongMessageId) == WaitForResponseResult.WrongMessageId)
						&& ((waitResult & WaitForResponseResult.WrongSequenceNumber) == 0))
					{
						// WaitForResponseResult is tested as flags here: a wrong message id with a
						// correct sequence number is taken to be the end transaction. If it does
						// not parse as one, the whole call fails.
						CWM_EndTransaction msgEndConfirm = new CWM_EndTransaction(readBuf, (short)readByteCount);
						if (msgEndConfirm.IsValid == true)
							cwMessageEOSent = true;
						else
							errorOccural = true;
					}
					else
						errorOccural = true;
				}

				if (errorOccural == true)
					throw new Exception();

				// The gathered payload is a 4-byte Int32 count followed by that many 8-byte GUIDs.
				int totalNoWaypointsOut = (int)msgSendData.GetDataLength();
				byte[] guidArrayCount = new byte[4];
				System.Buffer.BlockCopy(msgSendData.GetData(), 0, guidArrayCount, 0, 4);
				int totalNoOut = BitConverter.ToInt32(guidArrayCount, 0);

				// The length must match exactly. For example, a count of 3 needs 4 + 3*8 = 28
				// bytes. A negative count can never match, so it throws.
				if (totalNoWaypointsOut != (4 + totalNoOut * Marshal.SizeOf(typeof(ulong))))
					throw new Exception();

				byte[] guidArray = new byte[sizeof(ulong)];
				// A count of 0 yields an empty array and S_RAY_OK.
				guidList = new ulong[totalNoOut];

				// Normally it shall be the same number as max parameter
				for (int t = 0; t < totalNoOut; t += 1)
				{
					// GUID t starts at byte 4 + 8t. For example, t = 2 reads bytes 20 to 27.
					System.Buffer.BlockCopy(msgSendData.GetData(), (4 + (sizeof(ulong) * t)), guidArray, 0, sizeof(ulong));
					guidList[t] = BitConverter.ToUInt64(guidArray, 0);
				}

				// We have correct data
				errorCode = RayConst.S_RAY_OK;
			}
			catch
			{
				// Any exception, including socket I/O errors from Write, is turned into
				// E_RAY_FAIL.
				errorCode = RayConst.E_RAY_FAIL;
			}

			return errorCode;
		}

		/*  GetRayObjectByGUID */

		private uint GetRayObjectByGUIDMessageType(CRayObjectType rayObjectType)
		{
			// Track and any unlisted kind leave the id at 0.
			uint eWPMsg = 0;
			switch (rayObjectType)
			{
				case CRayObjectType.Waypoint:
					eWPMsg = RayConst.GET_WAYPOINT_BY_GUID;
					break;
				case CRayObjectType.Route:
					eWPMsg = RayConst.GET_ROUTE_BY_GUID;
					break;
				case CRayObjectType.Group:
					eWPMsg = RayConst.GET_GROUP_BY_GUID;
					break;
				case CRayObjectType.Track:
					break;
			}

			return eWPMsg;
		}

		private uint GetRayObjectByGUIDConfirmMessageType(CRayObjectType rayObjectType)
		{
			// The confirm id is chosen in parallel with GetRayObjectByGUIDMessageType; Track again
			// gives 0.
			uint eWPMsg = 0;
			switch (rayObjectType)
			{
				case CRayObjectType.Waypoint:
					eWPMsg = RayConst.GET_WAYPOINT_BY_GUID_CONFIRM;
					break;
				case CRayObjectType.Route:
					eWPMsg = RayConst.GET_ROUTE_BY_GUID_CONFIRM;
					break;
				case CRayObjectType.Group:
					eWPMsg = RayConst.GET_GROUP_BY_GUID_CONFIRM;
					break;
				case CRayObjectType.Track:
					break;
			}

			return eWPMsg;
		}


		// One waypoint or only name of the route, group
		public uint GetRayObjectByGUID(ulong rayGUID, CRayObjectType rayObjectType, out CRayObject rayObject)
		{
			// Early exits before the try block's success path return this code with rayObject
			// still null.
			uint errorCode = RayConst.E_RAY_FAIL;
			byte[] readBuf;
			rayObject = null;

			// Get an opened TCP connection
			Socket rayClient = rayEventW.RayClient;

			// Create a structured CWM_GUIDAndSequenceNumber message from the desired Message Type
			CWM_GUIDAndSequenceNumber msgStartSeq = new CWM_GUIDAndSequenceNumber(GetRayObjectByGUIDMessageType(rayObjectType));
			msgStartSeq.SequenceNumber = RayUtils.GetNextSequenceNumber();
			// Only this single request message is sent, and the target GUID travels inside it.
			// Unlike the sorted list request, there is no outgoing start or end transaction.
			msgStartSeq.GUID = rayGUID;
			byte[] writeBuf = msgStartSeq.Buffer();

			readBuf = null;

			try
			{
				if (!rayClient.Connected)
					return errorCode;

				// Wrap the TCP/IP connection into a stream
				NetworkStream rayStream = new NetworkStream(rayClient, false);
				if (!rayStream.CanWrite)
					return errorCode;

				// Send the get ray object message
				rayStream.Write(BitConverter.GetBytes((ushort)writeBuf.Length), 0, 2);
				rayStream.Write(writeBuf, 0, writeBuf.Length);

				// Receive Confirm from server
				uint waitFor = GetRayObjectByGUIDConfirmMessageType(rayObjectType);
				WaitForResponseResult waitResult;
				// The same confirm check as in the list request applies: a missing or invalid
				// confirm fails the call, and a non-OK code is returned directly.
				waitResult = WaitForResponse(waitFor, msgStartSeq.SequenceNumber, out readBuf, out ushort readByteCount);
				if (waitResult != WaitForResponseResult.Success)
					throw new Exception();

				CWM_Confirm msgConfirm = new CWM_Confirm(waitFor, readBuf, (short)readByteCount);
				if (msgConfirm.IsValid == false)
					throw new Exception();
				if (msgConfirm.ErrorCode != RayConst.S_RAY_OK)
				{
					errorCode = msgConfirm.ErrorCode;
					return errorCode;
				}

				waitResult = WaitForResponse(RayConst.START_TRANSACTION, msgStartSeq.SequenceNumber, out readBuf, out readByteCount);
				if (waitResult != WaitForResponseResult.Success)
					throw new Exception();

				CWM_StartTransaction msgStartConfirm = new CWM_StartTransaction(readBuf, (short)readByteCount);
				if (msgStartConfirm.IsValid == false)
					throw new Exception();
				// The expected FLOB depends on the object kind and comes from
				// GetRayObjectFLOBType.
				if (msgStartConfirm.FLOB != GetRayObjectFLOBType(rayObjectType))
					throw new Exception();

				// List of waypoints is actually distributed trough 1 CWM_SendData();
				// This is necessary because total number of waypoints is not known
				CWM_SendDataRayObject msgSendData = new CWM_SendDataRayObject((ushort)RayExchange.MaxDataLen);

				bool cwMessageEOSent = false;
				bool errorOccural = false;
				while ((cwMessageEOSent == false) && (errorOccural == false))
				{
					// The data loop follows the same rules as in GetSortedListOfRayObjects,
					// gathering SEND_DATA payloads until an end transaction arrives.
					waitResult = WaitForResponse(RayConst.SEND_DATA, msgStartSeq.SequenceNumber, out readBuf, out readByteCount);
					if ((waitResult == WaitForResponseResult.Unknown) || (waitResult == WaitForResponseResult.Timeout))
					{
						errorOccural = true;
					}
					else if (waitResult == WaitForResponseResult.Success)
					{
						CWM_SendData msgSendDataReceived = new CWM_SendData(readBuf, (short)readByteCount);
						if (msgSendDataReceived.IsValid == true)
						{
							// All data shall be in the same stream
							msgSendData.AddData(msgSendDataReceived.GetData(), msgSendDataReceived.GetDataLength());
						}
						else
							errorOccural = true;
					}
					else if (((waitResult & WaitForResponseResult.WrongMessageId) == WaitForResponseResult.WrongMessageId)
						&& ((waitResult & WaitForResponseResult.WrongSequenceNumber) == 0))
					{
						CWM_EndTransaction msgEndConfirm = new CWM_EndTransaction(readBuf, (short)readByteCount);
						if (msgEndConfirm.IsValid == true)
							cwMessageEOSent = true;
						else
							errorOccural = true;
					}
					else
						errorOccural = true;
				}

				if (errorOccural == true)
					throw new Exception();

				// Decoding the object from the gathered bytes is left to GetRayObject, which
				// receives the requested GUID and kind.
				rayObject = msgSendData.GetRayObject(rayGUID, rayObjectType);
				errorCode = RayConst.S_RAY_OK;
			}
			catch
			{
				errorCode = RayConst.E_RAY_FAIL;
			}

			return errorCode;
		}

		/* DeleteRayObjectByGUID */

		private uint DeleteRayObjectByGUIDMessageType(CRayObjectType rayObjectType)
		{
			// The delete ids follow the same per-kind mapping as the get helpers, and Track or any
			// unlisted kind yields 0.
			uint eWPMsg = 0;
			switch (rayObjectType)
			{
				case CRayObjectType.Waypoint:
					eWPMsg = RayConst.DELETE_WAYPOINT_BY_GUID;
					break;
				case CRayObjectType.Route:
					eWPMsg = RayConst.DELETE_ROUTE_BY_GUID;
					break;
				case CRayObjectType.Group:
					eWPMsg = RayConst.DELETE_GROUP_BY_GUID;
					break;
				case CRayObjectType.Track:
					break;
			}

			return eWPMsg;
		}
	}
}
