/*
 * Stand-in for WeChat Pay v2 (WxPayConfig.API_URL): pay/unifiedorder, pay/micropay,
 * pay/orderquery, secapi/pay/refund and secapi/pay/reverse, XML with the MD5 sign (sorted fields,
 * "&key=" and the merchant key); replies are signed the same way. Part of PayGateway; see Gateway.cs.
 */
using System;
using WxAliLib.WXSDK.lib;

namespace PayGateway
{
    public class WeChatPay
    {
        private readonly Gateway gateway;

        public WeChatPay(Gateway gateway)
        {
            this.gateway = gateway;
        }

        public string Handle(Call call)
        {
            WxPayData request = WxPayData.FromXml(call.Body);
            string key = Gateway.Setting("wechat", "key");
            WxPayData reply = new WxPayData();
            if (request.GetString("appid") != Gateway.Setting("wechat", "appid") || request.GetString("mch_id") != Gateway.Setting("wechat", "mch_id") || !request.CheckSign(key))
            {
                reply.SetValue("return_code", "FAIL");
                reply.SetValue("return_msg", "签名错误");
                return reply.ToXml();
            }
            string tradeNo = request.GetString("out_trade_no");
            Order order = gateway.FindOrder("wechat", tradeNo);
            string error = null;
            switch (call.Path)
            {
                case "pay/unifiedorder":
                    order = gateway.NewOrder("wechat", tradeNo, int.Parse(request.GetString("total_fee")), true);
                    reply.SetValue("trade_type", "NATIVE");
                    reply.SetValue("prepay_id", "wx" + order.Id);
                    reply.SetValue("code_url", gateway.QrLink(order));
                    break;
                case "pay/micropay":
                    string wallet = gateway.TakePayCode(request.GetString("auth_code"), "wechat");
                    if (wallet == null || order != null)
                    {
                        error = order == null ? "AUTH_CODE_INVALID" : "OUT_TRADE_NO_USED";
                        break;
                    }
                    order = gateway.NewOrder("wechat", tradeNo, int.Parse(request.GetString("total_fee")), false);
                    order.Status = Order.Paid;
                    order.Wallet = wallet;
                    Describe(reply, order);
                    break;
                case "pay/orderquery":
                    if (order == null)
                    {
                        error = "ORDERNOTEXIST";
                        break;
                    }
                    Describe(reply, order);
                    reply.SetValue("trade_state", order.Status == Order.Paid ? "SUCCESS" : order.Status == Order.Unpaid ? "NOTPAY"
                        : order.Status == Order.Refunded ? "REFUND" : order.Status == Order.Reversed ? "REVOKED" : "CLOSED");
                    reply.SetValue("trade_state_desc", order.Status);
                    break;
                case "secapi/pay/refund":
                    int refundFee = int.Parse(request.GetString("refund_fee"));
                    if (order == null || order.Status != Order.Paid || refundFee > order.Amount || request.GetString("total_fee") != order.Amount.ToString())
                    {
                        error = order == null ? "ORDERNOTEXIST" : "TRADE_STATE_ERROR";
                        break;
                    }
                    // Here the whole order turns Refunded even when refund_fee is below the total,
                    // so a later refund of the rest is refused. WeChat Pay instead lets one
                    // payment take several partial refunds up to the paid total.
                    order.Status = Order.Refunded;
                    order.RefundedAmount = refundFee;
                    Describe(reply, order);
                    reply.SetValue("out_refund_no", request.GetString("out_refund_no"));
                    reply.SetValue("refund_id", "50" + order.Id);
                    reply.SetValue("refund_fee", refundFee);
                    break;
                case "secapi/pay/reverse":
                    if (order == null || order.Status == Order.Refunded)
                    {
                        error = order == null ? "ORDERNOTEXIST" : "TRADE_STATE_ERROR";
                        break;
                    }
                    order.Status = Order.Reversed;
                    reply.SetValue("recall", "N");
                    break;
                default:
                    error = "NOT_SUPPORTED";
                    break;
            }
            reply.SetValue("return_code", "SUCCESS");
            reply.SetValue("result_code", error == null ? "SUCCESS" : "FAIL");
            reply.SetValue("err_code", error);
            // In this stub err_code_des only repeats err_code, whereas WeChat Pay puts a readable
            // description of the error there.
            reply.SetValue("err_code_des", error);
            reply.SetValue("appid", request.GetString("appid"));
            reply.SetValue("mch_id", request.GetString("mch_id"));
            reply.SetValue("nonce_str", Guid.NewGuid().ToString("N"));
            reply.SetValue("sign", reply.MakeSign(key));
            return reply.ToXml();
        }

        private static void Describe(WxPayData reply, Order order)
        {
            reply.SetValue("out_trade_no", order.TradeNo);
            reply.SetValue("transaction_id", "42" + order.Id);
            reply.SetValue("total_fee", order.Amount);
            reply.SetValue("bank_type", "OTHERS");
        }
    }
}
