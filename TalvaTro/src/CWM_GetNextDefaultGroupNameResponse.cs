/*
 * Name-carrying message for RayConst.GET_NEXT_DEFAULT_GROUP_NAME_RESPONSE, with
 * GROUP_NAME_MAX_NUM_CHARS as its capacity when built empty rather than parsed.
 */
namespace TalvaTro
{
	public class CWM_GetNextDefaultGroupNameResponse : CWM_Name
	{
		public CWM_GetNextDefaultGroupNameResponse() : base(RayConst.GET_NEXT_DEFAULT_GROUP_NAME_RESPONSE, RayConst.GROUP_NAME_MAX_NUM_CHARS)
		{
		}
		public CWM_GetNextDefaultGroupNameResponse(byte[] buffer, short length) : base(RayConst.GET_NEXT_DEFAULT_GROUP_NAME_RESPONSE, buffer, length)
		{
		}
	}
}
