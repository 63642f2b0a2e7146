namespace SlmpClient
{
    /// <summary>
    /// SLMPフレーム インターフェース
    /// </summary>
    interface IPdu
    {
        /// <summary>
        /// Produces this frame's contents as a binary-encoded byte array.
        /// </summary>
        byte[] GetBinaryFrame();
    }
}
