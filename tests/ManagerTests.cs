/*
 * Tests how EZSocketManager.Instance opens, keeps and closes connections and reads and writes
 * devices, running against SimulatedNetwork. PlcTestBase clears the network first. The constructor
 * here then adds one R04CPU and one Q03UDVCPU on USB. ReadOneWord shows which series' connection
 * is open.
 */
using EZSocketWrapper;
using Xunit;

namespace EZSocketTests
{
    public class ManagerTests : PlcTestBase
    {
        private readonly CPUINFO rCpu = UsbCpu("R04CPU", "R-0001");
        private readonly CPUINFO qCpu = UsbCpu("Q03UDVCPU", "Q-0001");
        private readonly SimulatedPlc rPlc;
        private readonly SimulatedPlc qPlc;

        /// <summary>
        /// Field initializers run before the base constructor clears SimulatedNetwork, so the PLCs
        /// are added here in the body; added in an initializer they would be wiped.
        /// </summary>
        public ManagerTests()
        {
            rPlc = AddPlc("R04CPU", "R-0001", ConnectType.Usb);
            qPlc = AddPlc("Q03UDVCPU", "Q-0001", ConnectType.Usb);
        }

        /// <summary>
        /// Reads D0 through the iQ-R (true) or Q/L (false) device block. An unwritten device reads
        /// 0, so the result is nonzero only when that series has no open PLC.
        /// </summary>
        private int ReadOneWord(bool isIqr)
        {
            ulong[] values = null;
            return manager.EZDeviceBlockReadDirect(isIqr, 1, "D0", ref values, false);
        }

        //同じ製造番号のCPUはオープンのまま、別のCPUは先にクローズ
        [Fact]
        public void OpenKeepsSameCpuAndClosesAnotherFirst()
        {
            Assert.Equal(0, manager.EZSocketOpen(rCpu));
            // No L-series PLC is on the network, so opening L02CPU would find nothing. A 0 here
            // means the shared product number R-0001 kept the R04CPU connection instead of
            // reopening.
            Assert.Equal(0, manager.EZSocketOpen(UsbCpu("L02CPU", "R-0001")));
            Assert.Equal(0, ReadOneWord(true));

            // Q-0001 differs, so the iQ-R connection is expected to close and the Q/L one to open.
            Assert.Equal(0, manager.EZSocketOpen(qCpu));
            Assert.NotEqual(0, ReadOneWord(true));
            Assert.Equal(0, ReadOneWord(false));

            manager.End();
            Assert.NotEqual(0, ReadOneWord(false));

            //製造番号のわからないCPUどうしは同じCPUとみなさない
            manager.EZSocketOpen(UsbCpu("R04CPU", null));
            // If two null product numbers counted as the same CPU, this open would be skipped and
            // the Q/L read below would fail.
            Assert.Equal(0, manager.EZSocketOpen(UsbCpu("Q03UDVCPU", null)));
            Assert.Equal(0, ReadOneWord(false));
        }

        [Fact]
        public void CpuNotOnNetworkFails()
        {
            var lCpu = UsbCpu("L02CPU", "L-0001");
            // A nonempty array, so the calls below are not taken for empty requests, which return
            // 0.
            ulong[] values = { 1 };

            Assert.NotEqual(0, manager.EZSocketOpen(lCpu));
            Assert.NotEqual(0, manager.ReadDeviceValue(lCpu, "D0", 1, ref values, false));
            Assert.NotEqual(0, manager.WriteDeviceValue(lCpu, "D0", ref values, false));
            Assert.NotEqual(0, manager.ReadBufferMemory(lCpu, 0, 0, 1, ref values));
        }

        [Fact]
        public void DetachedObjectsFailUntilAttachedAgain()
        {
            ulong[] values = null;
            manager.EZSocketOpen(rCpu);

            manager.AllDettach();
            // The finally re-attaches even when the assert fails, because the manager is shared
            // and later tests would otherwise start with detached objects.
            try
            {
                Assert.NotEqual(0, manager.ReadDeviceValue(rCpu, "D0", 1, ref values, false));
            }
            finally
            {
                manager.AllAttach();
            }
            Assert.Equal(0, manager.ReadDeviceValue(rCpu, "D0", 1, ref values, false));
        }

        [Theory]
        [InlineData("R04CPU")]
        [InlineData("Q03UDVCPU")]
        public void ReadDeviceValueReadsPlcDevices(string cpuName)
        {
            SimulatedPlc plc = cpuName == "R04CPU" ? rPlc : qPlc;
            // Written straight into the PLC, bypassing the manager. D numbers parse as decimal, so
            // this fills D100 to D102.
            plc.WriteDevice("D100", new ulong[] { 1, 2, 3 });
            ulong[] values = null;

            Assert.Equal(0, manager.ReadDeviceValue(cpuName == "R04CPU" ? rCpu : qCpu, "D100", 3, ref values, false));
            Assert.Equal(new ulong[] { 1, 2, 3 }, values);
        }

        [Theory]
        [InlineData("R04CPU")]
        [InlineData("Q03UDVCPU")]
        public void WriteDeviceValueWritesPlcDevices(string cpuName)
        {
            ulong[] values = { 7, 8 };

            Assert.Equal(0, manager.WriteDeviceValue(cpuName == "R04CPU" ? rCpu : qCpu, "D100", ref values, false));
            Assert.Equal(new ulong[] { 7, 8 }, Read(cpuName == "R04CPU" ? rPlc : qPlc, "D100", 2));
        }

        [Fact]
        public void ReadBufferMemoryReadsUnitBuffer()
        {
            // Seeds buffer memory as device U3\G21600, which unit 3 and offset 21600 are expected
            // to address.
            qPlc.WriteDevice(@"U3\G21600", new ulong[] { 5, 6 });
            ulong[] values = null;

            Assert.Equal(0, manager.ReadBufferMemory(qCpu, 3, 21600, 2, ref values));
            Assert.Equal(new ulong[] { 5, 6 }, values);
        }

        //デバイス名なし、長さ0、値なしは何もせず0（CPUがなくても）
        [Fact]
        public void EmptyRequestsReturnZeroAndLeaveValues()
        {
            var lCpu = UsbCpu("L02CPU", "L-0001");
            ulong[] values = { 9 };
            ulong[] none = null;

            // L02CPU is absent, so any open would fail. A 0 from each call means the manager
            // returns before opening, and values keeps its single 9.
            Assert.Equal(0, manager.ReadDeviceValue(lCpu, "", 1, ref values, false));
            Assert.Equal(0, manager.ReadDeviceValue(lCpu, null, 1, ref values, false));
            Assert.Equal(0, manager.ReadDeviceValue(lCpu, "D0", 0, ref values, false));
            Assert.Equal(0, manager.ReadBufferMemory(lCpu, 0, 0, 0, ref values));
            Assert.Equal(0, manager.WriteDeviceValue(lCpu, "", ref values, false));
            Assert.Equal(0, manager.WriteDeviceValue(lCpu, "D0", ref none, false));
            Assert.Equal(new ulong[] { 9 }, values);
        }

        //手動オープンでは読み書きでオープンしない
        [Fact]
        public void SocketOpenManualLeavesConnectionAlone()
        {
            ulong[] values = null;
            manager.SocketOpenManual = true;

            Assert.NotEqual(0, manager.ReadDeviceValue(rCpu, "D0", 1, ref values, false));
            manager.EZSocketOpen(qCpu);
            // Opening qCpu by hand does not make rCpu reachable; only the CPU opened by hand
            // reads.
            Assert.NotEqual(0, manager.ReadDeviceValue(rCpu, "D0", 1, ref values, false));
            Assert.Equal(0, manager.ReadDeviceValue(qCpu, "D0", 1, ref values, false));
        }
    }
}
