/*
 * Tests check that the CCLinkParam copy constructor carries over every station, device and
 * top-address setting, and that each link area's static device-name list accepts only its own
 * device letters. A second test sends an EZSocketInfo through DataContractSerializer and checks
 * that one OffsetSizeInfo, referenced by two properties, comes back as a single shared object.
 */
using System.IO;
using System.Runtime.Serialization;
using EZSocket;
using EZSocket.SlmpClient;
using Xunit;

namespace EZSocketTests
{
    public class SettingsTests
    {
        //CC-Link設定のコピーと使用できるデバイス
        [Fact]
        public void CCLinkParamCopiesStationAndDevices()
        {
            var param = new CCLinkParam { StationNum = 3, RxDevice = "X", RyDevice = "Y", RWrDevice = "D", RWwDevice = "W", RxTopAddr = 1, RyTopAddr = 2, RWrTopAddr = 100, RWwTopAddr = 200 };

            var copy = new CCLinkParam(param);

            // Both sides are packed into object arrays so that one assertion compares all nine
            // copied values.
            Assert.Equal(new object[] { 3, "X", "Y", "D", "W", 1, 2, 100, 200 },
                new object[] { copy.StationNum, copy.RxDevice, copy.RyDevice, copy.RWrDevice, copy.RWwDevice, copy.RxTopAddr, copy.RyTopAddr, copy.RWrTopAddr, copy.RWwTopAddr });
            // The name lists are static and apply to any instance: X is allowed only for RX, and Y
            // only for RY.
            Assert.Contains("X", CCLinkParam.RXDeviceItemNames);
            Assert.DoesNotContain("Y", CCLinkParam.RXDeviceItemNames);
            Assert.Contains("Y", CCLinkParam.RYDeviceItemNames);
            Assert.DoesNotContain("X", CCLinkParam.RYDeviceItemNames);
            Assert.DoesNotContain("X", CCLinkParam.RWrDeviceItemNames);
            Assert.DoesNotContain("Y", CCLinkParam.RWwDeviceItemNames);
            Assert.Contains("ZR", CCLinkParam.RWwDeviceItemNames);
        }

        //DataContractSerializerで往復し、共有するオフセット情報は一つのまま
        [Fact]
        public void EZSocketInfoRoundTripsThroughDataContractSerializer()
        {
            var shared = new OffsetSizeInfo { RefreshOffset = 0x10, Offset = 0x2000, Size = 4 };
            var info = new EZSocketInfo { NetworkNo = 1, StationNo = 5, XyTop = 0x50000, RxOffsetSizeInfo = shared, RyOffsetSizeInfo = shared, CcLinkType = CCLinkType.Slave };
            var serializer = new DataContractSerializer(typeof(EZSocketInfo));
            var stream = new MemoryStream();

            serializer.WriteObject(stream, info);
            // The write leaves the stream positioned at its end, so the position must be rewound
            // before ReadObject can read the XML back.
            stream.Position = 0;
            var back = (EZSocketInfo)serializer.ReadObject(stream);

            Assert.Equal(5, back.StationNo);
            Assert.Equal(0x50000, back.XyTop);
            Assert.Equal(CCLinkType.Slave, back.CcLinkType);
            // Offset is unsigned, so the expected value needs the u suffix for the comparison to
            // match.
            Assert.Equal(0x2000u, back.RxOffsetSizeInfo.Offset);
            // This passes only if the contract keeps object references; writing the shared info
            // twice would read back two separate copies.
            Assert.Same(back.RxOffsetSizeInfo, back.RyOffsetSizeInfo);
            // RwrOffsetSizeInfo was never set, so it must stay null after the round trip.
            Assert.Null(back.RwrOffsetSizeInfo);
        }
    }
}
