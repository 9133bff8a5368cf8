/*
 * Helpers for YinShang replies: one maps the wallet the platform reports to an order-source
 * constant, the other turns an error code into a Chinese description.
 */
using System;
using WxAliLib.Util;

namespace WxAliLib.YinShangPay
{
    /// <summary>
    /// 银商公共方法
    /// </summary>
    public class PublicFunction
    {
        /// <summary>
        /// 按付款钱包得到订单来源：支付宝、微信，其他为银商
        /// </summary>
        public static string TargetSysPayType(string targetSys)
        {
            // Null becomes "" and case is ignored, so "AliPay" and "ALIPAY_H5" both match. ALIPAY
            // is tested first, and anything matching neither test falls to YinShang.
            string wallet = (targetSys ?? "").ToUpper();
            if (wallet.Contains("ALIPAY"))
            {
                return ConfigInfo.ChargeSource_AliPayPush;
            }
            if (wallet.Contains("WXPAY") || wallet.Contains("WECHAT"))
            {
                return ConfigInfo.ChargeSource_WeChatPush;
            }
            return ConfigInfo.ChargeSource_YinShangPush;
        }

        /// <summary>
        /// 错误码说明
        /// </summary>
        public static string ErrCodeMessage(string errCode)
        {
            switch (errCode)
            {
                case "BAD_REQUEST": return "请求报文有误";
                case "BAD_SIGN": return "签名错误";
                case "NO_ORDER": return "订单不存在";
                case "DUP_ORDER": return "订单重复";
                case "INVALID_ORDER": return "订单无效";
                case "INTERNAL_ERROR": return "内部错误";
                case "TIMEOUT": return "处理超时";
                // Unknown codes, including null, keep the raw code in the text.
                default: return "未知错误：" + errCode;
            }
        }
    }
}
