/*
 * Builds signed requests for a payment gateway, posts them, and turns the XML replies into typed
 * result objects. Each public API method fills a dictionary with a fixed method name, the merchant
 * fields and a timestamp. It signs that dictionary with CaiKeDuoPublicParameters, using
 * terminal_id as the key, appends the sign, serializes everything with getParamSrc and sends it
 * through RequestClient.CaiKeDuoPost. Each reply goes through xmlChangeJson, which flattens the
 * root's child elements into JSON, and JsonHelper then maps that JSON onto the return type. Errors
 * from the post, and in most methods from parsing, are logged and swallowed, so callers see a null
 * or placeholder result rather than an exception.
 */
using System;
using System.Linq;
using System.Text;
using BelleRa.Model.CaiKeDuo;
using System.Collections.Generic;
using System.Xml;
using ZENRARENCommonFunction.Common;
using ZENRARENCommonFunction.Log;
using BelleRa.Model.SuiXingFu;
using ZENRARENCommonFunction.DataAlgorithm;
namespace BelleRa.CaiKeDuoPayment
{
    class CaiKeDuoPaymentAPI
    {
        #region 付款码被扫付款
        /// <summary>
        /// This is read once when the class is first used. The fallback host applies only when the
        /// appSettings key is absent, not when it is present but empty. Together with the protocol
        /// and path, it forms the single endpoint that every method posts to.
        /// </summary>
        private static string ZENRAREN_HTTP_API_ADDRESS = System.Configuration.ConfigurationManager.AppSettings["CaiKeDuoPaymentAPI.Address"] ?? "cshj.name";//公网服务器API地址

        private static string ZENRAREN_HTTP_API_PROTOCOL = System.Configuration.ConfigurationManager.AppSettings["CaiKeDuoPaymentAPI.Protocol"] ?? "http";

        /// <summary>
        /// The path starts and ends with a slash and is placed directly after the host by the
        /// format string in each method, so an address setting ending in a slash would produce a
        /// double slash.
        /// </summary>
        private static string ZENRAREN_HTTP_API_PATH = "/FintopaySvrPay/";
        /// <summary>
        /// 介绍：付款码被扫付款
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">微笑宝接口密钥</param>
        /// <param name="access_token">商户绑定微笑宝S_TOKEN</param>
        /// <param name="terminal_trace">终端流水号</param>
        /// <param name="auth_no">微信，支付宝付款码</param>
        /// <param name="total_fee">订单总金额，单位为分</param>
        public static CKDBarCodePayReturnInfo CaiKeDuoBarCodePay(string merchant_no, string terminal_id, string access_token, string terminal_trace, string auth_no, string total_fee)
        {
            // All operations share one URL. The operation is selected by the "method" entry of the
            // signed parameters, not by the path.
            string url = string.Format("{0}://{1}{2}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            CKDBarCodePayReturnInfo re = null;

            // Every entry here, including format and timestamp, is part of the signed string, so
            // adding or renaming a key changes the signature. The timestamp is taken from local
            // time at the moment of the call.
            Dictionary<string, string> dictionary = new Dictionary<string, string>() { 
                { "method", "wsbpay.msg.scanpay" }, 
                { "format", "xml" }, 
                { "auth_no", auth_no }, 
                { "merchant_no", merchant_no }, 
                { "terminal_trace", terminal_trace }, 
                { "total_fee", total_fee }, 
                { "timestamp", ToolsFunction.timeToTimeStamp(DateTime.Now) } 
            };
            // terminal_id, not access_token, is the signing key. The sign is computed before it is
            // added to the dictionary, so it never covers itself. Adding "sign" first would change
            // the hash, and a second Add of "sign" would throw.
            string md5 = CaiKeDuoPublicParameters(dictionary, terminal_id);
            dictionary.Add("sign", md5);
            // The posted body is the same sorted key=value string that was hashed, now with sign
            // in its sorted position.
            string paramSrc = getParamSrc(dictionary);
            if (paramSrc != null && paramSrc.Length > 0)
            {
                string retString = null;
                try
                {
                    // These debug lines record the full parameter string, including the sign.
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口请求：" + url);
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口参数：" + paramSrc);
                    // If the post throws, the error is logged and retString stays null, so the
                    // parsing block below then works with null.
                    retString = RequestClient.CaiKeDuoPost(url, paramSrc);
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口响应：" + retString);
                }
                catch (Exception ex)
                {
                    // Catching every exception here means network failures never reach the caller;
                    // they appear only in the error log and as a null retString.
                    LogHelper.WriteErrorLog(typeof(CaiKeDuoPaymentAPI), "接口响应-异常:" + ex.Message, ex);
                }
                try
                {
                    // retString is overwritten with the JSON form, so the closing log shows the
                    // converted JSON, or null when conversion failed, not the raw XML reply.
                    retString = CaiKeDuoPaymentAPI.xmlChangeJson(retString);
                    if (retString != null && retString.Length > 0)
                    {
                        re = JsonHelper.FromJson<CKDBarCodePayReturnInfo>(retString);
                    }
                    // Reached when the reply was empty or could not be converted. The caller then
                    // gets an object with an empty resp_code and the converted text, possibly
                    // null, in resp_msg. If FromJson itself throws, this step is skipped and the
                    // method returns null.
                    if (re == null)
                    {
                        re = new CKDBarCodePayReturnInfo();
                        re.resp_code = "";
                        re.resp_msg = retString;
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(CaiKeDuoPaymentAPI), "接口响应-异常:" + ex.Message, ex);
                }
                string logStrResult = string.Format("◎◎采客多被扫支付API调用报文：\n请求地址：{0}\n原始请求参数:{1}\n原始返回参数:{2}", url, paramSrc, retString);
                // The combined request and response log is written whether or not the call
                // succeeded.
                LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), logStrResult);
            }
            // A reply that merely could not be parsed yields the placeholder object, while an
            // exception thrown during deserialization leaves this null.
            return re;
        }
        #endregion

        /// <summary>
        /// 介绍：付款码被扫付款 查询接口
        /// 参数：merchant_no, terminal_id, access_token, out_trade_no
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">微笑宝接口密钥</param>
        /// <param name="access_token">商户绑定微笑宝S_TOKEN</param>
        /// <param name="out_trade_no">微笑宝全局订单号</param>
        public static CKDPayQueryReturnInfo CaiKeDuoPayQuery(string merchant_no, string terminal_id, string access_token, string out_trade_no)
        {
            // The query identifies the payment by out_trade_no and sends no format entry, unlike
            // the pay and refund requests.
            string url = string.Format("{0}://{1}{2}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            CKDPayQueryReturnInfo queryResult = null;

            Dictionary<string, String> dictionary = new Dictionary<String, String> { 
                { "method", "wsbpay.msg.scanpay.query" }, 
                { "merchant_no", merchant_no }, 
                { "out_trade_no", out_trade_no }, 
                { "timestamp", ToolsFunction.timeToTimeStamp(DateTime.Now) } 
            };
            // The same signing order applies as in the pay request: hash first, then add sign,
            // then serialize.
            string md5 = CaiKeDuoPublicParameters(dictionary, terminal_id);
            dictionary.Add("sign", md5);
            string paramSrc = getParamSrc(dictionary);
            if (paramSrc != null && paramSrc.Length > 0)
            {
                string retString = null;
                try
                {
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口请求：" + url);
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口参数：" + paramSrc);
                    retString = RequestClient.CaiKeDuoPost(url, paramSrc);
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口响应：" + retString);

                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(CaiKeDuoPaymentAPI), "接口响应-异常:" + ex.Message, ex);
                }
                // Unlike the other methods, this conversion and the FromJson call sit outside any
                // try, so an exception from deserialization reaches the caller. xmlChangeJson
                // catches its own errors and returns null.
                retString = CaiKeDuoPaymentAPI.xmlChangeJson(retString);
                if (retString != null && retString.Length > 0)
                {
                    // queryResult stays null when the reply was missing or could not be converted;
                    // no placeholder object is created in this method.
                    queryResult = JsonHelper.FromJson<CKDPayQueryReturnInfo>(retString);
                }
                string logStrResult = string.Format("◎◎采客多被扫支付查询(CaiKeDuoPayQuery)调用报文：\n请求地址：{0}\n原始请求参数:{1}\n原始返回参数:{2}", url, paramSrc, retString);
                LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), logStrResult);
            }
            return queryResult;

        }


        /// <summary>
        /// 介绍：付款码被扫付款 撤销  撤销接口（7.7.4付款码被扫付款撤销）
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">微笑宝接口密钥</param>
        /// <param name="access_token">商户绑定微笑宝S_TOKEN</param>
        /// <param name="terminal_trace">终端流水号，商户终端系统中唯一，由商户端自定义</param>
        public static Dictionary<string, string> CaiKeDuoPayCancel(string merchant_no, string terminal_id, string access_token, string terminal_trace)
        {
            string url = string.Format("{0}://{1}{2}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            Dictionary<string, string> strResult = null;

            // Cancellation addresses the payment by the merchant's own terminal_trace rather than
            // by the platform order number.
            Dictionary<String, String> dictionary = new Dictionary<String, String> { 
                { "method", "wsbpay.msg.scanpay.cancel" }, 
                { "merchant_no", merchant_no }, 
                { "terminal_trace", terminal_trace }, 
                { "timestamp", ToolsFunction.timeToTimeStamp(DateTime.Now) } 
            };
            string md5 = CaiKeDuoPublicParameters(dictionary, terminal_id);
            dictionary.Add("sign", md5);
            string paramSrc = getParamSrc(dictionary);
            if (paramSrc != null && paramSrc.Length > 0)
            {
                string retString = null;
                try
                {
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口请求：" + url);
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口参数：" + paramSrc);
                    // As in the other methods, a failed post leaves retString null and is only
                    // logged.
                    retString = RequestClient.CaiKeDuoPost(url, paramSrc);
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口响应：" + retString);


                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(CaiKeDuoPaymentAPI), "接口响应-异常:" + ex.Message, ex);
                }
                try
                {
                    retString = CaiKeDuoPaymentAPI.xmlChangeJson(retString);
                    if (retString != null && retString.Length > 0)
                    {
                        // The reply is returned as a plain key/value map of the root's child
                        // elements, so callers read fields by name. It is null when there was no
                        // convertible reply or deserialization failed.
                        strResult = JsonHelper.FromJson<Dictionary<string, string>>(retString);
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(CaiKeDuoPaymentAPI), "接口响应-异常:" + ex.Message, ex);
                }
                string logStrResult = string.Format("◎◎采客多被扫支付撤销(CaiKeDuoPayCancel)调用报文：\n请求地址：{0}\n原始请求参数:{1}\n原始返回参数:{2}", url, paramSrc, retString);
                LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), logStrResult);
            }
            return strResult;
        }


        /// <summary>
        /// 介绍：付款码被扫付款  退款
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">微笑宝接口密钥</param>
        /// <param name="access_token">商户绑定微笑宝S_TOKEN</param>
        /// <param name="terminal_trace">终端流水号，商户终端系统中唯一，由商户端自定义</param>
        /// <param name="refund_fee">【退款总金额】1.当退款金额大于0时候表示单笔退款，2.refund_fee等于0表示全额退款</param>
        /// <param name="out_trade_no">微笑宝平台全局订单号</param>
        public static CKDPayRefundReturnInfo CaiKeDuoPayRefund(string merchant_no, string terminal_id, string access_token, string terminal_trace,string refund_fee, string out_trade_no)
        {
            string url = string.Format("{0}://{1}{2}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            CKDPayRefundReturnInfo strResult = null;

            // refund_fee is passed through as the caller's string, unchecked, and both
            // out_trade_no and terminal_trace are signed and sent.
            Dictionary<String, String> dictionary = new Dictionary<String, String> { 
                { "method", "wsbpay.msg.scanpay.refund" }, 
                { "format", "xml" }, 
                { "merchant_no", merchant_no }, 
                { "out_trade_no", out_trade_no }, 
                { "terminal_trace", terminal_trace }, 
                { "refund_fee", refund_fee }, 
                { "timestamp", ToolsFunction.timeToTimeStamp(DateTime.Now) } 
            };
            string md5 = CaiKeDuoPublicParameters(dictionary, terminal_id);
            dictionary.Add("sign", md5);
            string paramSrc = getParamSrc(dictionary);
            if (paramSrc != null && paramSrc.Length > 0)
            {
                string retString = null;
                try
                {
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口请求：" + url);
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口参数：" + paramSrc);
                    retString = RequestClient.CaiKeDuoPost(url, paramSrc);
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口响应：" + retString);


                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(CaiKeDuoPaymentAPI), "接口响应-异常:" + ex.Message, ex);
                }
                try
                {
                    retString = CaiKeDuoPaymentAPI.xmlChangeJson(retString);
                    if (retString != null && retString.Length > 0)
                    {
                        strResult = JsonHelper.FromJson<CKDPayRefundReturnInfo>(retString);
                    }
                    // Same fallback as the pay method: an empty or unconvertible reply becomes an
                    // object with an empty resp_code and the converted text in resp_msg.
                    if (strResult == null)
                    {
                        strResult = new CKDPayRefundReturnInfo();
                        strResult.resp_code = "";
                        strResult.resp_msg = retString;
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(CaiKeDuoPaymentAPI), "接口响应-异常:" + ex.Message, ex);
                }
                string logStrResult = string.Format("◎◎采客多被扫支付退款(CaiKeDuoPayRefund)调用报文：\n请求地址：{0}\n原始请求参数:{1}\n原始返回参数:{2}", url, paramSrc, retString);
                LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), logStrResult);
            }
            return strResult;

        }




        /// <summary>
        /// 介绍：付款码被扫付款 退款查询
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">微笑宝接口密钥</param>
        /// <param name="access_token">商户绑定微笑宝S_TOKEN</param>
        /// <param name="terminal_trace">终端流水号，商户终端系统中唯一，由商户端自定义</param>
        /// <param name="refund_fee">【退款总金额】1.当退款金额大于0时候表示单笔退款，2.refund_fee等于0表示全额退款</param>
        /// <param name="out_trade_no">微笑宝平台全局订单号</param>
        public static CKDPayRefundQueryReturnInfo CaiKeDuoPayRefundQuery(string merchant_no, string terminal_id, string access_token, string terminal_trace, string refund_fee, string out_trade_no)
        {
            string url = string.Format("{0}://{1}{2}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            CKDPayRefundQueryReturnInfo strResult = null;

            // The refund is looked up by out_trade_no together with terminal_trace, and no format
            // entry is sent.
            Dictionary<String, String> dictionary = new Dictionary<String, String> { 
                { "method", "wsbpay.msg.scanpay.refund.query" }, 
                { "merchant_no", merchant_no }, 
                { "out_trade_no", out_trade_no }, 
                { "terminal_trace", terminal_trace }, 
                { "timestamp", ToolsFunction.timeToTimeStamp(DateTime.Now) } 
            };
            string md5 = CaiKeDuoPublicParameters(dictionary, terminal_id);
            dictionary.Add("sign", md5);
            string paramSrc = getParamSrc(dictionary);
            if (paramSrc != null && paramSrc.Length > 0)
            {
                string retString = null;
                try
                {
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口请求：" + url);
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口参数：" + paramSrc);
                    retString = RequestClient.CaiKeDuoPost(url, paramSrc);
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口响应：" + retString);


                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(CaiKeDuoPaymentAPI), "接口响应-异常:" + ex.Message, ex);
                }
                try
                {
                    retString = CaiKeDuoPaymentAPI.xmlChangeJson(retString);
                    if (retString != null && retString.Length > 0)
                    {
                        strResult = JsonHelper.FromJson<CKDPayRefundQueryReturnInfo>(retString);
                    }
                    // An empty or unconvertible reply becomes a placeholder with an empty
                    // resp_code rather than null, unless FromJson threw.
                    if (strResult == null)
                    {
                        strResult = new CKDPayRefundQueryReturnInfo();
                        strResult.resp_code = "";
                        strResult.resp_msg = retString;
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(CaiKeDuoPaymentAPI), "接口响应-异常:" + ex.Message, ex);
                }



                string logStrResult = string.Format("◎◎采客多被扫支付退款(CaiKeDuoPayRefund)调用报文：\n请求地址：{0}\n原始请求参数:{1}\n原始返回参数:{2}", url, paramSrc, retString);
                LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), logStrResult);
            }
            return strResult;

        }



        /// <summary>
        /// 介绍：用户扫码支付接口
        /// 用户扫码付款：指由未安装钱包终端的用户通过微信或支付宝等移动端钱包应用扫描台牌显示的二维码进行支付，这种支付统称为用户扫码支付。
        /// 微笑宝通过采客多API代理开放用户扫码支付功能，采客多API包括用户扫码支付请求API、用户扫码支付订单查询API、用户扫码关闭订单API、用户扫码撤销订单API、用户扫码支付退款API和用户扫码退款订单查询API共6种类型的API接口
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">微笑宝接口密钥</param>
        /// <param name="access_token">商户绑定微笑宝S_TOKEN</param>
        /// <param name="terminal_trace">终端流水号，商户终端系统中唯一，由商户端自定义</param>
        /// <param name="total_fee">订单总金额，单位为分</param>
        public static CKDUserScanQRCodeToPayReturnInfo CaiKeDuoUserScanQRCodeToPay(string merchant_no, string terminal_id, string access_token, string terminal_trace, string total_fee)
        {
            string url = string.Format("{0}://{1}{2}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            CKDUserScanQRCodeToPayReturnInfo re = null;
            // code_type is fixed to "alipay", so every request from this method carries that value
            // whatever the caller passes. Unlike the bar-code pay request, there is no auth_no
            // entry.
            Dictionary<String, String> dictionary = new Dictionary<String, String> { 
                { "method", "wsbpay.msg.codepay" }, 
                { "format", "xml" }, 
                { "merchant_no", merchant_no }, 
                { "terminal_trace", terminal_trace }, 
                { "total_fee", total_fee }, 
                { "code_type", "alipay" }, 
                { "timestamp", ToolsFunction.timeToTimeStamp(DateTime.Now) } 
            };
            string md5 = CaiKeDuoPublicParameters(dictionary, terminal_id);
            dictionary.Add("sign", md5);
            string paramSrc = getParamSrc(dictionary);
            if (paramSrc != null && paramSrc.Length > 0)
            {
                string retString = null;
                try
                {
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口请求：" + url);
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口参数：" + paramSrc);
                    retString = RequestClient.CaiKeDuoPost(url, paramSrc);
                    LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), "??接口响应：" + retString);


                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(CaiKeDuoPaymentAPI), "接口响应-异常:" + ex.Message, ex);
                }
                try
                {
                    retString = CaiKeDuoPaymentAPI.xmlChangeJson(retString);
                    if (retString != null && retString.Length > 0)
                    {
                        re = JsonHelper.FromJson<CKDUserScanQRCodeToPayReturnInfo>(retString);
                    }
                    // Same placeholder rule as the other typed methods: the caller gets an object
                    // with an empty resp_code unless deserialization threw.
                    if (re == null)
                    {
                        re = new CKDUserScanQRCodeToPayReturnInfo();
                        re.resp_code = "";
                        re.resp_msg = retString;
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(CaiKeDuoPaymentAPI), "接口响应-异常:" + ex.Message, ex);
                }
                string logStrResult = string.Format("◎◎采客多用户扫码支付(CaiKeDuoUserScanQRCodeToPay)调用报文：\n请求地址：{0}\n原始请求参数:{1}\n原始返回参数:{2}", url, paramSrc, retString);
                LogHelper.WriteDebugLog(typeof(CaiKeDuoPaymentAPI), logStrResult);
            }
            return re;
           
        }

        /// <summary>
        /// 介绍：公共参数加密方法
        /// </summary>
        private static string CaiKeDuoPublicParameters(Dictionary<string, string> dictionary, string key)
        {
            // The string to hash is the sorted key=value list from getParamSrc with "&key=" and
            // the secret appended. For example, {method=m, timestamp=t} with key k hashes
            // "method=m&timestamp=t&key=k", and the 32-character MD5 hex result is then
            // upper-cased.
            String SrcStr = getParamSrc(dictionary);
            string md5 = MessageDigestAlgorithm5.GetMd5_32(SrcStr + "&key=" + key).ToUpper();
            return md5;
        }

        public static string getParamSrc(Dictionary<string, string> dictionary)
        {
            // Entries are sorted by key with the default string comparer, which is
            // culture-sensitive, and the signature depends on that order. For example,
            // {timestamp=t, method=m, format=xml} becomes "format=xml&method=m&timestamp=t".
            // Values are joined as they are, with no URL encoding, and a null value yields "key=".
            var list = dictionary.OrderBy(objDic => objDic.Key);
            var sb = new StringBuilder();
            foreach (var objDic in list)
            {
                string key = objDic.Key;
                string value = objDic.Value;
                sb.Append(key + "=" + value + "&");
            }
            // Drops the trailing "&". An empty dictionary leaves the builder empty, and
            // Substring(0, -1) then throws ArgumentOutOfRangeException.
            return sb.ToString().Substring(0, sb.ToString().Length - 1);
        }

        /// <summary>
        /// 介绍：将API返回的xml参数转换为json格式
        /// </summary>
        public static string xmlChangeJson(string xml)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            string json = "";

            // Only the root's direct children become fields. Each child's local name is the key
            // and its InnerText, which joins all nested text, is the value, while attributes and
            // the root name are dropped. For
            // <xml><resp_code>01</resp_code><resp_msg>ok</resp_msg></xml>, the map holds
            // resp_code=01 and resp_msg=ok. A repeated child name makes Add throw, which lands in
            // the catch.
            try
            {
                //创建xml对象
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, the loader does not fetch external resources, such as DTDs or
                // entities, that the reply refers to.
                xmlDoc.XmlResolver = null;
                //加载xml字符串
                xmlDoc.LoadXml(xml);
                //获取根节点下所有子节点
                XmlNodeList nodeList = xmlDoc.DocumentElement.ChildNodes;
                //遍历节点
                for (int i = 0; i < nodeList.Count; i++)
                {
                    //存储子节点key-value
                    //以子节点名为key，子节点文本作为value
                    dictionary.Add(nodeList.Item(i).LocalName, nodeList.Item(i).InnerText);
                }
                //将dictionary转为json返回
                json = JsonHelper.ToJson(dictionary);

            }
            catch (Exception ex)
            {
                // A null, empty or malformed reply, or a duplicate child name, ends here. The
                // callers take this null as having no converted reply and either build their
                // placeholder or leave their result null.
                LogHelper.WriteErrorLog(typeof(CaiKeDuoPaymentAPI), "xmlChangeJson:" + ex.Message, ex);
                return null;
            }

            return json;
        }


    }
}
