using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace TalvaTro
{
    /// <summary>
    /// Class representing a CWM naked confirmation eg without other data
    /// than message ID and sequence number
    /// </summary>
    public class CWM_Confirm : CWM_SequenceNumber
    {
        /// <summary>
        /// Error code
        /// </summary>
        private UInt32 m_errorCode;

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        public UInt32 ErrorCode
        {
            get
            {
                return m_errorCode;
            }
            set
            {
                m_errorCode = value;
            }
        }

        /// <summary>
        /// CWM_Confirm object constructor. Initializes the error code to its default value
        /// </summary>
        /// <param name="messageID">Message ID</param>
        public CWM_Confirm(UInt32 messageID)
            : base(messageID)
        {
            // New outgoing confirms report success until ErrorCode is set otherwise.
            m_errorCode = RayConst.S_RAY_OK;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CWM_Confirm"/> class.
        /// </summary>
        /// <param name="messageID">The message ID.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="length">The length.</param>
        public CWM_Confirm(UInt32 messageID, byte[] buffer, Int16 length)
            : base(messageID, buffer, length)
        {
            // The error code follows the base fields, which end at byte 8. The buffer needs at
            // least 12 bytes or BitConverter throws.
            m_errorCode = BitConverter.ToUInt32(buffer, 8);
        }

        /// <summary>
        /// Returns the buffer representing this object
        /// </summary>
        /// <returns>Raw data representing the object</returns>
        public new byte[] Buffer()
        {
            // This hides rather than overrides the base Buffer, so a call through a base-type
            // reference omits the error code.
            MemoryStream stream = new MemoryStream();
            byte[] tempBase = base.Buffer();
            stream.Write(tempBase, 0, tempBase.Length);

            stream.Write(BitConverter.GetBytes(m_errorCode), 0, 4);

            return stream.ToArray();
        }

        /// <summary>
        /// Returns the buffer size of this object
        /// </summary>
        /// <returns>Size of the buffer</returns>
        public new int Size()
        {
            // Base size plus 4 bytes for the error code; this must match what Buffer writes.
            return (base.Size() + Marshal.SizeOf(m_errorCode));
        }
    }
}
