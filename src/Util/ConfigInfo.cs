/*
 * Static settings shared by the host program and the payment code: a GUID helper, the
 * UseYinShangPay switch, one shared PublicParam instance and the string codes for where a charge
 * came from.
 */
using System;

namespace WxAliLib.Util
{
    /// <summary>
    /// Every member is static, so a value set here is seen by all callers in the process. The
    /// charge-source codes are strings and are not in numeric order. YinShang_PayOnLineClass
    /// assigns the AliPay and WeChat push codes from here.
    /// </summary>
    public class ConfigInfo
    {
        /// <summary>
        /// 生成Guid GUI
        /// </summary>
        /// <returns></returns>
        public static string GetGUID()
        {
            // Format "N" gives 32 hex digits with no hyphens.
            return Guid.NewGuid().ToString("N");
        }
        /// <summary>
        /// 是否使用银商支付（生成订单号的规则随之不同）
        /// </summary>
        public static bool UseYinShangPay;
        /// <summary>
        /// 宿主程序的公共参数
        /// </summary>
        public static PublicParam publicParam = new PublicParam();
        //订单来源
        //订单来源现金
        public const string ChargeSource_Cash = "0";
        //订单来源电子支付
        public const string ChargeSource_ElectronicPay = "1";
        //订单来源支付宝
        public const string ChargeSource_AliPay = "2";
        //订单来源微信
        public const string ChargeSource_WeChat = "3";
        //订单来源其他
        public const string ChargeSource_Other = "4";
        //订单来源喵街消费
        public const string ChargeSource_MeowStreet = "5";
        //订单来源IC卡
        public const string ChargeSource_Flashcard = "6";
        //订单来源支付宝支付推送
        public const string ChargeSource_AliPayPush = "7";
        //订单来源微信支付推送
        public const string ChargeSource_WeChatPush = "8";
        //订单来源银联在线支付金额
        public const string ChargeSource_BankOnline = "9";
        //订单来源applepay
        public const string ChargeSource_ApplePay = "10";
        //订单来源卡金额
        public const string ChargeSource_TrafficCard = "100";
        //订单来源未结算
        public const string ChargeSource_NotSettled = "200";
        //订单来源优彩
        public const string ChargeSource_YouCai = "101";
        //订单来源银商支付推送
        public const string ChargeSource_YinShangPush = "111";
    }

    /// <summary>
    /// 公共参数
    /// </summary>
    public class PublicParam
    {
        //停车场ID
        public string xb_car_park_id;
    }
}
