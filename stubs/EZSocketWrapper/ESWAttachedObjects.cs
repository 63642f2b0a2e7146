// スタンドイン: 通信オブジェクトにアタッチして使う EZSocket のオブジェクトの代わり（オープン中の模擬PLCに作用する）
using System.Collections.Generic;
using System.Linq;

namespace EZSocketWrapper
{
    //アタッチした通信オブジェクトのオープン中PLCに作用する
    public class ESWAttachedObject
    {
        private ESWCommunication comm;

        internal ESWAttachedObject()
        {
        }

        //オープン中の模擬PLC（未オープンならnull）
        internal SimulatedPlc Plc
        {
            get { return comm == null ? null : comm.OpenPlc; }
        }

        public int Attach(ESWCommunication comm)
        {
            this.comm = comm;
            return 0;
        }

        public int Detach()
        {
            comm = null;
            return 0;
        }
    }

    //CPUシステムオブジェクト（Q/Lシリーズ用）
    public class ESWCpuSystem : ESWAttachedObject
    {
        public static int CreateCpuSystem(ref ESWCpuSystem cpuSys)
        {
            cpuSys = new ESWCpuSystem();
            return 0;
        }

        public int GetCpuProductNumberInformation(ref string productNum)
        {
            if (Plc == null)
            {
                return SimulatedNetwork.ErrorNotOpen;
            }
            productNum = Plc.ProductNum;
            return 0;
        }

        public int CheckCPUType(ref string cpuName)
        {
            if (Plc == null)
            {
                return SimulatedNetwork.ErrorNotOpen;
            }
            cpuName = Plc.CpuName;
            return 0;
        }

        //装着ユニットのコピーを追加
        public int SearchCCLinkMaster(List<PlcUnitInfo> unitList)
        {
            if (Plc == null)
            {
                return SimulatedNetwork.ErrorNotOpen;
            }
            unitList.AddRange(Plc.Units.Select(u => new PlcUnitInfo { UnitType = u.UnitType, XyTop = u.XyTop, IsEtherAndIEField = u.IsEtherAndIEField, IsIQR = this is ESWCpuSystemW }));
            return 0;
        }
    }

    //CPUシステムオブジェクト（iQ-Rシリーズ用）
    public class ESWCpuSystemW : ESWCpuSystem
    {
        public static int CreateCpuSystemW(ref ESWCpuSystemW cpuSys)
        {
            cpuSys = new ESWCpuSystemW();
            return 0;
        }
    }

    //デバイスブロックオブジェクト（Q/Lシリーズ用）
    public class ESWDeviceBlock : ESWAttachedObject
    {
        public static int CreateDeviceBlock(ref ESWDeviceBlock devBlk)
        {
            devBlk = new ESWDeviceBlock();
            return 0;
        }

        public int ReadDirect(uint length, string device, ref ulong[] values)
        {
            return Plc == null ? SimulatedNetwork.ErrorNotOpen : Plc.ReadDevice(device, length, ref values);
        }

        public int WriteDirect(string device, ref ulong[] values)
        {
            return Plc == null ? SimulatedNetwork.ErrorNotOpen : Plc.WriteDevice(device, values);
        }
    }

    //デバイスブロックオブジェクト（iQ-Rシリーズ用）
    public class ESWDeviceBlockW : ESWDeviceBlock
    {
        public static int CreateDeviceBlockW(ref ESWDeviceBlockW devBlk)
        {
            devBlk = new ESWDeviceBlockW();
            return 0;
        }

        public int ReadDirect(uint length, string device, ref ulong[] values, bool bitDevice)
        {
            return ReadDirect(length, device, ref values);
        }

        public int WriteDirect(string device, ref ulong[] values, bool bitDevice)
        {
            return WriteDirect(device, ref values);
        }
    }

    //デバイスランダムオブジェクト（iQ-Rシリーズ用）
    public class ESWDeviceRandomW : ESWAttachedObject
    {
        public static int CreateDeviceRandomW(ref ESWDeviceRandomW devRnd)
        {
            devRnd = new ESWDeviceRandomW();
            return 0;
        }
    }

    //特殊ユニットオブジェクト（iQ-Rシリーズ用）：オープン中CPU経由のSLMP
    public class ESWSpecialUnitW : ESWAttachedObject
    {
        private byte[] request;
        private byte[] answer = new byte[0];
        private int lastError;

        public static int CreateSpecialUnitW(ref ESWSpecialUnitW spUnit)
        {
            spUnit = new ESWSpecialUnitW();
            return 0;
        }

        public int SetSLMPData(byte[] data)
        {
            if (Plc == null)
            {
                return SimulatedNetwork.ErrorNotOpen;
            }
            request = data;
            return 0;
        }

        //(ネットワーク, 局, ユニットI/O)のIO-Linkマスターへ送信し、応答を受信
        public int SLMPCommandSendRecieve(int networkNo, int stationNo, int unitIoNo, int cmdCode)
        {
            SimulatedIoLinkMaster master = Plc == null ? null : Plc.IoLinkMasters.FirstOrDefault(m => m.NetworkNo == networkNo && m.StationNo == stationNo && m.UnitIoNo == unitIoNo);
            answer = new byte[0];
            lastError = master == null || request == null ? SimulatedNetwork.ErrorNoMaster : 0;
            if (lastError == 0)
            {
                answer = master.Answer(request);
            }
            return lastError;
        }

        //応答は即時
        public int IsAccess()
        {
            return 0;
        }

        public int GetLastError()
        {
            return lastError;
        }

        public int GetSLMPSize(ref int size)
        {
            size = answer.Length;
            return 0;
        }

        public int GetSLMPData(ref int start, ref int size, ref byte[] data)
        {
            data = answer.Skip(start).Take(size).ToArray();
            return 0;
        }
    }
}
