/*
 * Stand-in for the YinShang QR API (PublicParamer.PostURL): getQRCode and query, JSON with an MD5
 * sign over the sorted fields with the merchant key appended (WxPayData.MakeSignStrByKey's rule).
 * Part of PayGateway; see Gateway.cs.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WxAliLib.WXSDK.lib;

namespace PayGateway
{
    public class YinShangQrApi
    {
        private readonly Gateway gateway;

        public YinShangQrApi(Gateway gateway)
        {
            this.gateway = gateway;
        }

        public string Handle(Call call)
        {
            JObject request = JObject.Parse(call.Body);
            WxPayData signed = new WxPayData();
            foreach (JProperty field in request.Properties())
            {
                signed.SetValue(field.Name, field.Value.Type == JTokenType.String ? (string)field.Value : field.Value.ToString(Formatting.None));
            }
            string msgType = (string)request["msgType"] ?? "";
            string billNo = (string)request["billNo"];
            JObject reply = new JObject { ["msgType"] = msgType, ["billNo"] = billNo, ["billDate"] = request["billDate"], ["mid"] = request["mid"], ["tid"] = request["tid"],
                ["responseTimestamp"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            if (signed.MakeSignStrByKey(Gateway.Setting("yinshang", "key")) != (string)request["sign"])
            {
                return Error(reply, "BAD_SIGN", "签名错误");
            }
            if (msgType.EndsWith(".getQRCode"))
            {
                Order order = gateway.NewOrder("yinshang", billNo, int.Parse((string)request["totalAmount"]), true);
                reply["errCode"] = "SUCCESS";
                reply["responseTimeStamp"] = reply["responseTimestamp"];
                reply["billQRCode"] = gateway.QrLink(order);
                return reply.ToString(Formatting.None);
            }
            if (msgType.EndsWith(".query"))
            {
                Order order = gateway.FindOrder("yinshang", billNo);
                if (order == null)
                {
                    return Error(reply, "NO_ORDER", "订单不存在");
                }
                reply["errCode"] = "SUCCESS";
                reply["totalAmount"] = order.Amount.ToString();
                reply["billStatus"] = order.Status == Order.Refunded ? "REFUND" : order.Status;
                if (order.Status != Order.Unpaid)
                {
                    reply["billPayment"] = new JObject { ["merOrderId"] = order.Id, ["totalAmount"] = order.Amount.ToString(), ["status"] = "TRADE_SUCCESS",
                        ["targetSys"] = order.Wallet == "alipay" ? "Alipay 2.0" : order.Wallet == "wechat" ? "WXPay" : "QMF" };
                }
                return reply.ToString(Formatting.None);
            }
            return Error(reply, "BAD_REQUEST", "不支持的消息类型");
        }

        private static string Error(JObject reply, string errCode, string errMsg)
        {
            reply["errCode"] = errCode;
            reply["errMsg"] = errMsg;
            return reply.ToString(Formatting.None);
        }
    }
}
