/*
 * Tests EZSocketManager.Search, whose result arrives in the background; the Search helper waits
 * for a new result list. Each test seeds PLCs, CPU types or unit buffer memory, then checks the
 * CPU list or the stations found on each unit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EZSocketWrapper;
using Xunit;

namespace EZSocketTests
{
    public class SearchTests : PlcTestBase
    {
        //検索を実行して新しい結果を待つ
        private List<CPUINFO> Search()
        {
            // Compared by reference, so a result counts only if the manager replaces the list.
            // After 10 s SpinUntil gives false and the test fails.
            List<CPUINFO> before = manager.GetSearchResult();
            manager.Search();
            Assert.True(SpinWait.SpinUntil(() => manager.GetSearchResult() != before, 10000));
            return manager.GetSearchResult();
        }

        private static void Fill(SimulatedPlc plc, int xyTop, int offset, params ulong[] values)
        {
            // Buffer memory of the unit at XyTop; for example Fill(plc, 2, 1, 3) sets U2\G1 to 3.
            plc.WriteDevice("U" + xyTop + "\\G" + offset, values);
        }

        //形名を下位バイトから詰めたワード列
        private static ulong[] ModelName(string name)
        {
            // Packs two characters per word, the first in the low byte. "SC-GU3-04" gives 5 words:
            // the first is 'S' | 'C' << 8 = 0x4353, and the last holds '4' alone.
            return Enumerable.Range(0, (name.Length + 1) / 2).Select(i => (ulong)(name[i * 2] | (i * 2 + 1 < name.Length ? name[i * 2 + 1] << 8 : 0))).ToArray();
        }

        [Fact]
        public void SearchFindsEtherAndUsbCpusWithTypeAndProductNumber()
        {
            SimulatedNetwork.SupportCpuTypes.Add(new KeyValuePair<int, string>(0x0041, "Q03UDVCPU"));
            SimulatedNetwork.SupportCpuTypes.Add(new KeyValuePair<int, string>(0x4800, "R08CPU"));
            SimulatedNetwork.SupportCpuTypes.Add(new KeyValuePair<int, string>(0x4801, "R04CPU"));
            AddPlc("Q03UDVCPU", "Q-0001", ConnectType.Ether);
            AddPlc("R04CPU", "R-0001", ConnectType.Ether);
            AddPlc("L02CPU", "L-0001", ConnectType.Usb);

            List<CPUINFO> found = Search();

            // Ether CPUs are expected first. 0x0041 and 0x4801 show up as 65 and 18433, R08CPU
            // goes unused, and L02CPU, which has no entry, gets type 0.
            Assert.Equal(new[] { "Q03UDVCPU:Ether:65:Q-0001", "R04CPU:Ether:18433:R-0001", "L02CPU:Usb:0:L-0001" },
                found.Select(c => c.CpuName + ":" + c.ConnectType + ":" + c.CpuType + ":" + c.ProductNum));
        }

        //自社局とEFフラグの局だけを、局情報・種別・オフセットとともに一覧
        [Fact]
        public void SearchListsMakersCcLinkStations()
        {
            SimulatedPlc plc = AddPlc("Q03UDVCPU", "Q-0001", ConnectType.Usb);
            plc.Units.Add(new PlcUnitInfo { UnitType = PlcUnitType.CC_LINK, XyTop = 2 });
            // G1 = 3 is the expected device count. Station entries sit 32 words apart from G21600,
            // with the maker code in word 2. G32 and G33 give StationInfo 17 and 34. G992, G1120,
            // G1376 and G1248 hold (offset, size) pairs for RX, RY, RWr and RWw, one pair per
            // listed station.
            Fill(plc, 2, 1, 3);
            Fill(plc, 2, 21600, 0x0001, 0, Const.MakerCodeSolnotro, 0, 0, 0, 0x0002, 0x0100);
            Fill(plc, 2, 21632, 0x0005, 0, 0x1234, 0, 0, 0, 0x0001, 0);
            // Differs from the entry above only in its first word (0x0001 instead of 0x0005), and
            // is expected to be left out.
            Fill(plc, 2, 21664, 0x0001, 0, 0x1234, 0, 0, 0, 0x0001, 0);
            Fill(plc, 2, 32, 0x11, 0x22);
            Fill(plc, 2, 992, 0x10, 0x20, 1, 2);
            Fill(plc, 2, 1120, 0x30, 0x40, 3, 4);
            Fill(plc, 2, 1376, 0x50, 0x60, 5, 6);
            Fill(plc, 2, 1248, 0x70, 0x80, 7, 8);

            PlcUnitInfo unit = Search().Single().UnitList.Single();

            Assert.Equal(3, unit.TotalNumbOfConnectedDevices);
            Assert.False(unit.IsIQR);
            Assert.Equal(new[] { "1:867:RemoteDeviceStation:17:16,32,48,64,80,96,112,128", "2:4660:RemoteIoStation:34:1,2,3,4,5,6,7,8" },
                unit.SlaveInfos.Select(s => s.StationNum + ":" + s.MakerCode + ":" + s.ccSlave + ":" + s.StationInfo + ":" + string.Join(",", s.rxOffset, s.rxSize, s.ryOffset, s.rySize, s.rwrOffset, s.rwrSize, s.rwwOffset, s.rwwSize)));
        }

        //形名のある局だけを、形名からの種別、SW0040のネットワーク番号、オフセットとともに一覧
        [Fact]
        public void SearchListsNamedIEFieldStations()
        {
            SimulatedPlc plc = AddPlc("R04CPU", "R-0001", ConnectType.Usb);
            plc.Units.Add(new PlcUnitInfo { UnitType = PlcUnitType.CC_IEF, XyTop = 4 });
            plc.Units.Add(new PlcUnitInfo { UnitType = PlcUnitType.CC_IE_TSN, XyTop = 5, IsEtherAndIEField = true });
            plc.WriteDevice("SW0040", new ulong[] { 7 });
            // Station n's block starts at G20512 + 32 * n, with the maker code at +9 and the model
            // name at +13. Each named station gets network number 7 from SW0040.
            Fill(plc, 4, 20512 + 32 + 9, Const.MakerCodeSolnotro);
            Fill(plc, 4, 20512 + 32 + 13, ModelName("SC-GU3-04"));
            Fill(plc, 4, 20512 + 64 + 13, ModelName("SC-LG2-CEF-P"));
            // An unknown name is still listed, as Undefined, and "SC-LG2-CEF-P" still maps to
            // ScLg2Cef.
            Fill(plc, 4, 20512 + 96 + 13, ModelName("AB-OTHER"));
            // These tables sit 256 words apart in the order RX, RY, RWw, RWr, and their pairs are
            // expected as station 2's.
            Fill(plc, 4, 19458, 0x100, 0x10);
            Fill(plc, 4, 19714, 0x200, 0x20);
            Fill(plc, 4, 20226, 0x300, 0x30);
            Fill(plc, 4, 19970, 0x400, 0x40);
            // For the unit flagged IsEtherAndIEField, the station area is read 2000000 words
            // higher.
            Fill(plc, 5, 2000000 + 20512 + 32 + 13, ModelName("SC-HG1-CEF"));

            List<PlcUnitInfo> units = Search().Single().UnitList;

            Assert.True(units[0].IsIQR);
            Assert.Equal(3, units[0].TotalNumbOfConnectedDevices);
            Assert.Equal(new[] { "1:867:ScGu3_04:7", "2:0:ScLg2Cef:7", "3:0:Undefined:7" },
                units[0].SlaveInfos.Select(s => s.StationNum + ":" + s.MakerCode + ":" + s.ccSlave + ":" + s.networkNo));
            CcSlaveInfo second = units[0].SlaveInfos[1];
            Assert.Equal(new uint[] { 0x100, 0x10, 0x200, 0x20, 0x300, 0x30, 0x400, 0x40 },
                new[] { second.rxOffset, second.rxSize, second.ryOffset, second.rySize, second.rwrOffset, second.rwrSize, second.rwwOffset, second.rwwSize });
            Assert.Equal(CcSlave.ScHg1Cef, units[1].SlaveInfos.Single().ccSlave);
        }
    }
}
