/*
 * Holds the fields of one WeChat Pay v2 message, sorted by key, which is the order both the MD5
 * signature and the XML body use. Requests are filled with SetValue, signed with MakeSign and
 * serialised with ToXml. Replies are parsed with FromXml and checked with CheckSign, and their
 * fields are read through GetString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace WxAliLib.WXSDK.lib
{
    /// <summary>
    /// 支付数据：按字段名(ASCII)排序保存，生成签名与XML
    /// </summary>
    public class WxPayData
    {
        /// <summary>
        /// Ordinal comparison sorts by character code, so "appid" comes before "body", which comes
        /// before "mch_id". A culture-aware comparer could order keys differently and change the
        /// signed string.
        /// </summary>
        private SortedDictionary<string, object> m_values = new SortedDictionary<string, object>(StringComparer.Ordinal);

        public void SetValue(string key, object value)
        {
            m_values[key] = value;
        }

        public object GetValue(string key)
        {
            object value;
            m_values.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// 字段的文本，没有时为空字符串
        /// </summary>
        public string GetString(string key)
        {
            return Convert.ToString(GetValue(key));
        }

        /// <summary>
        /// 待签名串 k=v&amp;k=v，不含 sign 与空值
        /// </summary>
        public string ToUrl()
        {
            // Fields whose text is empty are left out. For example, appid=a, body="" and mch_id=m
            // give "appid=a&mch_id=m".
            return string.Join("&", m_values.Where(kv => kv.Key != "sign" && !string.IsNullOrEmpty(Convert.ToString(kv.Value)))
                .Select(kv => kv.Key + "=" + kv.Value));
        }

        /// <summary>
        /// 签名：待签名串直接拼接 key 后取MD5(大写)
        /// </summary>
        public string MakeSignStrByKey(string key)
        {
            return global::Util.MD5Encrypt.GetMd5Str32(ToUrl() + key);
        }

        /// <summary>
        /// 微信签名：待签名串拼接 &amp;key= 与商户密钥后取MD5(大写)
        /// </summary>
        public string MakeSign(string key)
        {
            return MakeSignStrByKey("&key=" + key);
        }

        /// <summary>
        /// 验证 sign 字段
        /// </summary>
        public bool CheckSign(string key)
        {
            // A reply without a sign field never passes, even if the other fields match.
            return GetString("sign") != "" && GetString("sign") == MakeSign(key);
        }

        public string ToXml()
        {
            string xml = "<xml>";
            foreach (KeyValuePair<string, object> kv in m_values)
            {
                xml += "<" + kv.Key + "><![CDATA[" + kv.Value + "]]></" + kv.Key + ">";
            }
            return xml + "</xml>";
        }

        public static WxPayData FromXml(string xml)
        {
            WxPayData data = new WxPayData();
            // With no resolver, the parser does not fetch external entities or DTDs named in the
            // reply.
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(xml);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                // Only element children are kept; text and comments between them are skipped. A
                // nested element's value becomes its concatenated inner text.
                if (node is XmlElement)
                {
                    data.SetValue(node.Name, node.InnerText);
                }
            }
            return data;
        }
    }
}
