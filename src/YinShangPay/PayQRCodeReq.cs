namespace WxAliLib.YinShangPay
{
    /// <summary>
    /// 收银开始付款请求
    /// </summary>
    public class PayQRCodeReq
    {
    }
}
