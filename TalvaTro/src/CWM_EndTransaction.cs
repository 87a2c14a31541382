/*
 * Ties the END_TRANSACTION message ID to the CWM_GUIDAndSequenceNumber layout, built empty or
 * parsed from a byte buffer.
 */
namespace TalvaTro
{
    public class CWM_EndTransaction : CWM_GUIDAndSequenceNumber
    {
        public CWM_EndTransaction()
            : base(RayConst.END_TRANSACTION)
        {
        }

        public CWM_EndTransaction(byte[] buffer, short length)
            : base(RayConst.END_TRANSACTION, buffer, length)
        {
        }
    }
}
