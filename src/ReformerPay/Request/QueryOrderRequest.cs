/*
 * Describes the Reformer order query: method reformer.trade.query, the internal trade_no to look
 * up, and QueryOrderResponse as its typed reply.
 */
using WxAliLib.ReformerPay.Response;

namespace WxAliLib.ReformerPay.Request
{
    /// <summary>
    /// 交易查询接口，按内部订单号查询
    /// </summary>
    public class QueryOrderRequest : RequestBase<QueryOrderResponse>
    {
        public override string method { get { return "reformer.trade.query"; } }

        /// <summary>
        /// 内部订单号
        /// </summary>
        public string trade_no { get; set; }
    }
}
