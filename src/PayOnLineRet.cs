namespace WxAliLib
{
    /// <summary>
    /// 支付、退款、撤单结果
    /// </summary>
    public class PayOnLineRet
    {
        /// <summary>
        /// Defaults mean a result returned untouched reports failure with empty fields.
        /// </summary>
        public bool IsSuccess = false;//是否成功
        public string Message = "";//消息
        public string TradeNo = "";//我司交易号
        public string ChargeSource = "";//订单来源
        public string platformTradeNo = "";//支付平台交易号
    }

    /// <summary>
    /// 查询结果。tradeResult：1 已支付，2 未支付，0 失败/关闭/退款，-1 未知或异常
    /// </summary>
    public class QueryRet
    {
        public string TradeNo = "";//我司交易号
        /// <summary>
        /// -1 means unknown until a status has been mapped.
        /// </summary>
        public int tradeResult = -1;//交易结果
        public string Message = "";//消息
        public string ChargeSource = "";//订单来源
        public string platformTradeNo = "";//支付平台交易号
    }
}
