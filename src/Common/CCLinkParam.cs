/*
 * Holds one set of CCLink link settings: station count, communication mode, I/O count, and a
 * device name string plus a top address for each of the Rx, Ry, RWr and RWw areas. The four static
 * properties supply the device names each area may use. Each list is built on its first read, and
 * that same list object is then returned on every later read and shared by all instances. The copy
 * constructor makes an independent instance whose settable values match the source, so it can be
 * edited without touching the original.
 */
using System.Collections.Generic;

namespace EZSocket
{
    public class CCLinkParam
    {
        //Rxデバイス設定に使用できるデバイス
        private static List<string> rXDeviceItemNames;
        //Ryデバイス設定に使用できるデバイス
        private static List<string> rYDeviceItemNames;
        //RWrデバイス設定に使用できるデバイス
        private static List<string> rWrDeviceItemNames;
        //RWwデバイス設定に使用できるデバイス
        private static List<string> rWwDeviceItemNames;


        //パラメータを初期化して生成します。
        public CCLinkParam()
        {
        }

        /// <summary>
        /// 指定したCCLink情報でパラメータを生成します。
        /// </summary>
        /// <param name="linkParam">コピーするCCLinkパラメタクラス</param>
        public CCLinkParam(CCLinkParam linkParam)
        {
            // Copies the station count, the four device names and the four top addresses. ComMode
            // and IoNum are not copied, so the new instance keeps 0 for both. A null argument
            // throws NullReferenceException on this first access.
            StationNum = linkParam.StationNum;
            RxDevice   = linkParam.RxDevice;
            RyDevice   = linkParam.RyDevice;
            RWrDevice  = linkParam.RWrDevice;
            RWwDevice  = linkParam.RWwDevice;
            RxTopAddr  = linkParam.RxTopAddr;
            RyTopAddr  = linkParam.RyTopAddr;
            RWrTopAddr = linkParam.RWrTopAddr;
            RWwTopAddr = linkParam.RWwTopAddr;
        }

        /// <summary>
        /// Rxデバイス設定に使用できるデバイス
        /// </summary>
        public static List<string> RXDeviceItemNames
        {
            // Lazy build: the list is filled once, on the first read. Rx allows X plus the eight
            // names that every area shares (M, L, B, D, W, R, ZR, RD), nine entries in all. The
            // field itself is returned, so an Add or Remove by any caller changes what every later
            // reader sees.
            get {
                if (rXDeviceItemNames == null)
                {
                    rXDeviceItemNames = new List<string>();
                    rXDeviceItemNames.Add("X");
                    rXDeviceItemNames.Add("M");
                    rXDeviceItemNames.Add("L");
                    rXDeviceItemNames.Add("B");
                    rXDeviceItemNames.Add("D");
                    rXDeviceItemNames.Add("W");
                    rXDeviceItemNames.Add("R");
                    rXDeviceItemNames.Add("ZR");
                    rXDeviceItemNames.Add("RD");
                }
                return rXDeviceItemNames;
            }
        }

        /// <summary>
        /// Ryデバイス設定に使用できるデバイス
        /// </summary>
        public static List<string> RYDeviceItemNames
        {
            // Same lazy pattern as RXDeviceItemNames. Ry puts Y in place of X, which still gives
            // nine entries with Y first.
            get
            {
                if (rYDeviceItemNames == null)
                {
                    rYDeviceItemNames = new List<string>();
                    rYDeviceItemNames.Add("Y");
                    rYDeviceItemNames.Add("M");
                    rYDeviceItemNames.Add("L");
                    rYDeviceItemNames.Add("B");
                    rYDeviceItemNames.Add("D");
                    rYDeviceItemNames.Add("W");
                    rYDeviceItemNames.Add("R");
                    rYDeviceItemNames.Add("ZR");
                    rYDeviceItemNames.Add("RD");
                }
                return rYDeviceItemNames;
            }
        }

        /// <summary>
        /// RWrデバイス設定に使用できるデバイス
        /// </summary>
        public static List<string> RWrDeviceItemNames
        {
            // The word areas offer only the eight shared names, with neither X nor Y, so this list
            // has eight entries.
            get
            {
                if (rWrDeviceItemNames == null)
                {
                    rWrDeviceItemNames = new List<string>();
                    rWrDeviceItemNames.Add("M");
                    rWrDeviceItemNames.Add("L");
                    rWrDeviceItemNames.Add("B");
                    rWrDeviceItemNames.Add("D");
                    rWrDeviceItemNames.Add("W");
                    rWrDeviceItemNames.Add("R");
                    rWrDeviceItemNames.Add("ZR");
                    rWrDeviceItemNames.Add("RD");
                }
                return rWrDeviceItemNames;
            }
        }

        /// <summary>
        /// RWwデバイス設定に使用できるデバイス
        /// </summary>
        public static List<string> RWwDeviceItemNames
        {
            // Same content as RWrDeviceItemNames but a separate list object, so changing one of
            // the two lists leaves the other as it was.
            get
            {
                if (rWwDeviceItemNames == null)
                {
                    rWwDeviceItemNames = new List<string>();
                    rWwDeviceItemNames.Add("M");
                    rWwDeviceItemNames.Add("L");
                    rWwDeviceItemNames.Add("B");
                    rWwDeviceItemNames.Add("D");
                    rWwDeviceItemNames.Add("W");
                    rWwDeviceItemNames.Add("R");
                    rWwDeviceItemNames.Add("ZR");
                    rWwDeviceItemNames.Add("RD");
                }
                return rWwDeviceItemNames;
            }
        }

        /// <summary>
        /// 通信モードを設定します。
        /// </summary>
        /// <value name="value">
        /// 0：ログ無し通信モード
        /// １：ログ有り通信モード
        /// </value>
        public uint ComMode
        {
            get;
            set;
        }

        /// <summary>
        /// Io点数を設定します。
        /// </summary>
        public uint IoNum
        {
            get;
            set;
        }

        /// <summary>
        /// ステーション数を設定します。
        /// </summary>
        public int StationNum
        {
            get;
            set;
        }

        /// <summary>
        /// RXデバイスを設定します。
        /// EZマルチランゲージの機能アンロック下でも使用できるようにするため、
        /// 機能ロック時用に文字列で設定するようにしました。
        /// </summary>
        public string RxDevice
        {
            // Stored as free text rather than tied to an item list. Nothing in this class checks
            // the value against RXDeviceItemNames, so any string, including null, is kept as
            // given.
            get;
            set;
        }

        /// <summary>
        /// RYデバイスを設定します。
        /// EZマルチランゲージの機能アンロック下でも使用できるようにするため、
        /// 機能ロック時用に文字列で設定するようにしました。
        /// </summary>
        public string RyDevice
        {
            get;
            set;
        }

        /// <summary>
        /// RWrデバイスを設定します。
        /// EZマルチランゲージの機能アンロック下でも使用できるようにするため、
        /// 機能ロック時用に文字列で設定するようにしました。
        /// </summary>
        public string RWrDevice
        {
            get;
            set;
        }

        /// <summary>
        /// RWwデバイスを設定します。
        /// EZマルチランゲージの機能アンロック下でも使用できるようにするため、
        /// 機能ロック時用に文字列で設定するようにしました。
        /// </summary>
        public string RWwDevice
        {
            get;
            set;
        }

        /// <summary>
        /// Rxデバイスの先端アドレスを設定します。
        /// </summary>
        public int RxTopAddr
        {
            // Signed int with no range check in this class, so a negative value is stored and
            // copied as given.
            get;
            set;
        }

        /// <summary>
        /// Ryデバイスの先端アドレスを設定します。
        /// </summary>
        public int RyTopAddr
        {
            get;
            set;
        }

        /// <summary>
        /// RWrデバイスの先端アドレスを設定します。
        /// </summary>
        public int RWrTopAddr
        {
            get;
            set;
        }

        /// <summary>
        /// RWwデバイスの先端アドレスを設定します。
        /// </summary>
        public int RWwTopAddr
        {
            get;
            set;
        }

    }
}
