/*
 * Builds an identification request whose data part is a single 2-byte request count of 0, and
 * treats any reply as success. Because one request may draw replies from several devices,
 * GetResponseResult does no parsing: it neither calls ResPdu.GetResData nor compares header
 * fields. ResPdu therefore keeps whatever it held before.
 */
namespace SlmpClient
{
    // デバイスID要求は一つのリクエストフレームで、数種類のデバイスからレスポンスが帰ってくる
    // この管理のためにデバイスIDの要求クラスを作りました
    public class DeviceIdent : ISlmpCmd
    {
        //コマンド種別
        private const ushort CmdIoLink   = 0x5000;

        //サブコマンド種別
        private const ushort SubCmdIdent    = 0x0001;

        //リクエスト数の固定値
        private const ushort ReqNum = 0;

        //--- 変数定義
        private ReqMtPdu reqPdu = new ReqMtPdu();                     //MTリクエスト
        private ResMtPdu resPdu = new ResMtPdu();                     //MTレスポンス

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

        /// <summary>
        /// 要求データの作成
        /// </summary>
        /// <returns>要求データを返す</returns>
        public byte[] CreateRequestFrame()
        {
            //コマンド指定
            ReqPdu.Command    = CmdIoLink;
            ReqPdu.SubCommand = SubCmdIdent;

            //要求データの作成
            byte[] reqData = new byte[2];
            // With ReqNum fixed at 0, both bytes are 00. The data part is always 2 bytes, so the
            // request's Dl comes out as 8 (6 + 2).
            reqData[0] = Util.DownByte(ReqNum);
            reqData[1] = Util.UpprByte(ReqNum);

            ReqPdu.ReqData = reqData;

            //バイナリデータの作成
            return ReqPdu.GetBinaryReqFrame();
        }

        /// <summary>
        /// レスポンスデータより結果を取得
        /// 全てのリクエスト要求の場合、レスポンスも全ての場合がある
        /// そのため、レスポンスデータチェックをしない
        /// </summary>
        /// <param name="resFrame">レスポンスデータ</param>
        /// <returns>成功</returns>
        public bool GetResponseResult(byte[] resFrame)
        {
            return true;
        }
    }
}
