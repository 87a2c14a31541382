using System;

namespace TalvaTro
{
	public class CWM_TouchGroup : CWM_GUID
	{
		public CWM_TouchGroup() : base(RayConst.TOUCH_GROUP)
		{
		}
		public CWM_TouchGroup(byte[] buffer, short length) : base(RayConst.TOUCH_GROUP, buffer, length)
		{
		}
		internal static Delegate CombineDelegates(Delegate source, Delegate value)
		{
			return Delegate.Combine(source, value);
		}
		internal static Delegate RemoveDelegate(Delegate source, Delegate value)
		{
			return Delegate.Remove(source, value);
		}
		internal static double Sine(double angle)
		{
			return Math.Sin(angle);
		}
	}
}
