/*
 * Drives WeChat Pay direct-connect orders over the v2 XML API: creating a NATIVE QR order,
 * charging a payer's pay code, querying, refunding and reversing, all keyed by the merchant trade
 * number. Each order method builds a WxPayData with its own fields and hands it to Request.
 * Request adds the account fields from the static WxPayConfig, a nonce and the MD5 sign, posts the
 * XML, logs both sides and returns the parsed reply or null. IsSuccess and FailMessage turn that
 * reply into the returned result object. PreCreate, Pay, Query, Refund and Cancel catch exceptions
 * and report them as a failed result rather than throwing. Refund queries the order first, because
 * the refund request must carry the order's total in fen.
 */
using System;
using ACS_Parking.Commons;
using WxAliLib.WXSDK.lib;

namespace WxAliLib.WXSDK
{
    /// <summary>
    /// 微信支付直连(V2接口，XML，MD5签名)：扫码下单、付款码支付、查询、退款、撤销。金额单位为分。
    /// </summary>
    public class Wx_PayOnLineClass : PayOnLineClass
    {
        /// <summary>
        /// Log category passed to every LogFileCode call in this class.
        /// </summary>
        private CustomizeLogStr logTypeEnum = CustomizeLogStr.协同;

        public Wx_PayOnLineClass()
        {
        }

        /// <summary>
        /// The base class keeps these values. PreCreate and Pay later read TradeNo, PayMoney and
        /// MobilePayCode from it.
        /// </summary>
        public Wx_PayOnLineClass(string OperatorId, string PayMoney, string Serial, string Carcode, string MobilePayCode, string InTime, string TradeNo)
            : base(OperatorId, PayMoney, Serial, Carcode, MobilePayCode, InTime, TradeNo)
        {
        }

        /// <summary>
        /// 补齐公共字段并签名后提交；无应答或应答签名不符时返回 null
        /// </summary>
        private WxPayData Request(string path, WxPayData data)
        {
            data.SetValue("appid", WxPayConfig.APPID);
            data.SetValue("mch_id", WxPayConfig.MCHID);
            // A fresh GUID on every call means a WxPayData passed to Request twice gets a new
            // nonce, and the sign is computed again over it.
            data.SetValue("nonce_str", ConfigInfo.GetGUID());
            // The sign must be set after every other field, because MakeSign covers all non-empty
            // fields except sign. A field added after this line would make WeChat reject the
            // signature.
            data.SetValue("sign", data.MakeSign(WxPayConfig.KEY));
            string url = WxPayConfig.API_URL + path, xml = data.ToXml();
            LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "微信请求：" + url + "\r\n" + xml);
            string response = global::Util.HttpPostInfo.Post(url, xml, 0, 0, "", "text/xml;charset=utf-8");
            LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "微信应答：" + response);
            // A null or empty body from the post is reported as no reply. FailMessage then turns
            // this into its own "no reply" text.
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }
            // A body that is not XML makes FromXml throw. The calling method's catch turns that
            // into its exception result.
            WxPayData result = WxPayData.FromXml(response);
            // return_code 为 FAIL 的应答不带签名
            if (result.GetString("return_code") == "SUCCESS" && !result.CheckSign(WxPayConfig.KEY))
            {
                // A SUCCESS reply with a missing or wrong sign is logged and dropped. Callers
                // cannot tell it apart from no reply, so Query reports it as -1.
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "微信应答签名错误：" + response);
                return null;
            }
            return result;
        }

        private static bool IsSuccess(WxPayData result)
        {
            // return_code only says the call was received; result_code says the business step
            // succeeded. Both must be SUCCESS, so a reply with return_code SUCCESS and result_code
            // FAIL counts as a failure.
            return result != null && result.GetString("return_code") == "SUCCESS" && result.GetString("result_code") == "SUCCESS";
        }

        private static string FailMessage(WxPayData result)
        {
            if (result == null)
            {
                return "微信接口无应答";
            }
            // When the transport failed, the text is return_msg. Otherwise it is err_code and
            // err_code_des joined by a space, so a business failure shows both the code and
            // WeChat's description.
            return result.GetString("return_code") != "SUCCESS" ? result.GetString("return_msg") : result.GetString("err_code") + " " + result.GetString("err_code_des");
        }

        /// <summary>
        /// 统一下单(NATIVE)，返回 code_url
        /// </summary>
        public override PayQRCodeRet PreCreate()
        {
            PayQRCodeRet preCodeRet = new PayQRCodeRet();
            try
            {
                preCodeRet.TradeNo = TradeNo;
                WxPayData data = new WxPayData();
                data.SetValue("body", BuildBody());
                data.SetValue("out_trade_no", TradeNo);
                // total_fee is sent in fen, so PayMoney goes through ToFen first.
                data.SetValue("total_fee", ToFen(PayMoney));
                data.SetValue("spbill_create_ip", WxPayConfig.IP);
                data.SetValue("notify_url", WxPayConfig.NOTIFY_URL);
                data.SetValue("trade_type", "NATIVE");
                data.SetValue("product_id", TradeNo);
                WxPayData result = Request("pay/unifiedorder", data);
                // GetString yields "" for a missing field, so a success reply without a code_url
                // still counts as failure.
                if (IsSuccess(result) && result.GetString("code_url") != "")
                {
                    preCodeRet.enCodeString = result.GetString("code_url");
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
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "微信获取二维码异常" + e.ToString());
            }
            return preCodeRet;
        }

        /// <summary>
        /// 付款码支付
        /// </summary>
        public override PayOnLineRet Pay()
        {
            PayOnLineRet payRet = new PayOnLineRet();
            try
            {
                payRet.TradeNo = TradeNo;
                WxPayData data = new WxPayData();
                data.SetValue("body", BuildBody());
                data.SetValue("out_trade_no", TradeNo);
                data.SetValue("total_fee", ToFen(PayMoney));
                data.SetValue("spbill_create_ip", WxPayConfig.IP);
                data.SetValue("auth_code", MobilePayCode);
                WxPayData result = Request("pay/micropay", data);
                // Any reply that is not SUCCESS on both codes is reported as failed, including one
                // where the payer has yet to confirm. Query can later tell whether such a trade
                // was paid.
                if (IsSuccess(result))
                {
                    payRet.IsSuccess = true;
                    payRet.Message = "支付成功";
                    payRet.ChargeSource = Util.ConfigInfo.ChargeSource_WeChat;
                    // transaction_id is WeChat's own number for the trade. Refund later reads the
                    // same field from an order query.
                    payRet.platformTradeNo = result.GetString("transaction_id");
                }
                else
                {
                    payRet.Message = FailMessage(result);
                }
            }
            catch (Exception e)
            {
                payRet.IsSuccess = false;
                payRet.Message = "微信支付异常！";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "微信付款码支付异常！" + e.ToString());
            }
            return payRet;
        }

        /// <summary>
        /// Shared by Query, and by Refund, which needs the order's total_fee before it can refund.
        /// </summary>
        private WxPayData OrderQuery(string TradeNo)
        {
            WxPayData data = new WxPayData();
            data.SetValue("out_trade_no", TradeNo);
            return Request("pay/orderquery", data);
        }

        /// <summary>
        /// tradeResult：SUCCESS 为 1，NOTPAY/USERPAYING 为 2，CLOSED/REVOKED/PAYERROR/REFUND 为 0，其余 -1
        /// </summary>
        public override QueryRet Query(string TradeNo)
        {
            QueryRet queryRet = new QueryRet();
            try
            {
                queryRet.TradeNo = TradeNo;
                WxPayData result = OrderQuery(TradeNo);
                // No reply (including a dropped sign) gives -1. A reply WeChat answered with
                // failure, such as an unknown order, gives 0. FailMessage explains either case.
                if (!IsSuccess(result))
                {
                    queryRet.tradeResult = result == null ? -1 : 0;
                    queryRet.Message = "查询失败：" + FailMessage(result);
                    return queryRet;
                }
                // The message comes from WeChat's trade_state_desc even when the trade is paid.
                queryRet.Message = result.GetString("trade_state_desc");
                switch (result.GetString("trade_state"))
                {
                    case "SUCCESS":
                        queryRet.tradeResult = 1;
                        queryRet.ChargeSource = Util.ConfigInfo.ChargeSource_WeChat;
                        queryRet.platformTradeNo = result.GetString("transaction_id");
                        break;
                    case "NOTPAY":
                    case "USERPAYING":
                        queryRet.tradeResult = 2;
                        break;
                    case "CLOSED":
                    case "REVOKED":
                    case "PAYERROR":
                    case "REFUND":
                        queryRet.tradeResult = 0;
                        break;
                }
            }
            catch (Exception e)
            {
                // The partly filled result is replaced, so the caller gets only the exception
                // message.
                queryRet = new QueryRet();
                queryRet.Message = "查询支付订单异常";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "微信查询支付订单异常，订单号" + TradeNo + ";" + e.ToString());
            }
            return queryRet;
        }

        /// <summary>
        /// 退款：订单金额取自订单查询
        /// </summary>
        public override PayOnLineRet Refund(string TradeNo, string refund_amount, string refund_reason)
        {
            PayOnLineRet payRet = new PayOnLineRet();
            try
            {
                payRet.TradeNo = TradeNo;
                // If the query fails, no refund request is sent at all.
                WxPayData order = OrderQuery(TradeNo);
                if (!IsSuccess(order))
                {
                    payRet.Message = "退款失败：" + FailMessage(order);
                    return payRet;
                }
                WxPayData data = new WxPayData();
                data.SetValue("out_trade_no", TradeNo);
                // A new refund number is made on every call, so calling Refund again for the same
                // amount sends a new refund rather than repeating the earlier one.
                data.SetValue("out_refund_no", ConfigInfo.GetGUID());
                // Copied as the text WeChat returned, which is already in fen, so it bypasses
                // ToFen. refund_amount is in the same unit as PayMoney and is converted below.
                data.SetValue("total_fee", order.GetString("total_fee"));
                data.SetValue("refund_fee", ToFen(refund_amount));
                data.SetValue("refund_desc", refund_reason);
                WxPayData result = Request("secapi/pay/refund", data);
                payRet.IsSuccess = IsSuccess(result);
                payRet.Message = payRet.IsSuccess ? "退款成功" : "退款失败：" + FailMessage(result);
                // Set from the query whether or not the refund succeeded.
                payRet.platformTradeNo = order.GetString("transaction_id");
            }
            catch (Exception e)
            {
                payRet = new PayOnLineRet();
                payRet.Message = "微信退款异常";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "微信退款异常，订单号" + TradeNo + ";" + e.ToString());
            }
            return payRet;
        }

        /// <summary>
        /// 撤销订单
        /// </summary>
        public override PayOnLineRet Cancel(string TradeNo)
        {
            PayOnLineRet cancelRet = new PayOnLineRet();
            try
            {
                cancelRet.TradeNo = TradeNo;
                WxPayData data = new WxPayData();
                data.SetValue("out_trade_no", TradeNo);
                // Reversal is sent by merchant trade number only. Success needs both codes to be
                // SUCCESS, as for the other calls.
                WxPayData result = Request("secapi/pay/reverse", data);
                cancelRet.IsSuccess = IsSuccess(result);
                cancelRet.Message = cancelRet.IsSuccess ? "撤单成功" : "撤单失败：" + FailMessage(result);
            }
            catch (Exception e)
            {
                cancelRet = new PayOnLineRet();
                cancelRet.Message = "微信撤单异常";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "微信撤单异常，订单号" + TradeNo + ";" + e.ToString());
            }
            return cancelRet;
        }

        public override string GetStoreName()
        {
            // Shares the store name configured for Alipay.
            return WxAliLib.AliPay.Config.storeName;
        }
    }
}
