/*
 * Requests node information with an empty data part, and unpacks a reply of exactly 238 bytes into
 * fixed-size arrays and values. After the header echo check against the request, GetResponseResult
 * copies byte ranges into arrays that are allocated once with the object and refilled in place. An
 * array obtained earlier from a property therefore sees the new contents.
 */
namespace SlmpClient
{
    public class SelectNodeInfoGet : ISlmpCmd
    {
        //コマンド種別
        private const ushort CmdIoLink   = 0x3119;

        //サブコマンド種別
        private const ushort SubCmdNodeInfoGet = 0x0000;

        /// <summary>
        /// The sum of the reply fields: 12 + 192 + 18 + 6 + 2 + 2 + 4 + 2 = 238.
        /// </summary>
        private const int CorrectResSize = 238;

        //--- Res関連
        private ushort resReserved2;                                  //予約-2
        private ushort resReserved22;                                 //予約-22

        //--- 変数定義
        private ReqMtPdu reqPdu = new ReqMtPdu();                     //MTリクエスト
        private ResMtPdu resPdu = new ResMtPdu();                     //MTレスポンス

        private byte[] resReserved12 = new byte[12];                  //予約-12
        private byte[] resNodeWordInfo = new byte[192];               //n枚目のIO-Linkマスターユニット
        private byte[] resServerLedInfo = new byte[18];               //1枚目のIO-Linkマスターユニット
        private byte[] resServerMacAddr = new byte[6];                //6字分の1枚目のIO-Linkマスターユニット
        /// <summary>
        /// Reads 0xFFFF until a reply is accepted.
        /// </summary>
        private ushort resServerVondorCode = 0xFFFF;                  //1枚目のIO-Linkマスターユニット
        private byte[] resServerModelCode = new byte[4];              // 1枚目のIO-Linkマスターユニット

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

        public byte[] ResNodeWordInfo
        {
            get { return resNodeWordInfo; }
        }

        public byte[] ResServerLedInfo
        {
            get { return resServerLedInfo; }
        }

        public byte[] ResServerMacAddr
        {
            get { return resServerMacAddr; }
        }

        public ushort ResServerVondorCode
        {
            get { return resServerVondorCode; }
        }
        public byte[] ResServerModelCode
        {
            get { return resServerModelCode; }
        }


        /// <summary>
        /// 要求データの作成
        /// </summary>
        /// <returns>要求データを返す</returns>
        public byte[] CreateRequestFrame()
        {
            //コマンド指定
            reqPdu.Command    = CmdIoLink;
            reqPdu.SubCommand = SubCmdNodeInfoGet;

            //リクエストデータ格納
            byte[] data = new byte[0];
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

            // Only this exact length is accepted. Shorter or longer replies return false and leave
            // every array and value as it was.
            if (resData.Length != CorrectResSize)
            {
                return false;
            }

            //正常なレスポンスフレームの取得
            for (int i = 0; i < 12; i++)
            {
                resReserved12[i] = resData[i];
            }

            // Data offsets: 0-11 reserved, 12-203 node word info, 204-221 LED info, 222-227 MAC,
            // 228-229 reserved, 230-231 vendor code, 232-235 model code, 236-237 reserved.
            for(int i=0; i<192; i++)
            {
                resNodeWordInfo[i] = resData[12 + i];
            }

            for (int i = 0; i < 18; i++)
            {
                resServerLedInfo[i] = resData[204 + i];
            }

            for (int i = 0; i < 6; i++)
            {
                resServerMacAddr[i] = resData[222 + i];
            }

            resReserved2 = Util.GetUInt16(resData[229], resData[228]);
            // The vendor code is low byte first: bytes 230-231 of 34 12 give 0x1234. The model
            // code bytes are copied in reply order without any conversion.
            resServerVondorCode = Util.GetUInt16(resData[231], resData[230]);

            resServerModelCode[0] = resData[232];
            resServerModelCode[1] = resData[233];
            resServerModelCode[2] = resData[234];
            resServerModelCode[3] = resData[235];

            resReserved22 = Util.GetUInt16(resData[237], resData[236]);


            return true;
        }
    }
}
