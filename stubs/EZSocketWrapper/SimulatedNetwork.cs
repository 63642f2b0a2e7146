// スタンドイン: EZSocket の先にある PLC ネットワークの模擬（テストとサンプルがコードで組み立てる）
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace EZSocketWrapper
{
    //模擬PLCネットワーク
    public static class SimulatedNetwork
    {
        //エラーコード
        internal const int ErrorNoPlc = 1;
        internal const int ErrorNotOpen = 2;
        internal const int ErrorDevice = 3;
        internal const int ErrorNoMaster = 4;
        internal const int ErrorIndex = 5;

        private static List<SimulatedPlc> plcs = new List<SimulatedPlc>();
        private static List<KeyValuePair<int, string>> supportCpuTypes = new List<KeyValuePair<int, string>>();

        //ネットワーク上の模擬PLC
        public static List<SimulatedPlc> Plcs
        {
            get { return plcs; }
        }

        //ミドルウェアが対応するCPU種別（種別番号, 形名）
        public static List<KeyValuePair<int, string>> SupportCpuTypes
        {
            get { return supportCpuTypes; }
        }

        //すべてクリア
        public static void Clear()
        {
            plcs.Clear();
            supportCpuTypes.Clear();
        }

        //iQ-Rシリーズの形名か
        internal static bool IsIqr(string cpuName)
        {
            return cpuName != null && cpuName.StartsWith("R");
        }
    }

    //模擬PLC
    public class SimulatedPlc
    {
        //デバイス名：記号と番号（X, Y, B, W, SB, SWは16進）
        private static readonly Regex DevicePattern = new Regex(@"^(?:(?<hex>S[BW]|[XYBW])|(?<dec>U\w*\\G|[A-Z]+))(?<num>\w+)$");

        private string cpuName;
        private string productNum;
        private ConnectType connectType;
        private Dictionary<Tuple<string, int>, ulong> devices = new Dictionary<Tuple<string, int>, ulong>();
        private List<PlcUnitInfo> units = new List<PlcUnitInfo>();
        private List<SimulatedIoLinkMaster> ioLinkMasters = new List<SimulatedIoLinkMaster>();

        public SimulatedPlc(string cpuName, string productNum, ConnectType connectType)
        {
            this.cpuName = cpuName;
            this.productNum = productNum;
            this.connectType = connectType;
        }

        public string CpuName
        {
            get { return cpuName; }
        }

        public string ProductNum
        {
            get { return productNum; }
        }

        public ConnectType ConnectType
        {
            get { return connectType; }
        }

        //装着ユニット
        public List<PlcUnitInfo> Units
        {
            get { return units; }
        }

        //SLMPで接続するIO-Linkマスターユニット
        public List<SimulatedIoLinkMaster> IoLinkMasters
        {
            get { return ioLinkMasters; }
        }

        //デバイスの読出し（未書込みは0）
        public int ReadDevice(string device, uint length, ref ulong[] values)
        {
            string prefix;
            int number;
            if (!ParseDevice(device, out prefix, out number))
            {
                return SimulatedNetwork.ErrorDevice;
            }

            values = new ulong[length];
            for (int i = 0; i < length; i++)
            {
                devices.TryGetValue(Tuple.Create(prefix, number + i), out values[i]);
            }
            return 0;
        }

        //デバイスの書込み
        public int WriteDevice(string device, ulong[] values)
        {
            string prefix;
            int number;
            if (!ParseDevice(device, out prefix, out number))
            {
                return SimulatedNetwork.ErrorDevice;
            }

            for (int i = 0; i < values.Length; i++)
            {
                devices[Tuple.Create(prefix, number + i)] = values[i];
            }
            return 0;
        }

        private static bool ParseDevice(string device, out string prefix, out int number)
        {
            number = 0;
            Match match = DevicePattern.Match(device ?? string.Empty);
            bool isHex = match.Groups["hex"].Success;
            prefix = isHex ? match.Groups["hex"].Value : match.Groups["dec"].Value;

            return match.Success && int.TryParse(match.Groups["num"].Value, isHex ? NumberStyles.AllowHexSpecifier : NumberStyles.None, CultureInfo.InvariantCulture, out number);
        }
    }
}
