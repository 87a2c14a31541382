using System.Net.NetworkInformation;

namespace TalvaTro
{
	public class CWM_FindGroupByNameConfirm : CWM_FindByNameConfirm
	{
		public CWM_FindGroupByNameConfirm() : base(983176u)
		{
		}
		public CWM_FindGroupByNameConfirm(byte[] buffer, short length) : base(983176u, buffer, length)
		{
		}
		internal static UnicastIPAddressInformationCollection GetUnicastAddresses(IPInterfaceProperties properties)
		{
			return properties.UnicastAddresses;
		}
	}
}
