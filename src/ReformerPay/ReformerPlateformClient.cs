/*
 * Sends signed, form-encoded requests to a payment platform and maps its JSON replies to typed
 * responses. Execute serializes a request with LitJson and hands its method name and JSON to
 * HttpRSASend. It then deserializes a non-empty reply into T, or returns null when the reply is
 * empty. HttpRSASend builds the method, app_id, timestamp and data parameters, signs their sorted
 * join from GetSignContent with the merchant's private key, appends sign, URL-encodes the values
 * and posts them to serverUrl. The three constructor values are kept for the client's lifetime and
 * reused by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ACS_Parking.Commons;
using LitJson;
using System.Collections;
using WxAliLib.Util;
using System.Web;

namespace WxAliLib.ReformerPay
{
    /// <summary>
    /// 瑞丰支付平台客户端
    /// </summary>
    public class ReformerPlateformClient
    {
        /// <summary>
        /// Set only by the constructor; the private key is converted with
        /// RSAKeyConvert.RSAPrivateKeyJava2DotNet on every send rather than once here.
        /// </summary>
        private string serverUrl, app_id, merchant_private_key;
        public ReformerPlateformClient(string serverUrl, string app_id, string merchant_private_key)
        {
            this.serverUrl = serverUrl;
            this.app_id = app_id;
            this.merchant_private_key = merchant_private_key;
        }

        /// <summary>
        /// 处理一个业务请求，返回响应
        /// </summary>
        public T Execute<T>(RequestBase<T> request) where T : ResponseBase
        {
            // request.method selects the platform operation, and the serialized request object
            // travels as the data parameter.
            string resultStr = HttpRSASend(request.method, LitJson.JsonMapper.ToJson(request));
            if (!String.IsNullOrEmpty(resultStr))
                return LitJson.JsonMapper.ToObject<T>(resultStr);
            else
                return null;
        }

        #region 原有写好的方法
        public string HttpRSASend(string method, string jsonStr)
        {
            string responseStr = "";
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("method", method);//请求方法
            param.Add("app_id", app_id);//商户标识
            // Fourteen digits, year through second, taken from the local clock.
            param.Add("timestamp", DateTime.Now.ToString("yyyyMMddHHmmss"));//时间戳
            param.Add("data", jsonStr);//业务参数的集合

            // Only these four parameters are signed; sign is added afterwards, so it never becomes
            // part of its own input.
            string signContent = GetSignContent(param);//待签名字符串
            //RSA私钥签名
            string appSign = RSACryption.SignSHA2(signContent, RSAKeyConvert.RSAPrivateKeyJava2DotNet(merchant_private_key));
            param.Add("sign", appSign);//签名

            string result = "";
            // The signed string used the raw values, while the posted body carries URL-encoded
            // ones.
            foreach (KeyValuePair<string, string> kv in param)
                result += kv.Key + "=" + System.Web.HttpUtility.UrlEncode(kv.Value) + "&";
            // Drops the trailing '&'; param always holds five entries at this point, so result is
            // never empty.
            result = result.Substring(0, result.Length - 1);

            // The logged body includes the signature and the full business JSON.
            LogFileCode.WriteCustomizeLogMessage(CustomizeLogStr.协同, "发送http请求：\r\n【url=】" + serverUrl + "\r\n【data=】" + result + "\r\n【jsonstr=】" + jsonStr);
            responseStr = global::Util.HttpPostInfo.Post(serverUrl, result, 0, 0, "", "application/x-www-form-urlencoded;charset=utf-8");
            LogFileCode.WriteCustomizeLogMessage(CustomizeLogStr.协同, "接收Http返回消息：" + responseStr);
            return responseStr;
        }
        #endregion

        #region 生成签名参数内容
        // <summary>
        /// 获取待签名的string
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string GetSignContent(IDictionary<string, string> parameters)
        {
            // Keys are signed in sorted order. For example, app_id, data, method and timestamp
            // give "app_id=..&data=..&method=..&timestamp=..".
            IDictionary<string, string> sortedParams = new SortedDictionary<string, string>(parameters);
            IEnumerator<KeyValuePair<string, string>> dem = sortedParams.GetEnumerator();
            StringBuilder query = new StringBuilder("");
            while (dem.MoveNext())
            {
                string key = dem.Current.Key;
                string value = dem.Current.Value;
                // A pair with an empty key or empty value is skipped, so it adds neither text nor
                // an extra '&' to the signed string.
                if (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(value))
                {
                    query.Append(key).Append("=").Append(value).Append("&");
                }
            }
            // Removes the final '&'; for example, sorted pairs a=1 and b=2 build 'a=1&b=2&', which
            // becomes 'a=1&b=2'.
            string content = query.ToString().Substring(0, query.Length - 1);
            return content;
        }
        #endregion
    }
}
