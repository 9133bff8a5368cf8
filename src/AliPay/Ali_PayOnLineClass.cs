/*
 * Talks directly to the Alipay open gateway. Each payment operation builds its business fields and
 * passes them to Request, which adds the common parameters, signs them with SHA256withRSA using
 * Config.merchant_private_key, posts them as a form to Config.serverUrl and returns the method's
 * node from the JSON reply. Replies are mapped onto PayQRCodeRet, PayOnLineRet or QueryRet, and
 * string amounts are turned into two-decimal yuan figures. Each payment operation catches its own
 * exceptions, logs them under 协同 and returns a failed result instead of throwing. Config is read
 * on every call, so it must be set before the first request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ACS_Parking.Commons;
using Newtonsoft.Json.Linq;
using WxAliLib.ReformerPay;
using WxAliLib.Util;

namespace WxAliLib.AliPay
{
    /// <summary>
    /// 支付宝开放平台直连(表单提交，RSA2签名)：预下单、条码支付、查询、退款、撤销。金额单位为元。
    /// </summary>
    public class Ali_PayOnLineClass : PayOnLineClass
    {
        /// <summary>
        /// Category for both request/response traces and errors: traces go to 协同_yyyyMMdd.log and
        /// errors to 协同_Error_yyyyMMdd.log.
        /// </summary>
        private CustomizeLogStr logTypeEnum = CustomizeLogStr.协同;

        public Ali_PayOnLineClass()
        {
        }

        public Ali_PayOnLineClass(string OperatorId, string PayMoney, string Serial, string Carcode, string MobilePayCode, string InTime, string TradeNo)
            : base(OperatorId, PayMoney, Serial, Carcode, MobilePayCode, InTime, TradeNo)
        {
        }

        /// <summary>
        /// 签名并提交，返回应答中 method_response 部分；无应答时返回 null
        /// </summary>
        private JObject Request(string method, object bizContent)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("app_id", Config.appId);
            param.Add("method", method);
            param.Add("format", "JSON");
            param.Add("charset", "utf-8");
            param.Add("sign_type", "RSA2");
            param.Add("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            param.Add("version", "1.0");
            // biz_content is the business object serialized by Json.NET, so the anonymous-type
            // property names become the gateway's field names.
            param.Add("biz_content", global::Util.JSONConvert.Newtonsoft_GetJson(bizContent));
            // sign is added after every other entry, so it is not part of the content it signs.
            // The PKCS#8 key is converted to .NET XML on every call before signing.
            param.Add("sign", RSACryption.SignSHA2(ReformerPlateformClient.GetSignContent(param), RSAKeyConvert.RSAPrivateKeyJava2DotNet(Config.merchant_private_key)));
            // Each value is URL-encoded for the form body, and keys are written as they are.
            string body = string.Join("&", param.Select(kv => kv.Key + "=" + HttpUtility.UrlEncode(kv.Value)));

            LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "支付宝请求：" + Config.serverUrl + "\r\n" + body);
            // Zero timeouts keep HttpWebRequest's defaults. Post returns an HTTP error body as
            // text and returns null only when no response was read.
            string response = global::Util.HttpPostInfo.Post(Config.serverUrl, body, 0, 0, "", "application/x-www-form-urlencoded;charset=utf-8");
            LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "支付宝应答：" + response);
            // A network failure (null) and an empty body both give null. IsSuccess treats null as
            // failure, and FailMessage reports it as no reply.
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }
            // The result sits under the method name with dots replaced, e.g. alipay.trade.query
            // gives alipay_trade_query_response. A missing node gives null, and non-JSON text
            // throws, which the calling operation catches.
            return JObject.Parse(response)[method.Replace('.', '_') + "_response"] as JObject;
        }

        private static bool IsSuccess(JObject result)
        {
            // Only code "10000" counts as success. Any other code, or a null reply, is a failure.
            return result != null && (string)result["code"] == "10000";
        }

        private static string FailMessage(JObject result)
        {
            // A missing sub_code or sub_msg adds nothing but the separating space.
            return result == null ? "支付宝接口无应答" : result["sub_code"] + " " + result["sub_msg"];
        }

        private static string ToYuan(string money)
        {
            // For example, "12.5" becomes "12.50" and "3" becomes "3.00". Non-numeric input
            // throws, and the caller's catch turns that into a failed result.
            return Convert.ToDecimal(money).ToString("0.00");
        }

        /// <summary>
        /// 预下单，返回 qr_code
        /// </summary>
        public override PayQRCodeRet PreCreate()
        {
            PayQRCodeRet preCodeRet = new PayQRCodeRet();
            try
            {
                preCodeRet.TradeNo = TradeNo;
                // Success needs both code 10000 and a non-empty qr_code. The QR content is
                // returned in enCodeString.
                JObject result = Request("alipay.trade.precreate", new { out_trade_no = TradeNo, total_amount = ToYuan(PayMoney), subject = BuildBody() });
                if (IsSuccess(result) && !string.IsNullOrEmpty((string)result["qr_code"]))
                {
                    preCodeRet.enCodeString = (string)result["qr_code"];
                    preCodeRet.IsSuccess = true;
                    preCodeRet.Message = "获取二维码成功";
                }
                else
                {
                    preCodeRet.Message = "获取二维码失败：" + FailMessage(result);
                }
            }
            catch (Exception e)
            {
                preCodeRet.Message = "获取二维码异常";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "支付宝获取二维码异常" + e.ToString());
            }
            return preCodeRet;
        }

        /// <summary>
        /// 条码支付
        /// </summary>
        public override PayOnLineRet Pay()
        {
            PayOnLineRet payRet = new PayOnLineRet();
            try
            {
                payRet.TradeNo = TradeNo;
                // The pay code held in MobilePayCode is sent as auth_code under the bar_code
                // scene.
                JObject result = Request("alipay.trade.pay", new { out_trade_no = TradeNo, scene = "bar_code", auth_code = MobilePayCode, total_amount = ToYuan(PayMoney), subject = BuildBody() });
                // Only code 10000 counts as paid, and trade_no is kept only then. Every other
                // reply fails, with sub_code and sub_msg in Message.
                if (IsSuccess(result))
                {
                    payRet.IsSuccess = true;
                    payRet.Message = "支付成功";
                    payRet.ChargeSource = Util.ConfigInfo.ChargeSource_AliPay;
                    payRet.platformTradeNo = (string)result["trade_no"];
                }
                else
                {
                    payRet.Message = FailMessage(result);
                }
            }
            catch (Exception e)
            {
                payRet.IsSuccess = false;
                payRet.Message = "支付宝支付异常！";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "支付宝条码支付异常！" + e.ToString());
            }
            return payRet;
        }

        /// <summary>
        /// tradeResult：TRADE_SUCCESS/TRADE_FINISHED 为 1，WAIT_BUYER_PAY 为 2，TRADE_CLOSED 为 0，其余 -1
        /// </summary>
        public override QueryRet Query(string TradeNo)
        {
            QueryRet queryRet = new QueryRet();
            try
            {
                queryRet.TradeNo = TradeNo;
                JObject result = Request("alipay.trade.query", new { out_trade_no = TradeNo });
                if (!IsSuccess(result))
                {
                    // No reply leaves -1 (unknown). An error reply from the gateway marks the
                    // order failed with 0.
                    queryRet.tradeResult = result == null ? -1 : 0;
                    queryRet.Message = "查询失败：" + FailMessage(result);
                    return queryRet;
                }
                // The raw status becomes Message. A status not listed below leaves tradeResult at
                // -1.
                queryRet.Message = (string)result["trade_status"];
                switch ((string)result["trade_status"])
                {
                    case "TRADE_SUCCESS":
                    case "TRADE_FINISHED":
                        queryRet.tradeResult = 1;
                        queryRet.ChargeSource = Util.ConfigInfo.ChargeSource_AliPay;
                        queryRet.platformTradeNo = (string)result["trade_no"];
                        break;
                    case "WAIT_BUYER_PAY":
                        queryRet.tradeResult = 2;
                        break;
                    case "TRADE_CLOSED":
                        queryRet.tradeResult = 0;
                        break;
                }
            }
            catch (Exception e)
            {
                // The result is rebuilt here, so TradeNo comes back empty and tradeResult is -1.
                queryRet = new QueryRet();
                queryRet.Message = "查询支付订单异常";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "支付宝查询支付订单异常，订单号" + TradeNo + ";" + e.ToString());
            }
            return queryRet;
        }

        public override PayOnLineRet Refund(string TradeNo, string refund_amount, string refund_reason)
        {
            PayOnLineRet payRet = new PayOnLineRet();
            try
            {
                payRet.TradeNo = TradeNo;
                // The refund is requested by out_trade_no. refund_amount goes through the same
                // yuan conversion as the payment amount.
                JObject result = Request("alipay.trade.refund", new { out_trade_no = TradeNo, refund_amount = ToYuan(refund_amount), refund_reason = refund_reason });
                // Success only means the gateway answered code 10000.
                payRet.IsSuccess = IsSuccess(result);
                payRet.Message = payRet.IsSuccess ? "退款成功" : "退款失败：" + FailMessage(result);
            }
            catch (Exception e)
            {
                payRet = new PayOnLineRet();
                payRet.Message = "支付宝退款异常";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "支付宝退款异常，订单号" + TradeNo + ";" + e.ToString());
            }
            return payRet;
        }

        public override PayOnLineRet Cancel(string TradeNo)
        {
            PayOnLineRet cancelRet = new PayOnLineRet();
            try
            {
                cancelRet.TradeNo = TradeNo;
                // The cancel is addressed by out_trade_no, as Query is.
                JObject result = Request("alipay.trade.cancel", new { out_trade_no = TradeNo });
                cancelRet.IsSuccess = IsSuccess(result);
                cancelRet.Message = cancelRet.IsSuccess ? "撤单成功" : "撤单失败：" + FailMessage(result);
            }
            catch (Exception e)
            {
                cancelRet = new PayOnLineRet();
                cancelRet.Message = "支付宝撤单异常";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "支付宝撤单异常，订单号" + TradeNo + ";" + e.ToString());
            }
            return cancelRet;
        }

        public override string GetStoreName()
        {
            // storeName is a shared static setting, and the Reformer client returns the same
            // value.
            return Config.storeName;
        }
    }
}
