/*
 * Sends signed JSON requests to a payment gateway for barcode payment, QR-code mini-program
 * payment, order query, refund and refund query. Each public method fills a dictionary of request
 * fields, passes it to getSign, adds the result under "sign", serializes the dictionary to JSON,
 * posts it through HttpHelper, logs the request and response, and parses the reply into its model
 * type. getSign relies on getParamSrc to build a key-sorted "k=v&k=v" string, appends the
 * merchant's access_token and takes an upper-cased MD5 digest. Every method shares the static
 * protocol and address read from AppSettings and the fixed app code.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZENRARENCommonFunction.Common;
using ZENRARENCommonFunction.Core;
using ZENRARENCommonFunction.DataAlgorithm;
using ZENRARENCommonFunction.Log;
using BelleRa.Model.ZhangYin;
namespace BelleRa.ZhangYinPayment
{
    /// <summary>
    /// 掌银支付接口类
    /// </summary>
    class ZhangYinPaymentAPI
    {
        /// <summary>
        /// 网络传输协议 http
        /// </summary>
        private static string ZENRAREN_HTTP_API_PROTOCOL = System.Configuration.ConfigurationManager.AppSettings["ZhangYinPaymentAPI.Protocol"] ?? "http";
        
        /// <summary>
        /// 生产环境API地址
        /// </summary>
        private static string ZENRAREN_HTTP_API_ADDRESS = System.Configuration.ConfigurationManager.AppSettings["ZhangYinPaymentAPI.Address"] ?? "api.emasp.com:8080/emasVoice/emapp";
        /// <summary>
        /// 应用编号
        /// </summary>
        private static string m_appCode = "YOUR_APP_CODE";
        /// <summary>
        /// 掌银扫码支付-条码支付
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">密钥</param>
        /// <param name="terminal_trace">外部订单号</param>
        /// <param name="auth_no">扫码支付条码</param>
        /// <param name="total_fee">交易金额</param>
        /// <returns>BelleRa.Model.ZhangYin.ZYBarCodePayReturnInfo</returns>
        public static BelleRa.Model.ZhangYin.ZYBarCodePayReturnInfo ZhangYinBarCodePay(string merchant_no, string terminal_id, string access_token, string terminal_trace, string auth_no, string total_fee)
        {
            // Protocol and address come from the static AppSettings-backed fields, so every call
            // in the process targets the same gateway; the QR-code method posts to this same path
            // with a different set of fields.
            string strUrl = string.Format("{0}://{1}/wbUniformOrder.do", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS);
            BelleRa.Model.ZhangYin.ZYBarCodePayReturnInfo responseInfo = null;
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            #region 组装请求参数
            // randomstr is a value from 1000 to 9998, because Random.Next excludes its upper
            // bound; it is signed like any other entry.
            Random ran = new Random();
            int RandKey = ran.Next(1000, 9999);
            // This timestamp comes from ToolsFunction.timeToTimeStampForMilliseconds, unlike the
            // query and refund methods, which format local time as yyyyMMddHHmmssfff.
            string timestamp = ToolsFunction.timeToTimeStampForMilliseconds(DateTime.Now);
            dictionary.Add("app_code", m_appCode);
            dictionary.Add("auth_no", auth_no);
            dictionary.Add("terminal_trace", terminal_trace);
            dictionary.Add("total_fee", total_fee);
            // trade_type is fixed at "10" for this barcode call and is not taken from the caller.
            dictionary.Add("trade_type", "10");
            dictionary.Add("merchant_no", merchant_no);
            dictionary.Add("terminal_id", terminal_id);
            dictionary.Add("randomstr", RandKey.ToString());
            dictionary.Add("timestamp", timestamp);
            // The sign is computed over every field added so far and only then stored under
            // "sign", so the signature never covers itself; a field added after this line would be
            // sent unsigned, and Dictionary.Add would throw if "sign" were already present.
            string sign = getSign(dictionary, access_token);
            dictionary.Add("sign", sign);
            //需要发送的请求参数
            string jsonStr = JsonHelper.ToJson(dictionary);
            #endregion
            // If serialization yields null or an empty string, no request is sent and the method
            // returns null.
            if (jsonStr != null && jsonStr.Length > 0)
            {
                string responseText = "";
                // An exception from logging or posting is caught and logged here; responseText
                // keeps its initial empty string and control still reaches the parsing block
                // below.
                try
                {
                    // The full request body, including the sign, is written to the debug log
                    // before sending.
                    string strInfo = string.Format("请求掌银条码支付接口。请求地址:{0},请求参数:{1}", strUrl, jsonStr);
                    LogHelper.WriteDebugLog(typeof(ZhangYinPaymentAPI), strInfo);

                    responseText = HttpHelper.PostDataGetHtml(strUrl, jsonStr, true);
                    strInfo = string.Format("请求掌银条码支付接口。请求地址:{0},请求参数:{1}，响应结果:{2}", strUrl, jsonStr, responseText);
                    LogHelper.WriteDebugLog(typeof(ZhangYinPaymentAPI), strInfo);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(ZhangYinPaymentAPI), "掌银条码支付异常" + ex.Message, ex);
                }
                try
                {
                    // Only null is excluded here, so an empty response left by a failed post is
                    // still handed to FromJson; what that returns or throws decides between the
                    // -99 fallback and a null result.
                    if (responseText != null)
                    {
                        responseInfo = JsonHelper.FromJson<BelleRa.Model.ZhangYin.ZYBarCodePayReturnInfo>(responseText);
                    }
                    // When no model was produced, the caller still receives an object: resultCode
                    // "-99" with the raw response text, possibly empty, in errorDesc.
                    if (responseInfo == null)
                    {
                        responseInfo = new Model.ZhangYin.ZYBarCodePayReturnInfo();
                        responseInfo.resultCode = "-99";
                        responseInfo.errorDesc = responseText;
                    }
                }
                catch (Exception ex)
                {
                    // A parse exception discards any partial result and the method returns null
                    // instead of the -99 object, so callers must handle both kinds of failure.
                    LogHelper.WriteErrorLog(typeof(ZhangYinPaymentAPI), "掌银条码支付异常" + ex.Message, ex);
                    responseInfo = null;
                }
            }
            return responseInfo;
        }

        /// <summary>
        /// 掌银订单查询
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="access_token">密钥</param>
        /// <param name="out_order_no">外部订单号</param>
        /// <returns>BelleRa.Model.ZhangYin.ZYPayQueryReturnInfo</returns>
        public static BelleRa.Model.ZhangYin.ZYPayQueryReturnInfo ZhangYinPayQuery(string merchant_no, string access_token, string out_order_no)
        {
            // The query uses the wbUniformOrderQuery.do path under the same shared protocol and
            // address.
            string strUrl = string.Format("{0}://{1}/wbUniformOrderQuery.do", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS);
            BelleRa.Model.ZhangYin.ZYPayQueryReturnInfo responseInfo = null;
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            #region 组装请求参数

            // yyyyMMddHHmmssfff gives a 17-digit local time from year to milliseconds; for
            // example, a time of 14:05:09.123 ends in the nine digits 140509123.
            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            dictionary.Add("app_code", m_appCode);
            dictionary.Add("timestamp", timestamp);
            dictionary.Add("merchant_no", merchant_no);
            // The caller's out_order_no is sent under the key terminal_trace, and that key name is
            // what enters the signed string.
            dictionary.Add("terminal_trace", out_order_no);
            // Four fields are signed, sorted as app_code, merchant_no, terminal_trace, timestamp
            // before the key is appended.
            string sign = getSign(dictionary, access_token);
            dictionary.Add("sign", sign);
            //需要发送的请求参数
            string jsonStr = JsonHelper.ToJson(dictionary);
            #endregion
            if (jsonStr != null && jsonStr.Length > 0)
            {
                string responseText = "";
                try
                {
                    string strInfo = string.Format("请求掌银订单查询接口。请求地址:{0},请求参数:{1}", strUrl, jsonStr);
                    LogHelper.WriteDebugLog(typeof(ZhangYinPaymentAPI), strInfo);

                    responseText = HttpHelper.PostDataGetHtml(strUrl, jsonStr, true);
                    strInfo = string.Format("请求掌银订单查询接口。请求地址:{0},请求参数:{1}，响应结果:{2}", strUrl, jsonStr, responseText);
                    LogHelper.WriteDebugLog(typeof(ZhangYinPaymentAPI), strInfo);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(ZhangYinPaymentAPI), "掌银订单查询异常" + ex.Message, ex);
                }

                try
                {
                    // Unlike the barcode method, an empty response is excluded here too, so a
                    // failed post skips parsing and goes straight to the -99 fallback with an
                    // empty errorDesc.
                    if (responseText != null && responseText.Length > 0)
                    {
                        responseInfo = JsonHelper.FromJson<BelleRa.Model.ZhangYin.ZYPayQueryReturnInfo>(responseText);
                    }
                    if (responseInfo == null)
                    {
                        responseInfo = new Model.ZhangYin.ZYPayQueryReturnInfo();
                        responseInfo.resultCode = "-99";
                        responseInfo.errorDesc = responseText;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(ZhangYinPaymentAPI), "掌银订单查询异常" + ex.Message, ex);
                    // As in the other methods, a parse exception yields null rather than the -99
                    // object.
                    responseInfo = null;
                }
            }
            return responseInfo;
        }

        /// <summary>
        /// 掌银扫码支付-扫二维码牌小程序JSSDK支付
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">密钥</param>
        /// <param name="terminal_trace">外部订单号</param>
        /// <param name="total_fee">交易金额</param>
        /// <returns>BelleRa.Model.ZhangYin.ZYUserScanQRCodeReturnInfo</returns>
        public static BelleRa.Model.ZhangYin.ZYUserScanQRCodeReturnInfo ZhangYinUserScanQRCodeToPay(string merchant_no, string terminal_id, string access_token, string terminal_trace, string total_fee)
        {
            // This order posts to the same wbUniformOrder.do endpoint as the barcode call but
            // sends no auth_no, trade_type or randomstr.
            string strUrl = string.Format("{0}://{1}/wbUniformOrder.do", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS);
            BelleRa.Model.ZhangYin.ZYUserScanQRCodeReturnInfo responseInfo = null;
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            #region 组装请求参数

            // Uses the same millisecond timestamp helper as the barcode call, not the
            // yyyyMMddHHmmssfff format.
            string timestamp = ToolsFunction.timeToTimeStampForMilliseconds(DateTime.Now);
            dictionary.Add("app_code", m_appCode);
            dictionary.Add("merchant_no", merchant_no);
            dictionary.Add("terminal_id", terminal_id);
            dictionary.Add("total_fee", total_fee);
            dictionary.Add("terminal_trace", terminal_trace);
            dictionary.Add("timestamp", timestamp);
            // Six fields are signed, in sorted order app_code, merchant_no, terminal_id,
            // terminal_trace, timestamp, total_fee.
            string sign = getSign(dictionary, access_token);
            dictionary.Add("sign", sign);
            //需要发送的请求参数
            string jsonStr = JsonHelper.ToJson(dictionary);
            #endregion
            if (jsonStr != null && jsonStr.Length > 0)
            {
                string responseText = "";
                try
                {
                    string strInfo = string.Format("请求掌银扫码支付-扫二维码牌小程序JSSDK支付。请求地址:{0},请求参数:{1}", strUrl, jsonStr);
                    LogHelper.WriteDebugLog(typeof(ZhangYinPaymentAPI), strInfo);

                    responseText = HttpHelper.PostDataGetHtml(strUrl, jsonStr, true);
                    strInfo = string.Format("请求掌银扫码支付-扫二维码牌小程序JSSDK支付。请求地址:{0},请求参数:{1}，响应结果:{2}", strUrl, jsonStr, responseText);
                    LogHelper.WriteDebugLog(typeof(ZhangYinPaymentAPI), strInfo);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(ZhangYinPaymentAPI), "掌银扫码支付(扫二维码牌小程序JSSDK支付)异常" + ex.Message, ex);
                }
                try
                {
                    // As in the barcode method, only null is excluded, so an empty response from a
                    // failed post still goes to FromJson.
                    if (responseText != null)
                    {
                        responseInfo = JsonHelper.FromJson<BelleRa.Model.ZhangYin.ZYUserScanQRCodeReturnInfo>(responseText);
                    }
                    if (responseInfo == null)
                    {
                        responseInfo = new Model.ZhangYin.ZYUserScanQRCodeReturnInfo();
                        responseInfo.resultCode = "-99";
                        responseInfo.errorDesc = responseText;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(ZhangYinPaymentAPI), "掌银扫码支付异常" + ex.Message, ex);
                    // A parse exception returns null rather than the -99 fallback object.
                    responseInfo = null;
                }
            }
            return responseInfo;
        }

        /// <summary>
        /// 掌银订单退款
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">密钥</param>
        /// <param name="terminal_trace">终端流水号</param>
        /// <param name="out_order_no">外部订单号</param>
        /// <param name="total_fee">退款金额</param>
        /// <returns>BelleRa.Model.ZhangYin.ZYPayRefundReturnInfo</returns>
        public static BelleRa.Model.ZhangYin.ZYPayRefundReturnInfo ZhangYinPayRefund(string merchant_no, string terminal_id, string access_token, string terminal_trace, string out_order_no, string total_fee)
        {
            // The refund request uses its own path, under the same protocol and address as the
            // other calls.
            string strUrl = string.Format("{0}://{1}/wbUniformOrderRefund.do ", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS);
            BelleRa.Model.ZhangYin.ZYPayRefundReturnInfo responseInfo = null;
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            #region 组装请求参数

            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            dictionary.Add("app_code", m_appCode);
            dictionary.Add("timestamp", timestamp);
            // Both the terminal trace and the order number are sent, each under its own key, so
            // both enter the signature.
            dictionary.Add("terminal_trace",terminal_trace);
            dictionary.Add("out_order_no", out_order_no);
            dictionary.Add("total_fee", total_fee);
            dictionary.Add("merchant_no", merchant_no);
            dictionary.Add("terminal_id", terminal_id);
            // Seven fields are signed here; an empty terminal_id or out_order_no would be dropped
            // from the signed string but still sent in the body.
            string sign = getSign(dictionary, access_token);
            dictionary.Add("sign", sign);
            //需要发送的请求参数
            string jsonStr = JsonHelper.ToJson(dictionary);
            #endregion
            if (jsonStr != null && jsonStr.Length > 0)
            {
                string responseText = "";
                try
                {
                    string strInfo = string.Format("请求掌银订单退款接口。请求地址:{0},请求参数:{1}", strUrl, jsonStr);
                    LogHelper.WriteDebugLog(typeof(ZhangYinPaymentAPI), strInfo);

                    responseText = HttpHelper.PostDataGetHtml(strUrl, jsonStr, true);
                    strInfo = string.Format("请求掌银订单退款接口。请求地址:{0},请求参数:{1}，响应结果:{2}", strUrl, jsonStr, responseText);
                    LogHelper.WriteDebugLog(typeof(ZhangYinPaymentAPI), strInfo);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(ZhangYinPaymentAPI), "掌银订单退款异常" + ex.Message, ex);
                }

                try
                {
                    // An empty response skips parsing and produces the -99 result with an empty
                    // errorDesc.
                    if (responseText != null && responseText.Length > 0)
                    {
                        responseInfo = JsonHelper.FromJson<BelleRa.Model.ZhangYin.ZYPayRefundReturnInfo>(responseText);
                    }
                    if (responseInfo == null)
                    {
                        responseInfo = new Model.ZhangYin.ZYPayRefundReturnInfo();
                        responseInfo.resultCode = "-99";
                        responseInfo.errorDesc = responseText;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(ZhangYinPaymentAPI), "掌银订单退款异常" + ex.Message, ex);
                    // A parse exception returns null, so the caller sees no refund result object
                    // at all.
                    responseInfo = null;
                }
            }
            return responseInfo;
        }


        /// <summary>
        /// 掌银订单退款订单查询
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="access_token">密钥</param>
        /// <param name="terminal_trace">终端流水号</param>
        /// <param name="out_order_no">订单编号</param>
        /// <returns>BelleRa.Model.ZhangYin.ZYPayRefundReturnInfo</returns>
        public static BelleRa.Model.ZhangYin.ZYPayRefundReturnInfo ZhangYinPayRefundQuery(string merchant_no, string access_token, string terminal_trace, string out_order_no)
        {
            // The refund query posts to its own path; it returns the same model type as the refund
            // call.
            string strUrl = string.Format("{0}://{1}/wbUniformOrderRefundQuery.do ", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS);
            BelleRa.Model.ZhangYin.ZYPayRefundReturnInfo responseInfo = null;
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            #region 组装请求参数

            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            dictionary.Add("app_code", m_appCode);
            dictionary.Add("timestamp", timestamp);
            dictionary.Add("terminal_trace", terminal_trace);
            // The out_order_no parameter is sent under refund_out_order_no, and renaming this key
            // changes the signed string as well.
            dictionary.Add("refund_out_order_no", out_order_no);
            dictionary.Add("merchant_no", merchant_no);
            string sign = getSign(dictionary, access_token);
            dictionary.Add("sign", sign);
            //需要发送的请求参数
            string jsonStr = JsonHelper.ToJson(dictionary);
            #endregion
            if (jsonStr != null && jsonStr.Length > 0)
            {
                string responseText = "";
                try
                {
                    string strInfo = string.Format("请求掌银订单退款订单查询接口。请求地址:{0},请求参数:{1}", strUrl, jsonStr);
                    LogHelper.WriteDebugLog(typeof(ZhangYinPaymentAPI), strInfo);

                    responseText = HttpHelper.PostDataGetHtml(strUrl, jsonStr, true);
                    strInfo = string.Format("请求掌银订单退款订单查询接口。请求地址:{0},请求参数:{1}，响应结果:{2}", strUrl, jsonStr, responseText);
                    LogHelper.WriteDebugLog(typeof(ZhangYinPaymentAPI), strInfo);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(ZhangYinPaymentAPI), "掌银订单退款订单查询异常" + ex.Message, ex);
                }

                try
                {
                    // Empty and null responses both fall through to the -99 fallback without
                    // calling FromJson.
                    if (responseText != null && responseText.Length > 0)
                    {
                        responseInfo = JsonHelper.FromJson<BelleRa.Model.ZhangYin.ZYPayRefundReturnInfo>(responseText);
                    }
                    if (responseInfo == null)
                    {
                        responseInfo = new Model.ZhangYin.ZYPayRefundReturnInfo();
                        responseInfo.resultCode = "-99";
                        responseInfo.errorDesc = responseText;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(ZhangYinPaymentAPI), "掌银订单退款订单查询异常" + ex.Message, ex);
                    // On a parse exception the method returns null, as the other methods do.
                    responseInfo = null;
                }
            }
            return responseInfo;
        }




        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="dictionary">集合</param>
        /// <param name="key">密钥</param>
        /// <returns>加密后的字符串</returns>
        private static string getSign(Dictionary<string, string> dictionary, string key)
        {
            // The secret key is appended directly with no separator; for example,
            // "app_code=A&timestamp=T" with key K is hashed as "app_code=A&timestamp=TK".
            string paramSrc = getParamSrc(dictionary);
            string signSrc = paramSrc + key;
            // Only the parameter string is logged here, not signSrc, so the key is not part of
            // this log line.
            LogHelper.WriteDebugLog(typeof(ZhangYinPaymentAPI), "待加密字符串：" + paramSrc);
            // The digest from GetMd5_32 is upper-cased, and paramSrc is reused to hold the result
            // that becomes the sign value.
            paramSrc = MessageDigestAlgorithm5.GetMd5_32(signSrc).ToUpper();
            LogHelper.WriteDebugLog(typeof(ZhangYinPaymentAPI), "加密后字符串：" + paramSrc);
            return paramSrc;
        }

        /// <summary>
        /// 根据参数集合获取键值对字符串
        /// </summary>
        /// <param name="dictionary">集合</param>
        /// <returns>键值对字符串</returns>
        public static string getParamSrc(Dictionary<string, string> dictionary)
        {
            // Keys sort ascending with the default string comparer, so the order in which the
            // callers add fields does not matter; for example, terminal_id sorts before
            // terminal_trace because 'i' precedes 't'.
            var dicSort = from objDic in dictionary orderby objDic.Key ascending select objDic;
            StringBuilder paramSrc = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in dicSort)
            {
                string name = kv.Key;
                // Entries whose value is null or empty are left out of the signed string entirely,
                // yet they stay in the dictionary and are still serialized into the request body.
                if (!string.IsNullOrEmpty(kv.Value))
                {
                    paramSrc.Append(name + "=" + kv.Value + "&");
                }
            }
            // This drops the trailing "&". If every value were empty, the builder would be empty
            // and Substring(0, -1) would throw ArgumentOutOfRangeException; each caller here
            // includes the non-empty app_code constant.
            return paramSrc.ToString().Substring(0, paramSrc.ToString().Length - 1);
        }
    }
}
