/*
 * Builds signed JSON requests for five payment operations (sign-in, scanned barcode payment,
 * payment query, refund and QR-code payment), posts each to a URL built from the three static
 * endpoint fields, and returns the reply parsed into a string dictionary. Every method follows the
 * same path: put the fields in a dictionary, compute key_sign, serialize to JSON, debug-log the
 * request, post it, then parse and log the reply. key_sign joins chosen field values in a fixed
 * order, appends "&" and access_token, and passes that string to GetMd5_32. The methods share no
 * state apart from the endpoint fields, and nothing in this class requires them to be called in
 * any order.
 */
using System;
using System.Collections.Generic;

namespace BelleRa.AnHuiNongJinPay
{
    /// <summary>
    /// Static-only wrapper. Each public method builds its own request dictionary, so concurrent
    /// calls share nothing but the read-only endpoint settings.
    /// </summary>
    class AHNongJinPaymentAPI
    {
        //初始化
        private static string ZENRAREN_HTTP_API_PROTOCOL = System.Configuration.ConfigurationManager.AppSettings["ZENRARENPaymentService.Protocol"] ?? "https";
        /// <summary>
        /// Protocol and address come from appSettings when present, otherwise from the literal
        /// defaults. As static initializers they are read once, when the type is first used, so a
        /// running process does not see later config edits.
        /// </summary>
        private static string ZENRAREN_HTTP_API_ADDRESS = System.Configuration.ConfigurationManager.AppSettings["ZENRARENPaymentService.Address"] ?? "paycallback.example";
        /// <summary>
        /// Fixed segment placed between the address and each operation's versioned route; sign-in,
        /// for example, posts to
        /// {protocol}://{address}/ZENRARENPaymentService/APIEntry/v1.0/ahnjpayunifiedin/sign_in.
        /// </summary>
        private static string ZENRAREN_HTTP_API_PATH = "ZENRARENPaymentService/APIEntry";

        #region ***********************统一接口***********************
        /// <summary>
        /// 统一签到接口
        /// </summary>
        public static Dictionary<string, string> AHNongJinSignIn(string merchant_no, string terminal_no,
            string access_token)
        {
            string url = string.Format("{0}://{1}/{2}/{3}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS,
                ZENRAREN_HTTP_API_PATH, "v1.0/ahnjpayunifiedin/sign_in");
            // Stays null unless a non-empty reply parses. Sign-in has no substitute dictionary, so
            // callers get null for a failed post, an empty reply and a parse failure alike.
            Dictionary<string, string> result_dic = null;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("merchant_no", merchant_no);
            dic.Add("terminal_id", terminal_no);
            // The signature input is merchant_no immediately followed by terminal_no, then "&" and
            // the token; merchant "M1", terminal "T1" and token "K" hash the string "M1T1&K". The
            // token is never added to the request body, and only its effect on key_sign is sent.
            string key_sign = ZENRARENCommonFunction.DataAlgorithm.MessageDigestAlgorithm5.GetMd5_32(
                string.Format("{0}{1}", merchant_no, terminal_no) + "&" + access_token);
            dic.Add("key_sign", key_sign);
            string request_str = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dic);


            // When serialization yields null or empty, nothing is posted or logged and the method
            // returns null.
            if (request_str != null && request_str.Length > 0)
            {
                string log_result = string.Format("【安徽农金银行统一接口（签到）】【{0}】：{1}", url, request_str);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(typeof(AHNongJinPaymentAPI), log_result);

                String html = null;
                // Transport errors are logged and swallowed, which leaves html null, so the parse
                // step below does nothing.
                try
                {
                    html = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(url, request_str, true, null);

                }
                catch (System.Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(typeof(AHNongJinPaymentAPI), "【Exception】" + ex.Message, ex);
                }

                // Parsing is in its own try block so that a malformed reply is logged as a
                // separate exception from a failed post.
                try
                {
                    if (html != null && html.Length > 0)
                    {
                        result_dic = ZENRARENCommonFunction.Common.JsonHelper.FromJson<Dictionary<string, string>>(html);
                    }

                }
                catch (System.Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(typeof(AHNongJinPaymentAPI), "【Exception】" + ex.Message, ex);
                }

                // The second log pairs the request with the raw reply (null if the post failed),
                // so both sides appear in one entry.
                log_result = string.Format("【安徽农金银行统一接口（签到）】【{0}】：{1}，返回：{2}", url, request_str, html);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(typeof(AHNongJinPaymentAPI), log_result);
            }
            return result_dic;
        }


        /// <summary>
        /// 统一被扫支付
        /// </summary>
        public static Dictionary<string, string> AHNongJinBarCodePay(string batch_no, string trace_no, string merchant_no, string terminal_id,
            string access_token, string terminal_trace, string auth_no, string total_fee)
        {
            string url = string.Format("{0}://{1}/{2}/{3}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS,
                ZENRAREN_HTTP_API_PATH, "v1.0/ahnjpayunifiedin/barcodepay");
            Dictionary<string, string> result_dic = null;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Local time formatted as 17 digits: 4 for the year, 2 each for month, day, 24-hour
            // hour, minute and second, then 3 for milliseconds. It is computed once so the value
            // sent in times and the value hashed into key_sign are identical.
            string times = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            dic.Add("batch_no", batch_no);
            dic.Add("merchant_no", merchant_no);
            dic.Add("terminal_id", terminal_id);
            dic.Add("trace_no", trace_no);
            dic.Add("terminal_trace", terminal_trace);
            dic.Add("auth_no", auth_no);
            dic.Add("total_fee", total_fee);
            dic.Add("times", times);

            // The hash order is batch_no, merchant_no, times, terminal_trace, auth_no,
            // terminal_id, trace_no, total_fee, which is not the order the fields are added above.
            // Only the format arguments decide the signature. A null argument formats as an empty
            // string, so it still yields a signature.
            string key_sign = ZENRARENCommonFunction.DataAlgorithm.MessageDigestAlgorithm5.GetMd5_32(
                string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", batch_no, merchant_no, times, terminal_trace,
                    auth_no, terminal_id, trace_no, total_fee) + "&" + access_token);
            dic.Add("key_sign", key_sign);
            // Serialized after key_sign is added, so the signature goes out in the same JSON
            // object as the fields it covers.
            string request_str = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dic);


            if (request_str != null && request_str.Length > 0)
            {
                string log_result = string.Format("【安徽农金银行统一接口（被扫支付）】【{0}】：{1}", url, request_str);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(typeof(AHNongJinPaymentAPI), log_result);

                String html = null;
                try
                {
                    html = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(url, request_str, true, null);

                }
                catch (System.Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(typeof(AHNongJinPaymentAPI), "【Exception】" + ex.Message, ex);
                }

                try
                {
                    if (html != null && html.Length > 0)
                    {
                        result_dic = ZENRARENCommonFunction.Common.JsonHelper.FromJson<Dictionary<string, string>>(html);
                    }
                    // If the reply is empty or parses to null, callers get a substitute dictionary
                    // with respcd "9999" and the raw reply under returnmsg, so they can read
                    // respcd without a null check. If FromJson throws, control jumps to the catch
                    // before this block and null is returned instead.
                    if (result_dic == null)
                    {
                        result_dic = new Dictionary<string, string>();
                        result_dic.Add("respcd", "9999");
                        result_dic.Add("returnmsg", html);
                    }

                }
                catch (System.Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(typeof(AHNongJinPaymentAPI), "【Exception】" + ex.Message, ex);
                }

                log_result = string.Format("【安徽农金银行统一接口（被扫支付）】【{0}】：{1}，返回：{2}", url, request_str, html);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(typeof(AHNongJinPaymentAPI), log_result);
            }
            return result_dic;
        }

        /// <summary>
        /// 统一支付结果查询
        /// </summary>
        /// <param name="isBarCodePay">true-被扫支付结果；false-主扫支付结果</param>
        public static Dictionary<string, string> AHNongJinPayQuery(string batch_no, string trace_no, string merchant_no, string terminal_id,
            string access_token, string terminal_trace, string out_trade_no, bool isBarCodePay = true)
        {
            // isBarCodePay picks the route segment: true (the default) posts to barcodepayquery
            // and false posts to nativepayquery. The request fields and the signature are the same
            // for both.
            string payType = "barcodepayquery";
            if (!isBarCodePay)
                payType = "nativepayquery";

            string url = string.Format("{0}://{1}/{2}/{3}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS,
                ZENRAREN_HTTP_API_PATH, string.Format("v1.0/ahnjpayunifiedin/{0}", payType));
            Dictionary<string, string> result_dic = null;


            Dictionary<string, string> dic = new Dictionary<string, string>();
            string times = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            dic.Add("batch_no", batch_no);
            dic.Add("merchant_no", merchant_no);
            dic.Add("terminal_id", terminal_id);
            dic.Add("trace_no", trace_no);
            dic.Add("terminal_trace", terminal_trace);
            dic.Add("out_trade_no", out_trade_no);
            dic.Add("times", times);



            // This signature puts out_trade_no second: batch_no, out_trade_no, merchant_no, times,
            // terminal_trace, terminal_id, trace_no.
            string key_sign = ZENRARENCommonFunction.DataAlgorithm.MessageDigestAlgorithm5.GetMd5_32(
                string.Format("{0}{1}{2}{3}{4}{5}{6}", batch_no, out_trade_no, merchant_no, times, terminal_trace,
                    terminal_id, trace_no) + "&" + access_token);
            dic.Add("key_sign", key_sign);
            string request_str = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dic);


            if (request_str != null && request_str.Length > 0)
            {
                string log_result = string.Format("【安徽农金银行统一接口（支付结果查询）】【{0}】：{1}", url, request_str);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(typeof(AHNongJinPaymentAPI), log_result);

                String html = null;
                try
                {
                    html = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(url, request_str, true, null);

                }
                catch (System.Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(typeof(AHNongJinPaymentAPI), "【Exception】" + ex.Message, ex);
                }

                try
                {
                    if (html != null && html.Length > 0)
                    {
                        result_dic = ZENRARENCommonFunction.Common.JsonHelper.FromJson<Dictionary<string, string>>(html);
                    }
                    if (result_dic == null)
                    {
                        result_dic = new Dictionary<string, string>();
                        result_dic.Add("respcd", "9999");
                        result_dic.Add("returnmsg", html);
                    }

                }
                catch (System.Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(typeof(AHNongJinPaymentAPI), "【Exception】" + ex.Message, ex);
                }

                log_result = string.Format("【安徽农金银行统一接口（支付结果查询）】【{0}】：{1}，返回：{2}", url, request_str, html);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(typeof(AHNongJinPaymentAPI), log_result);
            }
            // Returns the parsed reply, the respcd "9999" substitute, or null when serialization
            // was empty or parsing threw.
            return result_dic;
        }


        /// <summary>
        /// 统一退款申请
        /// </summary>
        public static Dictionary<string, string> AHNongJinPayRefund(string batch_no, string trace_no, string merchant_no, string terminal_id,
            string access_token, string terminal_trace, string refund_fee, string out_trade_no)
        {
            string url = string.Format("{0}://{1}/{2}/{3}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS,
                ZENRAREN_HTTP_API_PATH, "v1.0/ahnjpayunifiedin/refund");
            Dictionary<string, string> result_dic = null;


            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Captured once, like the other timestamped calls, so the body and the signature carry
            // the same times value.
            string times = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            dic.Add("batch_no", batch_no);
            dic.Add("merchant_no", merchant_no);
            dic.Add("terminal_trace", terminal_trace);
            dic.Add("terminal_id", terminal_id);
            dic.Add("trace_no", trace_no);
            dic.Add("times", times);
            dic.Add("refund_fee", refund_fee);
            dic.Add("out_trade_no", out_trade_no);

            // Refund signs batch_no, out_trade_no, terminal_trace, merchant_no, times, refund_fee,
            // terminal_id, trace_no in that order. refund_fee is passed through as the caller's
            // string, and no amount formatting is applied here.
            string key_sign = ZENRARENCommonFunction.DataAlgorithm.MessageDigestAlgorithm5.GetMd5_32(
                string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", batch_no, out_trade_no, terminal_trace, merchant_no,
                    times, refund_fee, terminal_id, trace_no) + "&" + access_token);
            dic.Add("key_sign", key_sign);
            string request_str = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dic);


            if (request_str != null && request_str.Length > 0)
            {
                string log_result = string.Format("【安徽农金银行统一接口（退款申请）】【{0}】：{1}", url, request_str);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(typeof(AHNongJinPaymentAPI), log_result);

                String html = null;
                try
                {
                    html = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(url, request_str, true, null);

                }
                catch (System.Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(typeof(AHNongJinPaymentAPI), "【Exception】" + ex.Message, ex);
                }

                try
                {
                    if (html != null && html.Length > 0)
                    {
                        result_dic = ZENRARENCommonFunction.Common.JsonHelper.FromJson<Dictionary<string, string>>(html);
                    }
                    if (result_dic == null)
                    {
                        result_dic = new Dictionary<string, string>();
                        result_dic.Add("respcd", "9999");
                        result_dic.Add("returnmsg", html);
                    }

                }
                catch (System.Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(typeof(AHNongJinPaymentAPI), "【Exception】" + ex.Message, ex);
                }

                log_result = string.Format("【安徽农金银行统一接口（退款申请）】【{0}】：{1}，返回：{2}", url, request_str, html);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(typeof(AHNongJinPaymentAPI), log_result);
            }
            // Same three outcomes as the query: parsed reply, the "9999" substitute, or null.
            return result_dic;
        }

        /// <summary>
        /// 统一主扫支付（获取二维码）
        /// </summary>
        public static Dictionary<string, string> AHNongJinNativePayGetQRCode(string batch_no, string trace_no, string merchant_no, string terminal_id,
            string access_token, string terminal_trace, string total_fee)
        {
            string url = string.Format("{0}://{1}/{2}/{3}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS,
                ZENRAREN_HTTP_API_PATH, "v1.0/ahnjpayunifiedin/nativepay");
            Dictionary<string, string> result_dic = null;


            Dictionary<string, string> dic = new Dictionary<string, string>();
            string times = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            dic.Add("batch_no", batch_no);
            dic.Add("merchant_no", merchant_no);
            dic.Add("terminal_trace", terminal_trace);
            dic.Add("terminal_id", terminal_id);
            dic.Add("trace_no", trace_no);
            dic.Add("times", times);
            dic.Add("total_fee", total_fee);

            // Signs batch_no, merchant_no, times, terminal_trace, terminal_id, trace_no,
            // total_fee. Unlike barcode pay there is no auth_no, and total_fee comes last rather
            // than after trace_no in a longer list.
            string key_sign = ZENRARENCommonFunction.DataAlgorithm.MessageDigestAlgorithm5.GetMd5_32(
                string.Format("{0}{1}{2}{3}{4}{5}{6}", batch_no, merchant_no, times, terminal_trace,
                    terminal_id, trace_no, total_fee) + "&" + access_token);
            dic.Add("key_sign", key_sign);
            string request_str = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dic);


            if (request_str != null && request_str.Length > 0)
            {
                string log_result = string.Format("【安徽农金银行统一接口（主扫支付）】【{0}】：{1}", url, request_str);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(typeof(AHNongJinPaymentAPI), log_result);

                String html = null;
                try
                {
                    html = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(url, request_str, true, null);

                }
                catch (System.Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(typeof(AHNongJinPaymentAPI), "【Exception】" + ex.Message, ex);
                }

                try
                {
                    if (html != null && html.Length > 0)
                    {
                        result_dic = ZENRARENCommonFunction.Common.JsonHelper.FromJson<Dictionary<string, string>>(html);
                    }
                    if (result_dic == null)
                    {
                        result_dic = new Dictionary<string, string>();
                        result_dic.Add("respcd", "9999");
                        result_dic.Add("returnmsg", html);
                    }

                }
                catch (System.Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(typeof(AHNongJinPaymentAPI), "【Exception】" + ex.Message, ex);
                }

                // This closing log records only the URL, not the request or the reply as the other
                // operations do; the request body was already logged before posting.
                log_result = string.Format("【安徽农金银行统一接口（主扫支付）】【{0}】", url);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(typeof(AHNongJinPaymentAPI), log_result);
            }
            // The QR-code data, if any, is whatever fields the parsed reply contains; this method
            // does not extract or check a specific key.
            return result_dic;
        }
        #endregion
    }
}
