/*
 * Provides the group-editing and connection-watch parts of the exchange class: a set of combinable
 * response flags, removal of one waypoint from a group, and a timer handler that detects a silent
 * unit. The waypoint removal reads the group, builds a new waypoint list, then replaces the stored
 * group through a check-out followed by a check-in. The heartbeat handler compares the current
 * time with lastRayUnitHeartbeat. When contact is lost, it stops the timer, clears rayDevice and
 * rayWaypointService, sets IsConnected to false and raises OnRayUnitLost.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Threading;
using System.Threading;

namespace TalvaTro
{
    /// <summary>
    /// Exchange class for the Cyvario interface. Implement IExchangeInterface
    /// </summary>
    public partial class RayExchange : IExchangeInterface
    {
        /// <summary>
        /// Main flags returned by WaitForResponse method
        /// </summary>
        [Flags]
        public enum WaitForResponseResult { 
            /// <summary>
            /// Each failure is a separate bit, so results can be OR-combined, e.g. Timeout |
            /// SocketError gives 0x06; Success is zero, meaning no failure bit is set.
            /// </summary>
            Success = 0,
            Unknown = 0x01,
            Timeout = 0x02,
            SocketError = 0x04,
            WrongMessageId = 0x08,
            WrongSequenceNumber = 0x10};

        /// <summary>
        /// Deletes the waypoint from group
        /// </summary>
        /// <param name="waypointGuid">waypoint GUID</param>
        /// <param name="groupGuid">group GUID</param>
        /// <returns>Error code</returns>
        public uint DeleteWaypointFromGroup(ulong waypointGuid, ulong groupGuid)
        {
            uint result = RayConst.E_RAY_FAIL;
            CRayObject rayObj = null;

            // This lookup only confirms that the waypoint exists; rayObj is then reused for the
            // group lookup.
            result = GetRayObjectByGUID(waypointGuid, CRayObjectType.Waypoint, out rayObj);
            if (result == RayConst.S_RAY_OK)
            {
                if (rayObj != null)
                {
                    result = GetRayObjectByGUID(groupGuid, CRayObjectType.Group, out rayObj);
                    if (result == RayConst.S_RAY_OK)
                    {
                        if (rayObj != null)
                        {
                            CGroup group = rayObj as CGroup;
                            int index = -1;

                            // Linear search over the first NumberOfWaypoints entries; if the
                            // waypoint is not in the group, index stays -1 and the method returns
                            // E_RAY_FAIL.
                            for (int i = 0; i < group.Grp.NumberOfWaypoints; i++)
                            {
                                if (waypointGuid == group.GrpWaypointList[i])
                                {
                                    index = i;
                                    break;
                                }
                            }

                            if (index > -1)
                            {
                                ulong[] wpList = null;
                                // When the waypoint is the group's only member, wpList stays null,
                                // and the group is rebuilt below with a count of zero and no list.
                                if (group.Grp.NumberOfWaypoints > 1)
                                    wpList = RayUtils.RemoveAt(group.GrpWaypointList, index);

                                result = CheckOutRayObjectByGUID(groupGuid, CRayObjectType.Group, out rayObj, true);
                                if (result == RayConst.S_RAY_OK)
                                {
                                    if (rayObj != null)
                                    {
                                        group = rayObj as CGroup;
                                        // The replacement keeps the group's GUID, name and name
                                        // length; its count comes from wpList, so removing one of
                                        // 3 waypoints stores 2.
                                        rayObj = new CGroup(groupGuid,
                                            group.Grp.NameLen, (byte)0,
                                            wpList != null ? (ushort)wpList.Length : (ushort)0,
                                            group.GrpName,
                                            null,
                                            wpList);
                                        result = CheckInRayObjectByGUID(rayObj);
                                    }
                                }
                            }
                            else
                                result = RayConst.E_RAY_FAIL;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// RayUnits the heart beat.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void RayUnitHeartBeat(object sender, EventArgs e)
        {
            bool heartbeatLost = false;
            
            // Elapsed time since the last recorded heartbeat; a gap of 3 seconds or more triggers
            // the check below.
            TimeSpan dT = DateTime.Now.Subtract(lastRayUnitHeartbeat);

            // 3 x missing heartbeat stops the timer
            if (dT.TotalSeconds >= 3)
            {
                // Loss is declared only while at least one device is known, which also guarantees
                // that First() below finds an element.
                if (rayDevice.Count > 0)
                    heartbeatLost = true;
            }

            if (heartbeatLost)
            {
                //Heartbeat not found - stop updating devices 
                RayDiscoveryDeviceHeader lostDevice = rayDevice.Values.First();
                timerRayUnitHeartbeat.Stop();
                rayDevice.Clear();
                rayWaypointService.Clear();

                IsConnected = false;
                // Notify connection lost event
                if (OnRayUnitLost != null)
                    OnRayUnitLost(lostDevice.SerialNumber.ToString(), lostDevice.UnitType.ToString());
            }
        }

    }
}
