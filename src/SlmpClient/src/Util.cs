/*
 * Byte-order helpers used by the frame code. They split 16-bit and 32-bit values into single bytes
 * and join two bytes into a 16-bit value, which is how the callers write and read every multi-byte
 * field low byte first.
 */
namespace SlmpClient
{
    class Util
    {

        //2ﾊﾞｲﾄ数値を1ﾊﾞｲﾄ変換
        internal static byte UpprByte(ushort data)
        {
            return (byte)(data >> 8);
        }

        internal static byte DownByte(ushort data)
        {
            return (byte)(data);
        }

        //2ﾊﾞｲﾄの数値取得
        internal static ushort GetUInt16(byte upprByte, byte downByte)
        {
            // The arguments are high byte first, so callers pass the later frame byte first.
            // Example: GetUInt16(0x12, 0x34) gives 0x1234.
            return (ushort)((upprByte << 8) + downByte);
        }

        //4ﾊﾞｲﾄ数値を1ﾊﾞｲﾄ変換
        internal static byte FourthByte(uint data)
        {
            // The casts keep only the lowest 8 bits after each shift. For 0x12345678, FourthByte,
            // ThirdByte, SecondByte and FirstByte give 12, 34, 56 and 78.
            return (byte)(data >> 24);
        }
        internal static byte ThirdByte(uint data)
        {
            return (byte)(data >> 16);
        }
        internal static byte SecondByte(uint data)
        {
            return (byte)(data >> 8);
        }
        internal static byte FirstByte(uint data)
        {
            return (byte)(data);
        }
    }
}
