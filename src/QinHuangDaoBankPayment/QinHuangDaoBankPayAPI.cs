/*
 * Sends barcode payment, payment query, refund and refund query requests to a payment gateway as
 * JSON HTTP POSTs and turns each reply into a typed result object.
 * SetQinHuangDaoBankPayChannelIDAndWlkjKey stores a channel id, a key and a company name in static
 * fields that all four operations read, so it should run before any request; until then those
 * values are empty strings. Each operation follows the same path. It builds the URL from the
 * configured protocol and address, the fixed path and its own suffix. It then serializes the body
 * and signs it in a header via QinHuangDaoBankPayPublicParameters. Finally it posts, unwraps an
 * optional "result" field and deserializes the reply. Exceptions thrown while posting or parsing
 * are logged and not rethrown, so callers see a null or partly filled result instead of an
 * exception.
 */
using System;
using System.Collections.Generic;

using ZENRARENCommonFunction;
using ZENRARENCommonFunction.Common;
using ZENRARENCommonFunction.DataAlgorithm;
using ZENRARENCommonFunction.Log;
using BelleRa.Model.QinHuangDaoBank;
using BelleRa.Model.SuiXingFu;

namespace BelleRa.QinHuangDaoBankPayment
{
    /// <summary>
    /// 秦皇岛银行操作类
    /// </summary>
    internal class QinHuangDaoBankPayAPI
    {
        /// <summary>
        /// Scheme used in every request URL, read from app settings and falling back to "http" when
        /// the key is absent; it is part of the signed URL, so changing it changes every digest.
        /// </summary>
        static string ZENRAREN_HTTP_API_PROTOCOL = System.Configuration.ConfigurationManager.AppSettings["QinHuangDaoBankPayAPI.Protocol"] ?? "http";
        /// <summary>
        /// Host part of every request URL, read from app settings with a built-in fallback when the
        /// key is absent.
        /// </summary>
        static string ZENRAREN_HTTP_API_ADDRESS = System.Configuration.ConfigurationManager.AppSettings["QinHuangDaoBankPayAPI.Address"] ?? "api.paygateway.example";
        
        /// <summary>
        /// Sent as channel_id in all four request bodies; empty until the setter runs.
        /// </summary>
        static string m_strChannelId = "";
        /// <summary>
        /// Used only as the secret part of the request digest; it never appears in a request body
        /// or header value by itself.
        /// </summary>
        static string m_strWlkjKey = "";
        /// <summary>
        /// Only the barcode payment body carries this value, as company_name.
        /// </summary>
        static string m_companyName = "";
        /// <summary>
        /// Base path between the host and each operation's suffix: "bar_code_pay", "query",
        /// "bank/refund" or "bank/refund_query".
        /// </summary>
        static string ZENRAREN_HTTP_API_PATH = "v1/qhd/mapp";

        /// <summary>
        /// Overwrites the process-wide values used by every later request from any caller; the last
        /// call wins.
        /// </summary>
        public static void SetQinHuangDaoBankPayChannelIDAndWlkjKey(string strChannelId, string strWlkjKey, string strCompanyName)
        {
            m_strChannelId = strChannelId;
            m_strWlkjKey = strWlkjKey;
            m_companyName = strCompanyName;
        }

        /// <summary>
        /// Sent unchanged as notify_url with each barcode payment; it is a fixed string and is not
        /// built from the protocol and address settings, so changing those settings does not change
        /// it.
        /// </summary>
        static string m_strZenrarenCallback_Url = "http://api.paygateway.example/v1/qhd/mapp/bar_code_pay";
        
        /// <summary>
        /// Returns null when the serialized body is empty or when parsing the reply throws;
        /// otherwise it returns a parsed object, or a new one whose respDesc holds the reply text
        /// when deserialization yields null.
        /// </summary>
        public static QHDBankBarcodePayReturnInfo QinHuangDaoBankBarCodePay(
            string merchant_no,
            string terminal_id,
            string access_token,
            string out_trade_no,
            string auth_no,
            string total_fee
            )
        {
            string strRequestUrl = string.Format("{0}://{1}/{2}/bar_code_pay",
                    ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            QHDBankBarcodePayReturnInfo objQHDBankBarcodePayReturnInfo = null;
            // The subject is a fixed text, and total_fee and auth_no are passed through as given
            // strings with no formatting or validation here.
            string strPostParameters = JsonHelper.ToJson(new Dictionary<string, object> { 
                                            { "merchant_no",    merchant_no },
                                            { "terminal_id",        terminal_id },
                                            { "channel_id",             m_strChannelId },
                                            { "company_name",           m_companyName },
                                            { "out_trade_no",           out_trade_no },
                                            { "total_fee",              total_fee },
                                            { "auth_no",                auth_no },
                                            { "subject",                "体育中心自助服务设备" },
                                            { "notify_url",             m_strZenrarenCallback_Url }
            });

            // Guards against an empty serialization; when it fails, no request is sent and the
            // method returns null.
            if (strPostParameters != null && strPostParameters.Length > 0)
            {
                // The digest covers this exact serialized string, so the body posted later must be
                // this same string and not a re-serialized copy.
                Dictionary<string, string> objDictHead = QinHuangDaoBankPayPublicParameters(m_strWlkjKey, strPostParameters, strRequestUrl);
                string strHeads = JsonHelper.ToJson(objDictHead);

                string strLog = string.Format("河北秦皇岛银行云平台被扫支付\n" +
                    "Url:{0}\n\n" +
                    "Headers:{1}\n\n" +
                    "Request:{2}\n\n",
                    strRequestUrl, strHeads, strPostParameters);
                LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), strLog);

                // Stays null if Post throws, which the parsing block below treats the same as an
                // empty reply.
                string strResult = null;
                try
                {
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strRequestUrl:" + strRequestUrl);
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strPostParameters:" + strPostParameters);
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strHeads:" + strHeads);
                    strResult = RequestClient.Post(strRequestUrl, strPostParameters, objDictHead);
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strResult:" + strResult);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(QinHuangDaoBankPayAPI), "异常：" + ex.Message, ex);
                }

                try
                {
                    // When the reply is a JSON object with a "result" key, that value's text
                    // replaces the whole reply, so the typed result is parsed from the inner
                    // payload. If that value is null, ToString throws, the catch logs it and null
                    // is returned.
                    if (strResult != null && strResult.Length > 0)
                    {
                        Dictionary<string, object> objDictResultTmp = JsonHelper.FromJson<Dictionary<string, object>>(strResult);
                        if (objDictResultTmp != null && objDictResultTmp.ContainsKey("result")) {
                            strResult = objDictResultTmp["result"].ToString();
                        }
                    }

                    // Covers both an unwrapped "result" value and a reply without one, which is
                    // parsed as it stands.
                    if (strResult != null && strResult.Length > 0)
                    {
                        objQHDBankBarcodePayReturnInfo = JsonHelper.FromJson<QHDBankBarcodePayReturnInfo>(strResult);
                    }
                    // Deserialization can yield null, and a failed or empty post leaves nothing to
                    // parse; in both cases an empty result is built and the reply text, possibly
                    // null, is put in respDesc for the caller.
                    if (objQHDBankBarcodePayReturnInfo == null)
                    {
                        objQHDBankBarcodePayReturnInfo = new QHDBankBarcodePayReturnInfo();
                        objQHDBankBarcodePayReturnInfo.respDesc = strResult;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(QinHuangDaoBankPayAPI), "异常：" + ex.Message, ex);
                }

                // This log shows the reply after unwrapping, not the raw HTTP response, which was
                // logged earlier.
                strLog = string.Format("秦皇岛银行云平台被扫支付\n" +
                            "Url:{0}\n" +
                            "Request:{1}\n" +
                            "Response:{2}\n\n",
                            strRequestUrl, strPostParameters, strResult);
                LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), strLog);
            }

            return objQHDBankBarcodePayReturnInfo;
        }

        /// <summary>
        /// 银行支付结果查询
        /// </summary>
        /// <param name="merchant_no"></param>
        /// <param name="terminal_id"></param>
        /// <param name="access_token"></param>
        /// <param name="out_trade_no"></param>
        /// <returns></returns>
        public static QHDBankOrderQueryDataInfo QinHuangDaoBankPayQuery(
            string merchant_no,
            string terminal_id,
            string access_token,
            string out_trade_no
            )
        {
            // The query body has only merchant_no, terminal_id, channel_id and out_trade_no; it
            // has no company name or notify URL. The rest follows the same sign, post, unwrap and
            // parse steps as the barcode payment.
            string strRequestUrl = string.Format("{0}://{1}/{2}/query",
                                ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            QHDBankOrderQueryDataInfo objQHDBankOrderQueryDataInfo = null;
            Dictionary<string, string> objDictParameters = new Dictionary<string, string>();
            objDictParameters.Add("merchant_no", merchant_no);
            objDictParameters.Add("terminal_id", terminal_id);
            objDictParameters.Add("channel_id", m_strChannelId);
            objDictParameters.Add("out_trade_no", out_trade_no);
            string strPostParameters = JsonHelper.ToJson(objDictParameters);
            // When the body is empty, the method returns null without making a request.
            if (strPostParameters != null && strPostParameters.Length > 0)
            {
                Dictionary<string, string> objDictHead = QinHuangDaoBankPayPublicParameters(m_strWlkjKey, strPostParameters, strRequestUrl);
                string strHeads = JsonHelper.ToJson(objDictHead);

                string strLog = string.Format("河北秦皇岛银行云平台查询支付结果\n" +
                    "Url:{0}\n\n" +
                    "Headers:{1}\n\n" +
                    "Request:{2}\n\n",
                    strRequestUrl, strHeads, strPostParameters);
                LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), strLog);

                string strResult = null;
                try
                {
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strRequestUrl:" + strRequestUrl);
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strPostParameters:" + strPostParameters);
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strHeads:" + strHeads);
                    // Exceptions from the post are caught below, leaving strResult null.
                    strResult = RequestClient.Post(strRequestUrl, strPostParameters, objDictHead);
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strResult:" + strResult);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(QinHuangDaoBankPayAPI), "异常：" + ex.Message, ex);
                }

                try
                {
                    if (strResult != null && strResult.Length > 0)
                    {
                        // Unwraps a "result" field the same way as the payment call before typed
                        // parsing.
                        Dictionary<string, object> objDictResultTmp = JsonHelper.FromJson<Dictionary<string, object>>(strResult);
                        if (objDictResultTmp != null && objDictResultTmp.ContainsKey("result"))
                        {
                            strResult = objDictResultTmp["result"].ToString();
                        }
                    }

                    if (strResult != null && strResult.Length > 0)
                    {
                        objQHDBankOrderQueryDataInfo = JsonHelper.FromJson<QHDBankOrderQueryDataInfo>(strResult);
                    }
                    // A null parse or an empty reply still yields a non-null object, with the
                    // reply text in respDesc.
                    if (objQHDBankOrderQueryDataInfo == null)
                    {
                        objQHDBankOrderQueryDataInfo = new QHDBankOrderQueryDataInfo();
                        objQHDBankOrderQueryDataInfo.respDesc = strResult;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(QinHuangDaoBankPayAPI), "异常：" + ex.Message, ex);
                }

                strLog = string.Format("秦皇岛银行云平台查询支付结果\n" +
                            "Url:{0}\n" +
                            "Request:{1}\n" +
                            "Response:{2}\n\n",
                            strRequestUrl, strPostParameters, strResult);
                LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), strLog);
            }

            return objQHDBankOrderQueryDataInfo;
        }


        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="merchant_no"></param>
        /// <param name="terminal_id"></param>
        /// <param name="access_token"></param>
        /// <param name="out_order_no"></param>
        /// <param name="refund_fee"></param>
        /// <param name="out_refund_trade_no"></param>
        /// <returns></returns>
        public static QHDBankPayRefundReturnInfo QinHuangDaoBankPayRefund(string merchant_no,
            string terminal_id,
            string access_token,
            string out_order_no,
            string refund_fee,
            string out_refund_trade_no)
        {
            // Refunds use the "bank/refund" suffix, so the signed URL differs from the payment and
            // query URLs.
            string strRequestUrl = string.Format("{0}://{1}/{2}/bank/refund",
                    ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            QHDBankPayRefundReturnInfo objQHDBankPayRefundReturnInfo = null;
            // out_order_no is sent under the key "out_trade_no", which ties the refund to the
            // original payment, while out_refund_trade_no names the refund itself.
            string strPostParameters = JsonHelper.ToJson(new Dictionary<string, string> { 
                                            { "merchant_no",         merchant_no },
                                            { "channel_id",         m_strChannelId },
                                            { "terminal_id",     terminal_id },
                                            { "out_trade_no",    out_order_no },
                                            { "out_refund_trade_no", out_refund_trade_no },
                                            { "refund_fee",      refund_fee }
            });

            // When the body is empty, no request is made and null is returned.
            if (strPostParameters != null && strPostParameters.Length > 0)
            {
                Dictionary<string, string> objDictHead = QinHuangDaoBankPayPublicParameters(m_strWlkjKey, strPostParameters, strRequestUrl);
                string strHeads = JsonHelper.ToJson(objDictHead);

                string strLog = string.Format("河北秦皇岛银行云平台申请退款\n" +
                    "Url:{0}\n\n" +
                    "Headers:{1}\n\n" +
                    "Request:{2}\n\n",
                    strRequestUrl, strHeads, strPostParameters);
                LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), strLog);

                string strResult = null;
                try
                {
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strRequestUrl:" + strRequestUrl);
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strPostParameters:" + strPostParameters);
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strHeads:" + strHeads);
                    // Post exceptions are logged, and strResult stays null.
                    strResult = RequestClient.Post(strRequestUrl, strPostParameters, objDictHead);
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strResult:" + strResult);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(QinHuangDaoBankPayAPI), "异常：" + ex.Message, ex);
                }

                try
                {
                    if (strResult != null && strResult.Length > 0)
                    {
                        // If the reply is wrapped in a "result" field, the inner value replaces it
                        // before typed parsing.
                        Dictionary<string, object> objDictResultTmp = JsonHelper.FromJson<Dictionary<string, object>>(strResult);
                        if (objDictResultTmp != null && objDictResultTmp.ContainsKey("result"))
                        {
                            strResult = objDictResultTmp["result"].ToString();
                        }
                    }

                    if (strResult != null && strResult.Length > 0)
                    {
                        objQHDBankPayRefundReturnInfo = JsonHelper.FromJson<QHDBankPayRefundReturnInfo>(strResult);
                    }
                    // Falls back to an empty refund result carrying the reply text in respDesc
                    // when there is nothing to parse.
                    if (objQHDBankPayRefundReturnInfo == null)
                    {
                        objQHDBankPayRefundReturnInfo = new QHDBankPayRefundReturnInfo();
                        objQHDBankPayRefundReturnInfo.respDesc = strResult;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(QinHuangDaoBankPayAPI), "异常：" + ex.Message, ex);
                }

                // Records the unwrapped reply that the result was parsed from.
                strLog = string.Format("秦皇岛银行云平台申请退款\n" +
                            "Url:{0}\n" +
                            "Request:{1}\n" +
                            "Response:{2}\n\n",
                            strRequestUrl, strPostParameters, strResult);
                LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), strLog);
            }

            return objQHDBankPayRefundReturnInfo;
        }


        /// <summary>
        /// 银行退货状态查询
        /// </summary>
        /// <param name="merchant_no"></param>
        /// <param name="terminal_id"></param>
        /// <param name="access_token"></param>
        /// <param name="out_order_no"></param>
        /// <param name="refund_fee"></param>
        /// <param name="out_refund_trade_no"></param>
        /// <returns></returns>
        public static QHDBankOrderQueryDataInfo QinHuangDaoBankPayRefundQuery(string merchant_no,
            string terminal_id,
            string access_token,
            string out_order_no,
            string refund_fee,
            string out_refund_trade_no)
        {
            // The reply is parsed into the same type as a payment query, so callers read refund
            // status through QHDBankOrderQueryDataInfo.
            string strRequestUrl = string.Format("{0}://{1}/{2}/bank/refund_query",
                    ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            QHDBankOrderQueryDataInfo objQHDBankOrderQueryDataInfo = null;
            // The refund to look up is identified by out_refund_trade_no together with the
            // merchant, channel and terminal; no original order number is sent.
            string strPostParameters = JsonHelper.ToJson(new Dictionary<string, string> { 
                                            { "merchant_no",         merchant_no },
                                            { "channel_id",         m_strChannelId },
                                            { "terminal_id",     terminal_id },
                                            { "out_refund_trade_no", out_refund_trade_no }
            });

            // When the body is empty, no request is sent and null is returned.
            if (strPostParameters != null && strPostParameters.Length > 0)
            {
                Dictionary<string, string> objDictHead = QinHuangDaoBankPayPublicParameters(m_strWlkjKey, strPostParameters, strRequestUrl);
                string strHeads = JsonHelper.ToJson(objDictHead);

                string strLog = string.Format("河北秦皇岛银行云平台退款查询\n" +
                    "Url:{0}\n\n" +
                    "Headers:{1}\n\n" +
                    "Request:{2}\n\n",
                    strRequestUrl, strHeads, strPostParameters);
                LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), strLog);

                string strResult = null;
                try
                {
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strRequestUrl:" + strRequestUrl);
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strPostParameters:" + strPostParameters);
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strHeads:" + strHeads);
                    // Any exception here is logged, and strResult stays null for the parsing
                    // block.
                    strResult = RequestClient.Post(strRequestUrl, strPostParameters, objDictHead);
                    LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), "strResult:" + strResult);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(QinHuangDaoBankPayAPI), "异常：" + ex.Message, ex);
                }

                try
                {
                    if (strResult != null && strResult.Length > 0)
                    {
                        // Unwraps a "result" field when the reply is a JSON object that has one.
                        Dictionary<string, object> objDictResultTmp = JsonHelper.FromJson<Dictionary<string, object>>(strResult);
                        if (objDictResultTmp != null && objDictResultTmp.ContainsKey("result"))
                        {
                            strResult = objDictResultTmp["result"].ToString();
                        }
                    }

                    if (strResult != null && strResult.Length > 0)
                    {
                        objQHDBankOrderQueryDataInfo = JsonHelper.FromJson<QHDBankOrderQueryDataInfo>(strResult);
                    }
                    // When there is no parsed object, an empty one is returned with the reply text
                    // in respDesc.
                    if (objQHDBankOrderQueryDataInfo == null)
                    {
                        objQHDBankOrderQueryDataInfo = new QHDBankOrderQueryDataInfo();
                        objQHDBankOrderQueryDataInfo.respDesc = strResult;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(QinHuangDaoBankPayAPI), "异常：" + ex.Message, ex);
                }

                // The final log holds the unwrapped reply, matching what was parsed.
                strLog = string.Format("秦皇岛银行云平台退款查询\n" +
                            "Url:{0}\n" +
                            "Request:{1}\n" +
                            "Response:{2}\n\n",
                            strRequestUrl, strPostParameters, strResult);
                LogHelper.WriteDebugLog(typeof(QinHuangDaoBankPayAPI), strLog);
            }

            return objQHDBankOrderQueryDataInfo;
        }


        /// <summary>
        /// 处理银行授权公共参数
        /// </summary>
        /// <param name="strWlkjKey"></param>
        /// <param name="strJSONRequestData"></param>
        /// <param name="strUrl"></param>
        /// <returns></returns>
        private static Dictionary<string, string> QinHuangDaoBankPayPublicParameters(
            string  strWlkjKey,
            string strJSONRequestData,
            string  strUrl
            )
        {
            // Builds a new dictionary on each call that holds only the digest header, which
            // RequestClient.Post receives as the request headers.
            Dictionary<string, string> objDictHead = new Dictionary<string, string>();
            // The digest is an MD5 over URL, key and JSON body joined with no separators, as a
            // 32-character hex string forced to lower case. For example, URL "u", key "k" and body
            // "{}" give the MD5 of "uk{}". Any change to the URL, the key or a single character of
            // the body changes the header.
            string strDigest = MessageDigestAlgorithm5.GetMd5_32(strUrl + strWlkjKey + strJSONRequestData).ToLower();
            objDictHead.Add("wlkj-Digest", strDigest);     // 请求的签名
            return objDictHead;
        }
    }
}
