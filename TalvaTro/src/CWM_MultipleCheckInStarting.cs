/*
 * Message for RayConst.MULTIPLE_CHECK_IN_STARTING carrying no payload beyond what CWM_NoProperty
 * handles.
 */
namespace TalvaTro
{
	public class CWM_MultipleCheckInStarting : CWM_NoProperty
	{
		public CWM_MultipleCheckInStarting() : base(RayConst.MULTIPLE_CHECK_IN_STARTING)
		{
		}
		public CWM_MultipleCheckInStarting(byte[] buffer, short length) : base(RayConst.MULTIPLE_CHECK_IN_STARTING, buffer, length)
		{
		}
	}
}
