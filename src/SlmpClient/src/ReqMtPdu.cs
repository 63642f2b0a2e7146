/*
 * Holds the header fields of one request and serialises them, together with a data part, into a
 * byte frame. Command classes set Command, SubCommand and ReqData, while the serial, network,
 * node, destination processor and timer values are set from outside. Assigning ReqData is what
 * computes Dl, so it must happen before GetBinaryReqFrame, which writes a fixed 19-byte header
 * followed by the data.
 */
using System;

namespace SlmpClient
{
    public class ReqMtPdu {

        //定数定義
        private const ushort MinimumDl = 6;

        //MTヘッダー固定値定義
        private const ushort FTypeValue = 0x0054;
        private const ushort Reserved2  = 0x0000;
        private const byte Reserved1    = 0x00;

        //IO-Linkマスターユニットに合わせたフィールド
        private ushort   serialNo;             //シリアルNo.
        private byte     netNo;                //ネットワークNo.
        private byte     nodeNo;               //局No.
        private ushort   dstProcNo;            //宛先プロセッサNo.

        /// <summary>
        /// Stays 0 until ReqData is first assigned. It has no setter of its own.
        /// </summary>
        private ushort   dl;                   //要求データ長
        private ushort   timer;                //タイマ

        private ushort   command;              //リクエスト種別
        private ushort   subCommand;           //リクエスト詳細

        //プロパティ設定
        //FType読込
        public ushort FType
        {
            get { return FTypeValue; }
        }
        public ushort SerialNo
        {
            get { return serialNo; }
            set
            {
                serialNo = value;
            }
        }
        public byte NetNo
        {
            get { return netNo; }
            set
            {
                netNo = value;
            }
        }
        public byte NodeNo
        {
            get { return nodeNo; }
            set
            {
                nodeNo = value;
            }
        }
        public ushort DstProcNo
        {
            get { return dstProcNo; }
            set
            {
                dstProcNo = value;
            }
        }
        public ushort Dl
        {
            get { return dl; }
        }
        public ushort Timer
        {
            get { return timer; }
            set
            {
                timer = value;
            }
        }
        public ushort Command
        {
            get { return command; }
            set
            {
                command = value;
            }
        }
        public ushort SubCommand
        {
            get { return subCommand; }
            set
            {
                subCommand = value;
            }
        }

        //リクエストデータ（外部から設定する）
        byte[] reqData = new byte[0];
        public byte[] ReqData
        {
            get { return reqData; }
            set
            {
                //nullの場合はサイズ0のリクエストデータを作る
                if (value == null)
                {
                    //nullは0のデータに変換
                    reqData = new byte[0];
                }
                else
                {
                    reqData = value;
                }

                //インプットデータサイズチェック
                if (MinimumDl + reqData.Length > UInt16.MaxValue)
                {
                    //ここにきた場合はサイズ不正
                    throw new Exception();
                }
                // Example: 8 data bytes give Dl 14.
                dl = (ushort)(MinimumDl + reqData.Length);
            }
        }



        //バイナリフレームの取得
        /// <summary>
        /// リクエストフレームの作成
        /// リクエストフレームのバイナリデータを返す
        /// </summary>
        /// <returns>リクエストフレーム</returns>
        public byte[] GetBinaryReqFrame()
        {
            //フレームのサイズ確定
            byte[] binaryFrame = new byte[19 + reqData.Length];

            //マルチチャネルフレームの作成
            binaryFrame[0]  = Util.DownByte(FTypeValue);
            binaryFrame[1]  = Util.UpprByte(FTypeValue);
            binaryFrame[2]  = Util.DownByte(serialNo);
            binaryFrame[3]  = Util.UpprByte(serialNo);
            binaryFrame[4]  = Util.DownByte(Reserved2);
            binaryFrame[5]  = Util.UpprByte(Reserved2);
            binaryFrame[6]  = netNo;
            binaryFrame[7]  = nodeNo;
            binaryFrame[8]  = Util.DownByte(dstProcNo);
            binaryFrame[9]  = Util.UpprByte(dstProcNo);
            binaryFrame[10] = Reserved1;
            binaryFrame[11] = Util.DownByte(dl);
            binaryFrame[12] = Util.UpprByte(dl);
            binaryFrame[13] = Util.DownByte(timer);
            binaryFrame[14] = Util.UpprByte(timer);
            binaryFrame[15] = Util.DownByte(command);
            binaryFrame[16] = Util.UpprByte(command);
            binaryFrame[17] = Util.DownByte(subCommand);
            binaryFrame[18] = Util.UpprByte(subCommand);

            //ReqDataの挿入
            for (int i = 0; i < reqData.Length; i++)
            {
                // The data starts right after the subcommand, at offset 19.
                binaryFrame[19 + i] = reqData[i];
            }

            return binaryFrame;
        }
    }
}
