/*
 * Holds the parameters of a precreate call whose method name is "reformer.trade.precreate".
 * RequestBase is parameterized with PrecreateResponse, which ties this request to that response
 * type. Each property only reads or writes its private backing field, with no checks or
 * conversions.
 */
using WxAliLib.ReformerPay.Response;
using WxAliLib.WXSDK.lib;

namespace WxAliLib.ReformerPay.Request
{
    /// <summary>
    /// 交易下单接口，场外扫码支付调用此接口，获取支付二维码。
    /// </summary>
    public class PrecreateRequest : RequestBase<PrecreateResponse>
    {
        /// <summary>
        /// Backing fields stay null, or 0 for _pay_type, until the matching property is set.
        /// </summary>
        private string _plate_no;
        private string _in_time;
        private int _pay_type;
        private string _trade_no;
        private string _valid_duration;
        private string _amount;
        private string _subject;

        /// <summary>
        /// Fixed method name that identifies this call; it overrides the base member.
        /// </summary>
        public override string method { get { return "reformer.trade.precreate"; } }

        /// <summary>
        /// 车牌
        /// </summary>
        public string plate_no { get => _plate_no; set => _plate_no = value; }

        /// <summary>
        /// 入场时间
        /// </summary>
        public string in_time { get => _in_time; set => _in_time = value; }

        /// <summary>
        /// 车牌支付方式 1-微信支付  2-支付宝支付
        /// </summary>
        public int pay_type { get => _pay_type; set => _pay_type = value; }

        /// <summary>
        ///内部订单号 （监有管局内部生成支付码时，内部订单号必 须要和车场账单外部订单编号一致。）
        /// </summary>
        public string trade_no { get => _trade_no; set => _trade_no = value; }

        /// <summary>
        /// 订单有效时长
        /// </summary>
        public string valid_duration { get => _valid_duration; set => _valid_duration = value; }

        /// <summary>
        /// 支付金额，单位，分
        /// </summary>
        public string amount { get => _amount; set => _amount = value; }

        /// <summary>
        /// _订单标题
        /// </summary>
        public string subject { get => _subject; set => _subject = value; }
    }
}
