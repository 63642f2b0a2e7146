/*
 * Reads a block of 16-bit words starting at a 32-bit address. The caller sets StartAddr and Wl,
 * the number of words expected back, before calling CreateRequestFrame. Wl must stay unchanged
 * until GetResponseResult, which uses it to check that the reply holds exactly Wl * 2 bytes and
 * then unpacks those bytes into WdDataBlock.
 */
namespace SlmpClient
{
    public class MemoryRead : ISlmpCmd
    {
        //コマンド種別
        private const ushort CmdIoLink = 0x0613;

        //サブコマンド種別
        private const ushort SubCmdMemRd = 0x0000;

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
            set
            {
                wl = value;
            }
        }

        //wdDataBlock
        public ushort[] WdDataBlock
        {
            get { return wdDataBlock; }
        }


        /// <summary>
        /// 要求データの作成
        /// </summary>
        /// <returns>要求データを返す</returns>
        public byte[] CreateRequestFrame()
        {
            //コマンド指定
            ReqPdu.Command    = CmdIoLink;
            ReqPdu.SubCommand = SubCmdMemRd;

            //リクエストデータ格納
            byte[] data = new byte[6];
            // The address is 4 bytes, lowest first, followed by Wl as 2 bytes. Example: address
            // 0x00012345 with Wl 4 gives 45 23 01 00 04 00.
            data[0] = Util.FirstByte(startAddr);
            data[1] = Util.SecondByte(startAddr);
            data[2] = Util.ThirdByte(startAddr);
            data[3] = Util.FourthByte(startAddr);
            data[4] = Util.DownByte(wl);
            data[5] = Util.UpprByte(wl);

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
            //レスポンスデータの取得
            byte[] resData = ResPdu.GetResData(resFrame);

            //エラーチェック
            if (ResPdu.FType != ResMtPdu.CorrectFType)
            {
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
            if (resData.Length != Wl * 2)
            {
                //ここにきた場合レスポンスデータのサイズが不正
                return false;
            }

            // A reply whose length differs from Wl * 2 is rejected above, so this array has
            // exactly Wl entries. With Wl 0, an empty reply passes and gives an empty block. A
            // false return leaves the previous block in place.
            wdDataBlock = new ushort[resData.Length / 2];
            for (int i = 0; i < wdDataBlock.Length; i++)
            {
                // Each word is low byte first: bytes 34 12 at positions 2i and 2i+1 give 0x1234.
                wdDataBlock[i] = Util.GetUInt16(resData[2 * i + 1], resData[2 * i]);
            }

            return true;
        }
    }
}
