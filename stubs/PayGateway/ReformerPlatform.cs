/*
 * Stand-in for the Reformer payment platform (ReformerConfig.serverUrl): the form that
 * ReformerPlateformClient posts (method, app_id, timestamp, data, sign), checked by SHA256withRSA
 * with the merchant's public key, answered as JSON {code, msg, data}; code "0000" is success.
 * Methods: reformer.trade.precreate, reformer.trade.pay (by plate), reformer.trade.query.
 * Part of PayGateway; see Gateway.cs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PayGateway
{
    public class ReformerPlatform
    {
        private readonly Gateway gateway;

        public ReformerPlatform(Gateway gateway)
        {
            this.gateway = gateway;
        }

        public string Handle(Call call)
        {
            Dictionary<string, string> form = call.Form();
            string method, appId, data;
            form.TryGetValue("method", out method);
            form.TryGetValue("app_id", out appId);
            form.TryGetValue("data", out data);
            if (appId != Gateway.Setting("reformer", "app_id") || !Gateway.VerifyRsa2(form))
            {
                return Reply("4001", "签名验证失败", null);
            }
            JObject request = JObject.Parse(data);
            string tradeNo = (string)request["trade_no"];
            Order order = gateway.FindOrder("reformer", tradeNo);
            switch (method)
            {
                case "reformer.trade.precreate":
                    order = gateway.NewOrder("reformer", tradeNo, int.Parse((string)request["amount"]), true);
                    return Reply("0000", "下单成功", Describe(order, gateway.QrLink(order)));
                case "reformer.trade.pay":
                    string wallet = gateway.PlateWallet((string)request["plate_no"]);
                    if (wallet == null || order != null)
                    {
                        return Reply("4004", "车牌未开通无感支付或订单号重复", null);
                    }
                    order = gateway.NewOrder("reformer", tradeNo, int.Parse((string)request["amount"]), false);
                    order.Status = Order.Paid;
                    order.Wallet = wallet;
                    return Reply("0000", "支付成功", Describe(order, null));
                case "reformer.trade.query":
                    return order == null ? Reply("4004", "订单不存在", null) : Reply("0000", "查询成功", Describe(order, null));
            }
            return Reply("4000", "不支持的方法", null);
        }

        private static JObject Describe(Order order, string qrCode)
        {
            return new JObject { ["trade_no"] = order.TradeNo, ["out_trade_no"] = order.Id, ["qr_code"] = qrCode, ["amount"] = order.Amount.ToString(),
                ["trade_status"] = order.Status == Order.Paid ? "TRADE_SUCCESS" : order.Status == Order.Unpaid ? "WAIT_BUYER_PAY" : "TRADE_CLOSED" };
        }

        private static string Reply(string code, string msg, JObject data)
        {
            return new JObject { ["code"] = code, ["msg"] = msg, ["data"] = data }.ToString(Formatting.None);
        }
    }
}
