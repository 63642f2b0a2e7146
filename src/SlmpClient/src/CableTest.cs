/*
 * Builds a cable test request with an empty data part and decodes its reply into a port count
 * followed by two result bytes per port. CreateRequestFrame fills the command's ReqPdu.
 * GetResponseResult passes the reply to ResPdu and accepts it only when FType is correct and the
 * echoed serial, network, node and destination processor numbers match the request that was sent.
 */
namespace SlmpClient
{
    public class CableTest : ISlmpCmd
    {
        //正常なレスポンスフレームのバイナリーデータの幅
        private const int MinResData = 2;

        //コマンド種別
        private const ushort Command     = 0x3050;

        //サブコマンド種別
        private const ushort SubCommand  = 0x0000;

        //--- 変数定義
        private ReqMtPdu reqPdu = new ReqMtPdu();                     //MTリクエスト
        private ResMtPdu resPdu = new ResMtPdu();                     //MTレスポンス

        /// <summary>
        /// resTestResult is replaced only after every check passes. resPortNum is written before
        /// the block length check, so a reply that fails that check still changes ResPortNum while
        /// ResTestResult keeps its previous array.
        /// </summary>
        private ushort resPortNum = 0;                                //testResultブロック数
        private byte[] resTestResult = new byte[0];                   //testResultブロック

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

        //portNumの読込
        public ushort ResPortNum
        {
            get { return resPortNum; }
        }

        //testResultブロックの読込
        public byte[] ResTestResult
        {
            get { return resTestResult; }
        }

        /// <summary>
        /// 要求データの作成
        /// </summary>
        /// <returns>要求データを返す</returns>
        public byte[] CreateRequestFrame()
        {
            //コマンド指定
            reqPdu.Command    = Command;
            reqPdu.SubCommand = SubCommand;

            //リクエストデータ格納
            byte[] data = new byte[0];
            // Only the command, subcommand and data are set here. SerialNo, NetNo, NodeNo,
            // DstProcNo and Timer come from whatever was set on ReqPdu beforehand, and the reply
            // is later compared against those values.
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
            byte[] resData = resPdu.GetResData(resFrame);

            //エラーチェック
            if (resPdu.FType != ResMtPdu.CorrectFType)
            {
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
            if (resData.Length < MinResData)
            {
                //ここにきた場合レスポンスデータのサイズが不正
                return false;
            }
            // The port count is low byte first: bytes 03 00 give 3 ports, which means 6 result
            // bytes must follow.
            resPortNum = Util.GetUInt16(resData[1], resData[0]);

            // resPortNum * 2 is computed as int, so even the largest count of 65535 needs 131070
            // bytes and does not overflow. Example: 3 ports with an 8-byte reply pass, because 2 +
            // 6 = 8. Any bytes after the result block are ignored.
            if (resData.Length < MinResData + resPortNum * 2)
            {
                //ここにきた場合testResultブロックのサイズが不正
                return false;
            }

            resTestResult = new byte[resPortNum * 2];
            for (int i = 0; i < resPortNum * 2; i++)
            {
                resTestResult[i] = resData[i + MinResData];
            }

            return true;
        }
    }
}
