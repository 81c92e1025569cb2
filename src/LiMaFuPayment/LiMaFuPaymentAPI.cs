/*
 * Sends signed JSON requests to a payment gateway for bar-code payment, QR-code payment, payment
 * query, refund and refund query, and maps each JSON reply onto a model object. Every method
 * follows the same path. It builds the URL from the three static settings, fills a dictionary with
 * fixed service fields and caller values, and stamps one local timestamp. It then appends an MD5
 * signature over a fixed subset of fields plus the access token, serializes to JSON, posts it, and
 * deserializes the reply. Transport and parse failures are logged rather than thrown, so callers
 * must check the returned object, which can be null.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Data.SqlClient;


using System.Reflection;

using BelleRa.Model;

using ZENRARENCommonFunction.Common;
using ZENRARENCommonFunction.Core;
using ZENRARENCommonFunction.DataAlgorithm;
using ZENRARENCommonFunction.Log;


namespace BelleRa.LiMaFuPayment
{
    /// <summary>
    /// 立马付支付API.
    /// </summary>
    class LiMaFuPaymentAPI
    {
        /// <summary>
        /// Read once when the class is first used, so changing the config file later has no effect
        /// until the process restarts; with no setting the URL starts with "https".
        /// </summary>
        static string ZENRAREN_HTTP_API_PROTOCOL = System.Configuration.ConfigurationManager.AppSettings["LiMaFuPaymentAPI.Protocol"] ?? "https";        //网络传输协议.
        static string ZENRAREN_HTTP_API_ADDRESS = System.Configuration.ConfigurationManager.AppSettings["LiMaFuPaymentAPI.Address"] ?? "pay.example";   //网络传输地址.
        /// <summary>
        /// Fixed path segment placed between the address and the endpoint name; it is not read from
        /// configuration, unlike the two settings above.
        /// </summary>
        static string ZENRAREN_HTTP_API_PATH = "api";              //网络传输路径.

        /// <summary>
        /// 条码支付.
        /// </summary>
        public static BelleRa.Model.LiMaFu.LMFBarCodePayReturnInfo LiMaFuBarCodePay(string merchant_no, string terminal_id, string access_token, 
                                                                                    string terminal_trace, string auth_no, 
                                                                                    string total_fee, string terminal_ip)
        {
            // The payment query method posts to this same endpoint, and the service field tells
            // the two requests apart.
            string url = string.Format("{0}://{1}/{2}/lcsw/wechatpay", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            BelleRa.Model.LiMaFu.LMFBarCodePayReturnInfo res = null;

            Dictionary<string, string> dic = new Dictionary<string, string>();

            // The time is read once and reused for both terminal_time and the signature, so the
            // two cannot differ if the clock crosses a second boundary. The format is 14 digits on
            // a 24-hour clock, so 9:05:07 in the evening ends in 210507.
            string strSystemTime = System.DateTime.Now.ToString("yyyyMMddHHmmss");

            dic.Add("service", "unified.trade.micropay");
            dic.Add("version", "1.0.0");
            dic.Add("sign_type", "MD5");
            dic.Add("merchant_no", merchant_no);
            dic.Add("terminal_id", terminal_id);
            // Only an empty string is replaced; a null terminal_ip is added to the dictionary as
            // is. terminal_ip is not part of the signature, so this default does not change the
            // sign value.
            if (terminal_ip == "")
            {
                terminal_ip = "127.0.0.1";
            }
            dic.Add("terminal_ip", terminal_ip);
            dic.Add("terminal_trace", terminal_trace);
            dic.Add("terminal_time", strSystemTime);
            dic.Add("auth_no", auth_no);
            dic.Add("total_fee", total_fee);

            // Only these six fields are signed; service, version, sign_type and terminal_ip are
            // sent but unsigned. With merchant M1, terminal T1, trace TR1, auth A1 and fee 100,
            // the hashed text is
            // merchant_no=M1&terminal_id=T1&terminal_trace=TR1&terminal_time=<14
            // digits>&auth_no=A1&total_fee=100&key=<access_token>.
            object[] signValues = { merchant_no, terminal_id, terminal_trace, strSystemTime, auth_no, total_fee };
            string sign = MessageDigestAlgorithm5.GetMd5_32(string.Format("merchant_no={0}&terminal_id={1}&terminal_trace={2}&terminal_time={3}&auth_no={4}&total_fee={5}", signValues) + "&key=" + access_token);

            // The sign entry is added last, after the string it covers has been built from the
            // same values placed in the dictionary.
            dic.Add("sign", sign);

            string import_data = JsonHelper.ToJson(dic);
            // If serialization gives null or an empty string, nothing is posted or logged and the
            // method returns null.
            if (import_data != null && import_data.Length > 0)
            {
                string logIn = string.Format("3286 URL:{0} 数据:{1}", url, import_data);
                LogHelper.WriteDebugLog(MethodInfo.GetCurrentMethod().DeclaringType, logIn);

                // Starts as empty, so when the post throws, the parse step below sees an empty
                // reply and returns an empty result object whose return_msg is "".
                string html = "";
                try
                {
                    html = HttpHelper.PostDataGetHtml(url, import_data, true, null);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(MethodInfo.GetCurrentMethod().DeclaringType, "异常:" + ex.Message, ex);
                }
                
                try
                {
                    // An empty or null reply skips parsing. A reply that parses to null is also
                    // caught below, so in both cases the raw reply is kept in return_msg.
                    if (html != null && html.Length > 0)
                    {
                        res = JsonHelper.FromJson<BelleRa.Model.LiMaFu.LMFBarCodePayReturnInfo>(html);
                    }
                    // If FromJson throws, this line is never reached and res stays null, so a
                    // malformed reply makes the method return null rather than an empty object.
                    if (res == null)
                    {
                        res = new BelleRa.Model.LiMaFu.LMFBarCodePayReturnInfo();
                        res.return_msg = html;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(MethodInfo.GetCurrentMethod().DeclaringType, "异常:" + ex.Message, ex);
                }

                // The second log line repeats the request and adds the raw reply, which is ""
                // after a failed post.
                logIn = string.Format("3304 URL:{0} 数据: {1} 返回: {2}", url, import_data, html);
                LogHelper.WriteDebugLog(MethodInfo.GetCurrentMethod().DeclaringType, logIn);
            }

            // Returns null when nothing was sent or the reply could not be parsed; otherwise it
            // returns a parsed or placeholder object.
            return res;
        }

        /// <summary>
        /// 主动扫码支付.
        /// </summary>
        public static BelleRa.Model.LiMaFu.LMFUserScanQRCodeToPayReturnInfo LiMaFuUserScanQRCodeToPay(string merchant_no, string terminal_id, string access_token,
                                                                                    string terminal_trace, string total_fee, out string strSystemTime)
        {
            // Uses the pay endpoint, not the wechatpay one used by bar-code payment and payment
            // query.
            string url = string.Format("{0}://{1}/{2}/lcsw/pay", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            Dictionary<string, string> dic = new Dictionary<string, string>();

            BelleRa.Model.LiMaFu.LMFUserScanQRCodeToPayReturnInfo res = null;

            // The out parameter is assigned before any other work, so the caller receives the
            // exact terminal_time that was sent and signed on every return path, including a null
            // return.
            strSystemTime = System.DateTime.Now.ToString("yyyyMMddHHmmss");

            dic.Add("service", "unified.trade.native");
            dic.Add("version", "1.0.0");
            dic.Add("sign_type", "MD5");
            dic.Add("merchant_no", merchant_no);
            dic.Add("terminal_id", terminal_id);
            dic.Add("terminal_trace", terminal_trace);
            dic.Add("terminal_time", strSystemTime);
            dic.Add("total_fee", total_fee);

            // The same as the bar-code signature without auth_no: merchant_no, terminal_id,
            // terminal_trace, terminal_time and total_fee, in that order, then the key.
            object[] signValues = { merchant_no, terminal_id, terminal_trace, strSystemTime, total_fee };
            string sign = MessageDigestAlgorithm5.GetMd5_32(string.Format("merchant_no={0}&terminal_id={1}&terminal_trace={2}&terminal_time={3}&total_fee={4}", signValues) + "&key=" + access_token);

            dic.Add("sign", sign);

            string import_data = JsonHelper.ToJson(dic);
            if (import_data != null && import_data.Length > 0)
            {
                string logIn = string.Format("3340 URL:{0} 数据:{1}", url, import_data);
                LogHelper.WriteDebugLog(MethodInfo.GetCurrentMethod().DeclaringType, logIn);

                string html = "";
                try
                {
                    html = HttpHelper.PostDataGetHtml(url, import_data, true, null);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(MethodInfo.GetCurrentMethod().DeclaringType, "异常:" + ex.Message, ex);
                }

                try
                {
                    if (html != null && html.Length > 0)
                    {
                        res = JsonHelper.FromJson<BelleRa.Model.LiMaFu.LMFUserScanQRCodeToPayReturnInfo>(html);
                    }
                    // The result handling matches the bar-code method: a placeholder holding the
                    // raw reply when nothing usable parsed, and null only when parsing threw.
                    if (res == null)
                    {
                        res = new BelleRa.Model.LiMaFu.LMFUserScanQRCodeToPayReturnInfo();
                        res.return_msg = html;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(MethodInfo.GetCurrentMethod().DeclaringType, "异常:" + ex.Message, ex);
                }

                logIn = string.Format("3358 URL:{0} 数据: {1} 返回: {2}", url, import_data, html);
                LogHelper.WriteDebugLog(MethodInfo.GetCurrentMethod().DeclaringType, logIn);
            }

            return res;
        }

        /// <summary>
        /// 支付查询.
        /// </summary>
        public static BelleRa.Model.LiMaFu.LMFBarCodePayReturnInfo LiMaFuPayQuery(string merchant_no, string terminal_id, string access_token,
                                                                                    string terminal_trace, string out_trade_no, string terminal_trace_time)
        {
            // Posts to the same endpoint as bar-code payment and returns the same result type, so
            // a caller can read a query reply with the same fields as a payment reply.
            string url = string.Format("{0}://{1}/{2}/lcsw/wechatpay", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            BelleRa.Model.LiMaFu.LMFBarCodePayReturnInfo res = null;

            Dictionary<string, string> dic = new Dictionary<string, string>();

            string strSystemTime = System.DateTime.Now.ToString("yyyyMMddHHmmss");

            dic.Add("service", "unified.trade.query");
            dic.Add("version", "1.0.0");
            dic.Add("sign_type", "MD5");
            dic.Add("merchant_no", merchant_no);
            dic.Add("terminal_id", terminal_id);
            dic.Add("terminal_trace", terminal_trace);
            dic.Add("terminal_time", strSystemTime);
            // trace_no and trace_time are sent only when a trace time is given. trace_no reuses
            // the terminal_trace value, and neither field is part of the signature below.
            if (terminal_trace_time != null && terminal_trace_time.Length > 0)
            {
                dic.Add("trace_no", terminal_trace);
                dic.Add("trace_time", terminal_trace_time);
            }
            dic.Add("out_trade_no", out_trade_no);

            // Unlike payment, the query signs out_trade_no in the last slot; the optional trace
            // fields are left out, so the signed text is the same whether or not they are sent.
            object[] signValues = { merchant_no, terminal_id, terminal_trace, strSystemTime, out_trade_no };
            string sign = MessageDigestAlgorithm5.GetMd5_32(string.Format("merchant_no={0}&terminal_id={1}&terminal_trace={2}&terminal_time={3}&out_trade_no={4}", signValues) + "&key=" + access_token);

            dic.Add("sign", sign);

            string import_data = JsonHelper.ToJson(dic);
            if (import_data != null && import_data.Length > 0)
            {
                string logIn = string.Format("3394 URL:{0} 数据:{1}", url, import_data);
                LogHelper.WriteDebugLog(MethodInfo.GetCurrentMethod().DeclaringType, logIn);

                string html = "";
                try
                {
                    html = HttpHelper.PostDataGetHtml(url, import_data, true, null);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(MethodInfo.GetCurrentMethod().DeclaringType, "异常:" + ex.Message, ex);
                }

                try
                {
                    if (html != null && html.Length > 0)
                    {
                        res = JsonHelper.FromJson<BelleRa.Model.LiMaFu.LMFBarCodePayReturnInfo>(html);
                    }
                    if (res == null)
                    {
                        res = new BelleRa.Model.LiMaFu.LMFBarCodePayReturnInfo();
                        res.return_msg = html;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(MethodInfo.GetCurrentMethod().DeclaringType, "异常:" + ex.Message, ex);
                }

                logIn = string.Format("3414 URL:{0} 数据: {1} 返回: {2}", url, import_data, html);
                LogHelper.WriteDebugLog(MethodInfo.GetCurrentMethod().DeclaringType, logIn);
            }

            return res;
        }

        /// <summary>
        /// 支付退款
        /// </summary>
        public static BelleRa.Model.LiMaFu.LMFPayRefundReturnInfo LiMaFuPayRefund(PayType pay_type,
                                                                                    string merchant_no, string terminal_id, string access_token,
                                                                                    string terminal_trace, string refund_fee, string out_trade_no)
        {
            // Refund and refund query share this endpoint, and the service value tells them apart.
            string url = string.Format("{0}://{1}/{2}/lcsw/refund", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            BelleRa.Model.LiMaFu.LMFPayRefundReturnInfo res = null;

            Dictionary<string, string> dic = new Dictionary<string, string>();

            // The starting value is also the fallback: any pay type not listed in the switch, and
            // PayType_Cash, both send this same code.
            string strPayType = "996011";
            // Each listed pay type maps to one six-character code, which is sent as version and is
            // also the first signed field.
            switch (pay_type)
            {
                case PayType.PayType_WeChat:
                    strPayType = "996001";
                    break;
                case PayType.PayType_Alipay:
                    strPayType = "996002";
                    break;
                case PayType.PayType_Cash:
                    strPayType = "996011";
                    break;
                case PayType.PayType_QQWallet:
                    strPayType = "996003";
                    break;
                case PayType.PayType_JDWallet:
                    strPayType = "996004";
                    break;
                case PayType.PayType_PublicPraise:
                    strPayType = "996007";
                    break;
                case PayType.PayType_UnionpayQRCode:
                    strPayType = "996006";
                    break;
            }
            // Taken after the pay-type code is chosen, and reused as both terminal_time and the
            // fifth signed value.
            string strSystemTime = System.DateTime.Now.ToString("yyyyMMddHHmmss");

            dic.Add("service", "unified.trade.refund");
            dic.Add("version", strPayType);
            dic.Add("sign_type", "MD5");
            dic.Add("merchant_no", merchant_no);
            dic.Add("terminal_id", terminal_id);
            dic.Add("terminal_trace", terminal_trace);
            dic.Add("terminal_time", strSystemTime);
            dic.Add("refund_fee", refund_fee);
            dic.Add("out_trade_no", out_trade_no);

            // The refund signature starts with the pay-type code under the name version, followed
            // by the other fields in this order. Both the order and the value placed in each slot
            // must match what is added to the dictionary above.
            object[] signValues = { strPayType, merchant_no, terminal_id, terminal_trace, strSystemTime, refund_fee, out_trade_no };
            string sign = MessageDigestAlgorithm5.GetMd5_32(string.Format("version={0}&merchant_no={1}&terminal_id={2}&terminal_trace={3}&terminal_time={4}&refund_fee={5}&out_trade_no={6}", signValues) + "&key=" + access_token);

            dic.Add("sign", sign);

            // The post, parse and log steps from here on match the other methods. A null or empty
            // JSON string gives a null return without any request.
            string strImport_data = JsonHelper.ToJson(dic);
            if (strImport_data != null && strImport_data.Length > 0)
            {
                string logIn = string.Format("3451 URL:{0} 数据:{1}", url, strImport_data);
                LogHelper.WriteDebugLog(MethodInfo.GetCurrentMethod().DeclaringType, logIn);

                string html = "";
                try
                {
                    html = HttpHelper.PostDataGetHtml(url, strImport_data, true, null);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(MethodInfo.GetCurrentMethod().DeclaringType, "异常:" + ex.Message, ex);
                }

                try
                {
                    if (html != null && html.Length > 0)
                    {
                        // A parse exception leaves res null, while a null parse result falls
                        // through to the placeholder below.
                        res = JsonHelper.FromJson<BelleRa.Model.LiMaFu.LMFPayRefundReturnInfo>(html);
                    }
                    if (res == null)
                    {
                        res = new BelleRa.Model.LiMaFu.LMFPayRefundReturnInfo();
                        res.return_msg = html;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(MethodInfo.GetCurrentMethod().DeclaringType, "异常:" + ex.Message, ex);
                }

                logIn = string.Format("3469 URL:{0} 数据: {1} 返回: {2}", url, strImport_data, html);
                LogHelper.WriteDebugLog(MethodInfo.GetCurrentMethod().DeclaringType, logIn);
            }

            return res;
        }

        /// <summary>
        /// 退款查询
        /// </summary>
        public static BelleRa.Model.LiMaFu.LMFPayRefundReturnInfo LiMaFuPayRefundQuery(string merchant_no, string terminal_id, string access_token,
                                                                                    string terminal_trace, string out_trade_no, string terminal_trace_time)
        {
            // Same endpoint as the refund call; the service value unified.trade.refundquery
            // selects the query.
            string url = string.Format("{0}://{1}/{2}/lcsw/refund", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            BelleRa.Model.LiMaFu.LMFPayRefundReturnInfo res = null;

            Dictionary<string, string> dic = new Dictionary<string, string>();

            string strSystemTime = System.DateTime.Now.ToString("yyyyMMddHHmmss");

            dic.Add("service", "unified.trade.refundquery");
            dic.Add("version", "1.0.0");
            dic.Add("sign_type", "MD5");
            dic.Add("merchant_no", merchant_no);
            dic.Add("terminal_id", terminal_id);
            dic.Add("terminal_trace", terminal_trace);
            dic.Add("terminal_time", strSystemTime);
            // The caller's out_trade_no argument is sent under the name out_refund_no, so it must
            // hold the refund number being queried.
            dic.Add("out_refund_no", out_trade_no);

            // The signed name is out_refund_no, matching the dictionary key above, and it is
            // filled with the same out_trade_no argument. If the key name or value changes in one
            // place, the other must change too.
            object[] signValues = { merchant_no, terminal_id, terminal_trace, strSystemTime, out_trade_no };
            string sign = MessageDigestAlgorithm5.GetMd5_32(string.Format("merchant_no={0}&terminal_id={1}&terminal_trace={2}&terminal_time={3}&out_refund_no={4}", signValues) + "&key=" + access_token);

            dic.Add("sign", sign);

            string strImport_data = JsonHelper.ToJson(dic);
            if (strImport_data != null && strImport_data.Length > 0)
            {
                string logIn = string.Format("3500 URL:{0} 数据:{1}", url, strImport_data);
                LogHelper.WriteDebugLog(MethodInfo.GetCurrentMethod().DeclaringType, logIn);

                string html = "";
                try
                {
                    html = HttpHelper.PostDataGetHtml(url, strImport_data, true, null);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(MethodInfo.GetCurrentMethod().DeclaringType, "异常:" + ex.Message, ex);
                }

                try
                {
                    // A null or empty reply goes straight to the placeholder, so return_msg
                    // carries that null or empty value back to the caller.
                    if (html != null && html.Length > 0)
                    {
                        res = JsonHelper.FromJson<BelleRa.Model.LiMaFu.LMFPayRefundReturnInfo>(html);
                    }
                    if (res == null)
                    {
                        res = new BelleRa.Model.LiMaFu.LMFPayRefundReturnInfo();
                        res.return_msg = html;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(MethodInfo.GetCurrentMethod().DeclaringType, "异常:" + ex.Message, ex);
                }

                logIn = string.Format("3518 URL:{0} 数据: {1} 返回: {2}", url, strImport_data, html);
                LogHelper.WriteDebugLog(MethodInfo.GetCurrentMethod().DeclaringType, logIn);
            }

            // As with the other methods, a null result means either nothing was sent or the reply
            // could not be parsed; both cases are only visible in the error and debug logs.
            return res;
        }
    }
}
