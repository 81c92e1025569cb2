/*
 * Wraps HttpHelper.PostDataGetHtml for gateway requests. Post sends a body with headers and true
 * as the third argument, while CaiKeDuoPost sends a body without headers and false. Both return
 * whatever string PostDataGetHtml returns.
 */
using System.Collections.Generic;
using ZENRARENCommonFunction.Core;

namespace BelleRa.Model.SuiXingFu
{
    /// <summary>
    /// 网关请求客户端
    /// </summary>
    public static class RequestClient
    {
        /// <summary>
        /// POST JSON主体，带请求头
        /// </summary>
        public static string Post(string url, string body, Dictionary<string, string> headers)
        {
            return HttpHelper.PostDataGetHtml(url, body, true, headers);
        }

        /// <summary>
        /// POST采客多的key=value主体
        /// </summary>
        public static string CaiKeDuoPost(string url, string body)
        {
            return HttpHelper.PostDataGetHtml(url, body, false);
        }
    }
}
