/*
 * Collects, in one static class, the fixed numbers and texts used to exchange waypoint, route and
 * group messages with a remote store: discovery header sizes, request and response codes, HRESULT
 * style status codes with display strings, size limits, sort, event and change codes, route
 * colours and unit types. Nearly all members are consts, so callers compile the values in, and the
 * only shared state is the static IP address field at the end. The only logic is three switch
 * methods that convert route colours between enum, ARGB hex string and lowercase name, each
 * falling back to red.
 */
using System;
using System.Linq;
using System.Net;

namespace TalvaTro
{
    /// <summary>
    /// The class is never instantiated. A const is copied into each calling assembly when that
    /// assembly compiles, so another assembly sees a changed value here only after it is rebuilt.
    /// </summary>
    public static class RayConst
    {
        /// <summary>
        /// Held as a number only; no code in this class binds or connects with it.
        /// </summary>
        public const int listenPort = 5800;

        public const int RAY_DISCOVERY_DEVICE_MSG_ID1 = 1;                  // IRayDiscoveryResponseMessage after receiving IRayDiscoveryQueryMessageImpl
        public const int RAY_DISCOVERY_DEVICE_MSG_ID2 = 2;                  // IRayDiscoveryResponseMessage after receiving IRayDiscoveryQueryMessage2Impl
        /// <summary>
        /// Fixed header sizes in bytes: 52 for device replies and 20 for service replies. A reply
        /// shorter than its header length cannot carry the full header, and any parse offset
        /// computed from these values moves if either value changes.
        /// </summary>
        public const int RAY_DISCOVERY_DEVICE_HEADER_LEN = 52;              // sizeof(SDeviceMessageHeader) + sizeof(SRayUniqueId)

        public const int RAY_DISCOVERY_SERVICE_MSG_ID = 0;                  // IRayDiscoveryResponseMessage after receiving IRayDiscoveryQueryMessageImpl or IRayDiscoveryQueryMessage2Impl
        public const int RAY_DISCOVERY_SERVICE_HEADER_LEN = 20;             // sizeof(SServiceMessageHeader) + sizeof(SServer)

        /// <summary>
        /// The same value 15 appears as the upper 16 bits of every request and response code below,
        /// e.g. 0x000f0100 &gt;&gt; 16 == 15.
        /// </summary>
        public const int RAY_DISCOVERY_WAYPOINT_SERVICE_ID = 15;            //IServer::CONSTANTS.GetEnum( "PUBLIC_SERVER_GUID_WAYPOINT" );

        /// <summary>
        /// Members take the implicit values 0 and 1, so reordering them swaps those numbers for
        /// anything that stores or compares them.
        /// </summary>
        public enum RayServiceMessageFormat
        {
            rsmfCServiceInfo,                   // RAY_DISCOVERY_SERVICE_HEADER_LEN bytes to SERVER_MESSAGES from IServer
            rsmfCTCPServiceInfo,               // RAY_DISCOVERY_SERVICE_HEADER_LEN bytes then RAYNET_TCP_EP bytes is received
        }
        /// <summary>
        /// Being const, this fixes the waypoint service to the TCP variant at compile time, so
        /// comparisons against it resolve to rsmfCTCPServiceInfo until this line is edited.
        /// </summary>
        public const RayServiceMessageFormat RAY_DISCOVERY_WAYPOINT_SERVICE_FORMAT = RayServiceMessageFormat.rsmfCTCPServiceInfo;

        public const Int16 RAY_TIME_UNIT = 10;

        public const string IP_FORMAT = "{0:D}.{1:D}.{2:D}.{3:D}";
        /// <summary>
        /// Slot {0} receives the limit, so string.Format(ERR_NAMELENGTH_OUT_OF_MAX,
        /// MAX_NAME_LENGTH) ends with "Maximum is 16 characters".
        /// </summary>
        public const string ERR_NAMELENGTH_OUT_OF_MAX = "Name Length is out of limit. Maximum is {0} characters";

        // response messages
        public const UInt32 GET_SORTED_WAYPOINT_LIST_CONFIRM            = 0x000f0000;
        /// <summary>
        /// Response codes are grouped in blocks by their low 16 bits: waypoints from 0x0000, routes
        /// from 0x0040, groups from 0x0080 and the rest from 0x00b0. The request blocks below sit
        /// 0x0100 higher, but the offsets inside a block do not line up. For example, ADD_WAYPOINT
        /// is 0x0107 while ADD_WAYPOINT_CONFIRM is 0x0003, so pair a request with its reply by
        /// name, not by arithmetic.
        /// </summary>
        public const UInt32 CHECK_OUT_WAYPOINT_CONFIRM                  = 0x000f0001;
        public const UInt32 CHECK_IN_WAYPOINT_CONFIRM                   = 0x000f0002;
        public const UInt32 ADD_WAYPOINT_CONFIRM                        = 0x000f0003;
        public const UInt32 DELETE_WAYPOINT_CONFIRM                     = 0x000f0004;
        public const UInt32 WAYPOINT_EVENT                              = 0x000f0005;
        public const UInt32 GET_WAYPOINT_BY_GUID_CONFIRM                = 0x000f0006;
        public const UInt32 WAYPOINT_CHANGED                            = 0x000f0007;
        public const UInt32 FIND_WAYPOINT_BY_NAME_CONFIRM               = 0x000f0008;
        public const UInt32 GET_TOTAL_NUMBER_OF_WAYPOINTS_CONFIRM       = 0x000f0009;

        /// <summary>
        /// The route block has two more codes than the waypoint block, so it ends at 0x004b and the
        /// group block ends at 0x008a. A new code must take an unused offset in its block so that
        /// it stays distinct from every other constant here.
        /// </summary>
        public const UInt32 GET_SORTED_ROUTE_LIST_CONFIRM               = 0x000f0040;
        public const UInt32 CHECK_OUT_ROUTE_CONFIRM                     = 0x000f0041;
        public const UInt32 CHECK_IN_ROUTE_CONFIRM                      = 0x000f0042;
        public const UInt32 ADD_ROUTE_CONFIRM                           = 0x000f0043;
        public const UInt32 DELETE_ROUTE_CONFIRM                        = 0x000f0044;
        public const UInt32 ROUTE_EVENT                                 = 0x000f0045;
        public const UInt32 GET_ROUTE_BY_GUID_CONFIRM                   = 0x000f0046;
        public const UInt32 ROUTE_CHANGED                               = 0x000f0047;
        public const UInt32 FIND_ROUTE_BY_NAME_CONFIRM                  = 0x000f0048;
        public const UInt32 GET_NEXT_DEFAULT_ROUTE_NAME_RESPONSE        = 0x000f0049;
        public const UInt32 GET_TOTAL_NUMBER_OF_ROUTES_CONFIRM          = 0x000f004a;
        public const UInt32 REPLACE_ROUTE_CONFIRM                       = 0x000f004b;

        public const UInt32 GET_SORTED_GROUP_LIST_CONFIRM               = 0x000f0080;
        public const UInt32 CHECK_OUT_GROUP_CONFIRM                     = 0x000f0081;
        public const UInt32 CHECK_IN_GROUP_CONFIRM                      = 0x000f0082;
        public const UInt32 ADD_GROUP_CONFIRM                           = 0x000f0083;
        public const UInt32 DELETE_GROUP_CONFIRM                        = 0x000f0084;
        public const UInt32 GROUP_EVENT                                 = 0x000f0085;
        public const UInt32 GET_GROUP_BY_GUID_CONFIRM                   = 0x000f0086;
        public const UInt32 GROUP_CHANGED                               = 0x000f0087;
        public const UInt32 FIND_GROUP_BY_NAME_CONFIRM                  = 0x000f0088;
        public const UInt32 GET_NEXT_DEFAULT_GROUP_NAME_RESPONSE        = 0x000f0089;
        public const UInt32 GET_TOTAL_NUMBER_OF_GROUPS_CONFIRM          = 0x000f008a;

        public const UInt32 GET_USER_ID_RESPONSE                        = 0x000f00b0;
        public const UInt32 DELETE_ALL_CONFIRM                          = 0x000f00b1;

        // request messages

        public const UInt32 GET_SORTED_WAYPOINT_LIST                    = 0x000f0100;
        /// <summary>
        /// Each request block skips the offsets 0x01, 0x02, 0x09 and 0x0a. Routes and groups also
        /// use offset 0x0d for their next default name request, so their total count requests sit
        /// at 0x014e and 0x018e, while the waypoint total is at 0x010d.
        /// </summary>
        public const UInt32 GET_WAYPOINT_BY_GUID                        = 0x000f0103;
        public const UInt32 CHECK_OUT_WAYPOINT_BY_GUID                  = 0x000f0104;
        public const UInt32 UNLOCK_WAYPOINT_BY_GUID                     = 0x000f0105;
        public const UInt32 CHECK_IN_WAYPOINT_BY_GUID                   = 0x000f0106;
        public const UInt32 ADD_WAYPOINT                                = 0x000f0107;
        public const UInt32 DELETE_WAYPOINT_BY_GUID                     = 0x000f0108;
        public const UInt32 TOUCH_WAYPOINT                              = 0x000f010b;
        public const UInt32 FIND_WAYPOINT_BY_NAME                       = 0x000f010c;
        public const UInt32 GET_TOTAL_NUMBER_OF_WAYPOINTS               = 0x000f010d;

        public const UInt32 GET_SORTED_ROUTE_LIST                       = 0x000f0140;
        public const UInt32 GET_ROUTE_BY_GUID                           = 0x000f0143;
        public const UInt32 CHECK_OUT_ROUTE_BY_GUID                     = 0x000f0144;
        public const UInt32 UNLOCK_ROUTE_BY_GUID                        = 0x000f0145;
        public const UInt32 CHECK_IN_ROUTE_BY_GUID                      = 0x000f0146;
        public const UInt32 ADD_ROUTE                                   = 0x000f0147;
        public const UInt32 DELETE_ROUTE_BY_GUID                        = 0x000f0148;
        public const UInt32 TOUCH_ROUTE                                 = 0x000f014b;
        public const UInt32 FIND_ROUTE_BY_NAME                          = 0x000f014c;
        public const UInt32 GET_NEXT_DEFAULT_ROUTE_NAME                 = 0x000f014d;
        public const UInt32 GET_TOTAL_NUMBER_OF_ROUTES                  = 0x000f014e;
        public const UInt32 REPLACE_ROUTE                               = 0x000f014f;

        public const UInt32 GET_SORTED_GROUP_LIST                       = 0x000f0180;
        public const UInt32 GET_GROUP_BY_GUID                           = 0x000f0183;
        public const UInt32 CHECK_OUT_GROUP_BY_GUID                     = 0x000f0184;
        public const UInt32 UNLOCK_GROUP_BY_GUID                        = 0x000f0185;
        public const UInt32 CHECK_IN_GROUP_BY_GUID                      = 0x000f0186;
        public const UInt32 ADD_GROUP                                   = 0x000f0187;
        public const UInt32 DELETE_GROUP_BY_GUID                        = 0x000f0188;
        public const UInt32 TOUCH_GROUP                                 = 0x000f018b;
        public const UInt32 FIND_GROUP_BY_NAME                          = 0x000f018c;
        public const UInt32 GET_NEXT_DEFAULT_GROUP_NAME                 = 0x000f018d;
        public const UInt32 GET_TOTAL_NUMBER_OF_GROUPS                  = 0x000f018e;

        /// <summary>
        /// DELETE_ALL (0x000f01b3) is answered by DELETE_ALL_CONFIRM (0x000f00b1). The two multiple
        /// check-in requests have no confirm codes in this class.
        /// </summary>
        public const UInt32 GET_USER_ID                                 = 0x000f01b0;
        public const UInt32 MULTIPLE_CHECK_IN_STARTING                  = 0x000f01b1;
        public const UInt32 MULTIPLE_CHECK_IN_COMPLETE                  = 0x000f01b2;
        public const UInt32 DELETE_ALL                                  = 0x000f01b3;

        /// <summary>
        /// The transaction codes form their own 0x0200 block with offsets 0, 1 and 2. Nothing in
        /// this class enforces any order among them.
        /// </summary>
        public const UInt32 START_TRANSACTION                           = 0x000f0200;
        public const UInt32 SEND_DATA                                   = 0x000f0201;
        public const UInt32 END_TRANSACTION                             = 0x000f0202;

        /// <summary>
        /// The name and comment limits are typed as byte (16 and 32), while the count limits below
        /// are int. Each name kind has its own constant, so changing one limit leaves the others at
        /// 16.
        /// </summary>
        public const byte  MAX_NAME_LENGTH              = 16;
        public const byte  WAYPOINT_NAME_MAX_NUM_CHARS  = 16;
        public const byte  ROUTE_NAME_MAX_NUM_CHARS     = 16;
        public const byte  GROUP_NAME_MAX_NUM_CHARS     = 16;
        public const byte  MAX_COMMENT_LENGTH           = 32;
        /// <summary>
        /// MAX_POINTS and MAX_TRACK_POINTS are both 3000 but are separate constants, so code that
        /// relies on one is not affected by a change to the other.
        /// </summary>
        public const int   MAX_POINTS                   = 3000;
        public const int   MAX_GROUPS                   = 100;
        public const int   MAX_ROUTE_POINTS             = 50;
        public const int   MAX_ROUTES                   = 150;
        public const int   MAX_TRACK_POINTS             = 3000;
        public const int   MAX_TRACK_POINTS_EW          = 10000;      // ( 250 * 40 );  tracks that are archived by the E120/w combine multiple onboard tracks into a large number of way points
        public const int   MAX_TRACKS                   = 15;

        /// <summary>
        /// These local error codes are negative ints and are kept apart from the unsigned HRESULT
        /// values below. Each one pairs by suffix with an ERD_RAY_ string, and ERD_RAY_UNKNOWN has
        /// no numeric partner. No lookup links a code to its text in this class, so a new code
        /// needs both constants added by hand.
        /// </summary>
        public const int ERR_RAY_NO_READ                    = -1;           // Error reading socket time out
        public const int ERR_RAY_INVALID_LEN                = -2;           // Received message not correct length
        public const int ERR_RAY_INVALID_SEQ_NOMBER         = -3;           // Received message has incorrect sequence number
        public const int ERR_RAY_INVALID_CONF_MSG           = -4;           // Confrim message is not expected one
        public const int ERR_RAY_RESP_TOO_SHORT             = -5;           // Response message is to short
        public const int ERR_RAY_CANNOT_READ                = -6;			// Cannot Read
        public const int ERR_RAY_SYSTEM                     = -7;			// System error
        public const int ERR_RAY_SERVICE_EXP                = -8;			// Cyvario Waypoint Service not found or expired
        public const int ERR_RAY_NO_DEVICE_FOUND            = -9;			// Nodevce

        public const string ERD_RAY_UNKNOWN                 = "Unknown Error";
        public const string ERD_RAY_NO_READ                 = "No response from Cyvario Waypoint Service";
        public const string ERD_RAY_INVALID_LEN             = "Invalid message length";
        public const string ERD_RAY_INVALID_SEQ_NOMBER      = "Invalid sequence number";
        public const string ERD_RAY_INVALID_CONF_MSG        = "Invalid confirm message";
        public const string ERD_RAY_RESP_TOO_SHORT          = "The response is to short";
        public const string ERD_RAY_CANNOT_READ             = "Cannot Read";
        public const string ERD_RAY_SYSTEM                  = "System Error";
        public const string ERD_RAY_SERVICE_EXP             = "Cyvario Waypoint Service not found or expired";
        public const string ERD_RAY_NO_DEVICE_FOUND         = "No ray device found";

        // HRESULT values:

        public const UInt32 S_RAY_OK                                = 0x00040000;
        /// <summary>
        /// These values follow the HRESULT bit layout: the top bit marks failure, facility 4 fills
        /// bits 16 and up, and the codes differ only in the low 16 bits. Severity comes from that
        /// top bit, not from the name prefix. S_RAY_OK and S_RAY_NOTIMPL have it clear, while every
        /// E_ and W_ value and S_WAYPOINT_DUPLICATE_REMOVED (0x80040b24) have it set, so (hr &amp;
        /// 0x80000000) != 0 is true for all of them.
        /// </summary>
        public const UInt32 E_RAY_FAIL                              = 0x80040001;
        public const UInt32 S_RAY_NOTIMPL                           = 0x00040002;
        public const UInt32 E_RAY_INVALIDARG                        = 0x80040003;
        public const UInt32 E_RAY_POINTER                           = 0x80040004;
        public const UInt32 E_RAY_NOINTERFACE                       = 0x80040005;
        public const UInt32 E_RAY_OUTOFMEMORY                       = 0x80040006;
        public const UInt32 E_RAY_NOTIMPL                           = 0x80040007;

        /// <summary>
        /// The waypoint store codes use 0x0bxx in the low word. Because the values are hex, 0x0b09
        /// is followed by 0x0b10 and 0x0b19 by 0x0b20, which leaves 0x0b0a to 0x0b0f and 0x0b1a to
        /// 0x0b1f unused.
        /// </summary>
        public const UInt32 W_WAYPOINT_ITEM_LOCKRD                  = 0x80040b01;
        public const UInt32 W_WAYPOINT_ITEM_NOT_LOCKED              = 0x80040b02;
        public const UInt32 W_WAYPOINT_ITEM_NOT_FOUND               = 0x80040b03;       // Item in change operation cannot be found in db
        public const UInt32 W_WAYPOINT_ITEM_ALREADY_IN_LIST         = 0x80040b04;
        public const UInt32 W_WAYPOINT_ITEM_NOT_VALID               = 0x80040b05;
        public const UInt32 W_WAYPOINT_WAYPOINT_USED                = 0x80040b06;
        public const UInt32 W_WAYPOINT_LIST_LOCKED                  = 0x80040b07;
        public const UInt32 W_WAYPOINT_LIST_ALREADY_LOCKED          = 0x80040b08;
        public const UInt32 W_WAYPOINT_LIST_NOT_LOCKED              = 0x80040b09;

        public const UInt32 E_WAYPOINT_REMOTE_TIMEOUT               = 0x80040b10;
        public const UInt32 E_WAYPOINT_INVALID_MESSAGE              = 0x80040b11;
        public const UInt32 E_WAYPOINT_INDEX_OUT_OF_RANGE           = 0x80040b12;
        public const UInt32 W_WAYPOINT_END_OF_ROUTE                 = 0x80040b13;
        public const UInt32 W_WAYPOINT_ITEM_LOCKED_BY_ANOTHER_USER  = 0x80040b14;
        public const UInt32 W_WAYPOINT_NOT_IN_GROUP                 = 0x80040b15;
        public const UInt32 E_WAYPOINT_UNKNOWN_SORT_TYPE            = 0x80040b16;
        public const UInt32 W_WAYPOINT_ROUTE_TOO_SHORT              = 0x80040b17;
        public const UInt32 W_WAYPOINT_NAME_NOT_UNIQUE              = 0x80040b18;
        public const UInt32 W_WAYPOINT_ROUTE_FULL                   = 0x80040b19;

        public const UInt32 W_WAYPOINT_ALREADY_IN_A_GROUP           = 0x80040b20;
        public const UInt32 W_WAYPOINT_ALREADY_IN_ROUTE             = 0x80040b21;
        public const UInt32 E_WAYPOINT_UNKNOWN_INTERFACE            = 0x80040b22;

        public const UInt32 W_WAYPOINT_STORAGE_FULL                 = 0x80040b23;
        public const UInt32 S_WAYPOINT_DUPLICATE_REMOVED            = 0x80040b24;
        public const UInt32 E_WAYPOINT_STOPPED_SAVING_WAYPOINTS     = 0x80040b25;
        public const UInt32 E_WAYPOINT_STOPPED_RECEIVING_WAYPOINTS  = 0x80040b26;
        public const UInt32 E_WAYPOINT_LOAD_CALLBACK_NO_MATCH       = 0x80040b27;

        /// <summary>
        /// Each ERD_ string is the text for the HRESULT constant named after the ERD_ prefix; for
        /// example, ERD_W_WAYPOINT_ROUTE_FULL goes with W_WAYPOINT_ROUTE_FULL. S_RAY_OK has no
        /// text. The pairing exists only in the names, so any code-to-text mapping must be updated
        /// by hand with both lists.
        /// </summary>
        public const string ERD_E_RAY_FAIL                                  = "Fail";
        public const string ERD_S_RAY_NOTIMPL                               = "Not Implemented";
        public const string ERD_E_RAY_INVALIDARG                            = "Invalid Argument";
        public const string ERD_E_RAY_POINTER                               = "Pointer Error";
        public const string ERD_E_RAY_NOINTERFACE                           = "No Interface";
        public const string ERD_E_RAY_OUTOFMEMORY                           = "Out of Memory";
        public const string ERD_E_RAY_NOTIMPL                               = "Not Implemented";

        public const string ERD_W_WAYPOINT_ITEM_LOCKRD                      = "Item cannot be checked out because it is already locked";
        public const string ERD_W_WAYPOINT_ITEM_NOT_LOCKED                  = "Item cannot be checked in because it is not locked";
        public const string ERD_W_WAYPOINT_ITEM_NOT_FOUND                   = "Item cannot be found";       // Item in change operation cannot be found in db
        public const string ERD_W_WAYPOINT_ITEM_ALREADY_IN_LIST             = "Item cannot be added because one with the same GUID is already in the list";
        public const string ERD_W_WAYPOINT_ITEM_NOT_VALID                   = "Item cannot be added or changed because it contains invalid data";
        public const string ERD_W_WAYPOINT_WAYPOINT_USED                    = "Waypoint cannot be deleted because it is used by a route or group";
        public const string ERD_W_WAYPOINT_LIST_LOCKED                      = "Cannot check out an item because the list is locked";
        public const string ERD_W_WAYPOINT_LIST_ALREADY_LOCKED              = "Cannot lock the list because it is already locked";
        public const string ERD_W_WAYPOINT_LIST_NOT_LOCKED                  = "Cannot get an item by index because the list is not locked";

        public const string ERD_E_WAYPOINT_REMOTE_TIMEOUT                   = "Timeout has occured when communicating with a remote waypoint database";
        public const string ERD_E_WAYPOINT_INVALID_MESSAGE                  = "Invalid message was received when communicating with a remote waypoint database";
        public const string ERD_E_WAYPOINT_INDEX_OUT_OF_RANGE               = "Index is out of range";
        public const string ERD_W_WAYPOINT_END_OF_ROUTE                     = "End of route reached";
        public const string ERD_W_WAYPOINT_ITEM_LOCKED_BY_ANOTHER_USER      = "Item is locked by another user";
        public const string ERD_W_WAYPOINT_NOT_IN_GROUP                     = "Waypoint is not in a group";
        public const string ERD_E_WAYPOINT_UNKNOWN_SORT_TYPE                = "Sort type is unknown";
        public const string ERD_W_WAYPOINT_ROUTE_TOO_SHORT                  = "Not enough waypoints in the route to get start, end or length";
        public const string ERD_W_WAYPOINT_NAME_NOT_UNIQUE                  = "Name is not unique";
        public const string ERD_W_WAYPOINT_ROUTE_FULL                       = "Can't add any more waypoints to the route as it is full";

        public const string ERD_W_WAYPOINT_ALREADY_IN_A_GROUP               = "Waypoint is already in a group so it can't be added to another";
        public const string ERD_W_WAYPOINT_ALREADY_IN_ROUTE                 = "Waypoint is already at that position in a route";
        public const string ERD_E_WAYPOINT_UNKNOWN_INTERFACE                = "Unknown interface for archive or transfer";

        public const string ERD_W_WAYPOINT_STORAGE_FULL                     = "Waypoint storage is full";
        public const string ERD_S_WAYPOINT_DUPLICATE_REMOVED                = "Duplicate waypoints removed from route";
        public const string ERD_E_WAYPOINT_STOPPED_SAVING_WAYPOINTS         = "Stopped Saving Waypoints";
        public const string ERD_E_WAYPOINT_STOPPED_RECEIVING_WAYPOINTS      = "Stopped Receiving Waypoints";
        public const string ERD_E_WAYPOINT_LOAD_CALLBACK_NO_MATCH           = "Waypoint Load Callback Does Not Match";

        /// <summary>
        /// SORT_TYPE_MAX is 8, which equals the count of the sort types 0 to 7 above. A check such
        /// as sortType &lt; SORT_TYPE_MAX therefore admits exactly those eight values.
        /// </summary>
        public const UInt32 SORT_TYPE_ALPHA            = 0x00;   // SORT_TYPE_ALPHA = SORT_TYPE_START, sort names alphabetic
        public const UInt32 SORT_TYPE_RANGE            = 0x01;   // Sort by range, uses the x LONG pos of the waypoint
        public const UInt32 SORT_TYPE_SYMBOL           = 0x02;   // Sort by symbol
        public const UInt32 SORT_TYPE_GROUP            = 0x03;   // Sort by groups
        public const UInt32 SORT_TYPE_DATE             = 0x04;   // Sort by date
        public const UInt32 SORT_TYPE_COMMENT          = 0x05;   // Sort by comment
        public const UInt32 SORT_TYPE_DEPTH            = 0x06;   // Sort by depth
        public const UInt32 SORT_TYPE_RANGE_FROM_OTHER = 0x07;   // Sort by range from the m_uFromLat and m_uFromLon in the m_SortParameters;
        public const UInt32 SORT_TYPE_MAX              = 0x08;   // SORT_TYPE_MAX

        /// <summary>
        /// The range markers 0, 1 and 2 overlap the sort type numbers, so a value's meaning comes
        /// from the field it is read from, not from the number itself.
        /// </summary>
        public const UInt32 WAYPOINT_SORT_RANGE_START  = 0;
        public const UInt32 WAYPOINT_SORT_RANGE_CUSTOM = 1;
        public const UInt32 WAYPOINT_SORT_RANGE_END    = 2;

        /// <summary>
        /// Declared as ulong, unlike the UInt32 sort values around it, although the hex value fits
        /// in 32 bits.
        /// </summary>
        public const ulong SORT_RAYGUID = 0x499602d2;	// 1234567890,no new meaning

        /// <summary>
        /// The FLOB type numbers are not contiguous: 1 to 3 cover the item kinds, then 25 is
        /// GUID_LIST and 26 is sort parameters.
        /// </summary>
        public const UInt32 FLOB_TYPE_WAYPOINT         = 1;
        public const UInt32 FLOB_TYPE_ROUTE            = 2;
        public const UInt32 FLOB_TYPE_GROUP            = 3;
        public const UInt32 FLOB_TYPE_SORT_PARAMETERS  = 26;
        public const UInt32 GUID_LIST                  = 25;

        /// <summary>
        /// The event codes 0 to 3 and the change states 0 to 4 reuse the same small numbers as each
        /// other and as the FLOB types, so a received value has meaning only once its message kind
        /// is known.
        /// </summary>
        public const UInt32 WAYPOINT_EVENT_MULTIPLE_CHECK_IN_STARTING     = 0;
        public const UInt32 WAYPOINT_EVENT_MULTIPLE_CHECK_IN_COMPLETE     = 1;
        public const UInt32 WAYPOINT_EVENT_NEW_SERVICE                    = 2;
        public const UInt32 WAYPOINT_EVENT_SERVICE_DELETED                = 3;

        public const UInt32 CHANGE_STATE_NEW                              = 0;
        public const UInt32 CHANGE_STATE_DELETED                          = 1;
        public const UInt32 CHANGE_STATE_CHANGED                          = 2;
        public const UInt32 CHANGE_STATE_UNLOCKED                         = 3;
        public const UInt32 CHANGE_STATE_NEW_ROUTE                        = 4;

        /// <summary>
        /// Members run from 0 to 5 in declaration order. All three helpers below switch on them, so
        /// adding or reordering members changes the byte that RayColorValue returns for a colour
        /// and requires every switch to be updated.
        /// </summary>
        public  enum RayRouteColor
        {
            rrcRed = 0,
            rrcYellow,
            rrcGreen,
            rrcBlue,
            rrcMagenta,
            rrcBlack,
        }

        /// <summary>
        /// The string is matched exactly and case-sensitively against six lowercase eight-digit
        /// ARGB forms, and the enum value is returned as a byte; for example, "ff0000ff" gives 3,
        /// blue. Any other input, such as "FF0000FF", a leading '#', a six-digit form or null (a
        /// string switch on null matches no case), falls through to 0, red. The result alone
        /// therefore cannot distinguish bad input from real red.
        /// </summary>
        public static byte RayColorValue(string argb) {
            switch (argb) {
                case "ffff0000":       return (byte)RayRouteColor.rrcRed;
                case "ffffff00":       return (byte)RayRouteColor.rrcYellow;
                case "ff00ff00":       return (byte)RayRouteColor.rrcGreen;
                case "ff0000ff":       return (byte)RayRouteColor.rrcBlue;
                case "ffff00ff":       return (byte)RayRouteColor.rrcMagenta;
                case "ff000000":       return (byte)RayRouteColor.rrcBlack;
            };

            return (byte)RayRouteColor.rrcRed; ;
        }

        /// <summary>
        /// This is the inverse of RayColorValue for the six defined members:
        /// RayColorArgb((RayRouteColor)RayColorValue(s)) returns s for each listed string. A value
        /// outside 0 to 5, such as (RayRouteColor)9, matches no case and keeps the initial red
        /// string.
        /// </summary>
        public static string RayColorArgb(RayRouteColor color) {
            string name = "ffff0000";
            switch (color)
            {
                case RayRouteColor.rrcRed:      name = "ffff0000";    break;
                case RayRouteColor.rrcYellow:   name = "ffffff00";    break;
                case RayRouteColor.rrcGreen:    name = "ff00ff00";    break;
                case RayRouteColor.rrcBlue:     name = "ff0000ff";    break;
                case RayRouteColor.rrcMagenta:  name = "ffff00ff";    break;
                case RayRouteColor.rrcBlack:    name = "ff000000";    break;
            }

            return name;
        }

        /// <summary>
        /// Uses the same fallback as RayColorArgb, so undefined enum values give "red".
        /// RayColorValue does not accept these English names; it takes only the ARGB strings.
        /// </summary>
        public static string RayColorName(RayRouteColor color) {
            string name = "red";
            switch (color)
            {
                case RayRouteColor.rrcRed:      name = "red";         break;
                case RayRouteColor.rrcYellow:   name = "yellow";      break;
                case RayRouteColor.rrcGreen:    name = "green";       break;
                case RayRouteColor.rrcBlue:     name = "blue";        break;
                case RayRouteColor.rrcMagenta:  name = "magenta";     break;
                case RayRouteColor.rrcBlack:    name = "black";       break;
            }

            return name;
        }

        /// <summary>
        /// Values are explicit at a few members and implicit after them, giving E80 0, E120 1,
        /// GPM400 5, then 14 to 19, 21 to 22 and 25 to 35. The numbers 2 to 4, 6 to 13, 20, 23 and
        /// 24 are unused. Casting an unused number to this enum still succeeds without error, and
        /// Enum.IsDefined returns false for it.
        /// </summary>
        public enum RayUnitType
        {
            E80 = 0,							// preserved for backwards compatablility
            E120,								// preserved for backwards compatablility
            GPM400 = 5,							// Widetalk

            // OLD UNITS (USB DONGLE ONLY)
            C90W = 14,
            C120W,							
            C140W,								
            E90W,							
            E120W,							
            E140W,							
            /// <summary>
            /// Restarts at 21, so a67 is 22.
            /// </summary>
            a65 = 21,						
            a67,							

            // GALILEO
            c95 = 25,							
            c97,
            c125,
            c127,

            // MOZART
            e7,
            e7D,
            e95,
            e97,
            e125,
            e127,
            e165,
        }

        /// <summary>
        /// This is the only mutable member, a public static field set by parsing a fixed link-local
        /// address when the type initializes. Any code can reassign it, and every later reader then
        /// sees the new value. If IPAddress.Parse throws here, the error surfaces as a
        /// TypeInitializationException.
        /// </summary>
        public static IPAddress mIpAddress = IPAddress.Parse("169.254.157.32");
    }
}
