/*
 * Declares an SLMP command contract that builds request frames and judges response frames'
 * results.
 */
namespace SlmpClient
{
    /// <summary>
    /// slmp要求インターフェース
    /// </summary>
    public interface ISlmpCmd
    {
        ReqMtPdu ReqPdu { get; }
        ResMtPdu ResPdu { get; }
        byte[] CreateRequestFrame();
        bool GetResponseResult(byte[] resFrame);
    }
}
