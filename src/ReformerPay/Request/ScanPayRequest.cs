using WxAliLib.ReformerPay.Response;

namespace WxAliLib.ReformerPay.Request
{
    /// <summary>
    /// 交易支付接口，按车牌发起支付
    /// </summary>
    public class ScanPayRequest : RequestBase<ScanPayResponse>
    {
        public override string method { get { return "reformer.trade.pay"; } }

        /// <summary>
        /// 车牌
        /// </summary>
        public string plate_no { get; set; }

        /// <summary>
        /// 入场时间
        /// </summary>
        public string in_time { get; set; }

        /// <summary>
        /// 车牌支付方式 1-微信支付  2-支付宝支付
        /// </summary>
        public int pay_type { get; set; }

        /// <summary>
        /// 内部订单号
        /// </summary>
        public string trade_no { get; set; }

        /// <summary>
        /// 支付金额，单位，分
        /// </summary>
        public string amount { get; set; }

        /// <summary>
        /// 订单标题
        /// </summary>
        public string subject { get; set; }
    }
}
