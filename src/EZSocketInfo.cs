using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace EZSocket.SlmpClient
{
    /// <summary>
    /// CC-Link 接続情報
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class EZSocketInfo
    {
        /// <summary>
        /// スロット番号
        /// SlotNo (設定範囲)0 (0 固定)
        /// </summary>
        [DataMember]
        public int SlotNo { get; set; }

        /// <summary>
        /// ネットワーク番号
        /// NetworkNo (設定範囲)0～239：ネットワーク番号、254 (3E フレーム互換形式 1E フレーム互換形式の場合)、255 (自局 PLC)
        /// </summary>
        [DataMember]
        public int NetworkNo { get; set; }

        /// <summary>
        /// CC-Link モジュールに接続された、マスタ局が認識しているリモートデバイスの総数を設定
        /// TotalNumOfConnectedDevices (設定範囲)0～64
        /// </summary>
        [DataMember]
        public int TotalNumOfConnectedDevices { get; set; }

        /// <summary>
        /// リモート I/O 局のリモート入力(RX)およびリモート出力(RY)の割り当て先頭番号を 16 進数で設定
        /// XyTop (設定範囲)50000～5FFFF
        /// </summary>
        [DataMember]
        public int XyTop { get; set; }

        /// <summary>
        /// 局番
        /// StationNo (設定範囲)0～64
        /// </summary>
        [DataMember]
        public int StationNo { get; set; }

        /// <summary>
        /// 高速リモート IO ユニットのユニット番号
        /// UnitIoNo (設定範囲)0 ～ 3
        /// </summary>
        [DataMember]
        public int UnitIoNo { get; set; }

        /// <summary>
        /// CPU 領域との転送先オフセットおよびサイズ情報(デバイス名使用形式用)
        /// </summary>
        [DataMember]
        public OffsetSizeInfo RxOffsetSizeInfo { get; set; }

        /// <summary>
        /// Ryオフセット情報
        /// </summary>
        [DataMember]
        public OffsetSizeInfo RyOffsetSizeInfo { get; set; }

        /// <summary>
        /// Rwrオフセット情報
        /// </summary>
        [DataMember]
        public OffsetSizeInfo RwrOffsetSizeInfo { get; set; }

        /// <summary>
        /// Rwwオフセット情報
        /// </summary>
        [DataMember]
        public OffsetSizeInfo RwwOffsetSizeInfo { get; set; }

        /// <summary>
        /// ステーションタイプ
        /// 1 (固定値) to 64
        /// 給電ユニットのステーションタイプは0。
        /// </summary>
        [DataMember]
        public int StationType { get; set; }

        /// <summary>
        /// 占有ステーション数
        /// 1 (固定値) to 8
        /// PLC CPU および給電ユニットは 0 を指定(給電ユニットは StationType との組み合わせで、同じ値が想定)
        /// </summary>
        [DataMember]
        public int OccupiedStations { get; set; }

        /// <summary>
        /// CC-Linkユニットの通信形式
        /// </summary>
        [DataMember]
        public CCLinkType CcLinkType { get; set; }
    }

    /// <summary>
    /// One transfer region between own-station buffer memory and the CPU side. All three fields are
    /// unsigned 32-bit, so negative addresses or sizes cannot be stored. With IsReference set, an
    /// instance shared by several EZSocketInfo properties is serialized once and comes back still
    /// shared, so a change made through one property shows in the others.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    public class OffsetSizeInfo
    {
        /// <summary>
        /// 自局バッファメモリの先頭読み出しアドレス
        /// </summary>
        [DataMember]
        public UInt32 RefreshOffset { get; set; }

        /// <summary>
        /// CPUユニット側転送メモリオフセットアドレス
        /// </summary>
        [DataMember]
        public UInt32 Offset { get; set; }

        /// <summary>
        /// 転送アドレスサイズ
        /// </summary>
        [DataMember]
        public UInt32 Size { get; set; }
    }

    /// <summary>
    /// Stored as a single byte, so every value must fit in 0 to 255. None is zero, which makes it
    /// the value of CcLinkType on a new EZSocketInfo and after deserializing data that lacks that
    /// member; it stands for no type chosen.
    /// </summary>
    public enum CCLinkType : byte
    {
        /// <summary>
        /// 未設定
        /// </summary>
        None = 0x00,

        /// <summary>
        /// 初期化・リモート I/O ネットワークパラメータ設定 (SB1107～SB1109)
        /// </summary>
        CPU = 0x01,

        /// <summary>
        /// CC-Link ユニット指定
        /// </summary>
        Unit = 0x02,

        /// <summary>
        /// CC-Link ステーション番号、ステーションタイプ、 拡張サイクル設定
        /// </summary>
        Slave = 0x03,
    }
}
