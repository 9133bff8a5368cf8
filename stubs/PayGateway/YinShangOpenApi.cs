/*
 * Stand-in for the YinShang open API (PublicParamer.ScanBasePostURL): token, activeterminal, pay,
 * reversepayment, voidpayment, refund and query. Every call carries the OPEN-BODY-SIG
 * Authorization (HMAC-SHA256 keyed by AppKey over AppId + Timestamp + Nonce + the body's SHA-256);
 * the token call is checked by its SHA-1 signature instead. Part of PayGateway; see Gateway.cs.
 */
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Util;

namespace PayGateway
{
    public class YinShangOpenApi
    {
        private readonly Gateway gateway;

        public YinShangOpenApi(Gateway gateway)
        {
            this.gateway = gateway;
        }

        public string Handle(Call call)
        {
            JObject request = JObject.Parse(call.Body);
            string appId = Gateway.Setting("yinshang", "AppId"), appKey = Gateway.Setting("yinshang", "AppKey");
            if (call.Path.EndsWith("token/access"))
            {
                bool good = (string)request["appId"] == appId
                    && (string)request["signature"] == SHAEncryptUtil.SHA1Encrypt(appId + request["timestamp"] + request["nonce"] + appKey);
                return good ? Reply("0000", "成功", new JObject { ["accessToken"] = Guid.NewGuid().ToString("N"), ["expiresIn"] = 3600 })
                            : Reply("1000", "签名验证失败", null);
            }
            Match auth = Regex.Match(call.Headers["Authorization"] ?? "", "^OPEN-BODY-SIG AppId=\"(.*)\",Timestamp=\"(.*)\",Nonce=\"(.*)\",Signature=\"(.*)\"$");
            if (!auth.Success || auth.Groups[1].Value != appId
                || auth.Groups[4].Value != SHAEncryptUtil.HmacSHA256(appId + auth.Groups[2].Value + auth.Groups[3].Value + SHAEncryptUtil.SHA256Encrypt(call.Body), appKey))
            {
                return Reply("1000", "认证失败", null);
            }
            string merchantOrderId = (string)request["merchantOrderId"];
            Order order = gateway.FindOrder("open", merchantOrderId);
            switch (call.Path.Substring(call.Path.LastIndexOf('/') + 1))
            {
                case "activeterminal":
                    return Reply("00", "激活成功", new JObject { ["merchantCode"] = request["merchantCode"], ["terminalCode"] = request["terminalCode"] });
                case "pay":
                    string wallet = gateway.TakePayCode((string)request["payCode"], null);
                    if (wallet == null || order != null)
                    {
                        return Reply("ERR_PAYCODE", "付款码无效或订单号重复", null);
                    }
                    order = gateway.NewOrder("open", merchantOrderId, (int)request["transactionAmount"], false);
                    order.Status = Order.Paid;
                    order.Wallet = wallet;
                    return Reply("00", "交易成功", Describe(order));
                case "reversepayment":
                    // 冲正：原交易不论是否到达都被冲正
                    order = order ?? gateway.NewOrder("open", merchantOrderId, (int)request["transactionAmount"], false);
                    order.Status = Order.Reversed;
                    return Reply("00", "冲正成功", Describe(order));
                case "voidpayment":
                    order = gateway.FindOrderById((string)request["originalOrderId"]);
                    if (order == null || order.Status != Order.Paid)
                    {
                        return Reply("ERR_STATUS", "原交易不存在或不可撤销", null);
                    }
                    order.Status = Order.Voided;
                    return Reply("00", "撤销成功", Describe(order));
                case "refund":
                    if (order == null || order.Status != Order.Paid || (string)request["originalOrderId"] != order.Id || (int)request["transactionAmount"] > order.Amount)
                    {
                        return Reply("ERR_STATUS", "原交易不存在或不可退货", null);
                    }
                    order.Status = Order.Refunded;
                    order.RefundedAmount = (int)request["transactionAmount"];
                    return Reply("00", "退货成功", Describe(order));
                case "query":
                    if (order == null)
                    {
                        return Reply("00", "查询成功", new JObject { ["queryResCode"] = "FF", ["queryResDesc"] = "交易不存在" });
                    }
                    JObject result = Describe(order);
                    result["queryResCode"] = order.Status == Order.Paid ? "0" : order.Status == Order.Voided ? "2" : order.Status == Order.Refunded ? "3" : "4";
                    result["queryResDesc"] = order.Status;
                    result["originalTransactionAmount"] = order.Amount;
                    result["refundedAmount"] = order.RefundedAmount;
                    return Reply("00", "查询成功", result);
            }
            return null;
        }

        private static JObject Describe(Order order)
        {
            string name = order.Wallet == "alipay" ? "支付宝" : order.Wallet == "wechat" ? "微信" : order.Wallet;
            return new JObject { ["orderId"] = order.Id, ["amount"] = order.Amount.ToString(), ["actualTransactionAmount"] = order.Amount,
                ["thirdPartyName"] = name, ["transactionTime"] = DateTime.Now.ToString("HHmmss"), ["transactionDate"] = DateTime.Now.ToString("MMdd") };
        }

        private static string Reply(string errCode, string errInfo, JObject fields)
        {
            JObject reply = fields ?? new JObject();
            reply["errCode"] = errCode;
            reply["errInfo"] = errInfo;
            return reply.ToString(Formatting.None);
        }
    }
}
