namespace TalvaTro
{
    public class CWM_FindWaypointByName : CWM_Name
    {
        public CWM_FindWaypointByName()
            : base(983308u, 16u)
        {
        }

        public CWM_FindWaypointByName(byte[] buffer, short length)
            : base(983308u, buffer, length)
        {
        }
    }
}
