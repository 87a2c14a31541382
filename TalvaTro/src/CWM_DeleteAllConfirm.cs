/*
 * Ties the DELETE_ALL_CONFIRM message ID to the CWM_Confirm layout, either built empty or parsed
 * from bytes.
 */
namespace TalvaTro
{
    public class CWM_DeleteAllConfirm : CWM_Confirm
    {
        public CWM_DeleteAllConfirm()
            : base(RayConst.DELETE_ALL_CONFIRM)
        {
        }

        public CWM_DeleteAllConfirm(byte[] buffer, short length)
            : base(RayConst.DELETE_ALL_CONFIRM, buffer, length)
        {
        }
    }
}
