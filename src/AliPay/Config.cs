namespace WxAliLib.AliPay
{
    /// <summary>
    /// 支付宝直连参数，由宿主程序设置；appId 为空时支付宝走瑞丰平台
    /// </summary>
    public class Config
    {
        //支付宝应用ID
        public static string appId = "";
        //收费处名称，各通道的 GetStoreName 返回它
        public static string storeName = "";
        //支付宝网关地址
        public static string serverUrl = "https://openapi.alipay.com/gateway.do";
        //商户应用私钥(PKCS#8 Base64)
        public static string merchant_private_key = "";
    }
}
