/*
 * Message for RayConst.MULTIPLE_CHECK_IN_COMPLETE carrying no payload beyond what CWM_NoProperty
 * handles.
 */
namespace TalvaTro
{
	public class CWM_MultipleCheckInComplete : CWM_NoProperty
	{
		public CWM_MultipleCheckInComplete() : base(RayConst.MULTIPLE_CHECK_IN_COMPLETE)
		{
		}
		public CWM_MultipleCheckInComplete(byte[] buffer, short length) : base(RayConst.MULTIPLE_CHECK_IN_COMPLETE, buffer, length)
		{
		}
	}
}
