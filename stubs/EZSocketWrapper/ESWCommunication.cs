// スタンドイン: EZSocket の通信オブジェクトとシステムオブジェクトの代わり（模擬PLCネットワークに接続する）
using System.Collections.Generic;
using System.Linq;

namespace EZSocketWrapper
{
    //通信オブジェクト（Q/Lシリーズ用）
    public class ESWCommunication
    {
        private bool isIqr;
        private SimulatedPlc openPlc;

        internal ESWCommunication(bool isIqr)
        {
            this.isIqr = isIqr;
        }

        //オープン中の模擬PLC
        internal SimulatedPlc OpenPlc
        {
            get { return openPlc; }
        }

        public static int CreateCommunication(ref ESWCommunication comm)
        {
            comm = new ESWCommunication(false);
            return 0;
        }

        //Etherは検索で見つかったPLC、USBはシリーズ記号が同じPLCに接続
        public int Open(ECMOPEN ecmOpen)
        {
            CPUINFO cpuInfo = ecmOpen.CpuInfo;
            SimulatedPlc plc;
            if (cpuInfo.ConnectType == ConnectType.Ether)
            {
                plc = SimulatedNetwork.Plcs.Contains(cpuInfo.SearchedPlc) ? cpuInfo.SearchedPlc : null;
            }
            else
            {
                plc = SimulatedNetwork.Plcs.FirstOrDefault(p => p.ConnectType == ConnectType.Usb && p.CpuName.Substring(0, 1) == cpuInfo.CpuName.Substring(0, 1));
            }

            //ドライバが対応しないシリーズは接続不可
            if (plc == null || SimulatedNetwork.IsIqr(plc.CpuName) != isIqr)
            {
                return SimulatedNetwork.ErrorNoPlc;
            }

            openPlc = plc;
            return 0;
        }

        public int Close()
        {
            openPlc = null;
            return 0;
        }

        //Ether上の自ドライバのPLC数
        public int SearchCpuListOnEther(int timeOut, ref int count)
        {
            count = EtherPlcs().Count();
            return 0;
        }

        public int GetCpuListOnEther(int count, ref List<CPUINFO> cpuList)
        {
            cpuList = EtherPlcs().Take(count).Select(p => new CPUINFO { CpuName = p.CpuName, ConnectType = ConnectType.Ether, SearchedPlc = p }).ToList();
            return 0;
        }

        private IEnumerable<SimulatedPlc> EtherPlcs()
        {
            return SimulatedNetwork.Plcs.Where(p => p.ConnectType == ConnectType.Ether && SimulatedNetwork.IsIqr(p.CpuName) == isIqr);
        }
    }

    //通信オブジェクト（iQ-Rシリーズ用）
    public class ESWCommunicationW : ESWCommunication
    {
        private ESWCommunicationW() : base(true)
        {
        }

        public static int CreateCommunicationW(ref ESWCommunicationW comm)
        {
            comm = new ESWCommunicationW();
            return 0;
        }
    }

    //システムオブジェクト（Q/Lシリーズ用）
    public class ESWSystem
    {
        public static int CreateSystem(ref ESWSystem sys)
        {
            sys = new ESWSystem();
            return 0;
        }

        public int GetSupportCpuTypeSizeEX(ref int size)
        {
            size = SupportCpuTypes(false).Count;
            return 0;
        }

        public int GetSupportCpuTypeEX(int index, ref int cpuTypeNum, ref string cpuTypeStr)
        {
            return GetSupportCpuType(SupportCpuTypes(false), index, ref cpuTypeNum, ref cpuTypeStr);
        }

        //シリーズ別の対応CPU種別
        internal static List<KeyValuePair<int, string>> SupportCpuTypes(bool isIqr)
        {
            return SimulatedNetwork.SupportCpuTypes.Where(t => SimulatedNetwork.IsIqr(t.Value) == isIqr).ToList();
        }

        internal static int GetSupportCpuType(List<KeyValuePair<int, string>> cpuTypes, int index, ref int cpuTypeNum, ref string cpuTypeStr)
        {
            if (index < 0 || index >= cpuTypes.Count)
            {
                return SimulatedNetwork.ErrorIndex;
            }

            cpuTypeNum = cpuTypes[index].Key;
            cpuTypeStr = cpuTypes[index].Value;
            return 0;
        }
    }

    //システムオブジェクト（iQ-Rシリーズ用）
    public class ESWSystemW
    {
        public static int CreateSystemW(ref ESWSystemW sys)
        {
            sys = new ESWSystemW();
            return 0;
        }

        public int GetSupportCpuTypeSize(ref int size)
        {
            size = ESWSystem.SupportCpuTypes(true).Count;
            return 0;
        }

        public int GetSupportCpuType(int index, ref int cpuTypeNum, ref string cpuTypeStr)
        {
            return ESWSystem.GetSupportCpuType(ESWSystem.SupportCpuTypes(true), index, ref cpuTypeNum, ref cpuTypeStr);
        }
    }
}
