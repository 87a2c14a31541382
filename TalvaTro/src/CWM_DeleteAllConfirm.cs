namespace TalvaTro
{
    public class CWM_DeleteAllConfirm : CWM_Confirm
    {
        public CWM_DeleteAllConfirm()
            : base(983217u)
        {
        }

        public CWM_DeleteAllConfirm(byte[] buffer, short length)
            : base(983217u, buffer, length)
        {
        }
    }
}
