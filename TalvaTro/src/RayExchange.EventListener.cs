using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace TalvaTro
{
    public partial class RayExchange : IExchangeInterface
    {
        /// <summary>
        /// eventlistener progress changed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void rayEvent_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Anything other than a received frame still produces a notification, carrying an
            // all-Unknown event.
            CWM_ReceivedFrame frame = null;
            if (e.UserState != null && e.UserState is CWM_ReceivedFrame)
                frame = (CWM_ReceivedFrame)e.UserState;

            // The default argument means OnRayEventNotification always fires, even without a
            // frame. The dispatch switch at the end ignores Unknown.
            CEventStruct arg = new CEventStruct(CEventType.Unknown, CEventCode.Unknown, 0, string.Empty);
            if (frame != null)
            {
                UInt32 msgId = frame.MessageId;
                byte[] data = frame.GetData();
                Int16 msgLen = (Int16)frame.GetDataLength();

                CEventType evt = CEventType.Unknown;
                CEventCode evc = CEventCode.Unknown;
                UInt64 guid = 0;
                string name = string.Empty;

                CWM_Event itemEvent = null;
                CWM_ItemChanged itemChanged = null;

                // An unrecognised message ID leaves evt Unknown. An invalid item also keeps evt
                // Unknown, but its code or name is still filled below.
                switch (msgId)
                {
                    case RayConst.WAYPOINT_EVENT:
                        itemEvent = new CWM_Event(msgId, data, msgLen);
                        if (itemEvent.IsValid)
                        {
                            evt = CEventType.WptEvent;
                        }
                        break;

                    case RayConst.WAYPOINT_CHANGED:
                        itemChanged = new CWM_ItemChanged(msgId, data, msgLen);
                        // The GUID is read before the validity check, so an invalid change frame
                        // still reports whatever GUID it parsed.
                        guid = itemChanged.GUID;
                        if (itemChanged.IsValid)
                        {
                            evt = CEventType.WptEvent;
                        }
                        break;

                    case RayConst.ROUTE_EVENT:
                        itemEvent = new CWM_Event(msgId, data, msgLen);
                        if (itemEvent.IsValid)
                        {
                            evt = CEventType.RteEvent;
                        }
                        break;

                    case RayConst.ROUTE_CHANGED:
                        itemChanged = new CWM_ItemChanged(msgId, data, msgLen);
                        guid = itemChanged.GUID;
                        if (itemChanged.IsValid)
                        {
                            evt = CEventType.RteEvent;
                        }
                        break;

                    case RayConst.GROUP_EVENT:
                        itemEvent = new CWM_Event(msgId, data, msgLen);
                        if (itemEvent.IsValid)
                        {
                            evt = CEventType.GrpEvent;
                        }
                        break;

                    case RayConst.GROUP_CHANGED:
                        itemChanged = new CWM_ItemChanged(msgId, data, msgLen);
                        guid = itemChanged.GUID;
                        if (itemChanged.IsValid)
                        {
                            evt = CEventType.GrpEvent;
                        }
                        break;
                }

                if (itemEvent != null)
                {
                    if (itemEvent.IsValid)
                    {
                        switch (itemEvent.Event)
                        {
                            // The starting notice maps to MCheckOut and the complete notice to
                            // MCheckIn. The event handlers ignore both codes.
                            case RayConst.WAYPOINT_EVENT_MULTIPLE_CHECK_IN_STARTING :
                                evc = CEventCode.MCheckOut;
                                break;
                            case RayConst.WAYPOINT_EVENT_MULTIPLE_CHECK_IN_COMPLETE :
                                evc = CEventCode.MCheckIn;
                                break;
                            default :
                                // An unlisted event code leaves evc Unknown and passes the numeric
                                // code in name.
                                name = itemEvent.Event.ToString();
                                break;
                        }
                    }
                    else
                        name = "Invalid event";
                }

                if (itemChanged != null)
                {
                    guid = itemChanged.GUID;
                    if (itemChanged.IsValid)
                    {
                        switch (itemChanged.ChangeState)
                        {
                            case RayConst.CHANGE_STATE_NEW:
                                evc = CEventCode.Added;
                                break;
                            case RayConst.CHANGE_STATE_DELETED:
                                evc = CEventCode.Deleted;
                                break;
                            case RayConst.CHANGE_STATE_CHANGED:
                                evc = CEventCode.Modified;
                                break;
                            case RayConst.CHANGE_STATE_UNLOCKED:
                                evc = CEventCode.Unlocked;
                                break;
                            case RayConst.CHANGE_STATE_NEW_ROUTE:
                                evc = CEventCode.InRoute;
                                break;
                            default:
                                name = itemChanged.ChangeState.ToString();
                                break;
                        }
                    }
                    else
                        name = "Invalid change";
                }

                // Event frames carry no GUID, so guid stays 0 for them.
                arg = new CEventStruct(evt, evc, guid, name);
            }

            if (OnRayEventNotification != null)
            {
                OnRayEventNotification(arg);
            }

            switch (arg.EventType)
            {
                case CEventType.WptEvent :
                    eventWpt(arg.EventCode, arg.Guid);
                    break;

                case CEventType.RteEvent:
                    eventRte(arg.EventCode, arg.Guid);
                    break;

                case CEventType.GrpEvent:
                    eventGrp(arg.EventCode, arg.Guid);
                    break;
            }
        }

        /// <summary>
        /// Wait for event. Take the next message from receiver queue. Check its id and seqence number to match data sent.
        /// </summary>
        /// <param name="messageId">Message iD to search for</param>
        /// <param name="sequenceNumber">Sequence number to search for</param>
        /// <param name="res">If successfull: message payload</param>
        /// <param name="msgLen">If successfull: size of message payload</param>
        /// <returns>WaitForResponseResult</returns>
        WaitForResponseResult WaitForResponse(UInt32 messageId, UInt32 sequenceNumber, out byte[] res, out UInt16 msgLen)
        {
            // Spins on the queue without sleeping until a frame arrives or ReceiveTimeout elapses.
            // The first queued frame is always consumed, even when it does not match.
            CWM_ReceivedFrame msg = null;
            WaitForResponseResult dRes = WaitForResponseResult.Unknown;
            int startTime = Environment.TickCount;
            res = null;
            msgLen = 0;
            bool mFound = false;

            while (!mFound)
            {
                if (Environment.TickCount > (startTime + ReceiveTimeout))
                {
                    dRes = WaitForResponseResult.Timeout;
                    break;
                }

                lock (rayEventW.Locker)
                {
                    if (rayEventW.MessageQue.Count > 0)
                    {
                        mFound = true;
                        msg = rayEventW.MessageQue.Dequeue();
                    }
                }
            }

            if (msg != null)
            {
                res = msg.GetData();
                msgLen = (UInt16)msg.GetDataLength();

                // The sequence number is bytes 4 to 7 of the payload. A payload shorter than 8
                // bytes makes BitConverter throw.
                UInt32 sequence = BitConverter.ToUInt32(res, 4);

                if (msg.MessageId != messageId)
                    dRes = WaitForResponseResult.WrongMessageId;

                // When the message ID is also wrong, the flags are combined, giving WrongMessageId
                // | WrongSequenceNumber. Otherwise only WrongSequenceNumber is set.
                if ((sequence != sequenceNumber) && (dRes != WaitForResponseResult.Unknown))
                    dRes |= WaitForResponseResult.WrongSequenceNumber;
                else if (sequence != sequenceNumber)
                    dRes = WaitForResponseResult.WrongSequenceNumber;

                // Success only when both ID and sequence matched. On timeout msg is null and
                // Timeout is returned.
                if (dRes == WaitForResponseResult.Unknown)
                    dRes = WaitForResponseResult.Success;
            }

            return dRes;
        }

        /// <summary>
        /// Start listenting for exchanges event
        /// </summary>
        /// <returns>Did we successfuly created event listener?</returns>
        public bool StartEventListener()
        {
            // Requires the worker and at least one discovered waypoint service.
            bool Res = rayEventW != null && rayWaypointService.Count > 0;

            if (Res)
            {
                RayDiscoveryServiceHeader sh = null;
                // Picks the first device, in dictionary enumeration order, whose serial number
                // also has a service entry.
                foreach( KeyValuePair<uint, RayDiscoveryDeviceHeader> kvp in rayDevice)
                {
                    // TryGetValue sets sh to null on a miss, so the loop breaks only on a hit.
                    rayWaypointService.TryGetValue(kvp.Key, out sh);
                    if (sh != null)
                        break;
                }

                Res = sh != null;
                if (Res)
                {
                    rayEventW.WptService = sh;

                    // Counts as started only when CreateEventWaypoint returns false and the worker
                    // reports ready. Only then is the route count requested.
                    if (!rayEventW.CreateEventWaypoint() && rayEventW.IsReady)
                    {
                        rayEventW.GetTotalNumberOfRoutes();
                        Res = true;
                    }
                    else
                        Res = false;
                }
            }

            return Res;
        }

        /// <summary>
        /// Disconnect event listener. It's no longer necesary.
        /// </summary>
        public void StopEventListener()
        {
            rayEventW.Close();
        }

        /// <summary>
        ///  Convert error code form exchange library to human readable message.
        /// </summary>
        /// <param name="errCode">Exchange library error code to analyse</param>
        /// <returns>Error Description</returns>
        public string GetExcchangeErrorMessage(int errCode)
        {
            string Res;

            // Non-negative codes give an empty string. Negative codes outside -1 to -9 give
            // "Unknown".
            if (errCode < 0)
            {
                switch(errCode)
                {
                    case -1:
                        Res = "ERROR_COMAND_TIMEOUT";
                        break;
                    case -2:
                        Res = "ERROR_NOT_ENOUGH_MEMORY";
                        break;
                    case -3:
                        Res = "ERROR_UDP_INITIAL_PORT is";
                        break;
                    case -4:
                        Res = "ERROR_CHANEL_NOT_CONNECTED";
                        break;
                    case -5:
                        Res = "ERROR_ALREADY_CONNECTED";
                        break;
                    case -6:
                        Res = "ERROR_CONNECT_CHANEL";
                        break;
                    case -7:
                        Res = "ERROR_DISCOVERY_CONFIRM";
                        break;
                    case -8:
                        Res = "ERROR_INITIALIZING";
                        break;
                    case -9:
                        Res = "ERROR_NOT_INITIALIZED";
                        break;
                    default : 
                        Res = "Unknown";
                        break;
                }
            }
            else
                Res = string.Empty;

            return Res;
        }
    }
}
