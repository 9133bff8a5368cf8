namespace WxAliLib.WXSDK.lib
{
    /// <summary>
    /// 微信支付直连参数，由宿主程序设置；APPID 为空时微信走瑞丰平台
    /// </summary>
    public class WxPayConfig
    {
        //公众账号ID
        public static string APPID = "";
        //商户号
        public static string MCHID = "";
        //商户支付密钥
        public static string KEY = "";
        //接口地址
        public static string API_URL = "https://api.mch.weixin.qq.com/";
        //支付结果通知地址
        public static string NOTIFY_URL = "";
        //终端IP
        public static string IP = "127.0.0.1";
    }
}
