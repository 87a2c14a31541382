/*
 * Represents a waypoint group as a serializable object, built from existing parts, from another
 * group, or from a byte buffer. The buffer holds a 4-byte header, then the name, the comment, an
 * 8-byte id per waypoint, and finally each waypoint's own serialized bytes one after another.
 * Buffer() writes the group record and then the waypoints, and Size() is the length of that
 * output.
 */
using System;
using System.Linq;
using System.IO;

namespace TalvaTro
{
    public class CFileGroup : CRayObject
    {
        CGroup m_grp;  // Information about the group       
        CFileWaypoint[] m_wpts;  // The waypoints in this group

        public CFileGroup(CFileGroup grp) : this(grp.RayGuid, grp.Grp, grp.GrpWaypointList)
        {
        }

        public CFileGroup(UInt64 rayGuid, CGroup grp, CFileWaypoint[] wpts) : base(rayGuid, CRayObjectType.Group)
        {
            m_grp = new CGroup(rayGuid, grp.Grp.NameLen, grp.Grp.CommentLen, grp.Grp.NumberOfWaypoints, grp.GrpName, 
                                grp.GrpComment, grp.GrpWaypointList);

            // A null waypoint array leaves m_wpts null. Otherwise the array itself is copied, so
            // later changes to the caller's array don't reach this group.
            if (wpts != null)
            {
                m_wpts = new CFileWaypoint[wpts.Length];
                Array.Copy(wpts, m_wpts, wpts.Length);
            }
        }

        // This constructor reconstructs a group from a buffer.
        public CFileGroup(UInt64 rayGuid, Byte[] buffer, short len): base(rayGuid, CRayObjectType.Group)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (len < 4 || len > buffer.Length)
                throw new ArgumentException("Group buffer length is invalid.", "len");

            // The first 4 bytes are handed alone to CGroupStruct, which supplies the name length,
            // comment length and waypoint count.
            Byte[] nmsg = new Byte[4];
            Array.Copy(buffer, 0, nmsg, 0, 4);
            CGroupStruct tgrp = new CGroupStruct(nmsg, (short)4);

            // This is computed as a long so the declared counts can't wrap before the comparison.
            // For example, NameLen 3, CommentLen 2 and 2 waypoints give 4+3+2+16 = 25 bytes.
            long headerLen = 4L + tgrp.NameLen + tgrp.CommentLen + 8L * tgrp.NumberOfWaypoints;
            if (headerLen > len)
                throw new ArgumentException("Group buffer is shorter than its header declares.", "buffer");

            Byte[] tmpname = null;
            if (tgrp.NameLen > 0)
            {
                tmpname = new Byte[tgrp.NameLen];
                Array.Copy(buffer, 4, tmpname, 0, tgrp.NameLen);
            }

            Byte[] tmpcomm = null;
            if (tgrp.CommentLen > 0)
            {
                tmpcomm = new Byte[tgrp.CommentLen];
                Array.Copy(buffer, 4 + tgrp.NameLen, tmpcomm, 0, tgrp.CommentLen);
            }

            // Copy the waypoints only if available
            Byte[] tmpbuf = new Byte[8];
            UInt64[] grpWpts = null;
            if (tgrp.NumberOfWaypoints > 0)
            {
                grpWpts = new UInt64[tgrp.NumberOfWaypoints];
                for (int i = 0; i < tgrp.NumberOfWaypoints; ++i)
                {
                    Array.Copy(buffer, 4 + tgrp.NameLen + tgrp.CommentLen + 8 * i, tmpbuf, 0, 8);
                    grpWpts[i] = BitConverter.ToUInt64(tmpbuf, 0);
                }
            }

            m_grp = new CGroup(rayGuid, tgrp.NameLen, tgrp.CommentLen, tgrp.NumberOfWaypoints, tmpname, tmpcomm, grpWpts);

            m_wpts = null;
            if (tgrp.NumberOfWaypoints > 0)
            {
                m_wpts = new CFileWaypoint[tgrp.NumberOfWaypoints];
                // Waypoint records begin right after the id table, at offset 25 in the example
                // above.
                int start = 4 + tgrp.NameLen + tgrp.CommentLen + 8 * (int)tgrp.NumberOfWaypoints;

                for (int i = 0; i < tgrp.NumberOfWaypoints; ++i)
                {
                    // A start equal to len is still accepted and passes an empty slice to the
                    // waypoint constructor.
                    if (start < 0 || start > len)
                        throw new ArgumentException("Group buffer is shorter than its waypoints require.", "buffer");
                    // Each waypoint gets every byte that remains. Its own Size() then decides how
                    // far start moves on to the next record.
                    int sz = len - start;
                    Byte[] nbuf = new byte[sz];
                    Array.Copy(buffer, start, nbuf, 0, sz);
                    CFileWaypoint np = new CFileWaypoint(grpWpts[i], nbuf, (short)sz);
                    m_wpts[i] = new CFileWaypoint(np);
                    start += (int)np.Size();
                }
            }
        }

        public override Byte[] Buffer()
        {
            int i;
            MemoryStream ms = new MemoryStream();
            Byte[] tbuf;

            // Add the group properties
            tbuf = m_grp.Buffer();
            ms.Write(tbuf, 0, tbuf.Length);

            // Now write the waypoints
            if (m_wpts != null)
            {
                // Waypoints are appended in array order, after the group record.
                for (i = 0; i < m_wpts.Length; ++i)
                {
                    tbuf = m_wpts[i].Buffer();
                    ms.Write(tbuf, 0, tbuf.Length);
                }
            }

            return ms.ToArray();
        }

        // Getter for m_grp
        public CGroup Grp
        {
            get { return m_grp; }
        }

        // Getter for m_wpts
        public CFileWaypoint[] GrpWaypointList
        {
            get { return m_wpts; }
        }

        // The size of a group is the size of the buffer
        public override UInt32 Size()
        {
            // The whole group is serialized on every call, so this costs as much as Buffer().
            return (UInt32)(Buffer().Length);
        }
    }

}
