/*
 * Sets up communication with networked units by combining a discovery worker and an event
 * listener, both of which report through their ProgressChanged handlers. Both constructors attach
 * those handlers, seed the preferred local address from the default IPv4 address, and create a 100
 * ms dispatcher timer whose ticks call RayUnitHeartBeat. The finalizer stops the discovery
 * listener and then the event listener. Discovered devices and their waypoint services are kept in
 * two dictionaries that share uint keys, and getWaypointService joins them on that key.
 */
using System;
using System.Collections.Generic;

// This class handles the entire communication with the Cyvario device
namespace TalvaTro
{
    public partial class RayExchange : IExchangeInterface
    {
        // public constants section
        public const int MaxDataLen = 32 * 1024;  // 32 kbyte is the maximum transfer size
        public const int MaxFrameSize = 512; // This is the maximum UDP Frame size
        /// <summary>
        /// Both timeouts are handed to the event listener's constructor, in both constructors.
        /// </summary>
        public const int ReceiveTimeout = 5000; // milli second receive time-out window 
        public const int SendTimeout = 5000; // milli second Send time-out window
        private const uint CWM_ERROR_INTERNAL = RayConst.E_RAY_FAIL;
        private const uint CWM_ERROR_SUCCESSS = RayConst.S_RAY_OK;
        // private variables
        private RayDiscoveryWorker rayDiscoveryW;
        private RayEventListener rayEventW;
        private bool alive = false;
        private DateTime lastRayUnitHeartbeat;
        private System.Windows.Threading.DispatcherTimer timerRayUnitHeartbeat = null;
        /// <summary>
        /// A device and its waypoint service are stored under the same uint key, which is how
        /// getWaypointService pairs them.
        /// </summary>
        private Dictionary<uint, RayDiscoveryDeviceHeader> rayDevice = new Dictionary<uint, RayDiscoveryDeviceHeader>();
        private Dictionary<uint, RayDiscoveryServiceHeader> rayWaypointService = new Dictionary<uint, RayDiscoveryServiceHeader>();
        private uint userId = 0;

        /// <summary>
        /// Performs the same setup as the overload below, except that it skips Guid initialization.
        /// </summary>
        public RayExchange()
        {
            rayDiscoveryW = new RayDiscoveryWorker();
            rayDiscoveryW.ProgressChanged += rayDiscovery_ProgressChanged;
            rayDiscoveryW.PreferableAddress = RayUtils.GetDefaultIPv4Address();
            rayEventW = new RayEventListener(RayExchange.ReceiveTimeout, RayExchange.SendTimeout);
            rayEventW.ProgressChanged += rayEvent_ProgressChanged;
            timerRayUnitHeartbeat = new System.Windows.Threading.DispatcherTimer();
            // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds, so this
            // gives a 100 ms interval.
            timerRayUnitHeartbeat.Interval = new TimeSpan(0, 0, 0, 0, 100); // Tick every 100 mS
            timerRayUnitHeartbeat.Tick += new EventHandler(RayUnitHeartBeat);
        }

        public RayExchange(string serialNumber, short productID, uint lastGuidIndex)
        {
            rayDiscoveryW = new RayDiscoveryWorker();
            rayDiscoveryW.ProgressChanged += rayDiscovery_ProgressChanged;
            rayDiscoveryW.PreferableAddress = RayUtils.GetDefaultIPv4Address();
            rayEventW = new RayEventListener(RayExchange.ReceiveTimeout, RayExchange.SendTimeout);
            rayEventW.ProgressChanged += rayEvent_ProgressChanged;
     
            // Initialize unique Guid 
             RayUtils.InitializeGuid(serialNumber, productID, lastGuidIndex);
            // Initialize the RayUnit Heartbeat timer
            timerRayUnitHeartbeat = new System.Windows.Threading.DispatcherTimer();
            timerRayUnitHeartbeat.Interval = new TimeSpan(0, 0, 0, 0, 100); // Tick every 100 mS
            timerRayUnitHeartbeat.Tick += new EventHandler(RayUnitHeartBeat);
        }

       ~RayExchange()
        {
            StopDiscoveryListener();
            StopEventListener();
        }

        /// <summary>
        /// The setter is private, so only this class can change the connection state.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return alive;
            }
            private set
            {
                alive = value; 
            }
        }

        /// <summary>
        /// Reads and writes go straight to the discovery worker, so this class keeps no separate
        /// copy of the address.
        /// </summary>
        public System.Net.IPAddress PreferableAddress
        {
            get
            {
                return rayDiscoveryW.PreferableAddress;
            }
            set
            {
                rayDiscoveryW.PreferableAddress = value;
            }
        }

        // public events
        public event RayDiscoveryNotificationEvent OnRayDiscoveryNotification;
        public event RayUnitDiscoveryEvent OnRayUnitDiscovary;
        public event RayUnitLostEvent OnRayUnitLost;
        public event RayEventNotificationEvent OnRayEventNotification;
        public event RayObjectModifiedEvent OnWptModified;
        public event RayObjectModifiedEvent OnWptDeleted;
        public event RayObjectModifiedEvent OnGrpModified;
        public event RayObjectModifiedEvent OnGrpDeleted;
        public event RayObjectModifiedEvent OnRteModified;
        public event RayObjectModifiedEvent OnRteDeleted;

        // private methods
        private RayDiscoveryServiceHeader getWaypointService()
        {
            RayDiscoveryServiceHeader rdsh = null;
            // If either dictionary is empty, no lookup is attempted and the method returns null.
            if((rayDevice.Count > 0) && (rayWaypointService.Count > 0))
            {
                // Devices are visited in dictionary enumeration order, and the first one with a
                // matching service wins. For example, devices {5, 9} with services {9} return the
                // service stored under key 9.
                foreach(KeyValuePair<uint, RayDiscoveryDeviceHeader> device in rayDevice)
                {
                    // When the key is missing, TryGetValue sets rdsh to null, so the null check
                    // below is what detects a miss.
                    rayWaypointService.TryGetValue(device.Key, out rdsh);
                    if(rdsh != null)
                    {
                        return rdsh;
                    }
                }
            }
           return null;
        }
    }
}
