/*
 * Sends parking payments through the Reformer platform. PreCreate and Pay fill a typed request
 * with plate, entry time, pay type, trade number, amount and subject. Execute hands that request
 * to a ReformerPlateformClient built from ReformerConfig and gets back the matching typed
 * response. Code "0000" means success, and payType (1 for WeChat, any other value for Alipay)
 * decides the ChargeSource reported. Refund and Cancel make no request and return a failed result.
 */
using System;
using ACS_Parking.Commons;
using WxAliLib.ReformerPay.Request;
using WxAliLib.ReformerPay.Response;
using WxAliLib.Util;

namespace WxAliLib.ReformerPay
{
    /// <summary>
    /// 瑞丰支付平台：二维码下单、车牌支付、订单查询。平台没有退款与撤单接口，二者总是返回失败。
    /// </summary>
    public class Reformer_PayOnLineClass : PayOnLineClass
    {
        /// <summary>
        /// 1-微信支付  2-支付宝支付
        /// </summary>
        public int payType;
        /// <summary>
        /// Errors go to 协同_Error_yyyyMMdd.log with a 瑞丰 prefix.
        /// </summary>
        private CustomizeLogStr logTypeEnum = CustomizeLogStr.协同;

        /// <summary>
        /// Sets only payType. Query, Refund and Cancel take the trade number as an argument and
        /// read no order fields.
        /// </summary>
        public Reformer_PayOnLineClass(int payType)
        {
            this.payType = payType;
        }

        public Reformer_PayOnLineClass(string OperatorId, string PayMoney, string Serial, string Carcode, string MobilePayCode, string InTime, string TradeNo, int payType)
            : base(OperatorId, PayMoney, Serial, Carcode, MobilePayCode, InTime, TradeNo)
        {
            this.payType = payType;
        }

        private T Execute<T>(RequestBase<T> request) where T : ResponseBase
        {
            // A new client is built from the current static ReformerConfig on every call. The
            // request's generic parameter decides the response type returned.
            return new ReformerPlateformClient(ReformerConfig.serverUrl, ReformerConfig.app_id, ReformerConfig.merchant_private_key).Execute(request);
        }

        private static string FailMessage(ResponseBase response, string message)
        {
            // A null response gives just the base message. Otherwise the platform's msg and
            // sub_msg are appended after a full-width colon.
            return response == null ? message : message + "：" + response.msg + " " + response.sub_msg;
        }

        public override PayQRCodeRet PreCreate()
        {
            PayQRCodeRet preCodeRet = new PayQRCodeRet();
            try
            {
                preCodeRet.TradeNo = TradeNo;
                PrecreateRequest request = new PrecreateRequest();
                request.plate_no = Carcode;
                request.in_time = InTime;
                request.pay_type = payType;
                request.trade_no = TradeNo;
                // The amount is sent in fen, which is the unit the platform's request fields use.
                request.amount = ToFen(PayMoney);
                request.subject = BuildBody();
                PrecreateResponse response = Execute(request);
                // Success needs code 0000 and a non-empty qr_code. qr_code is "" when the response
                // data lacks it.
                if (response != null && response.code == "0000" && !string.IsNullOrEmpty(response.qr_code))
                {
                    preCodeRet.enCodeString = response.qr_code;
                    preCodeRet.IsSuccess = true;
                    preCodeRet.Message = "获取二维码成功";
                }
                else
                {
                    preCodeRet.Message = FailMessage(response, "获取二维码失败");
                }
            }
            catch (Exception e)
            {
                preCodeRet.Message = "获取二维码异常";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "瑞丰获取二维码异常" + e.ToString());
            }
            return preCodeRet;
        }

        /// <summary>
        /// 车牌支付
        /// </summary>
        public override PayOnLineRet Pay()
        {
            PayOnLineRet payRet = new PayOnLineRet();
            try
            {
                payRet.TradeNo = TradeNo;
                ScanPayRequest request = new ScanPayRequest();
                request.plate_no = Carcode;
                request.in_time = InTime;
                request.pay_type = payType;
                request.trade_no = TradeNo;
                request.amount = ToFen(PayMoney);
                request.subject = BuildBody();
                ScanPayResponse response = Execute(request);
                // Code 0000 counts as paid, and the platform's msg becomes Message.
                // platformTradeNo is not filled here.
                if (response != null && response.code == "0000")
                {
                    payRet.IsSuccess = true;
                    payRet.Message = response.msg;
                    // payType 1 maps to WeChat, and any other value is reported as Alipay.
                    payRet.ChargeSource = payType == 1 ? Util.ConfigInfo.ChargeSource_WeChat : Util.ConfigInfo.ChargeSource_AliPay;
                }
                else
                {
                    payRet.Message = FailMessage(response, "车牌支付失败");
                }
            }
            catch (Exception e)
            {
                payRet.IsSuccess = false;
                payRet.Message = "车牌支付异常！";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "瑞丰车牌支付异常！" + e.ToString());
            }
            return payRet;
        }

        /// <summary>
        /// tradeResult：1 已支付，2 未支付，0 关闭或查询失败，-1 无应答或异常
        /// </summary>
        public override QueryRet Query(string TradeNo)
        {
            QueryRet queryRet = new QueryRet();
            try
            {
                queryRet.TradeNo = TradeNo;
                QueryOrderRequest request = new QueryOrderRequest();
                request.trade_no = TradeNo;
                QueryOrderResponse response = Execute(request);
                // No reply leaves tradeResult at -1. A trade_status outside the three handled
                // below also leaves -1, with an empty Message.
                if (response == null)
                {
                    queryRet.Message = "查询无应答";
                }
                else if (response.code != "0000")
                {
                    // An error code from the platform marks the order failed with 0.
                    queryRet.tradeResult = 0;
                    queryRet.Message = FailMessage(response, "查询失败");
                }
                else if (response.trade_status == "TRADE_SUCCESS")
                {
                    queryRet.tradeResult = 1;
                    queryRet.Message = "支付成功";
                    queryRet.ChargeSource = payType == 1 ? Util.ConfigInfo.ChargeSource_WeChat : Util.ConfigInfo.ChargeSource_AliPay;
                    // The platform trade number is read from out_trade_no.
                    queryRet.platformTradeNo = response.out_trade_no;
                }
                else if (response.trade_status == "WAIT_BUYER_PAY")
                {
                    queryRet.tradeResult = 2;
                    queryRet.Message = "未支付";
                }
                else if (response.trade_status == "TRADE_CLOSED")
                {
                    queryRet.tradeResult = 0;
                    queryRet.Message = "订单已关闭";
                }
            }
            catch (Exception e)
            {
                // The result is rebuilt here, so TradeNo comes back empty and tradeResult is -1.
                queryRet = new QueryRet();
                queryRet.Message = "查询支付订单异常";
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "瑞丰查询支付订单异常，订单号" + TradeNo + ";" + e.ToString());
            }
            return queryRet;
        }

        public override PayOnLineRet Refund(string TradeNo, string refund_amount, string refund_reason)
        {
            PayOnLineRet payRet = new PayOnLineRet();
            // No request is sent, and IsSuccess stays false.
            payRet.TradeNo = TradeNo;
            payRet.Message = "瑞丰平台不支持退款";
            return payRet;
        }

        public override PayOnLineRet Cancel(string TradeNo)
        {
            PayOnLineRet cancelRet = new PayOnLineRet();
            cancelRet.TradeNo = TradeNo;
            cancelRet.Message = "瑞丰平台不支持撤单";
            return cancelRet;
        }

        public override string GetStoreName()
        {
            // Returns the same shared setting as the Alipay client.
            return WxAliLib.AliPay.Config.storeName;
        }
    }
}
