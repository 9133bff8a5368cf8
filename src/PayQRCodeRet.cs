/*
 * Holds a QR pre-create result, defaulting to failure with empty strings.
 */
namespace WxAliLib
{
    public class PayQRCodeRet
    {
        public bool IsSuccess = false;//支付是否成功
        public string Message = "";//失败消息
        public string TradeNo = "";//我司交易号
        public string enCodeString = "";//生成支付二维的支付链接

    }

}
