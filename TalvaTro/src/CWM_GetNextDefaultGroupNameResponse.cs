using System;

namespace TalvaTro
{
	public class CWM_GetNextDefaultGroupNameResponse : CWM_Name
	{
		public CWM_GetNextDefaultGroupNameResponse() : base(983177u, 16u)
		{
		}
		public CWM_GetNextDefaultGroupNameResponse(byte[] buffer, short length) : base(983177u, buffer, length)
		{
		}
		internal static double SquareRoot(double value)
		{
			return Math.Sqrt(value);
		}
	}
}
