namespace TalvaTro
{
    public class CWM_WaypointEvent : CWM_Event
    {
        public CWM_WaypointEvent()
            : base(983045u)
        {
        }

        public CWM_WaypointEvent(byte[] buffer, short length)
            : base(983045u, buffer, length)
        {
        }
    }
}
