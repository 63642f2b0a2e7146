// スタンドイン: Mitsubishi EZSocket ミドルウェアの .NET ラッパー（EZSocketWrapper）の型の代わり
using System.Collections.Generic;

namespace EZSocketWrapper
{
    //シリーズ種別
    public enum SeriesType
    {
        Q,
        L,
        Iqr,
    }

    //接続種別
    public enum ConnectType
    {
        Usb,
        Ether,
    }

    //ユニット種別
    public enum PlcUnitType
    {
        CC_IEF,
        CC_IE_TSN,
        ENHANCED_SERIAL,
        CC_LINK,
        CC_IE_FIELD_MASTER_PCU,
        LINK_IQ_R,
        CCLINK_IQR_OR_HIDEN_ETH,
    }

    //局種別
    public enum CcSlave
    {
        Undefined,
        RemoteIoStation,
        RemoteDeviceStation,
        ScGu3_04,
        ScHg1Cef,
        ScLg1Cef,
        ScLg2Cef,
    }

    //定数
    public static class Const
    {
        public const int CcStationMax = 64;                 //CC-Link局数
        public const int IefStationMax = 120;               //CC-Link IE Field局数
        public const ushort MakerCodeSolnotro = 0x0363;     //自社のメーカーコード
    }

    //CPU情報
    public class CPUINFO
    {
        private List<PlcUnitInfo> unitList = new List<PlcUnitInfo>();

        public string CpuName { get; set; }
        public string ProductNum { get; set; }
        public int CpuType { get; set; }
        public ConnectType ConnectType { get; set; }

        public List<PlcUnitInfo> UnitList
        {
            get { return unitList; }
        }

        //CPU名からシリーズを判定
        public SeriesType SeriesType
        {
            get
            {
                if (SimulatedNetwork.IsIqr(CpuName))
                {
                    return SeriesType.Iqr;
                }
                return CpuName != null && CpuName.StartsWith("L") ? SeriesType.L : SeriesType.Q;
            }
        }

        //Ether検索で見つかった模擬PLC
        internal SimulatedPlc SearchedPlc { get; set; }
    }

    //オープンパラメータ
    public class ECMOPEN
    {
        private CPUINFO cpuInfo;

        public ECMOPEN(CPUINFO cpuInfo)
        {
            this.cpuInfo = cpuInfo;
        }

        public CPUINFO CpuInfo
        {
            get { return cpuInfo; }
        }
    }

    //ユニット情報
    public class PlcUnitInfo
    {
        private List<CcSlaveInfo> slaveInfos = new List<CcSlaveInfo>();

        public PlcUnitType UnitType { get; set; }
        public int XyTop { get; set; }
        public bool IsIQR { get; set; }
        public bool IsEtherAndIEField { get; set; }
        public int TotalNumbOfConnectedDevices { get; set; }

        public List<CcSlaveInfo> SlaveInfos
        {
            get { return slaveInfos; }
        }
    }

    //局情報
    public class CcSlaveInfo
    {
        public int StationNum { get; set; }
        public ushort MakerCode { get; set; }
        public CcSlave ccSlave { get; set; }
        public int StationInfo { get; set; }
        public int networkNo { get; set; }
        public uint rxOffset { get; set; }
        public uint rxSize { get; set; }
        public uint ryOffset { get; set; }
        public uint rySize { get; set; }
        public uint rwrOffset { get; set; }
        public uint rwrSize { get; set; }
        public uint rwwOffset { get; set; }
        public uint rwwSize { get; set; }
    }
}
