/*
 * Splits a reply frame into its 15-byte header and its data part. Command classes call GetResData,
 * then compare FType with CorrectFType and compare the echoed serial, network, node and
 * destination processor numbers with their request. These fields, along with EndCode and Dl, stay
 * readable afterwards.
 */
namespace SlmpClient
{
    public class ResMtPdu
    {
        //定数定義
        public const ushort CorrectFType = 0x00D4;       //正しいFTypeの値
        /// <summary>
        /// The header is 15 bytes: FType, serial, 2 reserved, network, node, destination processor,
        /// 1 reserved, Dl and end code.
        /// </summary>
        private const int   MinFrameSize = 15;        //レスポンスフレームの必要最小サイズ
        /// <summary>
        /// The reply's Dl covers the 2-byte end code plus the data, so the data length is Dl - 2.
        /// </summary>
        private const ushort MinimumDl = 2;

        //IO-Linkマスターユニットに合わせたフィールド
        private ushort   fType;                   //FType
        private ushort   serialNo;                //シリアルNo
        private ushort   reserved2;               //予約-2
        private byte     netNo;                   //ネットワークNo
        private byte     nodeNo;                  //局No
        private ushort   dstProcNo;               //宛先プロセッサNo
        private byte     reserved1;               //予約-1
        private ushort   dl;                      //データ長
        private ushort   endCode;                 //終了コード

        //プロパティ設定
        //FType読込
        public ushort FType
        {
            get { return fType; }
        }
        //SerialNoの読込
        public ushort SerialNo
        {
            get { return serialNo; }
        }
        //NetNoの読込
        public byte NetNo
        {
            get { return netNo; }
        }
        //NodeNoの読込
        public byte NodeNo
        {
            get { return nodeNo; }
        }
        //DstProcNoの読込
        public ushort DstProcNo
        {
            get { return dstProcNo; }
        }
        //EndCodeの読込
        public ushort EndCode
        {
            get { return endCode; }
        }

        //DLの読込
        public ushort Dl
        {
            get { return dl; }
        }


        //レスポンスデータ：IO-LINKが取得
        private byte[] resData = new byte[0];
        public byte[] ResData
        {
            get { return resData; }
        }

        //resFrameを代入
        /// <summary>
        /// 受信データを要素ごとに分ける
        /// 正し返ってきたらデバイスID要求応答電文を返す
        /// </summary>
        /// <param name="resFrame">受信データ</param>
        /// <returns>ResDataに成功したらデバイスID要求応答電文を返す</returns>
        public byte[] GetResData(byte[] resFrame)
        {
            //前の応答のFTypeとデータを残さない
            fType = 0;
            // FType is reset to 0 so that a null or too-short frame fails the CorrectFType check
            // that callers make. The other header fields are not reset and keep the previous
            // reply's values.
            resData = new byte[0];

            //引数チェック
            if (resFrame == null)
            {
                return resData;
            }

            //レスポンスフレームの解析
            if (resFrame.Length < MinFrameSize)
            {
                //ここにきた場合データサイズが足りない
                return resData;
            }

            //共通レスポンスフィールドの取得
            fType    = Util.GetUInt16(resFrame[1], resFrame[0]);
            serialNo = Util.GetUInt16(resFrame[3], resFrame[2]);
            reserved2 = Util.GetUInt16(resFrame[5], resFrame[4]);
            netNo    = resFrame[6];
            nodeNo   = resFrame[7];
            dstProcNo = Util.GetUInt16(resFrame[9], resFrame[8]);
            reserved1 = resFrame[10];
            dl       = Util.GetUInt16(resFrame[12], resFrame[11]);
            endCode  = Util.GetUInt16(resFrame[14], resFrame[13]);

            //DLの確認
            if (dl < MinimumDl)
            {
                //ここにきた場合DLの値が小さい
                return resData;
            }

            //resDataの格納
            int resDataSize = resFrame.Length - MinFrameSize;
            // The data is the smaller of what arrived after the header and what Dl declares.
            // Example: a 25-byte frame holds 10 bytes after the header, so Dl 8 gives 6 data bytes
            // and Dl 20 gives all 10. A Dl below 2 returns empty data above, even though the
            // header fields were already filled.
            if (resDataSize > dl - MinimumDl)
            {
                resDataSize = dl - MinimumDl;
            }
            resData = new byte[resDataSize];

            for (int i = 0; i < resData.Length; i++)
            {
                resData[i] = resFrame[MinFrameSize + i];
            }

            return resData;

        }

    }
}
