/*
 * Posts signed JSON requests to the payment service that fronts the aggregated platforms and
 * returns its flat string reply. GetURL builds the endpoint from the configured protocol and host
 * plus the platform and operation names. GetSign produces key_sign, and PayUnifiedIn ties the two
 * together. For closes over a platform name to give the managers their PaymentServiceCall
 * delegates. Network and parse failures are caught and returned as a reply with respcd 9999.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using ZENRARENCommonFunction.Common;
using ZENRARENCommonFunction.Core;
using ZENRARENCommonFunction.DataAlgorithm;
using ZENRARENCommonFunction.Log;

namespace BelleRa
{
    /// <summary>
    /// 支付服务统一接口：扫呗、收钱吧、随行付等支付平台经由支付服务接入
    /// 请求和应答都是字符串值的JSON对象；key_sign = MD5(按字段名排序的k=v&amp;... + "&amp;key=" + 密钥)
    /// </summary>
    class ZENRARENPaymentServiceAPI
    {
        /// <summary>
        /// Missing AppSettings keys fall back to the defaults, so a URL is still formed when
        /// nothing is configured.
        /// </summary>
        private static string ZENRAREN_HTTP_API_PROTOCOL = ConfigurationManager.AppSettings["ZENRARENPaymentService.Protocol"] ?? "https";
        private static string ZENRAREN_HTTP_API_ADDRESS = ConfigurationManager.AppSettings["ZENRARENPaymentService.Address"] ?? "paycallback.example";
        private static string ZENRAREN_HTTP_API_PATH = "ZENRARENPaymentService/APIEntry/v1.0";

        /// <summary>
        /// 统一接口地址
        /// </summary>
        /// <param name="name">支付平台名（小写），如saobei</param>
        /// <param name="op">操作名，如barcodepay</param>
        public static string GetURL(string name, string op)
        {
            // For example, name saobei and op barcodepay give
            // {protocol}://{address}/ZENRARENPaymentService/APIEntry/v1.0/saobeipayunifiedin/barcodepay.
            return string.Format("{0}://{1}/{2}/{3}payunifiedin/{4}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH, name, op);
        }

        /// <summary>
        /// 签名：字段按名称排序拼成k=v&amp;...，加上"&amp;key=" + 密钥，取MD5
        /// </summary>
        public static string GetSign(Dictionary<string, string> fields, string key)
        {
            // Ordinal sorting keeps the order independent of culture. For example, {b=2, a=1} with
            // key K hashes a=1&b=2&key=K; a null value appears as k= and a null key as &key=.
            string src = string.Join("&", fields.OrderBy(f => f.Key, StringComparer.Ordinal).Select(f => f.Key + "=" + f.Value));
            return MessageDigestAlgorithm5.GetMd5_32(src + "&key=" + key);
        }

        /// <summary>
        /// 用调用方的access_token签名的支付平台统一接口
        /// </summary>
        public static PaymentServiceCall For(string name)
        {
            return (op, fields, access_token) => PayUnifiedIn(name, op, fields, access_token);
        }

        /// <summary>
        /// 调用统一接口，没有可用应答时返回respcd为9999、returnmsg为原始应答
        /// </summary>
        public static Dictionary<string, string> PayUnifiedIn(string name, string op, Dictionary<string, string> fields, string key)
        {
            string url = GetURL(name, op);
            // Computed before key_sign is inserted, so on a fresh dictionary the signature
            // excludes itself. Note that the caller's dictionary is modified.
            fields["key_sign"] = GetSign(fields, key);
            string request_str = JsonHelper.ToJson(fields);
            LogHelper.WriteDebugLog(typeof(ZENRARENPaymentServiceAPI), string.Format("【支付服务统一接口】【{0}】：{1}", url, request_str));

            string html = null;
            Dictionary<string, string> result_dic = null;
            try
            {
                html = HttpHelper.PostDataGetHtml(url, request_str, true);
                result_dic = JsonHelper.FromJson<Dictionary<string, string>>(html);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(typeof(ZENRARENPaymentServiceAPI), "【Exception】" + ex.Message, ex);
            }
            // Covers a thrown request, an unparsable body and a body that deserializes to null.
            // returnmsg then carries the raw body, or null if nothing arrived.
            if (result_dic == null)
            {
                result_dic = new Dictionary<string, string>();
                result_dic.Add("respcd", "9999");
                result_dic.Add("returnmsg", html);
            }

            LogHelper.WriteDebugLog(typeof(ZENRARENPaymentServiceAPI), string.Format("【支付服务统一接口】【{0}】：{1}，返回：{2}", url, request_str, html));
            return result_dic;
        }
    }
}
