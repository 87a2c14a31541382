using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Sockets;
using System.Threading;

namespace TalvaTro
{
    /// <summary>
    /// Listener of incoming information from CWM Service.
    /// </summary>
    public class RayEventListener : BackgroundWorker
    {
        /// <summary>CWM TCP Client</summary>
        private Socket m_rayClient;

        /// <summary>If we are connected to the CWM i.e. TCP Socket Ready</summary>
        private bool m_isReady;

        /// <summary>Queue for messages from CWM i.e. incoming messages.</summary>
        private Queue<CWM_ReceivedFrame> m_messageQue;

        /// <summary>Locker for incoming messages queue to avoid racing conditions.</summary>
        private object m_locker;

        /// <summary>CWM TCP Client send message timeout.</summary>
        private int m_SendTimeout;

        /// <summary>CWM TCP Client receive message timeout.</summary>
        private int m_ReceiveTimeout;

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="sendTimeout">CWM TCP Client send message timeout in milliseconds.</param>
        /// <param name="receiveTimeout">CWM TCP Client receive message timeout in milliseconds. -1 means never!</param>
        public RayEventListener(int sendTimeout, int receiveTimeout)
        {
            this.WorkerSupportsCancellation = true;
            this.WorkerReportsProgress = true;
            this.m_SendTimeout = sendTimeout;
            this.m_ReceiveTimeout = receiveTimeout;
            this.m_isReady = false;
            this.m_messageQue = new Queue<CWM_ReceivedFrame>();
            this.m_locker = new object();
        }

        /// <summary>
        /// Called when [do work].
        /// </summary>
        /// <param name="e">The <see cref="DoWorkEventArgs" /> instance containing the event data.</param>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // The length prefix is a ushort, so a 65535-byte buffer holds any frame body.
            byte[] data = new byte[ushort.MaxValue];
            while (!base.CancellationPending)
            {
                // Spins without waiting until the socket is connected or cancellation is
                // requested. m_rayClient must already exist when the worker runs.
                if (!this.m_rayClient.Connected)
                {
                    continue;
                }
                try
                {
                    ushort frameLength;
                    // Each frame is a 2-byte length in host byte order followed by the body. On
                    // little-endian hosts, bytes 0x10 0x00 mean a 16-byte body.
                    Receive(this.m_rayClient, data, 0, 2);
                    frameLength = BitConverter.ToUInt16(data, 0);
                    // The body overwrites the prefix at offset 0, so the message id starts at
                    // data[0].
                    Receive(this.m_rayClient, data, 0, frameLength);
                    uint messageId = BitConverter.ToUInt32(data, 0);
                    CWM_ReceivedFrame newMessage = new CWM_ReceivedFrame(messageId, data, frameLength);
                    // Unsolicited waypoint, route and group notifications go out through
                    // ReportProgress with the frame length as the progress value. All other frames
                    // are queued for request methods to pick up.
                    if ((messageId == RayConst.WAYPOINT_EVENT) || (messageId == RayConst.WAYPOINT_CHANGED) || (messageId == RayConst.ROUTE_EVENT) || (messageId == RayConst.ROUTE_CHANGED) || (messageId == RayConst.GROUP_EVENT) || (messageId == RayConst.GROUP_CHANGED))
                    {
                        base.ReportProgress(frameLength, newMessage);
                        continue;
                    }
                    // The queue is read on the caller's thread, so every access must hold
                    // m_locker, which is also exposed as Locker.
                    lock (this.m_locker)
                    {
                        this.m_messageQue.Enqueue(newMessage);
                    }
                    continue;
                }
                catch (Exception exception)
                {
                    // A SocketException, including the ConnectionReset raised by Receive when the
                    // remote side closes, ends the loop. Other errors are reported as text with
                    // value 0 and reading continues.
                    base.ReportProgress(0, string.Concat("Listener error: ", exception.Message));
                    if (exception is SocketException)
                    {
                        break;
                    }
                    continue;
                }
            }
            if (this.m_rayClient != null)
            {
                if (this.m_rayClient.Connected)
                {
                    this.m_rayClient.Shutdown(SocketShutdown.Both);
                }
                this.m_rayClient.Close();
                this.m_rayClient = null;
            }
        }

        /// <summary>
        /// Starts reading the messages of the connected CWM service.
        /// </summary>
        /// <returns><c>true</c> if the listener could not be started; otherwise, <c>false</c>.</returns>
        public bool CreateEventWaypoint()
        {
            if (this.m_rayClient == null || !this.m_rayClient.Connected)
            {
                return true;
            }
            if (!this.IsBusy)
            {
                // RunWorkerAsync throws while the worker is busy, hence the check.
                this.RunWorkerAsync();
            }
            return false;
        }

        /// <summary>
        /// Asks the CWM service for the total number of routes and takes its confirm from the incoming messages queue.
        /// </summary>
        /// <returns>Total number of routes, or -1 if no valid confirm came in time.</returns>
        public int GetTotalNumberOfRoutes()
        {
            CWM_GetTotalNumberOfRoutes request = new CWM_GetTotalNumberOfRoutes();
            request.SequenceNumber = RayUtils.GetNextSequenceNumber();
            byte[] buffer = request.Buffer();
            // The length prefix and body are sent separately, matching the framing OnDoWork reads.
            this.m_rayClient.Send(BitConverter.GetBytes((ushort)buffer.Length));
            this.m_rayClient.Send(buffer);
            int startTime = Environment.TickCount;
            // A timeout of -1 waits until some frame arrives. The int subtraction gives the right
            // elapsed time even when TickCount wraps.
            while (this.m_ReceiveTimeout == -1 || Environment.TickCount - startTime < this.m_ReceiveTimeout)
            {
                lock (this.m_locker)
                {
                    if (this.m_messageQue.Count > 0)
                    {
                        // The first queued frame is taken whatever its id, and only
                        // confirm.IsValid decides whether its count is used.
                        CWM_ReceivedFrame frame = this.m_messageQue.Dequeue();
                        CWM_GetNumberOfItemsConfirm confirm = new CWM_GetNumberOfItemsConfirm(RayConst.GET_TOTAL_NUMBER_OF_ROUTES_CONFIRM, frame.GetData(), (short)frame.GetDataLength());
                        return confirm.IsValid ? (int)confirm.NumberOfItems : -1;
                    }
                }
                // Sleeps outside the lock so the worker can enqueue meanwhile.
                Thread.Sleep(1);
            }
            return -1;
        }

        /// <summary>
        /// Stops reading the messages and closes the TCP connection to the CWM service.
        /// </summary>
        public void Close()
        {
            if (this.IsBusy)
            {
                // CancelAsync only sets a flag. The worker sees it only between frames, because
                // its Receive blocks with no timeout.
                this.CancelAsync();
            }
            // The field is cleared before closing, so the worker's own cleanup at exit finds null.
            Socket client = this.m_rayClient;
            this.m_rayClient = null;
            this.m_isReady = false;
            if (client != null)
            {
                if (client.Connected)
                {
                    client.Shutdown(SocketShutdown.Both);
                }
                client.Close();
            }
        }

        /// <summary>
        /// Receives the specified amount of bytes from the received socket.
        /// </summary>
        /// <param name="socket">Receive from socket</param>
        /// <param name="buffer">Where to put received data</param>
        /// <param name="offset">Where in the buffer received data start</param>
        /// <param name="size">How many bytes are received</param>
        public static void Receive(Socket socket, byte[] buffer, int offset, int size)
        {
            // Loops until exactly size bytes are read. Zero bytes with size above 0 means the peer
            // closed. WouldBlock, IOPending and NoBufferSpaceAvailable are retried after yielding,
            // and any other socket error is rethrown.
            int receivedTotal = 0;
            do
            {
                try
                {
                    int received = socket.Receive(buffer, offset + receivedTotal, size - receivedTotal, SocketFlags.None);
                    if ((received == 0) && (size > 0))
                    {
                        // the remote service has closed the connection
                        throw new SocketException((int)SocketError.ConnectionReset);
                    }
                    receivedTotal += received;
                }
                catch (SocketException exception)
                {
                    if ((exception.SocketErrorCode != SocketError.WouldBlock) && ((exception.SocketErrorCode != SocketError.IOPending) && (exception.SocketErrorCode != SocketError.NoBufferSpaceAvailable)))
                    {
                        throw exception;
                    }
                    Thread.Sleep(0);
                }
            }
            while (receivedTotal < size);
        }

        /// <summary>
        /// Sets service for reading the messages of and the ability to establish the TCP connection.
        /// </summary>
        /// <value>Service to read messages of and establish the TCP connection.</value>
        public RayDiscoveryServiceHeader WptService
        {
            set
            {
                // The socket is created once: blocking, with the send timeout from the constructor
                // and no receive timeout, so the worker waits as long as needed for each frame.
                if (this.m_rayClient == null)
                {
                    this.m_rayClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    this.m_rayClient.SendTimeout = this.m_SendTimeout;
                    this.m_rayClient.Blocking = true;
                    this.m_rayClient.ReceiveTimeout = -1;
                }
                if (!this.m_rayClient.Connected)
                {
                    // A Connect failure propagates to the caller and leaves IsReady unchanged.
                    this.m_rayClient.Connect(value.TcpAddress, value.TcpPort);
                }
                try
                {
                    this.m_isReady = this.m_rayClient.Connected;
                    return;
                }
                catch
                {
                    this.m_isReady = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="RayEventListener"/> is ready.
        /// </summary>
        /// <value><c>true</c> if ready; otherwise, <c>false</c>.</value>
        public bool IsReady
        {
            get { return this.m_isReady; }
        }

        /// <summary>
        /// Gets the TCP CWM Client that we are connected to.
        /// </summary>
        /// <value>CWM TCP Client that we are connected to.</value>
        public Socket RayClient
        {
            get { return this.m_rayClient; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="RayEventListener"/> is ready.
        /// </summary>
        /// <value><c>true</c> if ready; otherwise, <c>false</c>.</value>
        public bool Isready
        {
            get { return this.m_isReady; }
        }

        /// <summary>
        /// Gets the queue with incoming messages.
        /// </summary>
        /// <value>Incoming messages queue.</value>
        public Queue<CWM_ReceivedFrame> MessageQue
        {
            // Callers must hold Locker while using this queue.
            get { return this.m_messageQue; }
        }

        /// <summary>
        /// Gets the messages queue locker.
        /// </summary>
        /// <value>Messages queue locker.</value>
        public object Locker
        {
            get { return this.m_locker; }
        }
    }
}
