using System;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Windows.Threading;

namespace TalvaTro
{
    /// <summary>
    /// CWM_GetRouteByGUID is sent from the TZ Touch to the ClientWaypointManager when an existing route is to be checked out and edited
    /// The payload should contain GUID and sequence number.
    /// </summary>
    public class CWM_GetRouteByGUID : CWM_GUIDAndSequenceNumber
    {
        public CWM_GetRouteByGUID() : base(
               RayConst.GET_ROUTE_BY_GUID)
        {
        }
        public CWM_GetRouteByGUID(byte[] buffer, Int16 length)
            : base(RayConst.GET_ROUTE_BY_GUID, buffer, length)
        {}
    }
    /// <summary>
    /// CWM_CheckOutRouteByGUID is sent from the the TZ Touch to the ClientWaypointManager when an existing route is to be checked out and edited
    /// The payload should contain the userID, the sequence number, and the GUID
    /// </summary>
    public class CWM_CheckOutRouteByGUID : CWM_GUIDSequenceNumberAndUserID
    {
        public CWM_CheckOutRouteByGUID() : base(
              RayConst.CHECK_OUT_ROUTE_BY_GUID)
        {
        }

        public CWM_CheckOutRouteByGUID(byte[] buffer, Int16 length) : base(RayConst.CHECK_OUT_ROUTE_BY_GUID, buffer, length)
        {
        }

    }

    /// <summary>
    /// CWM_UnlockRouteByGUID is sent from the TZ Touch to the ClientWaypointManager to unlock a route upon abandoning the changes made to it.
    /// The payload should contain sequence number and guid
    /// </summary>

    public class CWM_UnlockRouteByGUID : CWM_GUID
    {
        public CWM_UnlockRouteByGUID() : base(
              RayConst.UNLOCK_ROUTE_BY_GUID)
        {
        }
        public CWM_UnlockRouteByGUID(byte[] buffer, Int16 length) : base(RayConst.UNLOCK_ROUTE_BY_GUID,
            buffer, length)
        {
        }
    }
    /// <summary>
    /// CWM_CheckInRouteByGUID is sent from the the TZ Touch to the ClientWaypointManager to save the changes of an existing route.
    /// The payload should contain the userID, the sequence number, and the GUID
    /// </summary>
    public class CWM_CheckInRouteByGUID : CWM_GUIDSequenceNumberAndUserID
    {
        public CWM_CheckInRouteByGUID() : base(
              RayConst.CHECK_IN_ROUTE_BY_GUID)
        {
        }
        public CWM_CheckInRouteByGUID(byte[] buffer, Int16 length) : base(RayConst.CHECK_IN_ROUTE_BY_GUID,
            buffer, length)
        {
        }
    }
    /// <summary>
    /// CWM_AddRoute is sent from the TZ Touch to the ClientWaypointManager to add a new route to the list of routes manages at PC side;
    /// the payload contains the sequence number and the GUID for the new route
    /// </summary>
    public class CWM_AddRoute : CWM_GUIDAndSequenceNumber
    {
        public CWM_AddRoute() : base(
              RayConst.ADD_ROUTE)
        {
        }
        public CWM_AddRoute(byte[] buffer, Int16 length) : base(RayConst.ADD_ROUTE,
            buffer, length)
        {
        }
    }

    /// <summary>
    /// CWM_DeleteRouteByGUID is sent from the TZ Touch to the ClientWaypointManager to delete an existing route; the pyload contains a GUID 
    /// of the route which should be deleted and a sequence number
    /// </summary>
    public class CWM_DeleteRouteByGUID : CWM_GUIDAndSequenceNumber
    {
        public CWM_DeleteRouteByGUID() : base(
              RayConst.DELETE_ROUTE_BY_GUID)
        {
        }

        public CWM_DeleteRouteByGUID(byte[] buffer, Int16 length) : base(RayConst.DELETE_ROUTE_BY_GUID,
            buffer, length)
        {
        }
    }
    /// <summary>
    /// CWM_GetSortedRouteListConfirm is sent from the ClientWaypointManager to the TZ Touch to confirm the reception of the CWM_GetSortedRouteList asking for a response.
    /// The payload contains the length of the route list, the status and the the number of routes in the list. 
    /// </summary>
    public class CWM_GetSortedRouteListConfirm : CWM_Confirm
    {
        public CWM_GetSortedRouteListConfirm() : base(
              RayConst.GET_SORTED_ROUTE_LIST_CONFIRM)
        {
        }
        public CWM_GetSortedRouteListConfirm(byte[] buffer, Int16 length) : base(RayConst.GET_SORTED_ROUTE_LIST_CONFIRM,
            buffer, length)
        {

        }
    }
    /// <summary>
    /// CWM_GetRouteByGUIDConfirm is sent from the ClientWaypointManager to the TZ Touch to confirm the reception of the CWM_GetRouteByGUID asking for a response.
    /// The payload contains the length of the route, the status and the guid of the route. 
    /// </summary>
    public class CWM_GetRouteByGUIDConfirm : CWM_Confirm
    {
        public CWM_GetRouteByGUIDConfirm() : base(
              RayConst.GET_ROUTE_BY_GUID_CONFIRM)
        {
        }

        public CWM_GetRouteByGUIDConfirm(byte[] buffer, Int16 length) : base(RayConst.GET_ROUTE_BY_GUID_CONFIRM,
            buffer, length)
        {

        }
    }
    /// <summary>
    /// CWM_CheckOutRouteConfirm is sent from the ClientWaypointManager to the TZ Touch to confirm the reception of the CWM_CheckOutRouteByGUID message asking for a response.
    /// The payload contains the length of the reply, the status and usedID. 
    /// </summary>
    public class CWM_CheckOutRouteConfirm : CWM_Confirm
    {
        public CWM_CheckOutRouteConfirm() : base(
              RayConst.CHECK_OUT_ROUTE_CONFIRM)
        {
        }
        public CWM_CheckOutRouteConfirm(byte[] buffer, Int16 length) : base(RayConst.CHECK_OUT_ROUTE_CONFIRM,
            buffer, length)
        {

        }
    }
    /// <summary>
    /// CWM_CheckInRouteConfirm is sent from the ClientWaypointManager to the TZ Touch to confirm the reception of the CWM_CheckInRouteByGUID message asking for a response.
    /// The payload contains the length of the reply, the status and usedID and GUID. 
    /// </summary>
    public class CWM_CheckInRouteConfirm : CWM_Confirm
    {
        public CWM_CheckInRouteConfirm() : base(
              RayConst.CHECK_IN_ROUTE_CONFIRM)
        {
        }

        public CWM_CheckInRouteConfirm(byte[] buffer, Int16 length) : base(RayConst.CHECK_IN_ROUTE_CONFIRM,
            buffer, length)
        {

        }
    }
    /// <summary>
    /// CWM_AddRouteConfirm is sent from the ClientWaypointManager to the TZ Touch to confirm the reception of the CWM_AddRoute message asking for a response.
    /// The payload contains the length of the reply, the status and newly assinged GUID in HEX. 
    /// </summary>
    public class CWM_AddRouteConfirm : CWM_Confirm
    {
        public CWM_AddRouteConfirm() : base(
              RayConst.ADD_ROUTE_CONFIRM)
        {
        }
        public CWM_AddRouteConfirm(byte[] buffer, Int16 length) : base(RayConst.ADD_ROUTE_CONFIRM,
            buffer, length)
        {

        }
    }
    /// <summary>
    /// CWM_DeleteRouteConfirm is sent from the ClientWaypointManager to the TZ Touch to confirm the reception of the CWM_DeleteRouteByGUID message asking for a response.
    /// The payload contains the length of the reply, the status and GUID of the route which is deleted in HEX. 
    /// </summary>
    public class CWM_DeleteRouteConfirm : CWM_Confirm
    {
     
        public CWM_DeleteRouteConfirm() : base(
              RayConst.DELETE_ROUTE_CONFIRM)
        {
        }
        public CWM_DeleteRouteConfirm(byte[] buffer, Int16 length) : base(RayConst.DELETE_ROUTE_CONFIRM,
            buffer, length)
        {

        }
    }
    /// <summary>
    /// CWM_RouteChanged is sent from the ClientWaypointManager to the TZ Touch to indicate the change of a route identified by GUID
    /// </summary>
    public class CWM_RouteChanged : CWM_ItemChanged
    {
        public CWM_RouteChanged() : base(
              RayConst.ROUTE_CHANGED)
        {
        }
        public CWM_RouteChanged(byte[] buffer, Int16 length) : base(RayConst.ROUTE_CHANGED,
            buffer, length)
        {
        }
    }
    /// <summary>
    /// CWM_TouchRoute is sent from the TZ Touch to the ClientPlanningManager to inidcate the change in
    /// content and/or  order of points in a route 
    /// </summary>
    public class CWM_TouchRoute : CWM_GUID
    {
        public CWM_TouchRoute() : base(
              RayConst.TOUCH_ROUTE)
        {
        }

        public CWM_TouchRoute(byte[] buffer, Int16 length) : base(RayConst.TOUCH_ROUTE,
            buffer, length)
        {

        }
    }
    /// <summary>
    /// CWM_FindRouteByName is sent from the TZ Touch to the ClientWaypointManager to find an existing route; the payload contains a 
    /// the name of the route being searched and a sequence number
    /// </summary>
    public class CWM_FindRouteByName : CWM_Name
    {
        public CWM_FindRouteByName() : base(RayConst.FIND_ROUTE_BY_NAME, RayConst.ROUTE_NAME_MAX_NUM_CHARS)
        {
        }
        public CWM_FindRouteByName(byte[] buffer, Int16 length) :
            base(RayConst.FIND_ROUTE_BY_NAME, buffer, length)
        {
        }
    }
    /// <summary>
    /// CWM_FindRouteByNameConfirm is sent from the ClientWaypointManager to the TZ Touch to confirm the reception of the CWM_FindRouteByName message asking for a response.
    /// The payload contains the length of the reply, the status and available guids - if the route with the pre-defined name were found. 
    /// </summary>
    public class CWM_FindRouteByNameConfirm : CWM_FindByNameConfirm
    {
        public CWM_FindRouteByNameConfirm() : base(
              RayConst.FIND_ROUTE_BY_NAME_CONFIRM)
        {
        }
        public CWM_FindRouteByNameConfirm(byte[] buffer, Int16 length) : base(RayConst.FIND_ROUTE_BY_NAME_CONFIRM,
            buffer, length)
        {
        }
    }
    /// <summary>
    /// CWM_GetNextDefaultRouteName is sent from the TZ Touch to the ClientWaypointManager to get the next name, which is not used yet for an existing route
    /// The name is generated dynamically and it represents a string "RouteNumber" where number increases each time starting from some number(for instance, 1).
    /// The payload contains a sequence number
    /// </summary>
    public class CWM_GetNextDefaultRouteName : CWM_SequenceNumber
    {
        public CWM_GetNextDefaultRouteName() : base(
              RayConst.GET_NEXT_DEFAULT_ROUTE_NAME)
        {
        }
        public CWM_GetNextDefaultRouteName(byte[] buffer, Int16 length) : base(RayConst.GET_NEXT_DEFAULT_ROUTE_NAME,
            buffer, length)
        {
        }
    }
    /// <summary>
    /// CWM_GetNextDefaultRouteNameResponse is sent from the ClientPlanningManager to the TZ Touch to respond to the CWM_GetNextRouteDefaultRouteName request
    /// The payload contains the sequence number of the request and the default route name which has been generated 
    /// </summary>
    public class CWM_GetNextDefaultRouteNameResponse : CWM_Name
    {
        public CWM_GetNextDefaultRouteNameResponse()
            : base(RayConst.GET_NEXT_DEFAULT_ROUTE_NAME_RESPONSE, RayConst.ROUTE_NAME_MAX_NUM_CHARS)
        {
        }
        public CWM_GetNextDefaultRouteNameResponse(byte[] buffer, Int16 length) :
            base(RayConst.GET_NEXT_DEFAULT_ROUTE_NAME_RESPONSE, buffer, length)
        {
        }
    }
    /// <summary>
    /// CWM_GetTotalNumberOfRoutes is sent from the TZ Touch to the ClientWaypointManager to get the total number of routes.
    /// The payload contains a sequence number
    /// </summary>
    public class CWM_GetTotalNumberOfRoutes : CWM_SequenceNumber
    {
        public CWM_GetTotalNumberOfRoutes()
            : base(
              RayConst.GET_TOTAL_NUMBER_OF_ROUTES)
        {
        }
        public CWM_GetTotalNumberOfRoutes(byte[] buffer, Int16 length) : base(RayConst.GET_TOTAL_NUMBER_OF_ROUTES,
            buffer, length)
        {
        }
    }
    /// <summary>
    /// CWM_GetTotalNumberOfRoutesConfirm is sent from the ClientWaypointManager to the TZ Touch to confirm the reception of the CWM_GetGetTotalNumberOfRoutes message asking for a response.
    /// The payload contains the length of the reply, the status and total number of routes. 
    /// </summary>
    public class CWM_GetTotalNumberOfRoutesConfirm : CWM_GetNumberOfItemsConfirm
    {

        public CWM_GetTotalNumberOfRoutesConfirm()
            : base(
              RayConst.GET_TOTAL_NUMBER_OF_ROUTES_CONFIRM)
        {
        }
        public CWM_GetTotalNumberOfRoutesConfirm(byte[] buffer, Int16 length) : base(RayConst.GET_TOTAL_NUMBER_OF_ROUTES_CONFIRM,
            buffer, length)
        {
        }
    }
    /// <summary>
    /// CWM_RouteEvent is sent from the ClientWaypointManager to the TZ Touch to indicate the change of routes id database   
    /// </summary>
    public class CWM_RouteEvent : CWM_Event
    {
        public CWM_RouteEvent() : base(
              RayConst.ROUTE_EVENT)
        {
        }
        public CWM_RouteEvent(byte[] buffer, Int16 length) : base(RayConst.ROUTE_EVENT,
            buffer, length)
        {

        }
    }

    /// <summary>
    /// CWM_ReplaceRouteConfirm is sent from the ClientWaypointManager to the TZ Touch to confirm the replacement of a route.
    /// </summary>
    public class CWM_ReplaceRouteConfirm : CWM_Confirm
    {
        public CWM_ReplaceRouteConfirm() : base(
              RayConst.REPLACE_ROUTE_CONFIRM)
        {
        }
        public CWM_ReplaceRouteConfirm(byte[] buffer, Int16 length) : base(RayConst.REPLACE_ROUTE_CONFIRM,
            buffer, length)
        {
        }
    }
}
