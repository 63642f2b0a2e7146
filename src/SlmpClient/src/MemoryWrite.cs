/*
 * Writes a block of 16-bit words starting at a 32-bit address. Setting WdDataBlock also sets Wl,
 * the word count sent in the request, which keeps the two in step. CreateRequestFrame lays out the
 * address, count and words in the command's ReqPdu. GetResponseResult only passes the reply to
 * ResPdu and returns true without checking anything, so a caller reads ResPdu for the reply's
 * header and end code.
 */
namespace SlmpClient
{
    public class MemoryWrite : ISlmpCmd
    {
        //コマンド種別
        private const ushort CmdIoLink = 0x1613;

        //サブコマンド種別
        private const ushort SubCmdMemWt = 0x0000;

        //--- Req関連
        private uint    startAddr = 0;
        private ushort  wl = 0;

        //--- 変数定義
        private ReqMtPdu reqPdu = new ReqMtPdu();                     //MTリクエスト
        private ResMtPdu resPdu = new ResMtPdu();                     //MTレスポンス

        private ushort[] wdDataBlock = new ushort[0];                 //IO-Link接続機器のメモリーデータブロック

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

        //startAddr
        public uint StartAddr
        {
            get { return startAddr; }
            set
            {
                startAddr = value;
            }
        }

        //wlの読込
        public ushort Wl
        {
            get { return wl; }
        }

        //wdDataBlock
        public ushort[] WdDataBlock
        {
            get { return wdDataBlock; }
            set
            {
                // null becomes an empty block, which gives Wl 0 and a 6-byte data part.
                if (value == null)
                {
                    wdDataBlock = new ushort[0];
                }
                else
                {
                    wdDataBlock = value;
                }

                // Counts above 65535 are stored as 65535. Separately, CreateRequestFrame makes
                // ReqMtPdu.ReqData throw for any block over 32761 words, because 6 + 6 + 2n would
                // then exceed 65535.
                if (wdDataBlock.Length > 65535)
                {
                    wl = 65535;
                }
                else
                {
                    wl = (ushort)wdDataBlock.Length;
                }
            }
        }


        /// <summary>
        /// 要求データの作成
        /// </summary>
        /// <returns>要求データを返す</returns>
        public byte[] CreateRequestFrame()
        {
            //コマンド指定
            ReqPdu.Command    = CmdIoLink;
            ReqPdu.SubCommand = SubCmdMemWt;

            //リクエストデータ格納
            byte[] data = new byte[6 + wdDataBlock.Length*2];
            data[0] = Util.FirstByte(startAddr);
            data[1] = Util.SecondByte(startAddr);
            data[2] = Util.ThirdByte(startAddr);
            data[3] = Util.FourthByte(startAddr);
            data[4] = Util.DownByte(wl);
            data[5] = Util.UpprByte(wl);
            // Words follow the 6-byte header, low byte first. Example: the block {0x1234, 0x00FF}
            // gives Wl bytes 02 00, then 34 12 FF 00 from byte 6.
            for(int i=0; i<wdDataBlock.Length; i++)
            {
                data[6 + i * 2] = Util.DownByte(wdDataBlock[i]);
                data[7 + i * 2] = Util.UpprByte(wdDataBlock[i]);
            }

            ReqPdu.ReqData = data;

            //バイナリデータの作成
            return ReqPdu.GetBinaryReqFrame();
        
        }

        /// <summary>
        /// レスポンスデータより結果を取得
        /// </summary>
        /// <param name="resFrame">レスポンスデータ</param>
        /// <returns>常にtrueを返す</returns>
        public bool GetResponseResult(byte[] resFrame)
        {
            //レスポンスデータの取得
            ResPdu.GetResData(resFrame);

            // ResPdu now holds the parsed header and EndCode, or FType 0 for a short or null
            // frame, and a caller can inspect it there.
            return true;
        }
    }
}
