/*
 * Response type that adds no members to ResponseBase.
 */
namespace WxAliLib.ReformerPay.Response
{
    /// <summary>
    /// 交易支付接口，收银⻋⻋牌，企业云平台调⽤此接⼝口，发起车牌支付。
    /// </summary>
    public class ScanPayResponse : ResponseBase
    {
        public ScanPayResponse() : base() { }
    }
}
