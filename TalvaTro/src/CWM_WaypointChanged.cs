using System;
using System.Runtime.InteropServices;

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

        internal static string Ⴄ(ref ulong value, string format, int key1, int key2)
        {
            return value.ToString(format);
        }

        internal static void Ⴈ(IntPtr source, byte[] destination, int startIndex, int length, int key1, int key2)
        {
            Marshal.Copy(source, destination, startIndex, length);
        }
    }
}
