/*
 * Tests turn command objects into SLMP binary request frames and feed them hand-built replies.
 * Answer makes a reply that starts with subheader D4 00 and echoes request bytes 2 to 10. It then
 * writes DL at bytes 11 and 12, which counts the end code plus the data, followed by the end code
 * and the data. WithHeader sets the header values that the reply must echo. The tests check
 * command words at byte 15, field offsets in parsed replies, and the rejection of null, truncated
 * or mismatched replies. ReqMtPdu and ResMtPdu are also tested directly for their byte layout and
 * for taking data only within DL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlmpClient;
using Xunit;

namespace EZSocketTests
{
    public class SlmpFrameTests
    {
        //要求フレームのシリアルNo.～予約をエコーした応答フレーム
        private static byte[] Answer(byte[] request, byte[] data, ushort endCode = 0)
        {
            var answer = new List<byte> { 0xD4, 0x00 };
            // Bytes 2 to 10 hold the serial number, the reserved bytes, the network and node
            // numbers, the processor number and byte 10, so a reply built this way always matches
            // its request.
            answer.AddRange(request.Skip(2).Take(9));
            // For example, six data bytes give DL = 8.
            answer.AddRange(BitConverter.GetBytes((ushort)(2 + data.Length)));
            answer.AddRange(BitConverter.GetBytes(endCode));
            answer.AddRange(data);
            return answer.ToArray();
        }

        private static T WithHeader<T>(T cmd) where T : ISlmpCmd
        {
            cmd.ReqPdu.SerialNo = 0x1234;
            cmd.ReqPdu.NetNo = 1;
            cmd.ReqPdu.NodeNo = 2;
            cmd.ReqPdu.DstProcNo = 0x03FF;
            return cmd;
        }

        private static ushort Word(byte[] frame, int index)
        {
            return BitConverter.ToUInt16(frame, index);
        }

        [Fact]
        public void CableTestRequestAndPortResults()
        {
            // The CableTest request carries no data, so the frame is only the 19-byte header.
            var cmd = WithHeader(new CableTest());

            byte[] request = cmd.CreateRequestFrame();

            Assert.Equal(19, request.Length);
            Assert.Equal(0x3050, Word(request, 15));
            // Port count 2 is followed by two bytes per port, which is why the four-byte result
            // holds both ports.
            Assert.True(cmd.GetResponseResult(Answer(request, new byte[] { 2, 0, 0x01, 0x00, 0x02, 0x80 })));
            Assert.Equal(2, cmd.ResPortNum);
            Assert.Equal(new byte[] { 0x01, 0x00, 0x02, 0x80 }, cmd.ResTestResult);
        }

        [Fact]
        public void CommunicationTestLoopsBackData()
        {
            var cmd = WithHeader(new CommunicationTest { ReqData = new byte[] { 0x41, 0x42, 0x43 } });

            byte[] request = cmd.CreateRequestFrame();

            Assert.Equal(0x3040, Word(request, 15));
            // The request data is a two-byte count (3) followed by the bytes themselves. The
            // echoed reply uses the same layout.
            Assert.Equal(new byte[] { 3, 0, 0x41, 0x42, 0x43 }, request.Skip(19).ToArray());
            Assert.True(cmd.GetResponseResult(Answer(request, request.Skip(19).ToArray())));
            Assert.Equal(3, cmd.ResDataNum);
            Assert.Equal(new byte[] { 0x41, 0x42, 0x43 }, cmd.ResData);
        }

        [Fact]
        public void DeviceIdentRequest()
        {
            var cmd = new DeviceIdent();

            byte[] request = cmd.CreateRequestFrame();

            // Command 0x5000 and subcommand 0x0001 are followed by two data bytes. That makes DL =
            // 8 at byte 11: two each for timer, command, subcommand and data.
            Assert.Equal(new byte[] { 0x00, 0x50, 0x01, 0x00, 0x00, 0x00 }, request.Skip(15).ToArray());
            Assert.Equal(8, Word(request, 11));
        }

        [Fact]
        public void SelectNodeInfoGetParsesNodeLedMacVendorAndModel()
        {
            var cmd = WithHeader(new SelectNodeInfoGet());
            byte[] request = cmd.CreateRequestFrame();
            // Each data byte equals its index, so each parsed field shows the offset it came from.
            byte[] data = Enumerable.Range(0, 238).Select(i => (byte)i).ToArray();

            Assert.Equal(0x3119, Word(request, 15));
            Assert.True(cmd.GetResponseResult(Answer(request, data)));
            Assert.Equal(data.Skip(12).Take(192), cmd.ResNodeWordInfo);
            Assert.Equal(data.Skip(204).Take(18), cmd.ResServerLedInfo);
            Assert.Equal(data.Skip(222).Take(6), cmd.ResServerMacAddr);
            // Bytes 228 and 229 are skipped. The vendor code is bytes 230 (0xE6) and 231 (0xE7)
            // read little-endian, which gives 0xE7E6.
            Assert.Equal(0xE7E6, cmd.ResServerVondorCode);
            // Bytes 236 and 237 are not checked, yet the 237-byte reply in Commands still fails.
            Assert.Equal(new byte[] { 232, 233, 234, 235 }, cmd.ResServerModelCode);
        }

        //各コマンド：正しい応答のデータ、短すぎる応答のデータ
        public static IEnumerable<object[]> Commands()
        {
            // CableTest needs two bytes per reported port, so one port with only one result byte
            // is too short.
            yield return new object[] { "CableTest", new byte[] { 1, 0, 1, 0 }, new byte[] { 1, 0, 1 } };
            yield return new object[] { "CommunicationTest", new byte[] { 1, 0, 9 }, new byte[] { 1 } };
            yield return new object[] { "DeviceParamRead", new byte[] { 1, 0, 1, 0, 0x10, 0, 0, 0, 0, 0, 1, 0, 7 }, new byte[11] };
            yield return new object[] { "DeviceParamWrite", new byte[10], new byte[9] };
            yield return new object[] { "MemoryRead", new byte[] { 1, 2 }, new byte[1] };
            yield return new object[] { "SelectNodeInfoGet", new byte[238], new byte[237] };
        }

        private static ISlmpCmd Create(string name)
        {
            switch (name)
            {
                case "CableTest": return new CableTest();
                case "CommunicationTest": return new CommunicationTest();
                case "DeviceParamRead": return new DeviceParamRead();
                case "DeviceParamWrite": return new DeviceParamWrite();
                // With Wl = 1, a two-byte reply is valid and a one-byte reply is short.
                case "MemoryRead": return new MemoryRead { Wl = 1 };
                default: return new SelectNodeInfoGet();
            }
        }

        //FType、シリアルNo.、ネットワークNo.、局No.、プロセッサNo.の不一致と短すぎる応答は失敗
        [Theory]
        [MemberData(nameof(Commands))]
        public void AnswerChecksRejectMismatchedHeaderAndShortData(string name, byte[] data, byte[] shortData)
        {
            // The reply is built from a separate instance; only the echoed header values have to
            // match.
            byte[] request = WithHeader(Create(name)).CreateRequestFrame();
            byte[] answer = Answer(request, data);

            ISlmpCmd cmd = WithHeader(Create(name));
            Assert.True(cmd.GetResponseResult(answer));
            //前の正しい応答のあとのnull、ヘッダ不足、DL不足の応答も失敗
            byte[] noDl = (byte[])answer.Clone();
            // All data here is under 254 bytes, so the high DL byte is 0. DL then becomes 1, less
            // than the two end-code bytes.
            noDl[11] = 1;
            // Reusing cmd after a successful parse makes sure a bad reply still fails and no
            // earlier result is kept.
            foreach (byte[] bad in new[] { null, answer.Take(14).ToArray(), noDl })
            {
                Assert.False(cmd.GetResponseResult(bad), name + " after answer");
            }
            // These are the subheader, the low bytes of the serial number, the network and node
            // numbers, and the low byte of the processor number.
            foreach (int field in new[] { 0, 2, 6, 7, 8 })
            {
                byte[] wrong = (byte[])answer.Clone();
                wrong[field]++;
                Assert.False(WithHeader(Create(name)).GetResponseResult(wrong), name + " field " + field);
            }
            // The header is correct here, so only the data length can cause the failure.
            Assert.False(WithHeader(Create(name)).GetResponseResult(Answer(request, shortData)), name + " short");
        }

        [Fact]
        public void ReqMtPduFrameLayout()
        {
            var pdu = new ReqMtPdu { SerialNo = 0x1234, NetNo = 1, NodeNo = 2, DstProcNo = 0x03FF, Timer = 0x0010, Command = 0x0613, SubCommand = 0x0000, ReqData = new byte[] { 0xAA, 0xBB } };

            // 54 00 is the subheader, then serial 34 12 and two reserved zeros. Next come network
            // 1, node 2, processor FF 03 and a zero byte. DL is 8 at bytes 11 and 12, and the
            // timer is at 13. Command 13 06 starts at byte 15 and the subcommand at 17, with the
            // data from byte 19.
            Assert.Equal(new byte[] { 0x54, 0x00, 0x34, 0x12, 0, 0, 1, 2, 0xFF, 0x03, 0, 8, 0, 0x10, 0x00, 0x13, 0x06, 0x00, 0x00, 0xAA, 0xBB }, pdu.GetBinaryReqFrame());

            pdu.ReqData = null;
            // With no data, DL covers only the timer, command and subcommand (3 × 2 = 6).
            Assert.Equal(6, pdu.Dl);
            Assert.Equal(19, pdu.GetBinaryReqFrame().Length);
        }

        //ヘッダ不足、DL不足は空、DLを超えるデータは切り捨て
        [Fact]
        public void ResMtPduTakesDataWithinDl()
        {
            // The zeroed request gives a reply whose 15-byte header is followed by DL = 5 and end
            // code 0xC059.
            byte[] answer = Answer(new byte[19], new byte[] { 1, 2, 3 }, 0xC059);

            Assert.Empty(new ResMtPdu().GetResData(null));
            // Fourteen bytes stop one byte short of the 15-byte header, so the result is empty.
            Assert.Empty(new ResMtPdu().GetResData(answer.Take(14).ToArray()));

            var pdu = new ResMtPdu();
            // The extra trailing byte lies beyond DL, so only the three data bytes are returned.
            Assert.Equal(new byte[] { 1, 2, 3 }, pdu.GetResData(answer.Concat(new byte[] { 4 }).ToArray()));
            Assert.Equal(0xC059, pdu.EndCode);
            Assert.Equal(ResMtPdu.CorrectFType, pdu.FType);

            // DL = 1 cannot cover the two-byte end code, so no data is returned.
            answer[11] = 1;
            Assert.Empty(new ResMtPdu().GetResData(answer));
        }
    }
}
