namespace TalvaTro
{
    public class CWM_FindWaypointByNameConfirm : CWM_FindByNameConfirm
    {
        public CWM_FindWaypointByNameConfirm()
            : base(983048u)
        {
        }

        public CWM_FindWaypointByNameConfirm(byte[] buffer, short length)
            : base(983048u, buffer, length)
        {
        }
    }
}
