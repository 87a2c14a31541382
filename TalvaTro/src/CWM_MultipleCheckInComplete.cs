using System.Globalization;

namespace TalvaTro
{
	public class CWM_MultipleCheckInComplete : CWM_NoProperty
	{
		public CWM_MultipleCheckInComplete() : base(983474u)
		{
		}
		public CWM_MultipleCheckInComplete(byte[] buffer, short length) : base(983474u, buffer, length)
		{
		}
		internal static CultureInfo GetCurrentCulture()
		{
			return CultureInfo.CurrentCulture;
		}
	}
}
