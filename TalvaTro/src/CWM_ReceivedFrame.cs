using System;

namespace TalvaTro
{
	public class CWM_ReceivedFrame : CWM_NoProperty
	{
		private ushort m_dataLength;
		private byte[] m_data;
		public CWM_ReceivedFrame(uint messageID, byte[] buffer, ushort length) : base(messageID)
		{
			m_dataLength = length;
			m_data = new byte[(int)m_dataLength];
			Array.Copy(buffer, 0, m_data, 0, (int)m_dataLength);
		}
		public uint MessageId
		{
			get
			{
				uint result = m_id;
				return result;
			}
		}
		public byte[] GetData()
		{
			byte[] result = m_data;
			return result;
		}
		public ushort GetDataLength()
		{
			ushort result = m_dataLength;
			return result;
		}

		internal static double Tangent(double angle)
		{
			return Math.Tan(angle);
		}
		internal static double Logarithm(double value)
		{
			return Math.Log(value);
		}
	}
}
