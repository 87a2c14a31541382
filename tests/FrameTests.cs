/*
 * Round-trips message frames through Buffer and their parsing constructors, then checks the fields
 * that come back. It also splits a waypoint, a route and a group across frames and joins them
 * back, checks error texts and an exchange that found no unit, and checks guid generation. The
 * guid test relies on RayUtils' static counter, so its expected values follow from the order of
 * the calls within it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalvaTro;
using Xunit;

namespace Tests
{
    public class FrameTests
    {
        [Fact]
        public void FramesReadBackThroughTheirParsingConstructors()
        {
            var start = new CWM_StartTransaction { SequenceNumber = 7, GUID = 0x1122334455667788, FLOB = RayConst.GUID_LIST };
            byte[] b = start.Buffer();
            var startRead = new CWM_StartTransaction(b, (short)b.Length);
            Assert.True(startRead.IsValid);
            // Comparing object arrays checks all fields in one assertion and shows every value on
            // failure.
            Assert.Equal(new object[] { 7u, 0x1122334455667788ul, RayConst.GUID_LIST }, new object[] { startRead.SequenceNumber, startRead.GUID, startRead.FLOB });

            var confirm = new CWM_Confirm(RayConst.ADD_WAYPOINT_CONFIRM) { SequenceNumber = 8, ErrorCode = RayConst.W_WAYPOINT_ITEM_ALREADY_IN_LIST };
            b = confirm.Buffer();
            Assert.Equal(RayConst.W_WAYPOINT_ITEM_ALREADY_IN_LIST, new CWM_Confirm(RayConst.ADD_WAYPOINT_CONFIRM, b, (short)b.Length).ErrorCode);
            // The same bytes parsed as a confirm of another kind are invalid, so the parser checks
            // the message id against the one it was built for.
            Assert.False(new CWM_Confirm(RayConst.ADD_ROUTE_CONFIRM, b, (short)b.Length).IsValid);

            var checkOut = new CWM_GUIDSequenceNumberAndUserID(RayConst.CHECK_OUT_ROUTE_BY_GUID) { SequenceNumber = 9, UserID = 3, GUID = 42 };
            b = checkOut.Buffer();
            var checkOutRead = new CWM_GUIDSequenceNumberAndUserID(RayConst.CHECK_OUT_ROUTE_BY_GUID, b, (short)b.Length);
            Assert.Equal(new object[] { 9u, 3u, 42ul }, new object[] { checkOutRead.SequenceNumber, checkOutRead.UserID, checkOutRead.GUID });
            // Size() must agree with the length Buffer produces.
            Assert.Equal(checkOut.Size(), b.Length);

            var changed = new CWM_ItemChanged(RayConst.GROUP_CHANGED) { GUID = 43, ChangeState = RayConst.CHANGE_STATE_DELETED };
            b = changed.Buffer();
            var changedRead = new CWM_ItemChanged(RayConst.GROUP_CHANGED, b, (short)b.Length);
            Assert.Equal(new object[] { 43ul, RayConst.CHANGE_STATE_DELETED }, new object[] { changedRead.GUID, changedRead.ChangeState });

            var user = new CWM_GetUserIDResponse { SequenceNumber = 10, UserID = 77 };
            b = user.Buffer();
            Assert.Equal(77u, new CWM_GetUserIDResponse(b, (short)b.Length).UserID);

            var data = new CWM_SendData(16) { SequenceNumber = 11 };
            // The capacity is 16. Three bytes fit, but 14 more would make 17, so the second add
            // returns false.
            Assert.True(data.AddData(new byte[] { 1, 2, 3 }, 3));
            Assert.False(data.AddData(new byte[14], 14));
            b = data.Buffer();
            // The refused add must leave the three bytes already added untouched.
            Assert.Equal(new byte[] { 1, 2, 3 }, new CWM_SendData(b, (short)b.Length).GetData());

            var guids = new CWM_SendDataGUIDList(new ulong[] { 0x61, 0x62 }) { SequenceNumber = 13 };
            b = guids.Buffer();
            Assert.Equal((int)guids.Size(), b.Length);
            // The guid list is read back as plain send-data: each guid appears as its 8
            // BitConverter bytes, in list order.
            Assert.Equal(BitConverter.GetBytes(0x61ul).Concat(BitConverter.GetBytes(0x62ul)), new CWM_SendData(b, (short)b.Length).GetData());

            var name = new CWM_Name(RayConst.FIND_WAYPOINT_BY_NAME, RayConst.MAX_NAME_LENGTH) { SequenceNumber = 14, Name = System.Text.Encoding.ASCII.GetBytes("LONGER NAME") };
            name.Name = System.Text.Encoding.ASCII.GetBytes("SHORT");
            b = name.Buffer();
            // Zeros are trimmed, so this passes only if the shorter name fully replaced the longer
            // one with no bytes of it left behind.
            Assert.Equal("SHORT", RayUtils.Iso88591ByteArrayToString(new CWM_Name(RayConst.FIND_WAYPOINT_BY_NAME, b, (short)b.Length).Name).TrimEnd('\0'));

            // The device datagram is 54 bytes, with 2 in its first byte and the name written from
            // offset 20.
            byte[] device = new byte[54];
            device[0] = 2;
            System.Text.Encoding.ASCII.GetBytes("Cyvario MFD").CopyTo(device, 20);
            Assert.Equal("Cyvario MFD", RayDiscoveryDeviceHeader.CreateInstance(device).Name);
        }

        /// <summary>
        /// Three objects: a waypoint with a 30-character comment and two group links, a route with
        /// 60 waypoints, and a group that lists the same waypoint twice.
        /// </summary>
        public static IEnumerable<object[]> RayObjects()
        {
            CWaypoint wpt = Archive.Waypoint(0x51, "SPLIT", 12.5, 99.25, new string('c', 30), 700, new ulong[] { 0x61, 0x62 });
            yield return new object[] { wpt };
            yield return new object[] { Archive.Route(0x52, "LONG ROUTE", 2, Enumerable.Range(1, 60).Select(i => Archive.Waypoint((ulong)i, "W", 0, 0)).ToArray()).Rte };
            yield return new object[] { Archive.Group(0x53, "GROUP", wpt, wpt) };
        }

        [Theory]
        [MemberData(nameof(RayObjects))]
        public void SplitFramesJoinBackIntoTheObject(CRayObject rayObject)
        {
            // Size and Buffer must agree before the message is split.
            var send = new CWM_SendDataRayObject(rayObject) { SequenceNumber = 12 };
            Assert.Equal((int)send.Size(), send.Buffer().Length);
            // Every frame must fit MaxFrameSize, and each must parse on its own as a send-data
            // frame carrying sequence number 12.
            List<byte[]> frames = send.Split(RayExchange.MaxFrameSize);
            Assert.All(frames, f => Assert.True(f.Length <= RayExchange.MaxFrameSize));
            // The receiver collects the data parts in frame order. The object is rebuilt only at
            // the end, from the joined bytes, using the guid and type supplied by the caller.
            var received = new CWM_SendDataRayObject(0x00008000u);
            foreach (byte[] frame in frames)
            {
                var part = new CWM_SendData(frame, (short)frame.Length);
                Assert.True(part.IsValid);
                Assert.Equal(12u, part.SequenceNumber);
                received.AddData(part.GetData(), part.GetDataLength());
            }
            CRayObject read = received.GetRayObject(rayObject.RayGuid, rayObject.RayObjectType);
            Assert.Equal(rayObject.GetType(), read.GetType());
            // Equal buffers show that no byte was lost, added or reordered across the frame
            // boundaries.
            Assert.Equal(rayObject.Buffer(), read.Buffer());
        }

        [Fact]
        public void ErrorMessagesAndAnExchangeThatFoundNoUnit()
        {
            var exchange = new RayExchange();
            Assert.Equal(RayConst.ERD_E_RAY_FAIL, exchange.GetRayMessageErrorMessage(RayConst.E_RAY_FAIL));
            Assert.Equal(RayConst.ERD_E_WAYPOINT_LOAD_CALLBACK_NO_MATCH, exchange.GetRayMessageErrorMessage(RayConst.E_WAYPOINT_LOAD_CALLBACK_NO_MATCH));
            // An unknown code and the success code both map to an empty message.
            Assert.Equal(string.Empty, exchange.GetRayMessageErrorMessage(0x80040B28));
            Assert.Equal(string.Empty, exchange.GetRayMessageErrorMessage(RayConst.S_RAY_OK));
            // No discovery has run, so there is no unit and the event listener can't start.
            // Stopping it must still be harmless.
            Assert.False(exchange.StartEventListener());
            exchange.StopEventListener();
        }

        [Fact]
        public void GuidsCarryProductSerialHashAndARisingIndex()
        {
            RayUtils.InitializeGuid("1234567", 7, 100);
            ulong first = RayUtils.GetNextGUID();
            // Bits 54 to 56 of a guid hold the 7 passed to InitializeGuid.
            Assert.Equal(7ul, first >> 54 & 7);
            // The low 44 bits hold the running index that LastGuidIndex reports.
            Assert.Equal((ulong)RayUtils.LastGuidIndex, first & 0xFFFFFFFFFFF);
            // Between calls only the index changes. The bits above it stay the same.
            Assert.Equal(first & ~0xFFFFFFFFFFFul, RayUtils.GetNextGUID() & ~0xFFFFFFFFFFFul);
            string next = RayUtils.GetNextGuidStr();
            Assert.Equal(16, next.Length);
            // This is the third guid since InitializeGuid, so it is first + 2, written as 16 hex
            // digits.
            Assert.Equal(first + 2, RayUtils.ConvertGUID(next));
            // The space is skipped and the rest is read as hex.
            Assert.Equal(0xABCDEF12ul, RayUtils.ConvertGUID("ABCD EF12"));
            // An empty string takes a new guid. Three have been issued, so it is first + 3.
            Assert.Equal(first + 3, RayUtils.ConvertGUID(""));
        }
    }
}
