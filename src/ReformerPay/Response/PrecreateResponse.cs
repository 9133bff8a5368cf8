/*
 * A Reformer precreate reply that exposes the payment QR link held in the response's data map.
 */
namespace WxAliLib.ReformerPay.Response
{
    /// <summary>
    /// 交易下单响应，data 中带支付二维码链接
    /// </summary>
    public class PrecreateResponse : ResponseBase
    {
        public PrecreateResponse() : base() { }

        /// <summary>
        /// 二维码链接
        /// </summary>
        public string qr_code
        {
            get
            {
                // Returns "" when data is null, lacks qr_code or holds null under it.
                return data != null && data.ContainsKey("qr_code") && data["qr_code"] != null ? data["qr_code"].ToString() : "";
            }
        }
    }
}
