// Stand-in for the maker's common library (ZENRARENCommonFunction), which cannot be had:
// only the members BelleRa calls, doing the real work.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace ZENRARENCommonFunction.Core
{
    /// <summary>
    /// HTTP请求（UTF-8，请求头按给定的名称发送）
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// POST请求，返回应答文本
        /// </summary>
        /// <param name="isJson">true为JSON主体，false为表单主体</param>
        public static string PostDataGetHtml(string url, string postData, bool isJson, Dictionary<string, string> headers = null)
        {
            HttpWebRequest request = CreateRequest(url, "POST", headers);
            request.ContentType = isJson ? "application/json;charset=UTF-8" : "application/x-www-form-urlencoded;charset=UTF-8";
            byte[] body = Encoding.UTF8.GetBytes(postData ?? "");
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            return ReadResponse(request);
        }

        /// <summary>
        /// GET请求，返回应答文本
        /// </summary>
        public static string GetDataGetHtml(string url, Dictionary<string, string> headers = null)
        {
            return ReadResponse(CreateRequest(url, "GET", headers));
        }

        private static HttpWebRequest CreateRequest(string url, string method, Dictionary<string, string> headers)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = 30000;
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    request.Headers[header.Key] = header.Value;
                }
            }
            return request;
        }

        private static string ReadResponse(HttpWebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
