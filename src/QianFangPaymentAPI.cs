/*
 * Wraps five calls to a payment gateway: barcode pay, order query, refund, QR-code pay and a
 * merchant lookup. Each call builds an ampersand-joined field string, signs it by appending the
 * shared key and taking an uppercase MD5, and sends it with "uuid" and "signature" headers. The
 * four trade calls POST that string to one configured URL; the merchant lookup sends it as a GET
 * query to a fixed path. All five share the static code and key set through SetQianFangCodeAndKey,
 * so that method must run first. Each turns the JSON reply into a result object, or into a local
 * "-10001" result when nothing usable comes back.
 */
using System;
using System.Collections.Generic;

namespace BelleRa
{
    /// <summary>
    /// 签方支付的API
    /// </summary>
    class QianFangPaymentAPI
    {
        /// <summary>
        /// Read once from appSettings when the class is first used, falling back to "https" when
        /// the key is absent; every request URL starts with this value and "://".
        /// </summary>
        private static string ZENRAREN_HTTP_API_PROTOCOL = System.Configuration.ConfigurationManager.AppSettings["QianFangPaymentAPI.Protocol"] ?? "https";

        /// <summary>
        /// Host part of every request URL; the configured value replaces this default whenever the
        /// appSettings key is present.
        /// </summary>
        private static string ZENRAREN_HTTP_API_ADDRESS = System.Configuration.ConfigurationManager.AppSettings["QianFangPaymentAPI.Address"] ?? "openapi.qfpay.example";

        /// <summary>
        /// Path shared by the four trade calls, joined as "{protocol}://{address}/{path}";
        /// QianFangQueryMerchants builds its own path and does not read this field.
        /// </summary>
        private static string ZENRAREN_HTTP_API_PATH = System.Configuration.ConfigurationManager.AppSettings["QianFangPaymentAPI.Path"] ?? "trade/v1/payment";   //正式路径

        /// <summary>
        /// Sent as the "uuid" header on every request; stays empty until SetQianFangCodeAndKey is
        /// called.
        /// </summary>
        private static string m_strQFCode = "";

        /// <summary>
        /// Appended to the field string before hashing and never sent itself, so both sides must
        /// hold the same value for the signature to match.
        /// </summary>
        private static string m_strQFKey = "";

        /// <summary>
        /// 设置签方的机构号和秘钥
        /// </summary>
        /// <param name="code">机构号</param>
        /// <param name="key">秘钥</param>
        public static void SetQianFangCodeAndKey(string code, string key)
        {
            // These are process-wide statics, so a later call replaces the code and key for every
            // request made afterwards, including ones on other threads.
            m_strQFCode = code;
            m_strQFKey = key;
        }

        /// <summary>
        /// 调用签方的支付
        /// </summary>
        /// <param name="merchant_no">商户id</param>
        /// <param name="terminal_id">终端id</param>
        /// <param name="access_token">授权token</param>
        /// <param name="out_trade_no">商户订单号(最长32字符)</param>
        /// <param name="auth_no">授权码</param>
        /// <param name="total_fee">支付金额/单位分</param>
        /// <returns>业务信息对象</returns>
        public static BelleRa.Model.QianFang.QFBarcodePayReturnInfo QianFangBarCodePay(
            string merchant_no,
            string terminal_id,
            string access_token,
            string out_trade_no,
            string auth_no,
            string total_fee)
        {
            string strUrl = string.Format("{0}://{1}/{2}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            //调用签方服务获取结果
            BelleRa.Model.QianFang.QFBarcodePayReturnInfo qfReturnInfo = null;

            //系统时间
            string system_time = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            //终端号
            string aspooltid = terminal_id;

            //设置要签名的字符串
            string src_data = string.Format("auth_no={0}&merchant_no={1}&out_trade_no={2}&total_fee={3}&system_time={4}",
                auth_no,
                merchant_no,
                out_trade_no,
                total_fee,
                system_time);
            // aspooltid is added only for a non-empty terminal id, and it is added before signing,
            // so the signed string and the posted body stay identical.
            if (!string.IsNullOrEmpty(aspooltid))
            {
                src_data = src_data + "&aspooltid=" + aspooltid;
            }

            // The key is concatenated with no separator: for a field string "a=1&b=2" and key K
            // the hash input is "a=1&b=2K". The field order above is part of that input, so
            // reordering fields changes the signature.
            string signaturedata = ZENRARENCommonFunction.DataAlgorithm.MessageDigestAlgorithm5.GetMd5_32(src_data + m_strQFKey).ToUpper();

            // String.Format always returns the literal field names, so src_data is never null or
            // empty here and this block runs on every call.
            if (src_data != null && src_data.Length > 0)
            {
                Dictionary<string, string> header = new Dictionary<string, string>();
                header.Add("uuid", m_strQFCode);
                header.Add("signature", signaturedata);
                // This JSON copy of the headers only feeds the debug log below; the request itself
                // receives the header dictionary.
                string postData = ZENRARENCommonFunction.Common.JsonHelper.ToJson(header);

                string strDebugInfo = string.Format("WUrl:{0},,WpostData:{1},,WsrcData:{2}", strUrl, postData, src_data);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, strDebugInfo);

                string strValue = "";
                try
                {
                    // The signed string itself is the request body, so what the server sees is
                    // exactly what was hashed. If the call throws, the error is logged and
                    // strValue stays empty.
                    strValue = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(strUrl, src_data, false, header);
                }
                catch (Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, "QianFangBarCodePay:" + ex.Message, ex);
                }

                try
                {
                    if (strValue != null && strValue.Length > 0)
                    {
                        // Deserialization is attempted only for a non-empty reply, which skips the
                        // parser after a transport failure.
                        qfReturnInfo = ZENRARENCommonFunction.Common.JsonHelper.FromJson<BelleRa.Model.QianFang.QFBarcodePayReturnInfo>(strValue);
                    }
                    // An empty reply or a null parse result gives a local result with respcd
                    // "-10001" and the raw reply as resperr (empty after a transport failure), so
                    // callers can tell local failures from gateway codes.
                    if (qfReturnInfo == null)
                    {
                        qfReturnInfo = new BelleRa.Model.QianFang.QFBarcodePayReturnInfo();
                        qfReturnInfo.respcd = "-10001";
                        qfReturnInfo.resperr = strValue;
                    }
                }
                catch (Exception ex)
                {
                    // If the parser throws, qfReturnInfo is still null and the method returns
                    // null, so callers must handle null as well as "-10001".
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, "QianFangBarCodePay:" + ex.Message, ex);
                }

                // Logged after parsing so the raw reply is kept even when deserialization failed.
                strDebugInfo = string.Format("VUrl:{0},,srcData:{1},,httpValue:{2}", strUrl, src_data, strValue);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, strDebugInfo);
            }

            return qfReturnInfo;
        }

        /// <summary>
        /// 调用签方的查询
        /// </summary>
        /// <param name="merchant_no">商户id</param>
        /// <param name="terminal_id">终端id</param>
        /// <param name="access_token">授权token</param>
        /// <param name="out_trade_no">商户订单号(最长32字符)</param>
        /// <param name="syssn">收银侧系统流水号</param>
        /// <param name="terminal_trace_time">终端流水号(商户号+终端号+流水号 做索引)</param>
        /// <returns>业务信息对象</returns>
        public static BelleRa.Model.QianFang.QFPayQueryReturnInfo QianFangPayQuery(
            string merchant_no,
            string terminal_id,
            string access_token,
            string out_trade_no,
            string syssn,
            string terminal_trace_time)
        {
            // Uses the same URL as payment; only the fields in the signed body differ.
            string strUrl = string.Format("{0}://{1}/{2}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            //调用签方服务获取结果
            BelleRa.Model.QianFang.QFPayQueryReturnInfo qfReturnInfo = null;

            //设置要签名的字符串
            string src_data = string.Format("merchant_no={0}&out_trade_no={1}&syssn={2}",
                merchant_no,
                out_trade_no,
                syssn);

            // Only merchant_no, out_trade_no and syssn are signed and sent, in that order; this
            // call adds no system_time and no aspooltid.
            string signaturedata = ZENRARENCommonFunction.DataAlgorithm.MessageDigestAlgorithm5.GetMd5_32(src_data + m_strQFKey).ToUpper();

            if (src_data != null && src_data.Length > 0)
            {
                Dictionary<string, string> header = new Dictionary<string, string>();
                header.Add("uuid", m_strQFCode);
                header.Add("signature", signaturedata);
                string postData = ZENRARENCommonFunction.Common.JsonHelper.ToJson(header);

                string strDebugInfo = string.Format("QUrl:{0},,QpostData:{1},,QsrcData:{2}", strUrl, postData, src_data);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, strDebugInfo);

                string strValue = "";
                try
                {
                    // Same POST pattern as payment: the signed field string is the body, the uuid
                    // and signature travel as headers.
                    strValue = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(strUrl, src_data, false, header);
                }
                catch (Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, "QianFangPayQuery:" + ex.Message, ex);
                }

                try
                {
                    if (strValue != null && strValue.Length > 0)
                    {
                        // An empty reply skips parsing and ends in the "-10001" result below.
                        qfReturnInfo = ZENRARENCommonFunction.Common.JsonHelper.FromJson<BelleRa.Model.QianFang.QFPayQueryReturnInfo>(strValue);
                    }
                    if (qfReturnInfo == null)
                    {
                        // respcd "-10001" marks a result made locally rather than returned by the
                        // gateway; resperr carries whatever raw text came back.
                        qfReturnInfo = new BelleRa.Model.QianFang.QFPayQueryReturnInfo();
                        qfReturnInfo.respcd = "-10001";
                        qfReturnInfo.resperr = strValue;
                    }
                }
                catch (Exception ex)
                {
                    // If parsing throws, the method returns null rather than a "-10001" result.
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, "QianFangPayQuery:" + ex.Message, ex);
                }

                strDebugInfo = string.Format("QRUrl:{0},,srcData:{1},,httpValue:{2}", strUrl, src_data, strValue);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, strDebugInfo);
            }

            return qfReturnInfo;
        }

        /// <summary>
        /// 调用签方的退款
        /// </summary>
        /// <param name="merchant_no">商户id</param>
        /// <param name="terminal_id">终端id</param>
        /// <param name="access_token">授权token</param>
        /// <param name="syssn">收银侧系统流水号</param>
        /// <param name="refund_fee">退款金额/单位分</param>
        /// <param name="out_trade_no">商户订单号(最长32字符)</param>
        /// <returns>业务信息对象</returns>
        public static BelleRa.Model.QianFang.QFPayRefundReturnInfo QianFangPayRefund(
            string merchant_no,
            string terminal_id,
            string access_token,
            string syssn,
            string refund_fee,
            string out_trade_no)
        {
            // Refund goes to the same configured URL as payment and query.
            string strUrl = string.Format("{0}://{1}/{2}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            //调用签方服务获取结果
            BelleRa.Model.QianFang.QFPayRefundReturnInfo qfReturnInfo = null;

            //系统时间
            string system_time = System.DateTime.Now.ToString("yyyyMMddHHmmss");

            //设置要签名的字符串
            string src_data = string.Format("merchant_no={0}&out_trade_no={1}&syssn={2}&refund_fee={3}&system_time={4}",
                merchant_no,
                out_trade_no,
                syssn,
                refund_fee,
                system_time);
            // terminal_id is sent as aspooltid only when it is non-empty, and it is appended
            // before signing so it is covered by the signature.
            if (!string.IsNullOrEmpty(terminal_id))
            {
                src_data = src_data + "&aspooltid=" + terminal_id;
            }

            // Field order here differs from payment (merchant_no first, refund_fee before
            // system_time); the hash covers this exact order.
            string signaturedata = ZENRARENCommonFunction.DataAlgorithm.MessageDigestAlgorithm5.GetMd5_32(src_data + m_strQFKey).ToUpper();

            if (src_data != null && src_data.Length > 0)
            {
                Dictionary<string, string> header = new Dictionary<string, string>();
                header.Add("uuid", m_strQFCode);
                header.Add("signature", signaturedata);
                string postData = ZENRARENCommonFunction.Common.JsonHelper.ToJson(header);

                string strDebugInfo = string.Format("RFUrl:{0},,RpostData:{1},,RsrcData:{2}", strUrl, postData, src_data);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, strDebugInfo);

                string strValue = "";
                try
                {
                    // A thrown error is logged and leaves strValue empty, which leads to the
                    // "-10001" result below.
                    strValue = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(strUrl, src_data, false, header);
                }
                catch (Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, "QianFangPayRefund:" + ex.Message, ex);
                }

                try
                {
                    if (strValue != null && strValue.Length > 0)
                    {
                        qfReturnInfo = ZENRARENCommonFunction.Common.JsonHelper.FromJson<BelleRa.Model.QianFang.QFPayRefundReturnInfo>(strValue);
                    }
                    if (qfReturnInfo == null)
                    {
                        // Built for both an empty reply and a JSON reply that parses to null;
                        // resperr gets the raw reply.
                        qfReturnInfo = new BelleRa.Model.QianFang.QFPayRefundReturnInfo();
                        qfReturnInfo.respcd = "-10001";
                        qfReturnInfo.resperr = strValue;
                    }
                }
                catch (Exception ex)
                {
                    // A parse exception leaves qfReturnInfo null, and null is returned.
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, "QianFangPayRefund:" + ex.Message, ex);
                }

                strDebugInfo = string.Format("vRFUrl:{0},,srcData:{1},,httpValue:{2}", strUrl, src_data, strValue);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, strDebugInfo);
            }

            return qfReturnInfo;
        }

        /// <summary>
        /// 用户扫描二维码的签方支付
        /// </summary>
        /// <param name="merchant_no"></param>
        /// <param name="terminal_id"></param>
        /// <param name="access_token"></param>
        /// <param name="terminal_trace"></param>
        /// <param name="total_fee"></param>
        /// <param name="strSystemTime"></param>
        /// <returns></returns>
        public static BelleRa.Model.QianFang.QFUserScanQRCodeReturnInfo QianFangUserScanQRCodeToPay(
            string merchant_no,
            string terminal_id,
            string access_token,
            string terminal_trace,
            string total_fee,
            out string strSystemTime,
            QianFangPayTypeEnum payType)
        {
            // Uses the same configured URL as the other trade calls.
            string strUrl = string.Format("{0}://{1}/{2}", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            //调用签方服务获取结果
            BelleRa.Model.QianFang.QFUserScanQRCodeReturnInfo qfReturnInfo = null;

            // The timestamp is handed back through the out parameter, so the caller holds the
            // exact system_time that was signed and sent.
            strSystemTime = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            //设置要签名的字符串
            string src_data = string.Format("merchant_no={0}&out_trade_no={1}&pay_type={2}&total_fee={3}&service=wxqrcode&system_time={4}",
                merchant_no,
                terminal_trace,
                ((int)payType).ToString(),
                total_fee,
                strSystemTime);
            // As in refund, terminal_id becomes aspooltid only when non-empty. The fields above
            // carry terminal_trace as out_trade_no, the enum's integer value as pay_type, and the
            // fixed service=wxqrcode.
            if (!string.IsNullOrEmpty(terminal_id))
            {
                src_data = src_data + "&aspooltid=" + terminal_id;
            }

            // The hash covers the whole field string, including the pay_type number and the
            // service value, so changing either changes the signature.
            string signaturedata = ZENRARENCommonFunction.DataAlgorithm.MessageDigestAlgorithm5.GetMd5_32(src_data + m_strQFKey).ToUpper();

            if (src_data != null && src_data.Length > 0)
            {
                Dictionary<string, string> header = new Dictionary<string, string>();
                header.Add("uuid", m_strQFCode);
                header.Add("signature", signaturedata);
                string postData = ZENRARENCommonFunction.Common.JsonHelper.ToJson(header);

                string strDebugInfo = string.Format("Url:{0},,postData:{1},,srcData:{2}", strUrl, postData, src_data);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, strDebugInfo);

                string strValue = "";
                try
                {
                    // strSystemTime is assigned before this call, so the caller gets it even when
                    // the request fails or null is returned.
                    strValue = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(strUrl, src_data, false, header);
                }
                catch (Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, "QianFangUserScanQRCodeToPay:" + ex.Message, ex);
                }

                try
                {
                    if (strValue != null && strValue.Length > 0)
                    {
                        // An empty reply skips parsing and ends in the "-10001" result below.
                        qfReturnInfo = ZENRARENCommonFunction.Common.JsonHelper.FromJson<BelleRa.Model.QianFang.QFUserScanQRCodeReturnInfo>(strValue);
                    }
                    if (qfReturnInfo == null)
                    {
                        qfReturnInfo = new BelleRa.Model.QianFang.QFUserScanQRCodeReturnInfo();
                        qfReturnInfo.respcd = "-10001";
                        qfReturnInfo.resperr = strValue;
                    }
                }
                catch (Exception ex)
                {
                    // A parse exception leaves qfReturnInfo null, and null is returned.
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, "QianFangUserScanQRCodeToPay:" + ex.Message, ex);
                }

                strDebugInfo = string.Format("ResUrl:{0},,srcData:{1},,httpValue:{2}", strUrl, src_data, strValue);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, strDebugInfo);
            }

            return qfReturnInfo;
        }

        /// <summary>
        /// Looks up a merchant by mchid with a signed GET to a fixed resource path on the
        /// configured host and returns the parsed reply. An empty or unparsable reply becomes
        /// respcd "-10001" with the transport error message, and a parse exception makes it return
        /// null.
        /// </summary>
        public static BelleRa.Model.QianFang.QFMerchantsQueryReturnInfo QianFangQueryMerchants(
            string mchid)
        {
            // This call uses a fixed resource path instead of ZENRAREN_HTTP_API_PATH, sharing only
            // the protocol and address.
            string strUrl = string.Format("{0}://{1}/appserver/resource/generateMerchantsUrl", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS);
            //调用签方服务获取结果
            BelleRa.Model.QianFang.QFMerchantsQueryReturnInfo qfReturnInfo = null;

            //设置要签名的字符串
            string src_data = string.Format("mchid={0}",
                mchid);

            // Only "mchid=value" is hashed with the key, so the signature depends on mchid alone.
            string signaturedata = ZENRARENCommonFunction.DataAlgorithm.MessageDigestAlgorithm5.GetMd5_32(src_data + m_strQFKey).ToUpper();

            // The signed string becomes the query string, so for mchid 7 the URL ends in
            // "generateMerchantsUrl?mchid=7".
            strUrl = strUrl + "?" + src_data;

            // strUrl always holds the base address here, so this block runs on every call.
            if (strUrl != null && strUrl.Length > 0)
            {
                Dictionary<string, string> header = new Dictionary<string, string>();
                header.Add("uuid", m_strQFCode);
                header.Add("signature", signaturedata);
                string postData = ZENRARENCommonFunction.Common.JsonHelper.ToJson(header);

                string strDebugInfo = string.Format("MerchantsQueryUrl:{0},,uuid:{1},,signature:{2}", mchid, strUrl, postData);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, strDebugInfo);

                // A transport failure becomes -10001, with its message in errorInfo.
                string strValue = "";
                string errorInfo = "";
                try
                {
                    // Unlike the trade calls this is a GET, and the mchid travels only in the URL
                    // while uuid and signature go as headers.
                    strValue = ZENRARENCommonFunction.Core.HttpHelper.GetDataGetHtml(strUrl, header);
                }
                catch (Exception ex)
                {
                    errorInfo = ex.Message;
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, "QianFangQueryMerchants:" + ex.Message, ex);
                }

                try
                {
                    if (strValue != null && strValue.Length > 0)
                    {
                        qfReturnInfo = ZENRARENCommonFunction.Common.JsonHelper.FromJson<BelleRa.Model.QianFang.QFMerchantsQueryReturnInfo>(strValue);
                    }
                    if (qfReturnInfo == null)
                    {
                        qfReturnInfo = new BelleRa.Model.QianFang.QFMerchantsQueryReturnInfo();
                        qfReturnInfo.respcd = "-10001";
                        // Unlike the other methods, resperr gets the caught exception message
                        // rather than the raw reply, so a non-empty reply that parses to null
                        // leaves resperr empty.
                        qfReturnInfo.resperr = errorInfo;
                    }
                }
                catch (Exception ex)
                {
                    // A parse exception leaves qfReturnInfo null, and null is returned.
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, "QianFangQueryMerchants:" + ex.Message, ex);
                }

                // Logged after parsing so the raw reply is kept even when deserialization failed.
                strDebugInfo = string.Format("ResUrl:{0},,srcData:{1},,httpValue:{2}", mchid, strUrl, strValue);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, strDebugInfo);
            }

            return qfReturnInfo;
        }
    }
}
