using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace TalvaTro
{
    /// <summary>
    /// Class representing a CW_FindByNameConfirm packet that contains also
    /// the GUID of the group searched.
    /// </summary>
    public class CWM_FindByNameConfirm : CWM_Confirm
    {
        /// <summary>
        /// GUID
        /// </summary>
        private UInt64 m_guid;

        /// <summary>
        /// Gets or sets the GUID.
        /// </summary>
        /// <value>
        /// The GUID.
        /// </value>
        public UInt64 GUID
        {
            get
            {
                return m_guid;
            }
            set
            {
                m_guid = value;
            }
        }

        /// <summary>
        /// CWM_FindByNameConfirm object constructor. Initializes the GUID to zero
        /// </summary>
        /// <param name="messageID">Message ID</param>
        public CWM_FindByNameConfirm(UInt32 messageID)
            : base(messageID)
        {
            m_guid = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CWM_FindByNameConfirm"/> class.
        /// </summary>
        /// <param name="messageID">The message ID.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="length">The length.</param>
        public CWM_FindByNameConfirm(UInt32 messageID,  byte[] buffer, Int16 length)
            : base(messageID, buffer, length)
        {
            // The GUID follows the error code at bytes 8-11, so it occupies bytes 12-19. The
            // buffer needs at least 20 bytes.
            m_guid = BitConverter.ToUInt64(buffer, 12);
        }

        /// <summary>
        /// Returns the buffer representing this object
        /// </summary>
        /// <returns>Raw data representing the object</returns>
        public new byte[] Buffer()
        {
            // Hidden, not overridden: through a CWM_Confirm reference, Buffer returns no GUID.
            MemoryStream stream = new MemoryStream();
            byte[] tempBase = base.Buffer();
            stream.Write(tempBase, 0, tempBase.Length);
            // Order must mirror the parse constructor: base fields, error code, then the 8-byte
            // GUID.
            stream.Write(BitConverter.GetBytes(m_guid), 0, 8);

            return stream.ToArray();
        }

        /// <summary>
        /// Returns the buffer size of this object
        /// </summary>
        /// <returns>Size of the buffer</returns>
        public new int Size()
        {
            // The error code is already counted in base.Size(); this adds only the 8-byte GUID.
            return (base.Size() + Marshal.SizeOf(m_guid));
        }
    }
}
