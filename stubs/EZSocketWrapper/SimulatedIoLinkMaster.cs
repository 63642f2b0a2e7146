// スタンドイン: SLMPで接続するIO-Linkマスターユニットの模擬（src/SlmpClient の要求フレームに応答する）
using System;
using System.Collections.Generic;
using System.Linq;

namespace EZSocketWrapper
{
    //模擬IO-Linkマスターユニット
    public class SimulatedIoLinkMaster
    {
        private const int MemoryWords = 65536;                  //マスターメモリのワード数
        private const int ReqHeaderSize = 19;                   //要求ヘッダのサイズ
        private const ushort ResFType = 0x00D4;                 //応答のFType
        private const ushort EndCodeOutOfRange = 0xC056;        //範囲外
        private const ushort EndCodeUnsupported = 0xC059;       //未対応コマンド
        private const ushort StatusIndexNotAvailable = 0x8011;  //IO-Link "index not available"

        private int networkNo;
        private int stationNo;
        private int unitIoNo;
        private Dictionary<Tuple<ushort, ushort, byte>, byte[]> parameters = new Dictionary<Tuple<ushort, ushort, byte>, byte[]>();
        private ushort[] memory = new ushort[MemoryWords];

        public SimulatedIoLinkMaster(int networkNo, int stationNo, int unitIoNo)
        {
            this.networkNo = networkNo;
            this.stationNo = stationNo;
            this.unitIoNo = unitIoNo;
        }

        public int NetworkNo
        {
            get { return networkNo; }
        }

        public int StationNo
        {
            get { return stationNo; }
        }

        public int UnitIoNo
        {
            get { return unitIoNo; }
        }

        //要求フレームへの応答フレーム
        internal byte[] Answer(byte[] request)
        {
            ushort command = BitConverter.ToUInt16(request, 15);
            ushort subCommand = BitConverter.ToUInt16(request, 17);
            ushort endCode = 0;
            List<byte> data = new List<byte>();

            if (command == 0x5000 && (subCommand == 0x0002 || subCommand == 0x0003))
            {
                //ISDU読出し・書込み：要求数, ポート, インデックス, サブインデックス, 予約
                var key = Tuple.Create(BitConverter.ToUInt16(request, ReqHeaderSize + 2), BitConverter.ToUInt16(request, ReqHeaderSize + 4), request[ReqHeaderSize + 6]);
                data.AddRange(request.Skip(ReqHeaderSize).Take(8));
                if (subCommand == 0x0003)
                {
                    parameters[key] = request.Skip(ReqHeaderSize + 10).Take(BitConverter.ToUInt16(request, ReqHeaderSize + 8)).ToArray();
                    data.AddRange(BitConverter.GetBytes((ushort)0));
                }
                else
                {
                    byte[] value;
                    bool found = parameters.TryGetValue(key, out value);
                    data.AddRange(BitConverter.GetBytes(found ? (ushort)0 : StatusIndexNotAvailable));
                    data.AddRange(BitConverter.GetBytes((ushort)(found ? value.Length : 0)));
                    data.AddRange(found ? value : new byte[0]);
                }
            }
            else if (command == 0x0613 || command == 0x1613)
            {
                //メモリ読出し・書込み：先頭アドレス, ワード数
                uint startAddr = BitConverter.ToUInt32(request, ReqHeaderSize);
                ushort words = BitConverter.ToUInt16(request, ReqHeaderSize + 4);
                if ((long)startAddr + words > MemoryWords)
                {
                    endCode = EndCodeOutOfRange;
                }
                else
                {
                    for (int i = 0; i < words; i++)
                    {
                        if (command == 0x0613)
                        {
                            data.AddRange(BitConverter.GetBytes(memory[startAddr + i]));
                        }
                        else
                        {
                            memory[startAddr + i] = BitConverter.ToUInt16(request, ReqHeaderSize + 6 + i * 2);
                        }
                    }
                }
            }
            else
            {
                endCode = EndCodeUnsupported;
            }

            //応答ヘッダ：シリアルNo.～予約はエコー
            List<byte> answer = new List<byte>(BitConverter.GetBytes(ResFType));
            answer.AddRange(request.Skip(2).Take(9));
            answer.AddRange(BitConverter.GetBytes((ushort)(2 + data.Count)));
            answer.AddRange(BitConverter.GetBytes(endCode));
            answer.AddRange(data);
            return answer.ToArray();
        }
    }
}
