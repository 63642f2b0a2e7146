/*
 * Sends a request whose data part is caller-supplied bytes prefixed by their count, and decodes
 * the reply into a count field plus the bytes that follow it. Setting ReqData also sets
 * ReqDataNum, which keeps the two paired. CreateRequestFrame writes both into the command's
 * ReqPdu. GetResponseResult parses the reply through ResPdu, checks the echoed header against the
 * request, and then fills ResDataNum and ResData.
 */
namespace SlmpClient
{
    public class CommunicationTest : ISlmpCmd
    {
        //正常なレスポンスフレームのバイナリーデータの幅
        private const int MinResData = 2;

        //コマンド種別
        private const ushort CmdIoLink   = 0x3040;

        //サブコマンド種別
        private const ushort SubCmdDiag     = 0x0000;

        //--- Req関連
        private ushort reqDataNum = 0;

        //--- Res関連
        private ushort resDataNum = 0;

        //--- 変数定義
        private ReqMtPdu reqPdu = new ReqMtPdu();                     //MTリクエスト
        private ResMtPdu resPdu = new ResMtPdu();                     //MTレスポンス

        private byte[] reqData = new byte[0];                         //リクエストデータ
        private byte[] resData = new byte[0];                         //レスポンスデータ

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

        //reqDataNumの読込
        public ushort ReqDataNum
        {
            get { return reqDataNum; }
        }

        //reqData
        public byte[] ReqData
        {
            get { return reqData; }
            set
            {
                // null becomes an empty array, so CreateRequestFrame can always read Length. In
                // that case the count becomes 0.
                if (value == null)
                {
                    reqData = new byte[0];
                }
                else
                {
                    reqData = value;
                }

                // The count field is 16 bits, so lengths above 65535 are stored as 65535. The
                // whole array is still copied into the frame, and ReqMtPdu.ReqData throws once the
                // array exceeds 65527 bytes, because 6 + 2 + length would pass 65535.
                if (reqData.Length > 65535)
                {
                    reqDataNum = 65535;
                }
                else
                {
                    reqDataNum = (ushort)reqData.Length;
                }
            }
        }

        //resDataNumの読込
        public ushort ResDataNum
        {
            get { return resDataNum; }
        }

        //resData
        public byte[] ResData
        {
            get { return resData; }
        }

        /// <summary>
        /// 要求データの作成
        /// </summary>
        /// <returns>要求データを返す</returns>
        public byte[] CreateRequestFrame()
        {
            //コマンド指定
            reqPdu.Command    = CmdIoLink;
            reqPdu.SubCommand = SubCmdDiag;

            //--- リクエストデータ
            //データ格納
            byte[] data = new byte[reqData.Length + 2];
            // The count goes first, low byte then high. Example: 300 data bytes give 2C 01,
            // followed by the 300 bytes, 302 bytes in all.
            data[0] = Util.DownByte(reqDataNum);
            data[1] = Util.UpprByte(reqDataNum);
            for(int i=0; i< reqData.Length; i++)
            {
                data[2 + i] = reqData[i];
            }
            reqPdu.ReqData = data;

            //バイナリデータの作成
            return reqPdu.GetBinaryReqFrame();
        }

        /// <summary>
        /// レスポンスデータより結果を取得
        /// </summary>
        /// <param name="resFrame">レスポンスデータ</param>
        /// <returns>成功ならtrue返す、失敗ならfalse返す</returns>
        public bool GetResponseResult(byte[] resFrame)
        {
            //レスポンスデータの取得
            byte[] data = resPdu.GetResData(resFrame);

            //エラーチェック
            if (resPdu.FType != ResMtPdu.CorrectFType)
            {
                // Every failed check returns before resDataNum and resData are written, so both
                // keep the values from the previous accepted reply.
                return false;
            }
            if(resPdu.SerialNo != reqPdu.SerialNo)
            {
                return false;
            }
            if(resPdu.NetNo != reqPdu.NetNo)
            {
                return false;
            }
            if(resPdu.NodeNo != reqPdu.NodeNo)
            {
                return false;
            }
            if(resPdu.DstProcNo != reqPdu.DstProcNo)
            {
                return false;
            }

            //正常なレスポンスフレームの取得
            if (data.Length < MinResData)
            {
                //ここにきた場合レスポンスデータのサイズが不正
                return false;
            }

            //resDataNumの取得
            resDataNum = Util.GetUInt16(data[1], data[0]);

            //resDataの取得
            resData = new byte[data.Length - MinResData];
            // ResData is every byte after the 2-byte count. Example: a 7-byte reply gives 5 bytes,
            // and a reply of exactly 2 bytes gives an empty array.
            for(int i=0; i<resData.Length; i++)
            {
                resData[i] = data[i + MinResData];
            }

            return true;
        }
    }
}
