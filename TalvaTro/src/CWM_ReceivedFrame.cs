/*
 * Holds a received frame: an arbitrary message ID plus its own copy of the first length bytes of
 * the source buffer.
 */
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
			// Array.Copy throws if buffer holds fewer than length bytes.
			Array.Copy(buffer, 0, m_data, 0, (int)m_dataLength);
		}
		public uint MessageId
		{
			get
			{
				return m_id;
			}
		}
		/// <summary>
		/// Returns the internal array itself, so callers share and can alter it.
		/// </summary>
		public byte[] GetData()
		{
			return m_data;
		}
		public ushort GetDataLength()
		{
			return m_dataLength;
		}
	}
}
