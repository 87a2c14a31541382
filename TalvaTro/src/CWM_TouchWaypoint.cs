namespace TalvaTro
{
    public class CWM_TouchWaypoint : CWM_GUID
    {
        public CWM_TouchWaypoint()
            : base(983307u)
        {
        }

        public CWM_TouchWaypoint(byte[] buffer, short length)
            : base(983307u, buffer, length)
        {
        }
    }
}
