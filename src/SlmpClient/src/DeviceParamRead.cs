/*
 * Reads one parameter, addressed by port, index and subindex. The caller sets ReqPortNo, ReqIndex
 * and ReqSubindex. CreateRequestFrame packs them into an 8-byte data part on the command's ReqPdu.
 * GetResponseResult runs the reply through ResPdu, checks that the echoed header matches the
 * request, and then splits the 12-byte fixed part and the trailing parameter bytes into the Res
 * properties.
 */
namespace SlmpClient
{
    public class DeviceParamRead : ISlmpCmd
    {
        //正常なレスポンスフレームのバイナリーデータの幅
        private const int MinResData = 12;

        //コマンド種別
        private const ushort CmdIoLink   = 0x5000;

        //サブコマンド種別
        private const ushort SubCmdDevParamRd = 0x0002;

        //リクエスト数の固定値
        private const ushort ReqNumValue = 0x0001;

        //予約フィールドの固定値
        private const byte ReqReserved = 0x0;

        //--- Req関連
        //reqPortNo
        private ushort reqPortNo = 0;

        //reqIndex
        private ushort reqIndex = 0;

        //reqSubindex
        private byte reqSubindex = 0;

        //--- Res関連
        private ushort resNum = 0;                            //レスポンスパラメータ数
        private ushort resIndex = 0;                          //インデックス番号
        private byte resSubindex = 0;                         //サブインデックス番号
        private byte resReserved = 0;                         //予約フィールド
        private ushort resResultStatus = 0;                   //実行結果
        private ushort resParameterSize = 0;                  //パラメータサイズ

        //--- 変数定義
        private ReqMtPdu reqPdu = new ReqMtPdu();       //MTリクエスト
        private ResMtPdu resPdu = new ResMtPdu();                     //MTレスポンス

        /// <summary>
        /// ResPortNo reports 0xFFFF until a reply has been accepted, and each accepted reply
        /// overwrites it.
        /// </summary>
        private ushort resPortNo = 0xFFFF;                            //ポート番号
        private byte[] resParameterValue = new byte[0];               //パラメータ値

        //リクエストPDU
        public ReqMtPdu ReqPdu
        {
            get { return reqPdu; }
        }

        //レスポンスPDU
        public ResMtPdu ResPdu
        {
            get { return resPdu; }
        }

        //reqNumの読込
        public ushort ReqNum
        {
            // Fixed at 1: each request asks for exactly one parameter.
            get { return ReqNumValue; }
        }

        //reqPortNoの書込
        public ushort ReqPortNo
        {
            get { return reqPortNo; }
            set
            {
                reqPortNo = value;
            }
        }

        //reqIndexの書込
        public ushort ReqIndex
        {
            get { return reqIndex; }
            set
            {
                reqIndex = value;
            }
        }

        //reqSubindexの書込
        public byte ReqSubindex
        {
            get { return reqSubindex; }
            set
            {
                reqSubindex = value;
            }
        }

        //resNumの読込
        public ushort ResNum
        {
            get { return resNum; }
        }

        //resPortNoの読込
        public ushort ResPortNo
        {
            get { return resPortNo; }
        }

        //resIndexの読込
        public ushort ResIndex
        {
            get { return resIndex; }
        }

        //resSubindexの読込
        public byte ResSubindex
        {
            get { return resSubindex; }
        }

        //resResultStatusの読込
        public ushort ResResultStatus
        {
            get { return resResultStatus; }
        }

        //resParameterSizeの読込
        public ushort ResParameterSize
        {
            get { return resParameterSize; }
        }

        //resParameterValueの読込
        public byte[] ResParameterValue
        {
            get { return resParameterValue; }
        }

        /// <summary>
        /// 要求データの作成
        /// </summary>
        /// <returns>要求データを返す</returns>
        public byte[] CreateRequestFrame()
        {
            //コマンド指定
            ReqPdu.Command    = CmdIoLink;
            ReqPdu.SubCommand = SubCmdDevParamRd;

            //バイナリフレームの生成
            byte[] data = new byte[8];
            // Data layout, with 16-bit values low byte first: 0-1 request count (1), 2-3 port, 4-5
            // index, 6 subindex, 7 reserved 0. Example: port 2, index 0x0010, subindex 1 gives 01
            // 00 02 00 10 00 01 00.
            data[0] = Util.DownByte(ReqNumValue);
            data[1] = Util.UpprByte(ReqNumValue);
            data[2] = Util.DownByte(reqPortNo);
            data[3] = Util.UpprByte(reqPortNo);
            data[4] = Util.DownByte(reqIndex);
            data[5] = Util.UpprByte(reqIndex);
            data[6] = reqSubindex;
            data[7] = ReqReserved;

            ReqPdu.ReqData = data;

            //バイナリデータの作成
            return ReqPdu.GetBinaryReqFrame();
        }

        /// <summary>
        /// レスポンスデータより結果を取得
        /// </summary>
        /// <param name="resFrame">レスポンスデータ</param>
        /// <returns>成功ならtrue返す、失敗ならfalse返す</returns>
        public bool GetResponseResult(byte[] resFrame)
        {
            //初期化
            resParameterValue = new byte[0];

            //レスポンスデータの取得
            byte[] resData = ResPdu.GetResData(resFrame);

            //エラーチェック
            if (ResPdu.FType != ResMtPdu.CorrectFType)
            {
                // resParameterValue was cleared on entry, so every false return leaves
                // ResParameterValue empty while the other Res fields keep the previous reply's
                // values.
                return false;
            }
            if (ResPdu.SerialNo != ReqPdu.SerialNo)
            {
                return false;
            }
            if (ResPdu.NetNo != ReqPdu.NetNo)
            {
                return false;
            }
            if (ResPdu.NodeNo != ReqPdu.NodeNo)
            {
                return false;
            }
            if (ResPdu.DstProcNo != ReqPdu.DstProcNo)
            {
                return false;
            }

            //正常なレスポンスフレームの取得
            if (resData.Length < MinResData)
            {
                //ここにきた場合レスポンスデータのサイズが不正
                return false;
            }
            // Fixed part of the reply: 0-1 count, 2-3 port, 4-5 index, 6 subindex, 7 reserved, 8-9
            // result status, 10-11 parameter size, with each 16-bit field low byte first. Example:
            // bytes 10-11 of 04 00 give a size of 4.
            resNum           = Util.GetUInt16(resData[1], resData[0]);
            resPortNo        = Util.GetUInt16(resData[3], resData[2]);
            resIndex         = Util.GetUInt16(resData[5], resData[4]);
            resSubindex      = resData[6];
            resReserved      = resData[7];
            resResultStatus  = Util.GetUInt16(resData[9], resData[8]);
            resParameterSize = Util.GetUInt16(resData[11],resData[10]);

            // The value is every byte after the 12-byte fixed part. Its length comes from the
            // reply length, not from resParameterSize, so a 16-byte reply yields 4 value bytes
            // whatever the size field says.
            resParameterValue = new byte[resData.Length - MinResData];
            for (int i = 0; i < resParameterValue.Length; i++)
            {
                resParameterValue[i] = resData[MinResData + i];
            }

            return true;
        }
    }
}
