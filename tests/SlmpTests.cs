/*
 * Tests drive SLMP ISDU and dual-port memory calls through the base class's manager against one
 * simulated PLC on USB. An IO-Link master is registered at network 1, station 2, unit I/O 0x10.
 * Write-then-read tests check that values come back with zero error codes. Other tests check the
 * error outputs for an unwritten index, a station without a master, and a read past the end of
 * memory.
 */
using EZSocketWrapper;
using Xunit;

namespace EZSocketTests
{
    //iQ-R CPU経由でIO-Linkマスターユニットと SLMP 通信
    public class SlmpTests : PlcTestBase
    {
        private const int NetworkNo = 1;
        private const int StationNo = 2;
        private const int UnitIoNo = 0x10;

        /// <summary>
        /// The model and name match the strings passed to AddPlc, so the calls address that
        /// simulated PLC.
        /// </summary>
        private readonly CPUINFO cpu = UsbCpu("R04CPU", "R-0001");

        public SlmpTests()
        {
            AddPlc("R04CPU", "R-0001", ConnectType.Usb).IoLinkMasters.Add(new SimulatedIoLinkMaster(NetworkNo, StationNo, UnitIoNo));
        }

        [Fact]
        public void IsduWriteThenReadReturnsValue()
        {
            byte errorCode;
            byte additionalCode;

            manager.SLMP_ISDUWrite(cpu, 1, 0x0040, 2, new byte[] { 1, 2, 3 }, NetworkNo, StationNo, UnitIoNo, out errorCode, out additionalCode);
            // Both codes are unsigned bytes, so a sum of zero means each one is zero.
            Assert.Equal(0, errorCode + additionalCode);

            byte[] value = manager.SLMP_ISDURead(cpu, 1, 0x0040, 2, NetworkNo, StationNo, UnitIoNo, out errorCode, out additionalCode);
            Assert.Equal(new byte[] { 1, 2, 3 }, value);
            Assert.Equal(0, errorCode + additionalCode);
        }

        //書込みのないインデックスはIO-Linkのエラー（0x80, 0x11）
        [Fact]
        public void IsduReadOfUnwrittenIndexGivesIoLinkError()
        {
            byte errorCode;
            byte additionalCode;

            // xUnit creates a new class instance for every test, so no other test's writes can
            // affect index 0x0041 here.
            byte[] value = manager.SLMP_ISDURead(cpu, 1, 0x0041, 0, NetworkNo, StationNo, UnitIoNo, out errorCode, out additionalCode);

            Assert.Empty(value);
            Assert.Equal(0x80, errorCode);
            Assert.Equal(0x11, additionalCode);
        }

        [Fact]
        public void IsduReadOfStationWithoutMasterIsEmpty()
        {
            byte errorCode;
            byte additionalCode;
            manager.SLMP_ISDUWrite(cpu, 1, 0x0040, 0, new byte[] { 5 }, NetworkNo, StationNo, UnitIoNo, out errorCode, out additionalCode);

            // The index was written at station 2, but station 3 has no master, so the read returns
            // nothing. The error codes are not checked.
            Assert.Empty(manager.SLMP_ISDURead(cpu, 1, 0x0040, 0, NetworkNo, StationNo + 1, UnitIoNo, out errorCode, out additionalCode));
        }

        [Fact]
        public void DualPortMemoryWriteThenReadReturnsWords()
        {
            ushort errorCode;

            // The value 0xFFFF checks that the full ushort range survives the round trip.
            manager.SLMP_DualPortMemoryWrite(cpu, 100, 3, new ushort[] { 0x1234, 0, 0xFFFF }, NetworkNo, StationNo, UnitIoNo, out errorCode);
            Assert.Equal(0, errorCode);

            Assert.Equal(new ushort[] { 0x1234, 0, 0xFFFF }, manager.SLMP_DualPortMemoryRead(cpu, 100, 3, NetworkNo, StationNo, UnitIoNo, out errorCode));
            Assert.Equal(0, errorCode);
        }

        //メモリ末尾を超える読出しは終了コードのみ
        [Fact]
        public void DualPortMemoryReadPastEndGivesEndCode()
        {
            ushort errorCode;

            // The read starts at 65535, so its second word would fall at 65536, past the largest
            // ushort address.
            Assert.Empty(manager.SLMP_DualPortMemoryRead(cpu, 65535, 2, NetworkNo, StationNo, UnitIoNo, out errorCode));
            Assert.NotEqual(0, errorCode);
        }
    }
}
