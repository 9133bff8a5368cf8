/*
 * Stand-in for the Alipay open API gateway (AliPay.Config.serverUrl): the form POST (app_id,
 * method, format, charset, sign_type RSA2, timestamp, version, biz_content, sign), checked by RSA2
 * over the sorted fields with the merchant's public key, answered as
 * {"<method with _>_response": {...}, "sign": ...} with code 10000 or an error code and sub_code.
 * The reply is signed with a key the stand-in makes at start. Part of PayGateway; see Gateway.cs.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WxAliLib.Util;

namespace PayGateway
{
    public class AlipayGateway
    {
        private readonly Gateway gateway;
        private readonly Lazy<string> platformKey = new Lazy<string>(() => new RSACryptoServiceProvider(2048).ToXmlString(true));

        public AlipayGateway(Gateway gateway)
        {
            this.gateway = gateway;
        }

        public string Handle(Call call)
        {
            Dictionary<string, string> form = call.Form();
            string method, appId, bizContent;
            form.TryGetValue("method", out method);
            form.TryGetValue("app_id", out appId);
            form.TryGetValue("biz_content", out bizContent);
            method = method ?? "";
            if (appId != Gateway.Setting("alipay", "app_id") || !Gateway.VerifyRsa2(form))
            {
                return Reply(method, Error("40002", "Invalid Arguments", "isv.invalid-signature"));
            }
            JObject request = JObject.Parse(bizContent);
            string tradeNo = (string)request["out_trade_no"];
            Order order = gateway.FindOrder("alipay", tradeNo);
            switch (method)
            {
                case "alipay.trade.precreate":
                    order = gateway.NewOrder("alipay", tradeNo, Fen(request["total_amount"]), true);
                    return Reply(method, new JObject { ["code"] = "10000", ["msg"] = "Success", ["out_trade_no"] = tradeNo, ["qr_code"] = gateway.QrLink(order) });
                // This stub settles a valid pay code at once. Alipay can instead answer code 10003
                // while the payer confirms, leaving the trade to be finished through query.
                case "alipay.trade.pay":
                    if ((string)request["scene"] != "bar_code" || order != null || gateway.TakePayCode((string)request["auth_code"], "alipay") == null)
                    {
                        return Reply(method, Error("40004", "Business Failed", "ACQ.PAYMENT_AUTH_CODE_INVALID"));
                    }
                    order = gateway.NewOrder("alipay", tradeNo, Fen(request["total_amount"]), false);
                    order.Status = Order.Paid;
                    order.Wallet = "alipay";
                    return Reply(method, Describe(order));
                case "alipay.trade.query":
                    if (order == null)
                    {
                        return Reply(method, Error("40004", "Business Failed", "ACQ.TRADE_NOT_EXIST"));
                    }
                    JObject result = Describe(order);
                    result["trade_status"] = order.Status == Order.Paid ? "TRADE_SUCCESS" : order.Status == Order.Unpaid ? "WAIT_BUYER_PAY" : "TRADE_CLOSED";
                    return Reply(method, result);
                // This stub allows one refund per order and records only that amount, unlike
                // Alipay, which accepts several partial refunds up to the trade total.
                case "alipay.trade.refund":
                    int refund = Fen(request["refund_amount"]);
                    if (order == null || order.Status != Order.Paid || refund > order.Amount)
                    {
                        return Reply(method, Error("40004", "Business Failed", order == null ? "ACQ.TRADE_NOT_EXIST" : "ACQ.TRADE_STATUS_ERROR"));
                    }
                    order.Status = Order.Refunded;
                    order.RefundedAmount = refund;
                    result = Describe(order);
                    result["fund_change"] = "Y";
                    result["refund_fee"] = (refund / 100m).ToString("0.00");
                    return Reply(method, result);
                case "alipay.trade.cancel":
                    if (order == null || order.Status == Order.Refunded)
                    {
                        return Reply(method, Error("40004", "Business Failed", order == null ? "ACQ.TRADE_NOT_EXIST" : "ACQ.TRADE_STATUS_ERROR"));
                    }
                    result = Describe(order);
                    result["action"] = order.Status == Order.Paid ? "refund" : "close";
                    order.Status = Order.Closed;
                    return Reply(method, result);
            }
            return Reply(method, Error("40004", "Business Failed", "isv.invalid-method"));
        }

        private static int Fen(JToken yuan)
        {
            return (int)(decimal.Parse((string)yuan) * 100);
        }

        private static JObject Describe(Order order)
        {
            return new JObject { ["code"] = "10000", ["msg"] = "Success", ["out_trade_no"] = order.TradeNo, ["trade_no"] = "2026" + order.Id,
                ["total_amount"] = (order.Amount / 100m).ToString("0.00") };
        }

        private static JObject Error(string code, string msg, string subCode)
        {
            return new JObject { ["code"] = code, ["msg"] = msg, ["sub_code"] = subCode, ["sub_msg"] = subCode };
        }

        private string Reply(string method, JObject response)
        {
            string body = response.ToString(Formatting.None);
            return "{\"" + method.Replace('.', '_') + "_response\":" + body + ",\"sign\":\"" + RSACryption.SignSHA2(body, platformKey.Value) + "\"}";
        }
    }
}
