/*
 * Send-data message that holds a byte payload after the sequence-number header, either filled
 * incrementally through AddData up to a capacity fixed at construction, or parsed from a received
 * buffer. Buffer() serializes the base header, a 4-byte count of the bytes held, then those bytes.
 * Clear resets the count so the same object can be refilled.
 */
using System.Runtime.InteropServices;
using System;
using System.IO;

namespace TalvaTro
{
	public class CWM_SendData : CWM_SequenceNumber
	{
		/// <summary>
		/// Declared length; exposed via DataLength but not used by Buffer, AddData or Size.
		/// </summary>
		private uint m_dataLength;
		private uint m_maxDataLength;
		private uint m_currentDataLength;
		private byte[] m_data;

		public CWM_SendData(uint dataLength) : base(RayConst.SEND_DATA)
		{
			m_dataLength = 0u;
			m_currentDataLength = 0u;
			m_maxDataLength = dataLength;
			m_data = new byte[(int)dataLength];
		}
		public CWM_SendData(byte[] buffer, short length) : base(RayConst.SEND_DATA, buffer, length)
		{
			// Declared payload length sits at offset 8; the payload itself starts at offset 12.
			m_dataLength = BitConverter.ToUInt32(buffer, 8);
			m_maxDataLength = m_dataLength;
			// Takes only bytes actually present, e.g. length 20, declared 10: available 8, so 8
			// bytes copied and capacity stays 10.
			long available = Math.Max(0L, Math.Min((long)length - 12L, (long)buffer.Length - 12L));
			m_currentDataLength = (uint)Math.Min(available, (long)((ulong)m_dataLength));
			m_data = new byte[(int)m_currentDataLength];
			Array.Copy(buffer, 12L, m_data, 0L, (long)((ulong)m_currentDataLength));
		}
		public uint DataLength
		{
			get
			{
				return m_dataLength;
			}
			set
			{
				m_dataLength = value;
			}
		}
		public byte[] Buffer()
		{
			MemoryStream memoryStream = new MemoryStream();
			byte[] buffer = base.Buffer();
			memoryStream.Write(buffer, 0, buffer.Length);
			// Writes the count of bytes held, not DataLength, in machine byte order.
			memoryStream.Write(BitConverter.GetBytes(m_currentDataLength), 0, 4);
			memoryStream.Write(m_data, 0, (int)m_currentDataLength);
			return memoryStream.ToArray();
		}

		public byte[] GetData()
		{
			return m_data;
		}
		public uint GetDataLength()
		{
			return m_currentDataLength;
		}
		public bool AddData(byte[] data, uint dataLength)
		{
			bool noRoom;
			if (m_data == null)
			{
				noRoom = true;
			}
			else
			{
				noRoom = !IsThereSpaceForMoreData(dataLength);
			}
			if (noRoom)
			{
				return false;
			}
			// After parsing, the array holds only the received bytes while capacity is the
			// declared length, so it may need growing: held 8, array 8, adding 2 resizes to 10.
			if ((ulong)m_currentDataLength + dataLength > (ulong)m_data.Length)
			{
				Array.Resize(ref m_data, (int)(m_currentDataLength + dataLength));
			}
			Array.Copy(data, 0, m_data, (int)m_currentDataLength, (int)dataLength);
			m_currentDataLength += dataLength;
			return true;
		}
		public bool IsThereSpaceForMoreData(uint dataLength)
		{
			return m_currentDataLength + dataLength <= m_maxDataLength;
		}
		public void Clear()
		{
			m_currentDataLength = 0u;
		}
		/// <summary>
		/// Counts the base size plus the 4-byte count field only, not the payload bytes.
		/// </summary>
		public int Size()
		{
			return base.Size() + Marshal.SizeOf(m_currentDataLength);
		}
	}
}
