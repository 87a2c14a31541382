namespace TalvaTro
{
    public class CWM_WaypointChanged : CWM_ItemChanged
    {
        public CWM_WaypointChanged()
            : base(983047u)
        {
        }

        public CWM_WaypointChanged(byte[] buffer, short length)
            : base(983047u, buffer, length)
        {
        }
    }
}
