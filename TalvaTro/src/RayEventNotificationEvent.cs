namespace TalvaTro
{
    /// <summary>
    /// Notifies the client software of events that have occurred in the database.
    /// </summary>
    /// <param name="eventStr">Event structure.</param>
    /// <include file='..\..\docs\NET_API.xml' path='//Function[@name="start_event_listener"]/Examples/RefrexExample[@name="CFacade_start_event_listener"]/*'/>
    public delegate void RayEventNotificationEvent(
        CEventStruct eventStr
    );
}
