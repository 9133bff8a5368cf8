/*
 * Implements the PayOnLineClass operations for one payment provider over two channels. QR-code
 * orders are built, signed and posted as JSON to PublicParamer.PostURL by PreCreate and Query, and
 * barcode payments go through PayScanClass in Pay and QueryPush. The request builders fill a
 * request object from the instance's payTime, stationNo and base-class order data plus static
 * PublicParamer settings, sign the same fields with PublicParamer.key, and then serialize. Pay
 * stores the provider's order id in platformTradeNo, which QueryPush later sends back. Refund and
 * Cancel only report failure, and most methods catch and log exceptions and return result objects
 * instead.
 */
using System;
using System.Linq;
using ACS_Parking.Commons;
using WxAliLib.AliPay;
using WxAliLib.YinShangPay.PayScan;
using Util;

namespace WxAliLib.YinShangPay
{
    public class YinShang_PayOnLineClass : PayOnLineClass
    {
        /// <summary>
        /// Payment time as text. Both request builders parse it with DateTime.Parse and send its
        /// date as billDate, so an unparsable value makes them return an empty string.
        /// </summary>
        public string payTime;
        /// <summary>
        /// Sent as counterNo in the QR-code request.
        /// </summary>
        public string stationNo;
        /// <summary>
        /// Provider order id, written by Pay and by a successful QueryPush and read by QueryPush as
        /// its second query key.
        /// </summary>
        public string platformTradeNo;
        /// <summary>
        /// Log category used by every log call in this class.
        /// </summary>
        private CustomizeLogStr logTypeEnum = CustomizeLogStr.BankOnline银商线下支付记录查询;

        /// <summary>
        /// Sets only payTime and leaves stationNo and the base-class order data as the base class's
        /// parameterless constructor leaves them.
        /// </summary>
        public YinShang_PayOnLineClass(string payTime)
        {
            this.payTime = payTime;
        }

        /// <summary>
        /// Passes the order data to the base class and keeps payTime and stationNo for the request
        /// builders.
        /// </summary>
        public YinShang_PayOnLineClass(string OperatorId, string PayMoney, string Serial, string Carcode, string MobilePayCode, string InTime, string TradeNo, string payTime, string stationNo)
            : base(OperatorId, PayMoney, Serial, Carcode, MobilePayCode, InTime, TradeNo)
        {
            this.payTime = payTime;
            this.stationNo = stationNo;
        }

        /// <summary>
        /// Posts the signed JSON from getPostPayCodeJson. It succeeds only when errCode is
        /// "SUCCESS" and billQRCode is non-empty, and the code text is then returned in
        /// enCodeString. A null HTTP reply, a failed deserialization or any other errCode sets the
        /// failure message. IsSuccess is set to true on that single path only.
        /// </summary>
        public override PayQRCodeRet PreCreate()
        {
            PayQRCodeRet preCodeRet = new PayQRCodeRet();
            try
            {
                // TradeNo is set before anything can throw, so every returned result carries it.
                preCodeRet.TradeNo = this.TradeNo;
                string payCodePostStr = getPostPayCodeJson();
                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "发送post请求数据：" + payCodePostStr);
                string payCodeRespStr = global::Util.HttpPostInfo.Post(PublicParamer.PostURL, payCodePostStr);
                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "接收post响应数据：" + payCodeRespStr);
                if (payCodeRespStr != null)
                {
                    ResponsePayCode responsePayCode = global::Util.JSONConvert.Newtonsoft_JsonDeserialize<ResponsePayCode>(payCodeRespStr);
                    if (responsePayCode != null)
                    {
                        if (responsePayCode.errCode == "SUCCESS" && !string.IsNullOrEmpty(responsePayCode.billQRCode))
                        {
                            preCodeRet.enCodeString = responsePayCode.billQRCode;
                            preCodeRet.IsSuccess = true;
                            preCodeRet.Message = "获取二维码成功";
                        }
                        else
                        {
                            preCodeRet.Message = "获取二维码失败";
                            LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "获取二维码信息失败");
                        }
                    }
                    else
                    {
                        preCodeRet.Message = "获取二维码失败";
                    }
                }
                else
                {
                    preCodeRet.Message = "获取二维码失败";
                    LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "接收post响应数据为空或超时");
                }

            }
            catch (Exception e)
            {
                // On exception the message is left unset and the partly filled result is returned.
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "生成获取二维码数据异常" + e.ToString());
            }
            return preCodeRet;
        }

        /// <summary>
        /// 生成获取二维码Json数据
        /// </summary>
        /// <returns></returns>
        public string getPostPayCodeJson()
        {
            string payCodePostJsonStr = "";
            try
            {
                DateTime payTimeDateTime = DateTime.Parse(payTime);
                RequestPayCode RPC = new RequestPayCode();
                RPC.billDate = payTimeDateTime.ToString("yyyy-MM-dd");
                RPC.billNo = TradeNo;
                RPC.billDesc = BuildBody();
                RPC.instMid = PublicParamer.instMid;
                RPC.mid = PublicParamer.mid;
                RPC.msgSrc = PublicParamer.msgSrc;
                RPC.msgType = PublicParamer.PreCreate_msgType;
                // requestTimestamp and expireTime both use local time in this format; for example,
                // a timeout of 120 at 10:00:00 gives an expireTime of 10:02:00.
                RPC.requestTimestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                RPC.tid = PublicParamer.tid;
                RPC.totalAmount = ToFen(PayMoney);
                RPC.walletOption = PublicParamer.PreCreate_walletOption;
                RPC.expireTime = DateTime.Now.AddSeconds(PublicParamer.PayQRCodeTimeOut).ToString("yyyy-MM-dd HH:mm:ss");
                RPC.counterNo = stationNo;

                Goods rGoods = new Goods();
                // The goods body falls back to BuildBody() when PublicParamer.body is null or
                // empty.
                rGoods.body = !string.IsNullOrEmpty(PublicParamer.body) ? PublicParamer.body : BuildBody();
                rGoods.price = PublicParamer.price;
                rGoods.goodsName = PublicParamer.goodsName;
                rGoods.goodsId = PublicParamer.goodsId;
                rGoods.quantity = PublicParamer.quantity;
                rGoods.goodsCategory = PublicParamer.goodsCategory;

                RPC.goods.Add(rGoods);


                // The sign is computed after every signed field is set and before serialization,
                // because getPayCodeSign reads those fields and the sign itself goes into the
                // JSON.
                RPC.sign = getPayCodeSign(RPC, PublicParamer.key);
                payCodePostJsonStr = global::Util.JSONConvert.Newtonsoft_GetJson(RPC);
            }
            catch (Exception e)
            {
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "生成获取二维码Post数据异常" + e.ToString());
            }
            return payCodePostJsonStr;
        }
        /// <summary>
        /// 生成获取二维码sign签名
        /// </summary>
        /// <param name="RPC"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string getPayCodeSign(RequestPayCode RPC, string key)
        {
            string signStr = "";
            try
            {

                WxAliLib.WXSDK.lib.WxPayData wxPayData = new WxAliLib.WXSDK.lib.WxPayData();
                wxPayData.SetValue("billDate", RPC.billDate);
                wxPayData.SetValue("billNo", RPC.billNo);
                wxPayData.SetValue("billDesc", RPC.billDesc);
                wxPayData.SetValue("instMid", RPC.instMid);
                wxPayData.SetValue("mid", RPC.mid);
                wxPayData.SetValue("msgSrc", RPC.msgSrc);
                wxPayData.SetValue("msgType", RPC.msgType);
                wxPayData.SetValue("requestTimestamp", RPC.requestTimestamp);
                wxPayData.SetValue("tid", RPC.tid);
                wxPayData.SetValue("totalAmount", RPC.totalAmount);
                wxPayData.SetValue("walletOption", RPC.walletOption);
                wxPayData.SetValue("goods", global::Util.JSONConvert.Newtonsoft_GetJson(RPC.goods));
                wxPayData.SetValue("expireTime", RPC.expireTime);
                wxPayData.SetValue("counterNo", RPC.counterNo);

                signStr = wxPayData.MakeSignStrByKey(key);

            }
            catch (Exception e)
            {
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "获取二维码签名异常：" + e.ToString());
            }
            return signStr;
        }


        /// <summary>
        /// 条码支付
        /// </summary>
        /// <returns></returns>
        public override PayOnLineRet Pay()
        {
            PayOnLineRet payRet = new PayOnLineRet();
            try
            {
                // tStart times the whole call, and the reversal loop's 60-second limit counts from
                // here, so time spent in the payment call shortens the retry window.
                DateTime tStart = DateTime.Now;
                payRet.TradeNo = TradeNo;
                // decimal.Parse throws on a malformed PayMoney, and the outer catch then reports
                // failure.
                string payResult = PayScanClass.Pay(TradeNo, MobilePayCode, decimal.Parse(PayMoney), BuildBody());
                if (!string.IsNullOrEmpty(payResult))
                {
                    ResponseScanPay responseScanPay = global::Util.JSONConvert.Newtonsoft_JsonDeserialize<ResponseScanPay>(payResult);
                    if (responseScanPay != null)
                    {
                        if (responseScanPay.errCode == "00")
                        {
                            payRet.IsSuccess = true;

                            if (!string.IsNullOrEmpty(responseScanPay.thirdPartyName))
                            {
                                if (responseScanPay.thirdPartyName.Contains("支付宝"))
                                {
                                    payRet.ChargeSource = Util.ConfigInfo.ChargeSource_AliPayPush;
                                }
                                else if (responseScanPay.thirdPartyName.Contains("微信"))
                                {
                                    payRet.ChargeSource = Util.ConfigInfo.ChargeSource_WeChatPush;
                                }
                            }

                        }
                        payRet.Message = responseScanPay.errInfo;
                        payRet.platformTradeNo = platformTradeNo = responseScanPay.orderId;
                    }
                }
                else//网络异常，冲正
                {
                    // An empty reply is treated as a network failure and the order is reversed.
                    // Reverse is retried once a second until it returns text or 60 seconds have
                    // passed since tStart; if the payment call took 45 s, about 15 more attempts
                    // follow. The reversal reply is not parsed, and IsSuccess is never set on this
                    // path.
                    LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "++++_+_+_+_+_+_+_+_条码支付网络异常,准备冲正,商户订单号：" + TradeNo);
                    try
                    {
                        string reverseResult = "";
                        do
                        {
                            reverseResult = PayScanClass.Reverse(TradeNo, decimal.Parse(PayMoney));
                            // The sleep also runs after an attempt that returned text, before the
                            // loop condition is checked.
                            System.Threading.Thread.Sleep(1000);
                        } while (string.IsNullOrEmpty(reverseResult) && (DateTime.Now - tStart).TotalSeconds < 60);
                    }
                    catch (Exception e)
                    {
                        LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "++++_+_+_+_+_+_+_+_条码支付网络异常,冲正异常,商户订单号：" + TradeNo + ";" + e.ToString());
                    }
                }
                // Logged after both the reply and the reversal paths, but not after an exception.
                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "银商条码支付耗时：" + (DateTime.Now - tStart).TotalSeconds + "秒,商户订单号：" + TradeNo);
            }
            catch (Exception e)
            {
                payRet.IsSuccess = false;
                payRet.Message = "条码支付异常！";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "条码支付异常！" + e.ToString());
            }
            return payRet;
        }

        /// <summary>
        /// Queries a QR-code order by the TradeNo argument, which hides the inherited member inside
        /// this method, and maps billStatus to tradeResult. PAID with billPayment gives 1 and a
        /// ChargeSource from targetSys, UNPAID gives 2, REFUND or CLOSED give 0 and UNKNOWN gives
        /// -1. Any other status, or PAID without billPayment, leaves tradeResult and Message unset,
        /// as does an empty HTTP reply. A non-SUCCESS errCode or an unparsable reply gives 0.
        /// </summary>
        public override QueryRet Query(string TradeNo)
        {
            QueryRet queryRet = new QueryRet();
            try
            {
                queryRet.TradeNo = TradeNo;

                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "查询订单请求：" + TradeNo);
                // The request's billDate comes from this instance's payTime, so payTime has to
                // parse, and its date is the one queried.
                string postQueryOrderNo = queryOrderNoState(TradeNo);
                string queryOrderNoResult = global::Util.HttpPostInfo.Post(PublicParamer.PostURL, postQueryOrderNo);
                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "查询订单返回：" + queryOrderNoResult);
                if (!string.IsNullOrEmpty(queryOrderNoResult))
                {
                    ResponseQueryOrderNoState responseQueryOrderNoState = global::Util.JSONConvert.Newtonsoft_JsonDeserialize<ResponseQueryOrderNoState>(queryOrderNoResult);
                    if (responseQueryOrderNoState != null)
                    {
                        if (responseQueryOrderNoState.errCode == "SUCCESS")
                        {
                            if (responseQueryOrderNoState.billStatus == "PAID" && responseQueryOrderNoState.billPayment != null)
                            {//订单已支付
                                queryRet.tradeResult = 1;
                                queryRet.Message = "扫码支付成功";
                                queryRet.ChargeSource = PublicFunction.TargetSysPayType(responseQueryOrderNoState.billPayment.targetSys);
                            }
                            else if (responseQueryOrderNoState.billStatus == "UNPAID")
                            {//订单未支付
                                queryRet.tradeResult = 2;
                                queryRet.Message = "扫码未支付";

                            }
                            else if (responseQueryOrderNoState.billStatus == "REFUND")
                            {//订单已退款
                                queryRet.tradeResult = 0;
                                queryRet.Message = "扫码支付订单已退款";
                            }
                            else if (responseQueryOrderNoState.billStatus == "CLOSED")
                            {//订单已关闭
                                queryRet.tradeResult = 0;
                                queryRet.Message = "扫码支付订单已关闭";
                            }
                            else if (responseQueryOrderNoState.billStatus == "UNKNOWN")
                            {
                                queryRet.tradeResult = -1;
                                queryRet.Message = "扫码支付未知错误";
                            }
                        }
                        else
                        {
                            queryRet.tradeResult = 0;
                            queryRet.Message = "扫码支付失败";
                            // ErrCodeMessage only shapes the log text; the caller sees the fixed
                            // failure message.
                            LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "查询订单号:" + TradeNo + "结果：" + PublicFunction.ErrCodeMessage(responseQueryOrderNoState.errCode));
                        }
                    }
                    else
                    {
                        queryRet.tradeResult = 0;
                        queryRet.Message = "扫码支付失败";
                        LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "查询订单号:" + TradeNo + "结果失败");
                    }
                }
            }
            catch (Exception e)
            {
                // The result object is replaced, so TradeNo is not carried on this path.
                queryRet = new QueryRet();
                queryRet.tradeResult = -1;
                queryRet.Message = "查询支付订单异常";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "查询支付订单异常，订单号" + TradeNo + ";" + e.ToString());
            }
            return queryRet;
        }

        /// <summary>
        /// 生成查询请求数据body
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public string queryOrderNoState(string tradeNo)
        {
            string reqQueryOrderNoJsonStr = "";
            try
            {
                RequestQueryOrderNoState ReqQueryOrderNo = new RequestQueryOrderNoState();
                ReqQueryOrderNo.billDate = DateTime.Parse(payTime).ToString("yyyy-MM-dd");
                ReqQueryOrderNo.billNo = tradeNo;
                ReqQueryOrderNo.instMid = PublicParamer.instMid;
                ReqQueryOrderNo.mid = PublicParamer.mid;
                ReqQueryOrderNo.msgSrc = PublicParamer.msgSrc;
                ReqQueryOrderNo.msgType = PublicParamer.queryOrder_msgType;
                ReqQueryOrderNo.requestTimestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                ReqQueryOrderNo.tid = PublicParamer.tid;
                // The sign is set after the fields it covers and before serialization, so it is
                // included in the JSON.
                ReqQueryOrderNo.sign = getQueryOrderNoSign(ReqQueryOrderNo, PublicParamer.key);
                reqQueryOrderNoJsonStr = global::Util.JSONConvert.Newtonsoft_GetJson(ReqQueryOrderNo);
            }
            catch (Exception e)
            {
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "生成检测订单号的发送Json数据：" + e.ToString());
            }
            return reqQueryOrderNoJsonStr;
        }

        /// <summary>
        /// 生成查询条件的签名
        /// </summary>
        /// <param name="ReqQueryOrderNo"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string getQueryOrderNoSign(RequestQueryOrderNoState ReqQueryOrderNo, string Key)
        {
            string sign = "";
            try
            {
                WxAliLib.WXSDK.lib.WxPayData wxPayData = new WxAliLib.WXSDK.lib.WxPayData();
                wxPayData.SetValue("billDate", ReqQueryOrderNo.billDate);
                wxPayData.SetValue("billNo", ReqQueryOrderNo.billNo);
                wxPayData.SetValue("instMid", ReqQueryOrderNo.instMid);
                wxPayData.SetValue("mid", ReqQueryOrderNo.mid);
                wxPayData.SetValue("msgSrc", ReqQueryOrderNo.msgSrc);
                wxPayData.SetValue("msgType", ReqQueryOrderNo.msgType);
                wxPayData.SetValue("requestTimestamp", ReqQueryOrderNo.requestTimestamp);
                wxPayData.SetValue("tid", ReqQueryOrderNo.tid);
                sign = wxPayData.MakeSignStrByKey(Key);
            }
            catch (Exception e)
            {
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "获取查询订单状态的签名异常：" + e.ToString());
            }
            return sign;
        }

        /// <summary>
        /// Queries a barcode payment through PayScanClass.Query using both the order number and the
        /// stored platformTradeNo. With errCode "00", queryResCode "0" gives 1, sets ChargeSource
        /// as Pay does and refreshes platformTradeNo. "1" to "5" give 0, "FF" gives 2, and any
        /// other code leaves tradeResult unset; in all these cases queryResDesc becomes the
        /// message. A different errCode, an empty or unparsable reply or an exception gives -1,
        /// with errCode or "error" as the message.
        /// </summary>
        public override QueryRet QueryPush(string TradeNo)
        {
            QueryRet queryRet = new QueryRet();
            try
            {
                queryRet.TradeNo = TradeNo;
                // platformTradeNo is null here unless Pay, an earlier QueryPush or the caller has
                // set it on this instance.
                string queryResult = PayScanClass.Query(TradeNo, platformTradeNo);
                if (!string.IsNullOrEmpty(queryResult))
                {
                    ResponseScanQuery responseScanQuery = global::Util.JSONConvert.Newtonsoft_JsonDeserialize<ResponseScanQuery>(queryResult);
                    if (responseScanQuery != null)
                    {
                        if (responseScanQuery.errCode == "00")
                        {
                            switch (responseScanQuery.queryResCode)
                            {
                                case "0":
                                    queryRet.tradeResult = 1;
                                    if (!string.IsNullOrEmpty(responseScanQuery.thirdPartyName))
                                    {
                                        if (responseScanQuery.thirdPartyName.Contains("支付宝"))
                                        {
                                            queryRet.ChargeSource = Util.ConfigInfo.ChargeSource_AliPayPush;
                                        }
                                        else if (responseScanQuery.thirdPartyName.Contains("微信"))
                                        {
                                            queryRet.ChargeSource = Util.ConfigInfo.ChargeSource_WeChatPush;
                                        }
                                    }
                                    queryRet.platformTradeNo = platformTradeNo = responseScanQuery.orderId;
                                    break;
                                case "1":
                                case "2":
                                case "3":
                                case "4":
                                case "5":
                                    queryRet.tradeResult = 0;
                                    break;
                                case "FF":
                                    queryRet.tradeResult = 2;
                                    break;
                                default:
                                    break;
                            }
                            queryRet.Message = responseScanQuery.queryResDesc;
                        }
                        else
                        {
                            queryRet.tradeResult = -1;
                            queryRet.Message = responseScanQuery.errCode;
                        }
                    }
                    else
                    {
                        queryRet.tradeResult = -1;
                        queryRet.Message = "error";
                    }
                }
                else
                {
                    queryRet.tradeResult = -1;
                    queryRet.Message = "error";
                }
            }
            catch (Exception e)
            {
                queryRet.tradeResult = -1;
                queryRet.Message = "error";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "查询订单(刷卡),异常！" + e.ToString());
            }
            return queryRet;
        }

        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="TradeNo"></param>
        /// <param name="refund_amount"></param>
        /// <param name="refund_reason"></param>
        /// <returns></returns>
        public override PayOnLineRet Refund(string TradeNo, string refund_amount, string refund_reason)
        {
            PayOnLineRet payRet = new PayOnLineRet();
            try
            {
                payRet.TradeNo = TradeNo;
                payRet.IsSuccess = false;
                payRet.Message = "银商不支持退款";

            }
            catch (Exception e)
            {
                payRet = new PayOnLineRet();
                payRet.Message = "银商退款异常";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "银商退款异常，订单号" + TradeNo + ";" + e.ToString());
            }
            return payRet;
        }

        /// <summary>
        /// 撤单
        /// </summary>
        /// <param name="TradeNo"></param>
        /// <returns></returns>
        public override PayOnLineRet Cancel(string TradeNo)
        {
            PayOnLineRet cancelRet = new PayOnLineRet();
            try
            {
                cancelRet.IsSuccess = false;
                cancelRet.Message = "银商撤单失败";
                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, "撤单请求：" + TradeNo);
            }
            catch (Exception e)
            {
                cancelRet = new PayOnLineRet();
                cancelRet.Message = "银商闭单异常";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "银商闭单异常，订单号" + TradeNo + ";" + e.ToString());
            }
            return cancelRet;
        }

        /// <summary>
        /// 获取企业名称
        /// </summary>
        /// <returns></returns>
        public override string GetStoreName()
        {
            return WxAliLib.AliPay.Config.storeName;
        }

        /// <summary>
        /// 银商Openapi认证获取Authorization
        /// </summary>
        /// <param name="bodyStr"></param>
        /// <returns></returns>
        public string BuildAuthorization(string bodyStr)
        {
            string Authorization = "";
            try
            {
                string Timestamp = System.DateTime.Now.ToString("yyyyMMddHHmmss");
                string nonce = ACS_Parking.Commons.ConfigInfo.GetGUID();
                string bodySignature = global::Util.SHAEncryptUtil.SHA256Encrypt(bodyStr);
                string Signature = global::Util.SHAEncryptUtil.HmacSHA256(PublicParamer.AppId + Timestamp + nonce + bodySignature, PublicParamer.AppKey);
                Authorization = string.Format("Authorization: OPEN-BODY-SIG AppId=\"{0}\",Timestamp=\"{1}\",Nonce=\"{2}\",Signature=\"{3}\"", PublicParamer.AppId, Timestamp, nonce, Signature);
            }
            catch (Exception e)
            {
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "银商退款异常，订单号" + TradeNo + ";" + e.ToString());
            }
            return Authorization;
        }
    }
}
