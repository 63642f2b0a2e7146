// EZSocket のサンプル: 模擬 iQ-R PLC（stubs/EZSocketWrapper のスタンドイン）に接続して読み書きする
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using EZSocket;
using EZSocketWrapper;

namespace EZSocketExample
{
    class Program
    {
        static void Main()
        {
            //模擬 iQ-R PLC（USB接続）：CC-Link IE Field マスターユニットと IO-Link マスターユニット
            var plc = new SimulatedPlc("R04CPU", "R-0001", ConnectType.Usb);
            // The unit's XyTop of 4 is the same number as the U4 prefix in the device address
            // written on the next line.
            plc.Units.Add(new PlcUnitInfo { UnitType = PlcUnitType.CC_IEF, XyTop = 4 });
            plc.WriteDevice(@"U4\G20557", new ulong[] { 0x4353, 0x472D, 0x3355, 0x302D, 0x0034 }); //局1の形名 "SC-GU3-04"
            // The three arguments 1, 2 and 0x10 are repeated in the same order by both ISDU calls
            // further down.
            plc.IoLinkMasters.Add(new SimulatedIoLinkMaster(1, 2, 0x10));
            SimulatedNetwork.Plcs.Add(plc);
            SimulatedNetwork.SupportCpuTypes.Add(new KeyValuePair<int, string>(0x4801, "R04CPU"));

            EZSocketManager manager = EZSocketManager.Instance;
            // Name, product number and connection type copy the values given to the simulated PLC
            // above, so this CPUINFO matches that PLC.
            var cpu = new CPUINFO { CpuName = "R04CPU", ProductNum = "R-0001", ConnectType = ConnectType.Usb };
            Console.WriteLine("Open: " + manager.EZSocketOpen(cpu));

            //D100～D102 の書込みと読出し
            ulong[] values = { 100, 200, 300 };
            manager.WriteDeviceValue(cpu, "D100", ref values, false);
            ulong[] readValues = null;
            // Reading a count of 3 from D100 covers exactly the three words D100 to D102 written
            // just above.
            manager.ReadDeviceValue(cpu, "D100", 3, ref readValues, false);
            Console.WriteLine("D100-D102: " + string.Join(", ", readValues));

            //CPU と局の検索
            List<CPUINFO> before = manager.GetSearchResult();
            manager.Search();
            // The lambda compares list references, so the wait ends once GetSearchResult returns a
            // different list object than the one saved before Search, or after 10000 ms; the loop
            // below runs either way.
            SpinWait.SpinUntil(() => manager.GetSearchResult() != before, 10000);
            foreach (CPUINFO found in manager.GetSearchResult())
            {
                Console.WriteLine("CPU: " + found.CpuName + " (" + found.ConnectType + ", type 0x" + found.CpuType.ToString("X") + ", product " + found.ProductNum + ")");
                foreach (PlcUnitInfo unit in found.UnitList)
                {
                    foreach (CcSlaveInfo station in unit.SlaveInfos)
                    {
                        Console.WriteLine("  " + unit.UnitType + " station " + station.StationNum + ": " + station.ccSlave + ", network " + station.networkNo);
                    }
                }
            }

            //IO-Link ISDU パラメータ（アプリケーション固有タグ）の書込みと読出し
            byte errorCode;
            byte additionalCode;
            manager.SLMP_ISDUWrite(cpu, 1, 0x0018, 0, Encoding.ASCII.GetBytes("TAG-01"), 1, 2, 0x10, out errorCode, out additionalCode);
            // errorCode and additionalCode are overwritten by this read, so the line below prints
            // the read's error code, not the write's.
            byte[] tag = manager.SLMP_ISDURead(cpu, 1, 0x0018, 0, 1, 2, 0x10, out errorCode, out additionalCode);
            Console.WriteLine("ISDU 0x0018: " + Encoding.ASCII.GetString(tag) + " (error 0x" + errorCode.ToString("X2") + ")");

            // End comes after every call that uses the manager.
            manager.End();
        }
    }
}
