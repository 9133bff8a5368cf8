/*
 * Wraps a scan-payment REST service. Each public operation builds a JSON body from PublicParamer
 * settings and its arguments, posts it to ScanBasePostURL plus an operation-specific suffix
 * through PostLog, and returns the raw response text unparsed. PostLog logs the request and the
 * response and attaches an Authorization value from BuildAuthorization, which signs the exact body
 * string being sent. Every operation catches its own exceptions, logs them under logTypeEnum and
 * then returns an empty string. Amounts arrive as decimals and are sent as integers scaled by 100.
 */
using ACS_Parking.Commons;
using System;
using System.Web;
using Util;

namespace WxAliLib.YinShangPay.PayScan
{
    public class PayScanClass
    {
        /// <summary>
        /// One log category shared by every method, so all requests, responses and errors from this
        /// class land in the same log.
        /// </summary>
        private static CustomizeLogStr logTypeEnum = CustomizeLogStr.中国银行;

        /// <summary>
        /// Posts appId, timestamp, nonce and a SHA-1 signature; because it also goes through
        /// PostLog, this request carries the body-signature Authorization as well.
        /// </summary>
        public static string AccessToken()
        {
            string responseData = "";
            string methonName = "AccessToken获取";
            try
            {
                string url = PublicParamer.ScanBasePostURL + PublicParamer.ScanAccessTokenSuffixURL;
                string timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
                string nonce = ConfigInfo.GetGUID();
                // The hash input is AppId, timestamp, nonce and AppKey joined with no separators;
                // AppKey is hashed but never sent.
                string signature = SHAEncryptUtil.SHA1Encrypt(PublicParamer.AppId + timestamp + nonce + PublicParamer.AppKey);
                // Built by string concatenation without escaping, so the configured values must
                // not contain quotes or backslashes.
                string requestData = "{\"appId\":\"" + PublicParamer.AppId + "\",\"timestamp\":\"" + timestamp + "\",\"nonce\":\"" + nonce + "\",\"signature\":\"" + signature + "\"}";
                responseData = PostLog(url, requestData, methonName);
            }
            catch (Exception ex)
            {
                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, methonName + ",异常" + ex.ToString());
            }
            return responseData;
        }
        /// <summary>
        /// 激活终端
        /// </summary>
        /// <returns></returns>
        public static string Activeterminal()
        {
            string responseData = "";
            string methonName = "激活终端";
            try
            {
                string url = PublicParamer.ScanBasePostURL + PublicParamer.ScanActiveterminalSuffixURL;
                // The terminal is identified only by the configured merchantCode and terminalCode.
                string requestData = "{\"merchantCode\":\"" + PublicParamer.merchantCode + "\",\"terminalCode\":\"" + PublicParamer.terminalCode + "\"}";

                responseData = PostLog(url, requestData, methonName);
            }
            catch (Exception ex)
            {
                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, methonName + ",异常" + ex.ToString());
            }
            return responseData;
        }
        /// <summary>
        /// 支付(二代码扫码收款)
        /// </summary>
        public static string Pay(string tradeNo, string payCode, decimal payMoney,string goodsMsg)
        {
            string responseData = "";
            string methonName = "条码支付";
            try
            {
                string url = PublicParamer.ScanBasePostURL + PublicParamer.ScanPaySuffixURL;
                RequestScanPay request = new RequestScanPay();
                request.merchantCode = PublicParamer.merchantCode;
                request.terminalCode = PublicParamer.terminalCode;
                // Scaled by 100, for example 12.34 becomes 1234; Convert.ToInt32 rounds half to
                // even, so 0.125 gives 12.5, which becomes 12.
                request.transactionAmount = Convert.ToInt32(payMoney * 100);  //交易金额(单位为分)
                request.merchantOrderId = tradeNo; //交易订单号
                request.payMode = "CODE_SCAN";  //支付场景
                request.payCode = payCode;  //付款码内容
                Goods_Scan goodsObj = new Goods_Scan();
                // A configured body takes precedence; goodsMsg is used only when
                // PublicParamer.body is null or empty.
                goodsObj.body = !string.IsNullOrEmpty(PublicParamer.body) ? PublicParamer.body : goodsMsg;   //商品描述(非必须)
                int tempPrice = 0;
                // TryParse leaves 0 when price is missing or not an integer, so the goods entry
                // then carries price 0; quantity below is handled the same way.
                int.TryParse(PublicParamer.price,out tempPrice);
                goodsObj.price = tempPrice;   //商品单价(分)(非必须)
                goodsObj.goodsName = PublicParamer.goodsName;    //商品名称(非必须)
                goodsObj.goodsId = PublicParamer.goodsId;        //商品编码(非必须)
                int tempQuantity = 0;
                int.TryParse(PublicParamer.quantity,out tempQuantity);
                goodsObj.quantity = tempQuantity;   //商品数量(非必须)
                goodsObj.goodsCategory = PublicParamer.goodsCategory;//商品类目编码(非必须)
                // Each payment sends exactly one goods entry.
                request.goods.Add(goodsObj);

                // This string is exactly what BuildAuthorization hashes, so it must not change
                // between here and the post.
                string requestData = JSONConvert.Newtonsoft_GetJson(request);//转换为json字符串
                responseData = PostLog(url, requestData, methonName);
            }
            catch (Exception ex)
            {
                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, methonName + ",异常" + ex.ToString());
            }
            return responseData;
        }
        /// <summary>
        /// 支付冲正(二代码扫码收款)
        /// </summary>
        public static string Reverse(string tradeNo, decimal payMoney)
        {
            string responseData = "";
            string methonName = "支付冲正";
            try
            {
                string url = PublicParamer.ScanBasePostURL + PublicParamer.ScanPayReverseSuffixURL;
                // Reversal matches the payment by merchant order id and amount, using the same
                // scale-by-100 conversion as Pay; the currency code is sent as a quoted string,
                // while the amount is an unquoted number.
                string requestData = "{\"merchantCode\":\"" + PublicParamer.merchantCode + "\",\"terminalCode\":\"" + PublicParamer.terminalCode + "\",\"merchantOrderId\":\"" + tradeNo + "\",\"transactionAmount\":" + Convert.ToInt32(payMoney * 100) + ",\"transactionCurrencyCode\":\"" + 156 + "\"}";
                responseData = PostLog(url, requestData, methonName);
            }
            catch (Exception ex)
            {
                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, methonName + ",异常" + ex.ToString());
            }
            return responseData;
        }
        /// <summary>
        /// 支付撤销(二代码扫码收款)
        /// </summary>
        public static string Cancel(string platformTradeNo)
        {
            string responseData = "";
            string methonName = "支付撤销";
            try
            {
                string url = PublicParamer.ScanBasePostURL + PublicParamer.ScanCancelSuffixURL;
                // Cancellation identifies the payment only by the platform's order id, not by the
                // merchant's.
                string requestData = "{\"merchantCode\":\"" + PublicParamer.merchantCode + "\",\"terminalCode\":\"" + PublicParamer.terminalCode + "\",\"originalOrderId\":\"" + platformTradeNo + "\"}";
                responseData = PostLog(url, requestData, methonName);
            }
            catch (Exception ex)
            {
                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, methonName + ",异常" + ex.ToString());
            }
            return responseData;
        }
        /// <summary>
        /// 退款(二代码扫码收款)
        /// </summary>
        public static string Refund(string tradeNo, string platformTradeNo, string refundRequestId, decimal payMoney)
        {
            string responseData = "";
            string methonName = "交易退款";
            try
            {
                string url = PublicParamer.ScanBasePostURL + PublicParamer.ScanRefundSuffixURL;
                // Refund sends tradeNo as merchantOrderId together with the original platform
                // order id and the caller's refundRequestId; the amount is scaled by 100 as in
                // Pay.
                string requestData = "{\"merchantCode\":\"" + PublicParamer.merchantCode + "\",\"terminalCode\":\"" + PublicParamer.terminalCode + "\",\"merchantOrderId\":\"" + tradeNo + "\"," +
                    "\"transactionAmount\":" + Convert.ToInt32(payMoney * 100) + ",\"originalOrderId\":\"" + platformTradeNo + "\",\"refundRequestId\":\"" + refundRequestId + "\"}";
                responseData = PostLog(url, requestData, methonName);
            }
            catch (Exception ex)
            {
                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, methonName + ",异常" + ex.ToString());
            }
            return responseData;
        }
        /// <summary>
        /// 交易状态查询(二代码扫码收款)
        /// </summary>
        public static string Query(string tradeNo, string platformTradeNo)
        {
            string responseData = "";
            string methonName = "交易状态查询";
            try
            {
                string url = PublicParamer.ScanBasePostURL + PublicParamer.ScanQuerySuffixURL;
                // Both ids are sent; a null id becomes an empty JSON string, because C#
                // concatenation treats null as empty.
                string requestData = "{\"merchantCode\":\"" + PublicParamer.merchantCode + "\",\"terminalCode\":\"" + PublicParamer.terminalCode + "\",\"merchantOrderId\":\"" + tradeNo +
                    "\",\"originalOrderId\":\"" + platformTradeNo + "\"}";
                responseData = PostLog(url, requestData, methonName);
            }
            catch (Exception ex)
            {
                LogFileCode.WriteCustomizeLogMessage(logTypeEnum, methonName + ",异常" + ex.ToString());
            }
            return responseData;
        }

        /// <summary>
        /// 日志记录
        /// </summary>
        /// <param name="url">request地址</param>
        /// <param name="requestData">request数据</param>
        /// <param name="descriptMsg">日志描述</param>
        /// <returns></returns>
        public static string PostLog(string url, string requestData, string descriptMsg)
        {
            LogFileCode.WriteCustomizeLogMessage(logTypeEnum, descriptMsg + "post请求数据：" + url + "\r\n" + requestData);
            // A fresh timestamp and nonce are computed for each post; if BuildAuthorization caught
            // an exception, the request still goes out, with an empty authorization string.
            string responseData = global::Util.HttpPostInfo.Post(url, requestData, 0, BuildAuthorization(requestData));
            LogFileCode.WriteCustomizeLogMessage(logTypeEnum, descriptMsg + "接收post响应数据：" + responseData);
            return responseData;
        }

        /// <summary>
        /// 生成认证内容
        /// </summary>
        /// <param name="bodyStr">request数据</param>
        /// <returns></returns>
        public static string BuildAuthorization(string bodyStr)
        {
            string authStr = "";
            try
            {
                string timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
                string nonce = ConfigInfo.GetGUID();
                // The body digest ties the signature to this exact body, so any byte change after
                // signing produces a different signature.
                string bodySignature = SHAEncryptUtil.SHA256Encrypt(bodyStr);
                // HMAC-SHA256 keyed with AppKey over AppId, timestamp, nonce and the body digest,
                // joined without separators.
                string signature = SHAEncryptUtil.HmacSHA256(PublicParamer.AppId + timestamp + nonce + bodySignature, PublicParamer.AppKey);
                // The returned text already includes the header name and the OPEN-BODY-SIG scheme,
                // and carries AppId, timestamp, nonce and signature but never AppKey.
                authStr = string.Format("Authorization: OPEN-BODY-SIG AppId=\"{0}\",Timestamp=\"{1}\",Nonce=\"{2}\",Signature=\"{3}\"", PublicParamer.AppId, timestamp, nonce, signature);
            }
            catch (Exception ex)
            {
                LogFileCode.WriteCustomizeErrorLogMessage(logTypeEnum, "生成认证内容,异常" + ex.ToString());
            }
            // Empty when any step above threw.
            return authStr;
        }
    }
}
