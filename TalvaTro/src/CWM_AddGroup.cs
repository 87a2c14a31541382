using System;
using System.ComponentModel;

namespace TalvaTro
{
	public class CWM_AddGroup : CWM_GUIDAndSequenceNumber
	{
		public CWM_AddGroup() : base(983431u)
		{
		}
		public CWM_AddGroup(byte[] buffer, short length) : base(983431u, buffer, length)
		{
		}
		internal static string GetExceptionMessage(Exception exception)
		{
			return exception.Message;
		}
		internal static object GetUserState(ProgressChangedEventArgs args)
		{
			return args.UserState;
		}
	}
}
