using System;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;


namespace TalvaTro
{
	/// <summary>
	/// Fixed four-byte group header: the name length at byte 0, the comment length at byte 1 and
	/// the waypoint count as a two-byte value at byte 2. The buffer constructor and Buffer() use
	/// this same layout.
	/// </summary>
	public class CGroupStruct
	{
		protected byte m_nameLen;
		protected byte m_commentLen;
		protected ushort m_numberOfWaypoints;

		public CGroupStruct(byte nameLen, byte commentLen, ushort numberOfWaypoints)
		{
			m_nameLen = nameLen;
			m_commentLen = commentLen;
			m_numberOfWaypoints = numberOfWaypoints;
		}

		/// <summary>
		/// length is not consulted, so buffer must hold at least four bytes or BitConverter throws.
		/// The count is read in the machine's byte order, which is the order Buffer() writes.
		/// </summary>
		public CGroupStruct(byte[] buffer, short length)
		{
			m_nameLen = buffer[ 0 ];
			m_commentLen = buffer[ 1 ];
			m_numberOfWaypoints = BitConverter.ToUInt16( buffer, 2 );
		}

		public byte[] Buffer()
		{
			MemoryStream ms = new MemoryStream();

			// GetBytes has no byte overload, so the value is widened and only the first byte is
			// written; on a little-endian machine that first byte holds the whole value.
			ms.Write( BitConverter.GetBytes( m_nameLen ), 0, 1 );
			ms.Write( BitConverter.GetBytes( m_commentLen ), 0, 1 );
			ms.Write( BitConverter.GetBytes( m_numberOfWaypoints ), 0, 2 );

			return ms.ToArray();
		}

		public byte NameLen
		{
			get { return m_nameLen; }
			set
			{
				m_nameLen = value;
			}
		}

		public byte CommentLen
		{
			get { return m_commentLen; }
			set
			{
				m_commentLen = value;
			}
		}

		public ushort NumberOfWaypoints
		{
			get { return m_numberOfWaypoints; }
			set
			{
				m_numberOfWaypoints = value;
			}
		}

		/// <summary>
		/// Measured by serialising, so it always returns 4 and allocates a new buffer on each call.
		/// </summary>
		public UInt32 Size()
		{
			return (uint) Buffer().Length;
		}
	}

	/// <summary>
	/// Group record: the four-byte header followed by NameLen name bytes, CommentLen comment bytes
	/// and NumberOfWaypoints eight-byte waypoint GUIDs, in that order.
	/// </summary>
	public class CGroup : CRayObject
	{
		private CGroupStruct m_grp;
		private byte[] m_grpName;
		private byte[] m_grpComment;
		private UInt64[] m_grpWaypointList;

		public CGroup( UInt64 rayGuid,
							byte nameLen,
							byte commentLen,
							ushort numberOfWaypoints,
							byte[] grpName,
							byte[] grpComment,
							UInt64[] grpWaypointList ) :
			base(rayGuid, CRayObjectType.Group)
		{
			// The header keeps the lengths passed in, not the array lengths. Buffer() and Size()
			// trust these values, so each must not exceed its array's length or Write and indexing
			// throw.
			m_grp = new CGroupStruct( nameLen, commentLen, numberOfWaypoints );

			if( grpName != null )
			{
				m_grpName = new byte[ grpName.Length ];
				grpName.CopyTo( m_grpName, 0 );
			}

			if( grpComment != null )
			{
				m_grpComment = new byte[ grpComment.Length ];
				grpComment.CopyTo( m_grpComment, 0 );
			}

			if( grpWaypointList != null )
			{
				m_grpWaypointList = new UInt64[ grpWaypointList.Length ];
				grpWaypointList.CopyTo( m_grpWaypointList, 0 );
			}
		}

		/// <summary>
		/// Copies through the main constructor, which allocates new arrays, so the copy shares no
		/// name, comment or waypoint array with grp.
		/// </summary>
		public CGroup( CGroup grp ) : this(grp.RayGuid, grp.Grp.NameLen, grp.Grp.CommentLen, grp.Grp.NumberOfWaypoints, grp.GrpName, grp.GrpComment, grp.GrpWaypointList)
		{
		}

		public override byte[] Buffer()
		{
			MemoryStream ms = new MemoryStream();
			byte[] retBuffer, buffer;

			buffer = m_grp.Buffer();
			ms.Write( buffer, 0, buffer.Length );

			if( m_grpName != null )
			{
				ms.Write( m_grpName, 0, m_grp.NameLen );
			}

			if( m_grpComment != null )
			{
				ms.Write( m_grpComment, 0, m_grp.CommentLen );
			}

			if( m_grpWaypointList != null )
			{
				// Loops over the header count, not the array length, so extra GUIDs are left out
				// and a shorter array throws IndexOutOfRangeException.
				for( int i = 0 ; i < m_grp.NumberOfWaypoints ; i++ )
				{
					ms.Write( BitConverter.GetBytes( m_grpWaypointList[i] ), 0, 8 );
				}
			}

			retBuffer = ms.ToArray();
			return retBuffer;
		}

		public CGroupStruct Grp
		{
			get { return m_grp; }
		}

		public byte[] GrpName
		{
			get { return m_grpName; }
		}

		public byte[] GrpComment
		{
			get { return m_grpComment; }
		}

		public UInt64[] GrpWaypointList
		{
			get { return m_grpWaypointList; }
		}

		/// <summary>
		/// Computed from the header alone as 4 + NameLen + CommentLen + 8 per waypoint. For
		/// example, name 5, comment 0 and 3 waypoints give 4 + 5 + 0 + 24 = 33, which matches
		/// Buffer() when all three arrays are present.
		/// </summary>
		public override uint Size()
		{
			return m_grp.Size() + m_grp.NameLen + m_grp.CommentLen + (uint) ( m_grp.NumberOfWaypoints * Marshal.SizeOf( typeof( ulong ) ) );
		}
	}

	/// <summary>
	/// Plain holder for an event type, an event code, a GUID and a message text, with no serialised
	/// form here.
	/// </summary>
	public class CEventStruct
	{
		private CEventType m_eventType;
		private CEventCode m_eventCode;
		private UInt64 m_guid;
		private string m_message;

		public CEventStruct( CEventType eventType, CEventCode eventCode, UInt64 rayGuid, string message )
		{
			m_eventType = eventType;
			m_eventCode = eventCode;
			m_guid = rayGuid;
			m_message = message;
		}

		public CEventType EventType
		{
			get { return m_eventType; }
			set
			{
				m_eventType = value;
			}
		}

		public CEventCode EventCode
		{
			get { return m_eventCode; }
			set
			{
				m_eventCode = value;
			}
		}

		public UInt64 Guid
		{
			get { return m_guid; }
			set
			{
				m_guid = value;
			}
		}

		public string Message
		{
			get { return m_message; }
			set
			{
				m_message = value;
			}
		}
	}

	/// <summary>
	/// Fourteen-byte record header: a two-byte length at offset 0, an eight-byte GUID at offset 2
	/// and a four-byte type at offset 10.
	/// </summary>
	public class CFileRayObjectHeader
	{
		protected ushort m_flobLen;
		protected UInt64 m_guid;
		protected uint m_flobType;

		public CFileRayObjectHeader( ushort flobLen, UInt64 guid, uint flobType )
		{
			m_flobLen = flobLen;
			m_guid = guid;
			m_flobType = flobType;
		}

		/// <summary>
		/// length is not consulted, so buffer must hold at least 14 bytes from index 0.
		/// </summary>
		public CFileRayObjectHeader( byte[] buffer, short length )
		{
			m_flobLen = BitConverter.ToUInt16( buffer, 0 );
			m_guid = BitConverter.ToUInt64( buffer, 2 );
			m_flobType = BitConverter.ToUInt32( buffer, 10 );
		}

		public byte[] Buffer()
		{
			MemoryStream ms = new MemoryStream();

			ms.Write( BitConverter.GetBytes( m_flobLen ), 0, 2 );
			ms.Write( BitConverter.GetBytes( m_guid ), 0, 8 );
			ms.Write( BitConverter.GetBytes( m_flobType ), 0, 4 );

			return ms.ToArray();
		}


		public ushort FlobLen
		{
			get { return m_flobLen; }
		}

		public UInt64 RayGuid
		{
			get { return m_guid; }
		}

		public uint FlobType
		{
			get { return m_flobType; }
		}

		/// <summary>
		/// Serialises to measure, so it always returns 14.
		/// </summary>
		public UInt32 Size()
		{
			return (uint) Buffer().Length;
		}
	}

	/// <summary>
	/// Waypoint record: a fixed block of waypoint fields followed by NameLen name bytes and then
	/// CommentLen comment bytes.
	/// </summary>
	public class CFileWaypoint : CRayObject
	{
		private CWaypointStruct m_wpt;
		private byte[] m_wptName;
		private byte[] m_wptComment;

		public CFileWaypoint( UInt64 rayGuid, int lat, int lon, int latMC, int lonMC, uint td1, uint td2, uint repetionInterval, byte symbol, ushort temp, uint depth, uint time, ushort date, byte statusFlag, byte nameLen, byte commentLen, ushort numberOfRoutes, ushort numberOfGroups, byte[] wptName, byte[] wptComment ) : base(rayGuid, CRayObjectType.Waypoint)
		{
			m_wpt = new CWaypointStruct( lat, lon, latMC, lonMC, td1, td2, repetionInterval, symbol, temp, depth, time, date, statusFlag, nameLen, commentLen, numberOfRoutes, numberOfGroups );

			if( wptName != null )
			{
				m_wptName = new byte[ wptName.Length ];
				wptName.CopyTo( m_wptName, 0 );
			}

			if( wptComment != null )
			{
				m_wptComment = new byte[ wptComment.Length ];
				wptComment.CopyTo( m_wptComment, 0 );
			}
		}

		public CFileWaypoint( CFileWaypoint wpt ) : this(wpt.RayGuid, wpt.Wpt.Lat, wpt.Wpt.Lon, wpt.Wpt.LatMC, wpt.Wpt.LonMC, wpt.Wpt.TD1, wpt.Wpt.TD2, wpt.Wpt.RepetionInterval,
																										 wpt.Wpt.Symbol, wpt.Wpt.Temp, wpt.Wpt.Depth, wpt.Wpt.Time, wpt.Wpt.Date, wpt.Wpt.StatusFlag, wpt.Wpt.NameLen, wpt.Wpt.CommentLen,
																										 wpt.Wpt.NumberOfRoutes, wpt.Wpt.NumberOfGroups, wpt.WptName, wpt.WptComment)
		{
		}

		/// <summary>
		/// The first 48 bytes are the fixed waypoint block, followed directly by the name and then
		/// the comment. len is not used, so buffer must hold at least 48 + NameLen + CommentLen
		/// bytes. For NameLen 6 and CommentLen 3, the name spans bytes 48..53 and the comment spans
		/// bytes 54..56.
		/// </summary>
		public CFileWaypoint( ulong rayGuid, byte[] buffer, short len ) : base(rayGuid, CRayObjectType.Waypoint)
		{
			byte[] tmpBuf;

			tmpBuf = new byte [48];
			Array.Copy( buffer, 0, tmpBuf, 0, 48 );

			m_wpt = new CWaypointStruct( tmpBuf, (short) 48 );

			// A zero length leaves the name or comment null, and Buffer() then writes nothing for
			// it.
			m_wptName = null;
			if( m_wpt.NameLen > 0 )
			{
				m_wptName = new byte [ (int) m_wpt.NameLen ];
				Array.Copy( buffer, 48, m_wptName, 0, m_wpt.NameLen );
			}

			m_wptComment = null;
			if( m_wpt.CommentLen > 0 )
			{
				m_wptComment = new byte [ (int) m_wpt.CommentLen ];
				System.Buffer.BlockCopy( buffer, 48 + m_wpt.NameLen, m_wptComment, 0, (int) m_wpt.CommentLen );
			}
		}

		public override byte[] Buffer()
		{
			MemoryStream ms = new MemoryStream();
			byte[] retBuffer, buffer;

			buffer = m_wpt.Buffer();
			ms.Write( buffer, 0, buffer.Length );

			if( m_wptName != null )
			{
				ms.Write( m_wptName, 0, m_wpt.NameLen );
			}

			if( m_wptComment != null )
			{
				ms.Write( m_wptComment, 0, m_wpt.CommentLen );
			}

			retBuffer = ms.ToArray();
			return retBuffer;
		}

		public CWaypointStruct Wpt
		{
			get { return m_wpt; }
		}

		public byte[] WptName
		{
			get { return m_wptName; }
		}

		public byte[] WptComment
		{
			get { return m_wptComment; }
		}

		/// <summary>
		/// Computed from the header lengths rather than by serialising. CFileRoute steps over each
		/// parsed waypoint by this value, so it must equal the bytes the record occupied in the
		/// source buffer.
		/// </summary>
		public override uint Size()
		{
			return m_wpt.Size() + m_wpt.NameLen + m_wpt.CommentLen;
		}
	}

	/// <summary>
	/// Route record that carries full waypoint copies: the serialised CRoute, a four-byte waypoint
	/// count, then for each waypoint an eight-byte GUID followed by that waypoint's record.
	/// </summary>
	public class CFileRoute : CRayObject
	{
		private CRoute m_rte;					// waypoint GUIDs
		private uint m_numberOfWaypoints;
		private CFileWaypoint[] m_wpts;


		public CFileRoute( UInt64 rayGuid, CRoute rte, uint numberOfWaypoints, CFileWaypoint[] wpts) : base(rayGuid, CRayObjectType.Route)
		{
			// The stored route is rebuilt under this object's rayGuid rather than rte's own GUID,
			// with rte's name, comment, waypoint list and tail passed through.
			m_rte = new CRoute( rayGuid,
									 rte.Rte.CurrentWaypoint,
									 rte.Rte.NameLen,
									 rte.Rte.CommentLen,
									 rte.Rte.NumberOfWaypoints,
									 rte.Rte.StatusFlag,
									 rte.Rte.Color,
									 rte.RteName,
									 rte.RteComment,
									 rte.RteWaypointList,
									 rte.RteTail);

			m_numberOfWaypoints = numberOfWaypoints;

			if( wpts != null )
			{
				m_wpts = new CFileWaypoint[wpts.Length];
				wpts.CopyTo( m_wpts, 0 );
			}
		}

		/// <summary>
		/// The waypoint array is copied, but its elements are the same CFileWaypoint objects that
		/// rte holds.
		/// </summary>
		public CFileRoute( CFileRoute rte ) : this(rte.RayGuid, rte.Rte, rte.NumberOfWaypoints, rte.RteWaypointList)
		{
		}

		/// <summary>
		/// Walks buffer with running offsets in this order: an 8-byte route block, the name, the
		/// comment, one 8-byte GUID per route waypoint, a tail of 46 + 10 bytes per waypoint, the
		/// 4-byte waypoint count, and then the waypoint records.
		/// </summary>
		public CFileRoute( UInt64 rayGuid, byte[] buffer, short len ) : base(rayGuid, CRayObjectType.Route)
		{
			byte[] tmpBuf;

			tmpBuf = new byte[8];
			Array.Copy( buffer, 0, tmpBuf, 0, sizeof(ulong) );

			CRouteStruct rteStruct = new CRouteStruct( tmpBuf, (short) sizeof(ulong) );

			byte[] rteName = null;
			if( rteStruct.NameLen > 0 )
			{
				rteName = new byte[ (int) rteStruct.NameLen ];
				Array.Copy( buffer, sizeof( ulong ), rteName, 0, rteStruct.NameLen );
			}

			byte[] rteComment = null;
			if( rteStruct.CommentLen > 0 )
			{
				rteComment = new byte[ (int) rteStruct.CommentLen ];
				Array.Copy( buffer, (int) ( sizeof( ulong ) + rteStruct.NameLen ), rteComment, 0, rteStruct.CommentLen );
			}

			byte[] wpGuidBuf = new byte[8];
			UInt64[] wpGuids = null;
			if( rteStruct.NumberOfWaypoints > 0 )
			{
				wpGuids = new UInt64[ (int) rteStruct.NumberOfWaypoints ];

				for( int i = 0 ; i < rteStruct.NumberOfWaypoints ; i++ )
				{
					Array.Copy( buffer, (int) ( sizeof( ulong ) + rteStruct.NameLen + rteStruct.CommentLen + ( 8 * i ) ), wpGuidBuf, 0, 8 );
					wpGuids[i] = BitConverter.ToUInt64( wpGuidBuf, 0 );
				}
			}

			// Example: NameLen 4, CommentLen 0 and 2 waypoints put the name at bytes 8..11, the
			// GUIDs at bytes 12..27 and a 66-byte tail at bytes 28..93.
			int tmpLen = 46 + (10 * rteStruct.NumberOfWaypoints);

			byte[] rteTail = new byte[ tmpLen ];

			Array.Copy( buffer, (int) ( sizeof( ulong ) + rteStruct.NameLen + rteStruct.CommentLen + ( 8 * rteStruct.NumberOfWaypoints ) ), rteTail, 0, tmpLen );

			m_rte = new CRoute( rayGuid, (ushort) 0,
								 rteStruct.NameLen,
								 rteStruct.CommentLen,
								 rteStruct.NumberOfWaypoints,
								 rteStruct.StatusFlag,
								 rteStruct.Color,
								 rteName,
								 rteComment,
								 wpGuids,
								 rteTail );

			// now this one gets rather complicated, as we are sending waypoints with this packet...

			int offset =	sizeof( ulong ) +		// no need for Marshal.SizeOf here, as we update offset ourselves later on
							rteStruct.NameLen +
							rteStruct.CommentLen +
							( 8 * rteStruct.NumberOfWaypoints ) +
							16 +
							30 +
							( 10 * rteStruct.NumberOfWaypoints );

			// offset equals the end of the tail, since 16 + 30 is the tail's fixed 46 bytes; in
			// the example above the count sits at byte 94.
			m_numberOfWaypoints	= BitConverter.ToUInt32( buffer, offset );

			m_wpts = null;
			if( m_numberOfWaypoints != 0 )
			{
				m_wpts = new CFileWaypoint[ m_numberOfWaypoints ];

				// Steps past the count; the first record then starts 8 bytes later, at byte 106 in
				// the example.
				offset += 4;

				for( int i = 0 ; i < m_numberOfWaypoints ; i++ )
				{
					// The 8 bytes before each record are skipped, and the GUID comes from
					// wpGuids[i] instead. The count read above must therefore not exceed the
					// route's waypoint count.
					offset += 8;

					// Each waypoint gets a copy of everything left up to len, so len must be the
					// number of valid bytes in buffer; the waypoint reads only its own prefix.
					int lenTemp = len - offset;
					byte[] bufferTemp = new byte[ lenTemp ];

					Array.Copy( buffer, offset, bufferTemp, 0, lenTemp );

					CFileWaypoint wpt = new CFileWaypoint( wpGuids[i], bufferTemp, (short) lenTemp );
					m_wpts[i] = new CFileWaypoint( wpt );

					// Advances by the size the waypoint reports, which leaves offset at the next
					// 8-byte GUID slot.
					offset += (int) wpt.Size();
				}
			}
		}

		public override byte[] Buffer()
		{
			MemoryStream ms = new MemoryStream();
			byte[] retBuffer, buffer;

			buffer = m_rte.Buffer();
			ms.Write( buffer, 0, buffer.Length );

			// The count written here is m_numberOfWaypoints, while the loop below uses
			// m_wpts.Length. The parser reads as many records as the count says, so both must
			// agree for the bytes to read back.
			ms.Write( BitConverter.GetBytes( m_numberOfWaypoints ), 0, sizeof(uint) );

			if( m_wpts != null )
			{
				for( int i = 0 ; i < m_wpts.Length ; i++ )
				{
					ms.Write( BitConverter.GetBytes( m_wpts[i].RayGuid ), 0, 8 );

					buffer = m_wpts[i].Buffer();
					ms.Write( buffer, 0, buffer.Length );
				}
			}

			retBuffer = ms.ToArray();
			return retBuffer;
		}

		public CRoute Rte
		{
			get { return m_rte; }
		}

		public uint NumberOfWaypoints
		{
			get { return m_numberOfWaypoints; }
		}

		public CFileWaypoint[] RteWaypointList
		{
			get { return m_wpts; }
		}

		/// <summary>
		/// Serialises the whole route and all its waypoints just to measure the length.
		/// </summary>
		public override uint Size()
		{
			return (uint) Buffer().Length;
		}

	}
}
