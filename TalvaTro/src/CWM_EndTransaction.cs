namespace TalvaTro
{
    public class CWM_EndTransaction : CWM_GUIDAndSequenceNumber
    {
        public CWM_EndTransaction()
            : base(983554u)
        {
        }

        public CWM_EndTransaction(byte[] buffer, short length)
            : base(983554u, buffer, length)
        {
        }
    }
}
