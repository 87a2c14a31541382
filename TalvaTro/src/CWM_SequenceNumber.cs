using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TalvaTro
{
    /// <summary>
    /// Class representig a CWM packet containing a message ID and a sequence number
    /// </summary>
    public class CWM_SequenceNumber : CWM_NoProperty
    {
        /// <summary>
        /// Sequence number
        /// </summary>
        private UInt32 m_sequenceNumber;

        /// <summary>
        /// Gets or sets the sequence number.
        /// </summary>
        /// <value>
        /// The sequence number.
        /// </value>
        public UInt32 SequenceNumber
        {
            get
            {
                return m_sequenceNumber;
            }
            set
            {
                m_sequenceNumber = value;
            }
        }

        /// <summary>
        /// CWM_SequenceNumber object constructor. Initializes the sequence number to zero
        /// </summary>
        /// <param name="messageID">Message ID</param>
        public CWM_SequenceNumber(UInt32 messageID)
            : base(messageID)
        {
            // Stays zero until set through SequenceNumber.
            m_sequenceNumber = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CWM_SequenceNumber"/> class.
        /// </summary>
        /// <param name="messageID">The message ID.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="length">The length.</param>
        public CWM_SequenceNumber(UInt32 messageID, byte[] buffer, Int16 length)
            : base(messageID, buffer, length)
        {
            // The sequence number is read at offset 4, after the 4 bytes the base parses.
            m_sequenceNumber = BitConverter.ToUInt32(buffer, 4);
        }

        /// <summary>
        /// Returns the buffer representing this object
        /// </summary>
        /// <returns>Raw data representing the object</returns>
        public new byte[] Buffer()
        {
            // Buffer and Size are declared new, so a call through a CWM_NoProperty reference runs
            // the base version without the sequence number.
            MemoryStream stream = new MemoryStream();
            byte[] tempBase = base.Buffer();
            stream.Write(tempBase, 0, tempBase.Length);

            // Appended after the base bytes, matching the offset the parsing constructor reads.
            stream.Write(BitConverter.GetBytes(m_sequenceNumber), 0, 4);

            return stream.ToArray();
        }

        /// <summary>
        /// Returns the buffer size of this object
        /// </summary>
        /// <returns>Size of the buffer</returns>
        public new int Size()
        {
            // Adds the 4 bytes of the UInt32 sequence number to the base size.
            return (base.Size() + Marshal.SizeOf(m_sequenceNumber));
        }
    }
}
