/*
 * Listens for discovery multicasts on a background thread and hands each recognised announcement
 * to the caller through ReportProgress. OnDoWork binds and joins the group, then loops on a timed
 * Poll until cancellation, decoding device or waypoint service packets with the header classes.
 * The progress percentage carries the outcome: 1 with a device header, the service ID with a
 * service header, 0 when a wake-up held nothing usable, -1 for a failure inside the receive loop,
 * and -2 for a failure during setup. The socket is closed on every exit path.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

namespace TalvaTro
{
    public class RayDiscoveryWorker : BackgroundWorker
    {
        /// <summary>
        /// Both flags are required: ReportProgress throws InvalidOperationException unless
        /// WorkerReportsProgress is true, and CancelAsync needs WorkerSupportsCancellation.
        /// </summary>
        public RayDiscoveryWorker()
            : base()
        {
            WorkerSupportsCancellation = true;
            WorkerReportsProgress = true;
        }

        /// <summary>
        /// Only exists while OnDoWork runs; the finally block closes it and resets it to null.
        /// </summary>
        private Socket udpSocket = null;
        /// <summary>
        /// Counts qualifying v1 packets to skip before v1 reporting starts, as traced at the v1
        /// branch below.
        /// </summary>
        private int MaxV2Tries = 3;
        private IPAddress m_preferableAddress = IPAddress.Any;

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            IPEndPoint mGroupEP;
            bool runforever;
            // A null PreferableAddress falls back to IPAddress.Any. The address is read once here,
            // so later changes only affect the next run.
            IPAddress intAddress = PreferableAddress == null ? IPAddress.Any : PreferableAddress;
            try
            {
                udpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                mGroupEP = new IPEndPoint(intAddress, RayConst.listenPort);
                // ReuseAddress must be set before Bind so other listeners can share the same port.
                udpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                udpSocket.Bind(mGroupEP);
                if (Environment.OSVersion.Platform == PlatformID.Win32NT) // a Windows-only option
                    udpSocket.SetSocketOption(SocketOptionLevel.Udp, SocketOptionName.Debug, 1);
                // A multicast TTL of 0 keeps anything this socket sends from leaving the host.
                udpSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 0);
                // Joins the group RayConst.mIpAddress on the interface given by intAddress.
                udpSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(RayConst.mIpAddress, intAddress));

                // One buffer is reused for every datagram; the length checks below stop decoders
                // from using bytes left over from a longer earlier packet.
                byte[] buffer = new Byte[32768];
                RayDiscoveryDeviceHeader deviceHeader = null;
                RayDiscoveryServiceHeader serviceHeader = null;
                // Set by the first v2 device packet and never cleared, so after that all v1
                // packets are ignored.
                bool inDiscovery = false;
                int v2Tries = 0;
                try
                {
                    while (!CancellationPending)
                    {
                        // Stays true unless a packet is reported, so ignored or empty datagrams
                        // produce a progress 0 report; a Poll timeout skips that report.
                        runforever = true;
                        // wake up now and then to see whether the worker is cancelled
                        if (!udpSocket.Poll(RayExchange.ReceiveTimeout * 1000, SelectMode.SelectRead))
                            continue;
                        int length = udpSocket.Receive(buffer);
                        bool received = length != 0;
                        if (received && (buffer[0] == RayConst.RAY_DISCOVERY_SERVICE_MSG_ID || buffer[0] == RayConst.RAY_DISCOVERY_DEVICE_MSG_ID1 || buffer[0] == RayConst.RAY_DISCOVERY_DEVICE_MSG_ID2))
                        {
                            // Because of short-circuiting, v2Tries only grows for full-length v1
                            // packets. With the post-increment against MaxV2Tries 3, the counts 0
                            // to 3 are rejected, so the fifth such packet is the first reported,
                            // unless a v2 packet has arrived.
                            if (buffer[0] == RayConst.RAY_DISCOVERY_DEVICE_MSG_ID1)
                            {
                                // avoid v2 discovery in the same v1 version machines
                                if (length >= RayConst.RAY_DISCOVERY_DEVICE_HEADER_LEN && v2Tries++ > MaxV2Tries && !inDiscovery)
                                {
                                    deviceHeader = RayDiscoveryDeviceHeader.CreateInstance(buffer);
                                    runforever = false;
                                    ReportProgress(1, deviceHeader);
                                }
                            }
                            else if (buffer[0] == RayConst.RAY_DISCOVERY_DEVICE_MSG_ID2)
                            {
                                if (length >= RayConst.RAY_DISCOVERY_DEVICE_HEADER_LEN)
                                {
                                    // Marking v2 as seen stops all later v1 packets from being
                                    // reported.
                                    inDiscovery = true;
                                    deviceHeader = RayDiscoveryDeviceHeader.CreateInstance(buffer);
                                    runforever = false;
                                    ReportProgress(1, deviceHeader);
                                }
                            }
                            else if (buffer[8] == RayConst.RAY_DISCOVERY_WAYPOINT_SERVICE_ID && length >= RayConst.RAY_DISCOVERY_SERVICE_HEADER_LEN)
                            {
                                // Only the waypoint service ID is decoded; other service packets
                                // fall through to a progress 0 report.
                                serviceHeader = RayDiscoveryServiceHeader.CreateInstance(buffer, RayConst.RayServiceMessageFormat.rsmfCTCPServiceInfo);
                                runforever = false;
                                ReportProgress(serviceHeader.ServiceID, serviceHeader);
                            }
                        }
                        if (runforever)
                        {
                            ReportProgress(0, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the loop; it is reported with -1 and the socket is then
                    // closed in finally.
                    ReportProgress(-1, ex);
                }
            }
            catch (Exception exc)
            {
                // Setup failures are reported as a new exception whose message gets the bound
                // address appended, so the original stack trace is not passed on.
                ReportProgress(-2, new Exception(exc.Message + " : " + "Preferable address = " + intAddress.ToString()));
            }
            finally
            {
                if (udpSocket != null)
                {
                    // Shutdown is only attempted on a connected socket; Close always runs.
                    if (udpSocket.Connected)
                    {
                        udpSocket.Shutdown(SocketShutdown.Both);
                    }
                    udpSocket.Close();
                    udpSocket = null;
                }
            }
        }

        /// <summary>
        /// Interface address used for binding and for joining the multicast group; null means any
        /// interface.
        /// </summary>
        public IPAddress PreferableAddress
        {
            get
            {
                return m_preferableAddress;
            }
            set
            {
                m_preferableAddress = value;
            }
        }
    }
}
