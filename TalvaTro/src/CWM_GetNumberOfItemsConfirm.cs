using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace TalvaTro
{
    /// <summary>
    /// Class representing a CWM_GetNumberOfItemsConfirm object
    /// </summary>
    public class CWM_GetNumberOfItemsConfirm : CWM_SequenceNumber
    {
        /// <summary>
        /// Number of items
        /// </summary>
        private UInt32 m_numberOfItems;

        /// <summary>
        /// Gets or sets the number of items.
        /// </summary>
        /// <value>
        /// The number of items.
        /// </value>
        public UInt32 NumberOfItems
        {
            get
            {
                return m_numberOfItems;
            }
            set
            {
                m_numberOfItems = value;
            }
        }

        /// <summary>
        /// CWM_GetNumberOfItemsConfirm object constructor. Initializes the number of items to zero
        /// </summary>
        /// <param name="messageID">Message ID</param>
        public CWM_GetNumberOfItemsConfirm(UInt32 messageID)
            : base(messageID)
        {
            m_numberOfItems = 0;
        }

        /// <summary>
        /// The count follows the base fields at bytes 8-11. Unlike CWM_Confirm there is no error
        /// code, so the buffer needs 12 bytes.
        /// </summary>
        public CWM_GetNumberOfItemsConfirm(UInt32 messageID, byte[] buffer, Int16 length)
            : base(messageID, buffer, length)
        {
            m_numberOfItems = BitConverter.ToUInt32(buffer, 8);
        }

        /// <summary>
        /// Returns the buffer representing this object
        /// </summary>
        /// <returns>Raw data representing the object</returns>
        public new byte[] Buffer()
        {
            // Hides the base Buffer; a base-type reference drops the count.
            MemoryStream stream = new MemoryStream();
            byte[] tempBase = base.Buffer();
            stream.Write(tempBase, 0, tempBase.Length);

            // Written right after the base bytes, at the same offset the parse constructor reads.
            stream.Write(BitConverter.GetBytes(m_numberOfItems), 0, 4);

            return stream.ToArray();
        }

        /// <summary>
        /// Returns the buffer size of this object
        /// </summary>
        /// <returns>Size of the buffer</returns>
        public new int Size()
        {
            // Base size plus 4 bytes for the count.
            return (base.Size() + Marshal.SizeOf(m_numberOfItems));
        }
    }
}
