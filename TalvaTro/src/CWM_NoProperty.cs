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
    /// Class representing a CWM packet that contais
    /// only the message ID
    /// </summary>
    public class CWM_NoProperty
    {
        /// <summary>
        /// Message ID
        /// </summary>
        protected UInt32 m_id;

        /// <summary>
        /// Valid
        /// </summary>
        protected bool m_valid;

        /// <summary>
        /// CWM_NoProperty object constructor. Does not initialize any member variable
        /// </summary>
        public CWM_NoProperty() { }

        /// <summary>
        /// CWM_NoProperty object constructor. Initializes the member variables
        /// </summary>
        /// <param name="messageID">Message ID</param>
        public CWM_NoProperty(UInt32 messageID)
        {
            m_id = messageID;
            // Outgoing messages are valid by construction; only parsed ones are checked.
            m_valid = true;
        }

        /// <summary>
        /// CWM_NoProperty object constructor. Converts the byte array buffer in its representation
        /// </summary>
        /// <param name="messageID">Message ID</param>
        /// <param name="buffer">Buffer containing the CWM_NoProperty raw representation</param>
        /// <param name="length">Length of the raw data</param>
        public CWM_NoProperty(UInt32 messageID, byte[] buffer, Int16 length)
        {
            m_id = messageID;
            // If buffer is null or shorter than length, m_valid keeps its default of false.
            if (buffer != null && length <= buffer.Length)
            {
                // Valid only when the first 4 bytes, read in host byte order, equal the expected
                // message ID. Fewer than 4 bytes throws.
                m_valid = Validate(BitConverter.ToUInt32(buffer, 0));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            get
            {
                return m_valid;
            }
        }

        /// <summary>
        /// Returns the buffer representing this object
        /// </summary>
        /// <returns>Buffer representation</returns>
        public byte[] Buffer()
        {
            using (MemoryStream stream = new MemoryStream())
            {

                // Only the message ID; derived classes append their fields after these 4 bytes.
                stream.Write(BitConverter.GetBytes(m_id), 0, 4);

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Validates the specified message ID.
        /// </summary>
        /// <param name="id">Message ID</param>
        /// <returns>True if validated</returns>
        public bool Validate(UInt32 id)
        {
            // Compares against the ID this instance was constructed for, not a fixed constant.
            return (id == m_id); 
        }

        /// <summary>
        /// Returns the size of the buffer representation
        /// </summary>
        /// <returns>Size of the buffer representation</returns>
        public int Size()
        {
            // Always 4, the size of the UInt32 ID.
            return (Marshal.SizeOf(m_id));
        }

    }
}
