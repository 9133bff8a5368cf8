namespace WxAliLib.ReformerPay.Response
{
    public class QueryOrderResponse : ResponseBase
    {
        public QueryOrderResponse() : base() { }

        /// <summary>
        /// These accessors return "" rather than null when data or the stored value is null, or the
        /// key is missing. Each call reads data again.
        /// </summary>
        public string trade_no
        {
            get
            {
                return data != null && data.ContainsKey("trade_no") && data["trade_no"] != null ? data["trade_no"].ToString() : "";
            }
        }

        public string out_trade_no
        {
            get
            {
                return data != null && data.ContainsKey("out_trade_no") && data["out_trade_no"] != null ? data["out_trade_no"].ToString() : "";
            }
        }

        public string trade_status
        {
            get
            {
                return data != null && data.ContainsKey("trade_status") && data["trade_status"] != null ? data["trade_status"].ToString() : "";
            }
        }
    }
}
