/*
 * Posts a UTF-8 body and returns the response body as text. The two short overloads fix the
 * content type to JSON, default the timeouts and header where they take none, and end in the
 * six-argument Post. An HTTP error status still yields its body. Any other failure is logged to
 * ErrorLog and returns null.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Util
{
    /// <summary>
    /// HTTP POST 请求
    /// </summary>
    public class HttpPostInfo
    {
        public static string Post(string url, string data)
        {
            return Post(url, data, 0, 0, "", "application/json;charset=utf-8");
        }

        public static string Post(string url, string data, int timeout, string headerLine)
        {
            return Post(url, data, timeout, 0, headerLine, "application/json;charset=utf-8");
        }

        /// <summary>
        /// UTF-8 POST，返回响应内容；请求失败时记录日志并返回 null
        /// </summary>
        /// <param name="timeout">请求超时(毫秒)，0 为默认</param>
        /// <param name="readWriteTimeout">读写超时(毫秒)，0 为默认</param>
        /// <param name="headerLine">整行请求头，如 "Authorization: OPEN-BODY-SIG ..."，为空则不加</param>
        public static string Post(string url, string data, int timeout, int readWriteTimeout, string headerLine, string contentType)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = contentType;
                // Zero or negative values keep HttpWebRequest's defaults.
                if (timeout > 0) request.Timeout = timeout;
                if (readWriteTimeout > 0) request.ReadWriteTimeout = readWriteTimeout;
                // Headers.Add(string) needs a "Name: value" line. A malformed or restricted header
                // throws and ends in the null path.
                if (!string.IsNullOrEmpty(headerLine)) request.Headers.Add(headerLine);
                // Null data is sent as an empty body. ContentLength is set before the request
                // stream is opened.
                byte[] body = Encoding.UTF8.GetBytes(data ?? "");
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (WebResponse response = request.GetResponse())
                {
                    return ReadBody(response);
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // GetResponse throws for 4xx and 5xx statuses, but the exception still carries the
                // server's response. That body is read and returned like a normal reply.
                using (WebResponse response = ex.Response)
                {
                    return ReadBody(response);
                }
            }
            catch (Exception ex)
            {
                // This path covers failures with no response, such as connection errors or
                // timeouts.
                LogFile.WriteErrorLogMessage("Post请求失败：" + url + "\r\n" + ex.ToString());
                return null;
            }
        }

        private static string ReadBody(WebResponse response)
        {
            // The body is always decoded as UTF-8, whatever charset the server declares.
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
