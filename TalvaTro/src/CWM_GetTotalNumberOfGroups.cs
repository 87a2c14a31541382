using System.Threading;

namespace TalvaTro
{
	public class CWM_GetTotalNumberOfGroups : CWM_SequenceNumber
	{
		public CWM_GetTotalNumberOfGroups() : base(983438u)
		{
		}
		public CWM_GetTotalNumberOfGroups(byte[] buffer, short length) : base(983438u, buffer, length)
		{
		}
		internal static void Sleep(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}
	}
}
