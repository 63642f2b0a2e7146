/*
 * Gives each test a fresh start on the shared EZSocketManager.Instance and the static
 * SimulatedNetwork. The constructor, run before every test, empties the network, turns off manual
 * open and closes any connection. The assembly attribute keeps tests from running in parallel on
 * that state.
 */
using EZSocket;
using EZSocketWrapper;
using Xunit;

//EZSocketManager.Instanceと模擬ネットワークを共有するため並列実行しない
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EZSocketTests
{
    //模擬ネットワークとEZSocketManager.Instanceを共有するテストの共通部分
    public abstract class PlcTestBase
    {
        protected readonly EZSocketManager manager = EZSocketManager.Instance;

        protected PlcTestBase()
        {
            SimulatedNetwork.Clear();
            manager.SocketOpenManual = false;
            manager.EZSocketClose();
        }

        protected static SimulatedPlc AddPlc(string cpuName, string productNum, ConnectType connectType)
        {
            var plc = new SimulatedPlc(cpuName, productNum, connectType);
            SimulatedNetwork.Plcs.Add(plc);
            return plc;
        }

        //USB接続のCPU情報
        protected static CPUINFO UsbCpu(string cpuName, string productNum)
        {
            return new CPUINFO { CpuName = cpuName, ProductNum = productNum, ConnectType = ConnectType.Usb };
        }

        /// <summary>
        /// Reads straight from the SimulatedPlc, not through the manager; unwritten devices come
        /// back 0.
        /// </summary>
        protected static ulong[] Read(SimulatedPlc plc, string device, uint length)
        {
            ulong[] values = null;
            plc.ReadDevice(device, length, ref values);
            return values;
        }
    }
}
