/*
 * Runs RayExchange, RayEventListener and RayDiscoveryWorker against an Mfd that each test starts
 * in-process on loopback. Connection starts the Mfd, frees the discovery port, waits until
 * discovery finds the unit, and can start the event listener. It records the exchange's events as
 * strings in a locked list that Saw polls. Tests then add, read, change and delete waypoints,
 * routes and groups, and check the return codes and events. RayConst.mIpAddress, the guid
 * generator and the fixed discovery port are static and shared, so the MFD collection keeps these
 * tests from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using CyvarioMfd;
using TalvaTro;
using Xunit;

namespace Tests
{
    /// <summary>A RayExchange connected to a stand-in MFD started by the test; the discovery port is fixed, so these tests run one at a time.</summary>
    sealed class Connection : IDisposable
    {
        public readonly Mfd Mfd = new Mfd();
        public readonly RayExchange Exchange;
        public readonly List<string> Events = new List<string>();

        public Connection(bool eventListener = true)
        {
            SynchronizationContext.SetSynchronizationContext(null); // the workers report on pool threads, as in a console host
            // Discovery uses this multicast group. A later test sets a non-multicast address to
            // make joining fail.
            RayConst.mIpAddress = IPAddress.Parse("239.255.77.1");
            // The shared guid generator is reset with the same arguments for each connection.
            RayUtils.InitializeGuid("1234567", 7, 100);
            Mfd.Start();
            // A worker left over from an earlier test may still hold the port, so the port has to
            // be free before the discovery listener starts.
            FreeDiscoveryPort();
            Exchange = new RayExchange { PreferableAddress = IPAddress.Loopback };
            var connected = new ManualResetEventSlim();
            Exchange.OnRayUnitDiscovary += (serial, unit) => connected.Set();
            // Saw looks for these exact strings, so a change to any format here changes what the
            // tests must wait for.
            Exchange.OnRayEventNotification += e => Add("event " + e.EventType + " " + e.EventCode + " " + e.Guid.ToString("X"));
            Exchange.OnWptModified += g => Add("wpt modified " + g);
            Exchange.OnWptDeleted += g => Add("wpt deleted " + g);
            Exchange.OnRteModified += g => Add("rte modified " + g);
            Exchange.OnRteDeleted += g => Add("rte deleted " + g);
            Exchange.OnGrpModified += g => Add("grp modified " + g);
            Exchange.OnGrpDeleted += g => Add("grp deleted " + g);
            Assert.True(Exchange.StartDiscoveryListener());
            // Discovery has up to 10 seconds to find the Mfd before the test fails.
            Assert.True(connected.Wait(10000), "no unit discovered");
            if (eventListener)
                Assert.True(Exchange.StartEventListener());
        }

        /// <summary>
        /// Handlers run on pool threads, so every add and every read locks the list.
        /// </summary>
        void Add(string e) { lock (Events) Events.Add(e); }

        public bool Saw(string e)
        {
            // Polls for up to 5 seconds and returns false if the event never arrived.
            return SpinWait.SpinUntil(() => { lock (Events) return Events.Contains(e); }, 5000);
        }

        /// <summary>Waits until the discovery port is free; a worker still blocked on it is woken by one datagram.</summary>
        public static void FreeDiscoveryPort()
        {
            // Up to 100 tries, 100 ms apart, about 10 seconds in all.
            for (int i = 0; i < 100; i++)
            {
                // If a bind that is closed at once succeeds, the port is free. If it fails, a
                // one-byte datagram wakes any worker blocked on receive, so it can see it was
                // cancelled and let go of the port.
                try { new UdpClient(new IPEndPoint(IPAddress.Loopback, RayConst.listenPort)).Close(); return; }
                catch (SocketException) { using (var wake = new UdpClient()) wake.Send(new byte[] { 0xFF }, 1, new IPEndPoint(IPAddress.Loopback, RayConst.listenPort)); }
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            // The listeners stop before the Mfd, so they don't go on talking to a unit that is
            // gone.
            Exchange.StopEventListener();
            Exchange.StopDiscoveryListener();
            Mfd.Stop();
        }
    }

    [Collection("MFD")]
    public class MfdTests
    {
        /// <summary>
        /// Each call takes a new guid from the shared generator. The position becomes 501000000 and
        /// -12000000 once scaled.
        /// </summary>
        static CWaypoint Waypoint(string name) { return Archive.Waypoint(RayUtils.GetNextGUID(), name, 50.1, -1.2, "note", 300); }

        [Fact]
        public void UserIdTotalsAndSortedList()
        {
            using (var c = new Connection())
            {
                // The Mfd hands out user id 1. The exchange keeps it and returns the same value
                // when asked again.
                Assert.Equal(1u, c.Exchange.UserID);
                Assert.Equal(1u, c.Exchange.GetUserID());
                // BRAVO is added before ALPHA, so sorting by name and sorting by date give
                // opposite orders.
                CWaypoint b = Waypoint("BRAVO"), a = Waypoint("ALPHA");
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.AddRayObject(b));
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.AddRayObject(a));
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.GetTotalNumberOfRayObjects(CRayObjectType.Waypoint, out int total));
                Assert.Equal(2, total);
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.GetSortedListOfRayObjects(CRayObjectType.Waypoint, RayConst.SORT_TYPE_ALPHA, 0, out ulong[] guids));
                Assert.Equal(new[] { a.RayGuid, b.RayGuid }, guids);
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.GetSortedListOfRayObjects(CRayObjectType.Waypoint, RayConst.SORT_TYPE_DATE, 0, out guids));
                Assert.Equal(new[] { b.RayGuid, a.RayGuid }, guids);
            }
        }
        [Fact]
        public void DiscoveryFindsTheUnitAndLosesItWhenItStops()
        {
            var notices = new List<RayDiscoveryType>();
            var connected = new ManualResetEventSlim();
            var lost = new ManualResetEventSlim();
            RayExchange exchange = null;
            System.Windows.Threading.Dispatcher dispatcher = null;
            var mfd = new Mfd();
            mfd.Start();
            Connection.FreeDiscoveryPort();
            // ReuseAddress is set before Bind because sharing is only allowed when the option is
            // already on at bind time.
            var other = new UdpClient(); // another program listening on the discovery port
            other.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            other.Client.Bind(new IPEndPoint(IPAddress.Any, RayConst.listenPort));
            // The exchange is created on its own thread running a dispatcher loop. That thread
            // stays alive until the finally block shuts the dispatcher down.
            var host = new Thread(() =>
            {
                dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                SynchronizationContext.SetSynchronizationContext(null); // Mono has no DispatcherSynchronizationContext: the workers report on pool threads
                exchange = new RayExchange("1234567", 7, 100) { PreferableAddress = IPAddress.Loopback };
                exchange.OnRayDiscoveryNotification += (text, type) => notices.Add(type);
                // A discovery only counts once the serial is the Mfd's and IsConnected is already
                // true.
                exchange.OnRayUnitDiscovary += (serial, unit) => { if (serial == Mfd.SerialNumber.ToString() && exchange.IsConnected) connected.Set(); };
                // A loss only counts once IsConnected has turned false for that serial.
                exchange.OnRayUnitLost += (serial, unit) => { if (serial == Mfd.SerialNumber.ToString() && !exchange.IsConnected) lost.Set(); };
                exchange.StartDiscoveryListener();
                System.Windows.Threading.Dispatcher.Run();
            }) { IsBackground = true };
            host.Start();
            try
            {
                Assert.True(connected.Wait(10000));
                // Both a device notice and a service notice must have arrived before the
                // connection.
                Assert.Contains(RayDiscoveryType.rdtDevice, notices);
                Assert.Contains(RayDiscoveryType.rdtService, notices);
                mfd.Stop();
                // After the Mfd stops, the exchange has 8 seconds to report the unit as lost.
                Assert.True(lost.Wait(8000));
            }
            finally
            {
                // The socket is released and the listener stopped before the dispatcher shuts
                // down, which lets the host thread end.
                other.Close();
                exchange.StopDiscoveryListener();
                dispatcher.InvokeShutdown();
            }
        }

        [Fact]
        public void EventListenerEndsWhenTheServiceClosesTheConnection()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            var service = new TcpListener(IPAddress.Loopback, 0);
            service.Start();
            var listener = new RayEventListener(1000, 1000) { WptService = Service(((IPEndPoint)service.LocalEndpoint).Port) };
            var ended = new ManualResetEventSlim();
            listener.RunWorkerCompleted += (s, e) => ended.Set();
            // The connection is accepted and closed at once, so the listener reads the end of the
            // stream.
            service.AcceptTcpClient().Close();
            // Creating the event waypoint fails on the closed connection, and the worker must then
            // complete rather than keep reading.
            Assert.False(listener.CreateEventWaypoint());
            Assert.True(ended.Wait(5000), "the listener goes on reading a closed connection");
            listener.Close();
            service.Stop();
        }

        /// <summary>A waypoint service on 127.0.0.1 at the given TCP port, as discovery announces it.</summary>
        static RayDiscoveryServiceHeader Service(int port)
        {
            // The 28-byte announcement holds a short 8 at offset 18, four address bytes from
            // offset 20 and the port as an int at offset 24.
            byte[] announce = new byte[28];
            BitConverter.GetBytes((short)8).CopyTo(announce, 18);
            new byte[] { 1, 0, 0, 127 }.CopyTo(announce, 20);
            BitConverter.GetBytes(port).CopyTo(announce, 24);
            return RayDiscoveryServiceHeader.CreateInstance(announce, RayConst.RayServiceMessageFormat.rsmfCTCPServiceInfo);
        }

        [Fact]
        public void EventListenerWithNoReceiveTimeoutWaitsForTheConfirm()
        {
            var mfd = new Mfd();
            mfd.Start();
            var listener = new RayEventListener(1000, -1) { WptService = Service(mfd.Port) }; // -1: never times out
            try
            {
                // Even with no receive timeout, each call must return once the Mfd has answered.
                // No routes were added, so the count is 0.
                Assert.False(listener.CreateEventWaypoint());
                Assert.Equal(0, listener.GetTotalNumberOfRoutes());
            }
            finally
            {
                listener.Close();
                mfd.Stop();
            }
        }

        [Fact]
        public void DiscoveryWorkerReadsOnlyTheDatagramAndEndsWhenCancelledOrWhenItCannotListen()
        {
            // With no synchronization context, ProgressChanged runs on pool threads, so reports
            // are locked.
            SynchronizationContext.SetSynchronizationContext(null);
            RayConst.mIpAddress = IPAddress.Parse("239.255.77.1");
            Connection.FreeDiscoveryPort();
            var reports = new List<int>();
            var ended = new ManualResetEventSlim();
            Exception error = null;
            var worker = new RayDiscoveryWorker { PreferableAddress = IPAddress.Loopback };
            // The progress value serves as a report code. This test counts value 1 as a device
            // report and looks for -2 after a failed start.
            worker.ProgressChanged += (s, e) => { lock (reports) reports.Add(e.ProgressPercentage); };
            worker.RunWorkerCompleted += (s, e) => { error = e.Error; ended.Set(); };
            worker.RunWorkerAsync();
            var port = new IPEndPoint(IPAddress.Loopback, RayConst.listenPort);
            byte[] device = new byte[54];
            device[0] = RayConst.RAY_DISCOVERY_DEVICE_MSG_ID2;
            Func<int> devices = () => { lock (reports) return reports.Count(r => r == 1); };
            using (var udp = new UdpClient())
            {
                // The worker may not be listening yet, so the datagram is resent every 100 ms
                // until a device report appears.
                Assert.True(SpinWait.SpinUntil(() => { udp.Send(device, device.Length, port); Thread.Sleep(100); return devices() > 0; }, 10000));
                // This pause lets reports from the repeated sends arrive before the count is
                // taken.
                Thread.Sleep(300);
                int seen = devices(), count;
                lock (reports) count = reports.Count;
                udp.Send(device, 1, port); // only the first byte of a device datagram
                // The one-byte datagram must produce some report, but not one counted as a device.
                Assert.True(SpinWait.SpinUntil(() => { lock (reports) return reports.Count > count; }, 5000));
                Thread.Sleep(200);
                Assert.Equal(seen, devices());
            }
            worker.CancelAsync(); // and no datagram comes to wake it
            Assert.True(ended.Wait(10000), "the worker goes on waiting for a datagram");

            // The second run uses no preferred address and a group that is not multicast.
            ended.Reset();
            lock (reports) reports.Clear();
            worker.PreferableAddress = null;
            RayConst.mIpAddress = IPAddress.Loopback; // not a multicast group: the worker cannot join it
            worker.RunWorkerAsync();
            bool stopped = ended.Wait(10000);
            // The shared address is restored before asserting, so a failure here doesn't leave it
            // changed for other tests.
            RayConst.mIpAddress = IPAddress.Parse("239.255.77.1");
            Assert.True(stopped);
            // The failure is reported as progress -2, not as an exception passed to
            // RunWorkerCompleted.
            Assert.Null(error);
            Assert.True(SpinWait.SpinUntil(() => { lock (reports) return reports.Contains(-2); }, 5000));
        }

        [Fact]
        public void AReplyWithAnotherSequenceNumberIsNotTakenAsTheAnswer()
        {
            using (var c = new Connection())
            {
                // Reflection reads the private field rayEventW, so renaming that field breaks this
                // test.
                var listener = (RayEventListener)typeof(RayExchange).GetField("rayEventW", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c.Exchange);
                byte[] late = new CWM_SequenceNumber(RayConst.GET_TOTAL_NUMBER_OF_WAYPOINTS) { SequenceNumber = 0xDEAD }.Buffer();
                // The connection expects a two-byte length before each frame.
                listener.RayClient.Send(BitConverter.GetBytes((ushort)late.Length));
                listener.RayClient.Send(late); // its confirm stands in the queue like a late reply to an earlier request
                // The test waits until exactly one message is queued before making its own
                // request.
                Assert.True(SpinWait.SpinUntil(() => { lock (listener.Locker) return listener.MessageQue.Count == 1; }, 5000));
                // The exchange's request carries another sequence number, so the queued reply must
                // not answer it. The call fails and total is left at -1.
                Assert.Equal(RayConst.E_RAY_FAIL, c.Exchange.GetTotalNumberOfRayObjects(CRayObjectType.Waypoint, out int total));
                Assert.Equal(-1, total);
            }
        }

        [Fact]
        public void EventListenerReportsChangesOfWaypointsRoutesAndGroups()
        {
            using (var c = new Connection())
            {
                CWaypoint wpt = Waypoint("EVENT");
                CRoute rte = Archive.Route(RayUtils.GetNextGUID(), "R", 1, wpt).Rte;
                CGroup grp = Archive.Group(RayUtils.GetNextGUID(), "G", wpt);
                // Objects are added as waypoint, route, group and deleted in reverse, so the route
                // and group go before the waypoint they refer to.
                foreach (CRayObject o in new CRayObject[] { wpt, rte, grp })
                    Assert.Equal(RayConst.S_RAY_OK, c.Exchange.AddRayObject(o));
                // The raw event shows the guid in hex without padding. The typed handlers get a
                // prefixed 16-digit string.
                Assert.True(c.Saw("event WptEvent Added " + wpt.RayGuid.ToString("X")));
                Assert.True(c.Saw("wpt modified WPT -> " + wpt.RayGuid.ToString("X16")));
                Assert.True(c.Saw("rte modified RTE -> " + rte.RayGuid.ToString("X16")));
                Assert.True(c.Saw("grp modified GRP -> " + grp.RayGuid.ToString("X16")));
                foreach (CRayObject o in new CRayObject[] { grp, rte, wpt })
                    Assert.Equal(RayConst.S_RAY_OK, c.Exchange.DeleteRayObjectByGUID(o.RayObjectType, o.RayGuid));
                Assert.True(c.Saw("event GrpEvent Deleted " + grp.RayGuid.ToString("X")));
                Assert.True(c.Saw("grp deleted GRP -> " + grp.RayGuid.ToString("X16")));
                Assert.True(c.Saw("rte deleted RTE -> " + rte.RayGuid.ToString("X16")));
                Assert.True(c.Saw("wpt deleted WPT -> " + wpt.RayGuid.ToString("X16")));
            }
        }

        [Fact]
        public void AddedObjectsReadBackFieldByField()
        {
            using (var c = new Connection())
            {
                CWaypoint wpt = Waypoint("READ");
                CRoute rte = Archive.Route(RayUtils.GetNextGUID(), "ROUTE", 5, wpt).Rte;
                CGroup grp = Archive.Group(RayUtils.GetNextGUID(), "GROUP", wpt);
                foreach (CRayObject o in new CRayObject[] { wpt, rte, grp })
                {
                    Assert.Equal(RayConst.S_RAY_OK, c.Exchange.AddRayObject(o));
                    // Reading each object right after adding it must return identical bytes.
                    Assert.Equal(RayConst.S_RAY_OK, c.Exchange.GetRayObjectByGUID(o.RayGuid, o.RayObjectType, out CRayObject read));
                    Assert.Equal(o.RayGuid, read.RayGuid);
                    Assert.Equal(o.Buffer(), read.Buffer());
                }
                // Adding the same waypoint again returns this warning code instead of success.
                Assert.Equal(RayConst.W_WAYPOINT_ITEM_ALREADY_IN_LIST, c.Exchange.AddRayObject(wpt));
                c.Exchange.GetRayObjectByGUID(wpt.RayGuid, CRayObjectType.Waypoint, out CRayObject back);
                CWaypoint w = (CWaypoint)back;
                // 50.1 and -1.2 scaled by 1e7 give 501000000 and -12000000. Name and comment come
                // back unchanged.
                Assert.Equal(new object[] { 501000000, -12000000, 300u, "READ", "note" },
                    new object[] { w.Wpt.Lat, w.Wpt.Lon, w.Wpt.Depth, Encoding.ASCII.GetString(w.WptName), Encoding.ASCII.GetString(w.WptComment) });

                // Every generated guid has the product bits set, so guid 1 can't be stored. The
                // out value is null when nothing is found.
                Assert.Equal(RayConst.W_WAYPOINT_ITEM_NOT_FOUND, c.Exchange.GetRayObjectByGUID(1, CRayObjectType.Waypoint, out CRayObject none));
                Assert.Null(none);
                Assert.Equal("Item cannot be found", c.Exchange.GetRayMessageErrorMessage(RayConst.W_WAYPOINT_ITEM_NOT_FOUND));
            }
        }

        [Fact]
        public void CheckOutAndCheckIn()
        {
            using (var c = new Connection())
            {
                CWaypoint wpt = Waypoint("OUT");
                c.Exchange.AddRayObject(wpt);
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.CheckOutRayObjectByGUID(wpt.RayGuid, CRayObjectType.Waypoint, out CRayObject o, true));
                Assert.Equal(wpt.Buffer(), o.Buffer());
                // The waypoint keeps its guid but gets a new name and position, and check-in
                // replaces the stored copy.
                CWaypoint renamed = Archive.Waypoint(wpt.RayGuid, "IN", 10, 20);
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.CheckInRayObjectByGUID(renamed));
                c.Exchange.GetRayObjectByGUID(wpt.RayGuid, CRayObjectType.Waypoint, out o);
                Assert.Equal("IN", Encoding.ASCII.GetString(((CWaypoint)o).WptName));
                // Checking in or checking out a guid that isn't stored returns not found.
                Assert.Equal(RayConst.W_WAYPOINT_ITEM_NOT_FOUND, c.Exchange.CheckInRayObjectByGUID(Archive.Waypoint(2, "NONE", 0, 0)));
                Assert.Equal(RayConst.W_WAYPOINT_ITEM_NOT_FOUND, c.Exchange.CheckOutRayObjectByGUID(2, CRayObjectType.Waypoint, out o, true));
            }
        }

        [Fact]
        public void WaypointsJoinAndLeaveRoutes()
        {
            using (var c = new Connection())
            {
                CWaypoint a = Waypoint("A"), b = Waypoint("B");
                CRoute rte = Archive.Route(RayUtils.GetNextGUID(), "RTE", 0, a).Rte;
                foreach (CRayObject o in new CRayObject[] { a, b, rte })
                    c.Exchange.AddRayObject(o);
                // Index 0 puts B in front of A.
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.AddWaypointToRoute(b.RayGuid, rte.RayGuid, 0));
                c.Exchange.GetRayObjectByGUID(rte.RayGuid, CRayObjectType.Route, out CRayObject o2);
                Assert.Equal(new[] { b.RayGuid, a.RayGuid }, ((CRoute)o2).RteWaypointList);
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.DeleteWaypointFromRoute(a.RayGuid, rte.RayGuid));
                c.Exchange.GetRayObjectByGUID(rte.RayGuid, CRayObjectType.Route, out o2);
                Assert.Equal(new[] { b.RayGuid }, ((CRoute)o2).RteWaypointList);
                // Removing a waypoint that is no longer on the route returns E_RAY_FAIL, not not
                // found.
                Assert.Equal(RayConst.E_RAY_FAIL, c.Exchange.DeleteWaypointFromRoute(a.RayGuid, rte.RayGuid));
            }
        }

        [Fact]
        public void GroupsGainLoseAndRenameMembers()
        {
            using (var c = new Connection())
            {
                CWaypoint a = Waypoint("A"), b = Waypoint("B");
                c.Exchange.AddRayObject(a);
                c.Exchange.AddRayObject(b);
                // The group guid is made as a string for the string-based calls, then converted to
                // the number the other calls need.
                string guid = RayUtils.GetNextGuidStr();
                ulong grp = RayUtils.ConvertGUID(guid);
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.AddNewGroup(guid, "NEW"));
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.AddWaypointToGroup(a.RayGuid, grp));
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.AddWaypointToGroup(b.RayGuid, grp));
                Assert.Equal(new[] { a.RayGuid, b.RayGuid }, Group(c, grp).GrpWaypointList);
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.DeleteWaypointFromGroup(a.RayGuid, grp));
                Assert.Equal(new[] { b.RayGuid }, Group(c, grp).GrpWaypointList);
                Assert.Equal(RayConst.E_RAY_FAIL, c.Exchange.DeleteWaypointFromGroup(a.RayGuid, grp));
                // Emptying removes only the members. The group and its name stay.
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.EmptyGroup(guid, null));
                Assert.Equal(0, Group(c, grp).Grp.NumberOfWaypoints);
                Assert.Equal("NEW", Encoding.ASCII.GetString(Group(c, grp).GrpName));
                // The group has just been emptied, which is the state RenameEmptyGroup is called
                // in here.
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.RenameEmptyGroup(guid, "OLD"));
                Assert.Equal("OLD", Encoding.ASCII.GetString(Group(c, grp).GrpName));
            }
        }

        static CGroup Group(Connection c, ulong guid)
        {
            c.Exchange.GetRayObjectByGUID(guid, CRayObjectType.Group, out CRayObject o);
            return (CGroup)o;
        }

        [Fact]
        public void DeletesByGuidAndByGuidString()
        {
            using (var c = new Connection())
            {
                CWaypoint a = Waypoint("A"), b = Waypoint("B");
                CRoute rte = Archive.Route(RayUtils.GetNextGUID(), "RTE", 0, a).Rte;
                CGroup grp = Archive.Group(RayUtils.GetNextGUID(), "GRP", a);
                foreach (CRayObject o in new CRayObject[] { a, b, rte, grp })
                    c.Exchange.AddRayObject(o);
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.DeleteRayObjectByGUID(CRayObjectType.Waypoint, a.RayGuid));
                // The string-based deletes take the guid as 16 hex digits.
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.DeleteWaypointByGUID(b.RayGuid.ToString("X16")));
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.DeleteRouteByGUID(rte.RayGuid.ToString("X16")));
                Assert.Equal(RayConst.S_RAY_OK, c.Exchange.DeleteGroupByGUID(grp.RayGuid.ToString("X16")));
                // A second delete of the same waypoint returns not found.
                Assert.Equal(RayConst.W_WAYPOINT_ITEM_NOT_FOUND, c.Exchange.DeleteWaypointByGUID(b.RayGuid.ToString("X16")));
                foreach (CRayObjectType type in new[] { CRayObjectType.Waypoint, CRayObjectType.Route, CRayObjectType.Group })
                {
                    // After the deletes, all three kinds count zero.
                    c.Exchange.GetTotalNumberOfRayObjects(type, out int total);
                    Assert.Equal(0, total);
                }
            }
        }
    }
}
