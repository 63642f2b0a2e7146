// EZSocket のサンプル: 模擬 iQ-R PLC（stubs/EZSocketWrapper のスタンドイン）に接続して読み書きする
using System;
using EZSocket;
using EZSocketWrapper;

namespace EZSocketExample
{
    class Program
    {
        static void Main()
        {
            //模擬 iQ-R PLC（USB接続）
            SimulatedNetwork.Plcs.Add(new SimulatedPlc("R04CPU", "R-0001", ConnectType.Usb));

            EZSocketManager manager = EZSocketManager.Instance;
            var cpu = new CPUINFO { CpuName = "R04CPU", ProductNum = "R-0001", ConnectType = ConnectType.Usb };
            Console.WriteLine("Open: " + manager.EZSocketOpen(cpu));

            //D100～D102 の書込みと読出し
            ulong[] values = { 100, 200, 300 };
            manager.WriteDeviceValue(cpu, "D100", ref values, false);
            ulong[] readValues = null;
            manager.ReadDeviceValue(cpu, "D100", 3, ref readValues, false);
            Console.WriteLine("D100-D102: " + string.Join(", ", readValues));

            manager.End();
        }
    }
}
