namespace WxAliLib.YinShangPay
{
    /// <summary>
    /// 收银开始付款响应
    /// </summary>
    public class PayQRCodeRes
    {
    }
}
