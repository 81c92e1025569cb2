/*
 * Sends signed JSON requests to a payment gateway for barcode payment, order query, refund, refund
 * query, customer-scanned QR payment and order cancel, and turns each JSON reply into a result
 * model. Each public call builds its body as a dictionary and serializes it once. It passes that
 * exact string, with the path-only endpoint, to JingDongPublicParameters to get three signature
 * headers, then posts body and headers to the full URL and logs the request and the reply. The key
 * pair is shared static state set by SetJingDongAppIDAndSecret, so it has to be set before any
 * request is made. The gateway scheme and host come from app settings with defaults, and amounts
 * arrive as strings in fen and are sent in yuan.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace BelleRa.JingDongPayment
{
    /// <summary>
    /// Every member is static, so one set of gateway settings and keys serves all callers in the
    /// process.
    /// </summary>
    class JingDongPaymentAPI
    {
        #region 京东钱包网关地址（支持https）

        /// <summary>
        /// TZX京东支付网关HTTP协议类型（支持HTTPS）
        /// </summary>
        private static string ZENRAREN_HTTP_API_PROTOCOL = System.Configuration.ConfigurationManager.AppSettings["JingDongPaymentAPI.Protocol"] ?? "https";

        /// <summary>
        /// TZX京东支付网关域名
        /// </summary>
        private static string ZENRAREN_HTTP_API_ADDRESS = System.Configuration.ConfigurationManager.AppSettings["JingDongPaymentAPI.Address"] ?? "cloud-payment.example";

        /// <summary>
        /// 京东支付网关接口URL前缀路径
        /// </summary>
        private static string ZENRAREN_HTTP_API_PATH = "/zenraren-channel-jdapi-gateway";

        #endregion

        #region 京东支付API接口公共参数（下面参数类型及备注不需要修改，key值及value都不需要修改）

        /// <summary>
        /// 拉卡拉公钥
        /// </summary>
        private static string m_publicKeyPem = "";

        /// <summary>
        /// 拉卡拉私钥
        /// </summary>
        private static string m_privateKeyPem = "";

        #endregion

        #region 京东支付API接口公共参数的设置

        /// <summary>
        /// 京东支付API接口公共参数设置（如公钥，私钥等）
        /// </summary>
        /// <param name="privateKeyPem">拉卡拉分配的私钥串</param>
        /// <param name="publicKeyPem">拉卡拉分配的公钥串</param>
        public static void SetJingDongAppIDAndSecret(string publicKeyPem, string privateKeyPem)
        {
            // Both keys live in process-wide static fields, so the last call wins for every
            // caller; the public key is later sent as a header, and the private key only ever
            // enters the hashed signature string.
            m_publicKeyPem = publicKeyPem;
            m_privateKeyPem = privateKeyPem;
        }
        #endregion

        #region 京东条码支付方法
        /// <summary>
        /// 京东条码支付方法
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">终端编号</param>
        /// <param name="access_token">access_token令牌</param>
        /// <param name="out_trade_no">商户订单号</param>
        /// <param name="auth_no">用户付款授权码，即支付条码</param>
        /// <param name="total_fee">订单金额（单位：分）</param>
        /// <returns>返回京东条码支付返回信息类</returns>
        public static BelleRa.Model.JingDong.JDBarcodePayReturnInfo JingDongBarCodePay(string merchant_no, string terminal_id, string access_token, string out_trade_no, string auth_no, string total_fee)
        {
            // Full address for the post, built from the configured scheme and host plus the
            // gateway path.
            string strApiURL = string.Format("{0}://{1}{2}/pay/barcode", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            // Path-only form of the same endpoint; the signer hashes this rather than the full
            // URL, so it must stay in step with strApiURL.
            string strApiURLMethod = string.Format("{0}/pay/barcode", ZENRAREN_HTTP_API_PATH);

            // Stays null if serialization yields nothing or deserializing the reply throws;
            // otherwise the fallback below fills it.
            BelleRa.Model.JingDong.JDBarcodePayReturnInfo objResult = null;

            // Values are typed as object so that the nested pay-list dictionary serializes as a
            // nested JSON object rather than a string.
            Dictionary<string, object> dicParam = new Dictionary<string, object>();

            string strAuthNo = "";

            // Only codes longer than six characters yield a voucher number, namely their last six
            // characters: a code ending in 123456 gives "123456", while a code of six characters
            // or fewer leaves VOUCHER_NO empty. The full code is still sent separately as auth_no.
            if (!string.IsNullOrEmpty(auth_no) && auth_no.Length > 6)//截取auth_no后六位
            {
                strAuthNo = auth_no.Substring(auth_no.Length - 6, 6);
            }
            Dictionary<string, string> dicPayList = new Dictionary<string, string>();
            dicPayList.Add("TYPE", "JINGDONG");//支付方式，JINGDONG-京东
            dicPayList.Add("SUB_TYPE", "QR");//支付类型JINGDONG下为“QR”
            dicPayList.Add("VOUCHER_NO", strAuthNo);

            decimal dcTotalFee = 0.0m;
            // decimal.Parse uses the current culture and sits outside any try block, so
            // non-numeric input throws straight to the caller; "1234" fen becomes 12.34 yuan, and
            // empty or zero input leaves 0.
            if (!string.IsNullOrEmpty(total_fee) && decimal.Parse(total_fee) != 0.0m)
            {
                dcTotalFee = decimal.Parse(total_fee) / 100;
            }

            dicParam.Add("version", "1.0");//版本
            dicParam.Add("merchant_no", merchant_no);//商户编号
            dicParam.Add("terminal_id", terminal_id);//终端编号
            dicParam.Add("auth_no", auth_no);//用户付款授权码
            dicParam.Add("out_trade_no", out_trade_no);
            // "f2" fixes two decimal places, so 12.34 gives "12.34", 5 fen gives "0.05" and zero
            // gives "0.00".
            dicParam.Add("total_fee", dcTotalFee.ToString("f2"));//订单金额（单位：元）
            dicParam.Add("goods_name", "Product Product");//商品名称
            // Serialized as a nested object holding TYPE, SUB_TYPE and VOUCHER_NO under this key.
            dicParam.Add("extra_datad", dicPayList);


            // Serialized once; logging, signing and posting all reuse this one string rather than
            // the dictionary.
            string strUserJson = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dicParam);

            // If serialization yields null or empty text, no request is made and the method
            // returns null.
            if (strUserJson != null && strUserJson.Length > 0)
            {
                // Headers are rebuilt on every call, so each request carries a fresh timestamp and
                // signature.
                Dictionary<string, string> dicHeaderList = JingDongPublicParameters(m_publicKeyPem, m_privateKeyPem, strUserJson, strApiURLMethod);

                string strJSONHeaderList = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dicHeaderList);

                string strLog = "";

                //记录请求数据
                strLog = string.Format("京东条码支付请求 请求URL：{0}  请求Header：{1}  请求Body：{2}", strApiURL, strJSONHeaderList, strUserJson);

                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(MethodBase.GetCurrentMethod().DeclaringType, strLog);

                String strReturnJson = "";

                //执行收单支付
                try
                {
                    // A failed post is logged and swallowed, which leaves strReturnJson empty so
                    // the fallback below still produces a result object.
                    strReturnJson = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(strApiURL, strUserJson, true, dicHeaderList);
                }
                catch (Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(MethodBase.GetCurrentMethod().DeclaringType, "京东条码支付执行异常：" + ex.Message, ex);
                }

                try
                {
                    if (strReturnJson != null && strReturnJson.Length > 0)
                    {
                        objResult = ZENRARENCommonFunction.Common.JsonHelper.FromJson<BelleRa.Model.JingDong.JDBarcodePayReturnInfo>(strReturnJson);
                    }
                    // Reached with an empty reply or one that deserializes to null; the caller
                    // then gets result "fail" with the raw reply, possibly empty, as errorMsg
                    // instead of null.
                    if (objResult == null)
                    {
                        objResult = new BelleRa.Model.JingDong.JDBarcodePayReturnInfo();
                        objResult.result = "fail";
                        objResult.error = new BelleRa.Model.JingDong.JDReturnInfoError();
                        objResult.error.errorMsg = strReturnJson;
                    }
                }
                catch (Exception ex)
                {
                    // If FromJson throws, objResult is still null at this point, so the method
                    // returns null.
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(MethodBase.GetCurrentMethod().DeclaringType, "京东条码支付返回异常：" + ex.Message, ex);
                }

                //返回结果日志
                strLog = string.Format("京东条码支付返回结果 请求URL：{0}  请求Body：{1}  返回结果：{2}", strApiURL, strUserJson, strReturnJson);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(MethodBase.GetCurrentMethod().DeclaringType, strLog);
            }

            // Null only when the body was empty or parsing threw; in every other case a populated
            // or "fail" result is returned.
            return objResult;
        }

        #endregion

        #region 京东订单查询方法
        /// <summary>
        /// 京东订单查询方法
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">终端编号</param>
        /// <param name="access_token">access_token令牌</param>
        /// <param name="out_trade_no">商户订单号</param>
        /// <returns></returns>
        public static BelleRa.Model.JingDong.JDOrderQueryDataInfo JingDongPayQuery(string merchant_no, string terminal_id, string access_token, string out_trade_no)
        {
            string strApiURL = string.Format("{0}://{1}{2}/pay/query", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            string strApiURLMethod = string.Format("{0}/pay/query", ZENRAREN_HTTP_API_PATH);

            BelleRa.Model.JingDong.JDOrderQueryDataInfo objResult = null;

            // A plain string dictionary is enough here because this body has no nested values.
            Dictionary<string, string> dicParam = new Dictionary<string, string>();
            dicParam.Add("merchant_no", merchant_no);
            dicParam.Add("terminal_id", terminal_id);
            // Without an order number the body holds only the merchant and terminal numbers.
            if (!string.IsNullOrEmpty(out_trade_no))
            {
                dicParam.Add("out_trade_no", out_trade_no);
            }

            string strUserJson = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dicParam);

            if (strUserJson != null && strUserJson.Length > 0)
            {
                // Signed against the query path, so the signature is bound to this endpoint.
                Dictionary<string, string> dicHeaderList = JingDongPublicParameters(m_publicKeyPem, m_privateKeyPem, strUserJson, strApiURLMethod);

                string strJSONHeaderList = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dicHeaderList);

                string strLog = "";

                //记录请求数据
                strLog = string.Format("京东订单查询请求 请求URL：{0}  请求Header：{1}  请求Body：{2}", strApiURL, strJSONHeaderList, strUserJson);

                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(MethodBase.GetCurrentMethod().DeclaringType, strLog);

                String strReturnJson = "";

                //执行订单查询
                try
                {
                    // Post errors are logged and swallowed; the empty reply then falls through to
                    // the "fail" result below.
                    strReturnJson = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(strApiURL, strUserJson, true, dicHeaderList);
                }
                catch (Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(MethodBase.GetCurrentMethod().DeclaringType, "京东订单查询执行异常：" + ex.Message, ex);
                }

                try
                {
                    if (strReturnJson != null && strReturnJson.Length > 0)
                    {
                        objResult = ZENRARENCommonFunction.Common.JsonHelper.FromJson<BelleRa.Model.JingDong.JDOrderQueryDataInfo>(strReturnJson);
                    }
                    // Same fallback as the other calls: an empty or null-deserializing reply
                    // becomes result "fail" with the raw reply as errorMsg.
                    if (objResult == null)
                    {
                        objResult = new BelleRa.Model.JingDong.JDOrderQueryDataInfo();
                        objResult.result = "fail";
                        objResult.error = new BelleRa.Model.JingDong.JDReturnInfoError();
                        objResult.error.errorMsg = strReturnJson;
                    }
                }
                catch (Exception ex)
                {
                    // A throwing parse leaves objResult null, and null is what the caller
                    // receives.
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(MethodBase.GetCurrentMethod().DeclaringType, "京东订单查询返回异常：" + ex.Message, ex);
                }

                //返回结果日志
                strLog = string.Format("京东订单查询返回结果 请求URL：{0}  请求Body：{1}  返回结果：{2}", strApiURL, strUserJson, strReturnJson);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(MethodBase.GetCurrentMethod().DeclaringType, strLog);
            }

            return objResult;
        }
        #endregion

        #region 京东退款方法
        /// <summary>
        /// 京东退款方法
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">终端编号</param>
        /// <param name="access_token">access_token令牌</param>
        /// <param name="out_order_no">原支付平台订单号</param>
        /// <param name="refund_fee">退款金额（单位：分）</param>
        /// <param name="out_refund_trade_no">商户退款订单号</param>
        /// <returns></returns>
        public static BelleRa.Model.JingDong.JDPayRefundReturnInfo JingDongPayRefund(string merchant_no, string terminal_id, string access_token, string out_order_no, string refund_fee, string out_refund_trade_no)
        {
            string strApiURL = string.Format("{0}://{1}{2}/pay/refund", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            string strApiURLMethod = string.Format("{0}/pay/refund", ZENRAREN_HTTP_API_PATH);

            BelleRa.Model.JingDong.JDPayRefundReturnInfo objResult = null;

            Dictionary<string, string> dicParam = new Dictionary<string, string>();

            decimal dcRefundFee = 0.0m;
            // Same fen-to-yuan conversion as the payment calls, with the same culture-dependent
            // parse that throws outside any try block on bad input.
            if (!string.IsNullOrEmpty(refund_fee) && decimal.Parse(refund_fee) != 0.0m)
            {
                dcRefundFee = decimal.Parse(refund_fee) / 100;
            }

            dicParam.Add("merchant_no", merchant_no);
            dicParam.Add("terminal_id", terminal_id);
            dicParam.Add("out_order_no", out_order_no);
            // No format string is given, so the text follows the decimal's own scale: "1234" gives
            // "12.34", and empty or zero input leaves the literal 0.0m, which prints as "0.0".
            dicParam.Add("refund_fee", dcRefundFee.ToString());
            dicParam.Add("out_refund_trade_no", out_refund_trade_no);


            string strUserJson = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dicParam);

            if (strUserJson != null && strUserJson.Length > 0)
            {
                Dictionary<string, string> dicHeaderList = JingDongPublicParameters(m_publicKeyPem, m_privateKeyPem, strUserJson, strApiURLMethod);

                string strJSONHeaderList = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dicHeaderList);

                string strLog = "";

                //记录请求数据
                strLog = string.Format("京东退款请求 请求URL：{0}  请求Header：{1}  请求Body：{2}", strApiURL, strJSONHeaderList, strUserJson);

                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(MethodBase.GetCurrentMethod().DeclaringType, strLog);

                String strReturnJson = "";

                //执行退款
                try
                {
                    // Post errors are logged and swallowed; an empty reply leads to the "fail"
                    // result built below.
                    strReturnJson = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(strApiURL, strUserJson, true, dicHeaderList);
                }
                catch (Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(MethodBase.GetCurrentMethod().DeclaringType, "京东退款执行异常：" + ex.Message, ex);
                }

                try
                {
                    if (strReturnJson != null && strReturnJson.Length > 0)
                    {
                        objResult = ZENRARENCommonFunction.Common.JsonHelper.FromJson<BelleRa.Model.JingDong.JDPayRefundReturnInfo>(strReturnJson);
                    }
                    if (objResult == null)
                    {
                        // An empty reply, or one that deserializes to null, yields result "fail"
                        // carrying the raw reply text.
                        objResult = new BelleRa.Model.JingDong.JDPayRefundReturnInfo();
                        objResult.result = "fail";
                        objResult.error = new BelleRa.Model.JingDong.JDReturnInfoError();
                        objResult.error.errorMsg = strReturnJson;
                    }
                }
                catch (Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(MethodBase.GetCurrentMethod().DeclaringType, "京东退款返回异常：" + ex.Message, ex);
                }

                //返回结果日志
                strLog = string.Format("京东退款返回结果 请求URL：{0}  请求Body：{1}  返回结果：{2}", strApiURL, strUserJson, strReturnJson);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(MethodBase.GetCurrentMethod().DeclaringType, strLog);
            }

            return objResult;
        }
        #endregion

        #region 京东退款查询方法
        /// <summary>
        /// 京东退款查询方法
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">终端编号</param>
        /// <param name="out_order_no">原支付平台订单号</param>
        /// <param name="orderNum">原订单号</param>
        /// <param name="out_refund_trade_no">商户退款订单号</param>
        /// <returns></returns>
        public static BelleRa.Model.JingDong.JDPayQueryRefundReturnInfo JingDongPayRefundQuery(string merchant_no, string terminal_id, string out_order_no, string orderNum, string out_refund_trade_no)
        {
            string strApiURL = string.Format("{0}://{1}{2}/pay/refund/query", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            string strApiURLMethod = string.Format("{0}/pay/refund/query", ZENRAREN_HTTP_API_PATH);

            BelleRa.Model.JingDong.JDPayQueryRefundReturnInfo objResult = null;

            Dictionary<string, string> dicParam = new Dictionary<string, string>();

            // All five keys are always added, so empty or null arguments are still sent as keys in
            // the JSON.
            dicParam.Add("merchant_no", merchant_no);
            dicParam.Add("terminal_id", terminal_id);
            dicParam.Add("out_order_no", out_order_no);
            dicParam.Add("orderNum", orderNum);
            dicParam.Add("out_refund_trade_no", out_refund_trade_no);


            string strUserJson = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dicParam);

            if (strUserJson != null && strUserJson.Length > 0)
            {
                Dictionary<string, string> dicHeaderList = JingDongPublicParameters(m_publicKeyPem, m_privateKeyPem, strUserJson, strApiURLMethod);

                string strJSONHeaderList = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dicHeaderList);

                string strLog = "";

                //记录请求数据
                strLog = string.Format("京东退款查询请求 请求URL：{0}  请求Header：{1}  请求Body：{2}", strApiURL, strJSONHeaderList, strUserJson);

                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(MethodBase.GetCurrentMethod().DeclaringType, strLog);

                String strReturnJson = "";

                //执行退款查询
                try
                {
                    // Post errors are logged and swallowed here, like the other calls except the
                    // cancel.
                    strReturnJson = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(strApiURL, strUserJson, true, dicHeaderList);
                }
                catch (Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(MethodBase.GetCurrentMethod().DeclaringType, "京东退款查询执行异常：" + ex.Message, ex);
                }

                try
                {
                    if (strReturnJson != null && strReturnJson.Length > 0)
                    {
                        objResult = ZENRARENCommonFunction.Common.JsonHelper.FromJson<BelleRa.Model.JingDong.JDPayQueryRefundReturnInfo>(strReturnJson);
                    }
                    if (objResult == null)
                    {
                        // Fallback "fail" result keeps the raw reply in errorMsg so the caller can
                        // see what came back.
                        objResult = new BelleRa.Model.JingDong.JDPayQueryRefundReturnInfo();
                        objResult.result = "fail";
                        objResult.error = new BelleRa.Model.JingDong.JDReturnInfoError();
                        objResult.error.errorMsg = strReturnJson;
                    }
                }
                catch (Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(MethodBase.GetCurrentMethod().DeclaringType, "京东退款查询返回异常：" + ex.Message, ex);
                }

                //返回结果日志
                strLog = string.Format("京东退款查询返回结果 请求URL：{0}  请求Body：{1}  返回结果：{2}", strApiURL, strUserJson, strReturnJson);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(MethodBase.GetCurrentMethod().DeclaringType, strLog);
            }

            return objResult;
        }
        #endregion

        #region 京东扫码支付方法
        /// <summary>
        /// 京东扫码支付方法
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">终端编号</param>
        /// <param name="access_token">access_token令牌</param>
        /// <param name="terminal_trace">终端流水号</param>
        /// <param name="total_fee">订单金额【单位：分】</param>
        /// <returns></returns>
        public static BelleRa.Model.JingDong.JDUserScanQRCodeReturnInfo JingDongUserScanQRCodeToPay(string merchant_no, string terminal_id, string access_token, string terminal_trace, string total_fee)
        {
            string strApiURL = string.Format("{0}://{1}{2}/pay/qrcodepay", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            string strApiURLMethod = string.Format("{0}/pay/qrcodepay", ZENRAREN_HTTP_API_PATH);

            BelleRa.Model.JingDong.JDUserScanQRCodeReturnInfo objResult = null;

            Dictionary<string, string> dicParam = new Dictionary<string, string>();

            decimal dcTotalFee = 0.0m;
            // "1234" fen becomes 12.34 yuan; empty or zero stays 0, and non-numeric text throws
            // outside any try block.
            if (!string.IsNullOrEmpty(total_fee) && decimal.Parse(total_fee) != 0.0m)
            {
                dcTotalFee = decimal.Parse(total_fee) / 100;
            }

            dicParam.Add("merchant_no", merchant_no);
            dicParam.Add("terminal_id", terminal_id);
            dicParam.Add("terminal_trace", terminal_trace);
            // Formatted to two decimal places, as in the barcode call, so 0 is sent as "0.00".
            dicParam.Add("total_fee", dcTotalFee.ToString("f2"));
            dicParam.Add("goods_name", "Product Product");

            string strUserJson = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dicParam);

            if (strUserJson != null && strUserJson.Length > 0)
            {
                // Signed against the QR payment path; the same body string is posted below.
                Dictionary<string, string> dicHeaderList = JingDongPublicParameters(m_publicKeyPem, m_privateKeyPem, strUserJson, strApiURLMethod);

                string strJSONHeaderList = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dicHeaderList);

                string strLog = "";

                //记录请求数据
                strLog = string.Format("京东扫码支付请求 请求URL：{0}  请求Header：{1}  请求Body：{2}", strApiURL, strJSONHeaderList, strUserJson);

                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(MethodBase.GetCurrentMethod().DeclaringType, strLog);

                String strReturnJson = "";

                //执行收单支付
                try
                {
                    // Errors are logged and swallowed; an empty reply produces the "fail" result
                    // below.
                    strReturnJson = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(strApiURL, strUserJson, true, dicHeaderList);
                }
                catch (Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(MethodBase.GetCurrentMethod().DeclaringType, "京东扫码支付执行异常：" + ex.Message, ex);
                }

                try
                {
                    if (strReturnJson != null && strReturnJson.Length > 0)
                    {
                        objResult = ZENRARENCommonFunction.Common.JsonHelper.FromJson<BelleRa.Model.JingDong.JDUserScanQRCodeReturnInfo>(strReturnJson);
                    }
                    if (objResult == null)
                    {
                        // Fallback used when the reply is empty or deserializes to null.
                        objResult = new BelleRa.Model.JingDong.JDUserScanQRCodeReturnInfo();
                        objResult.result = "fail";
                        objResult.error = new BelleRa.Model.JingDong.JDReturnInfoError();
                        objResult.error.errorMsg = strReturnJson;
                    }
                }
                catch (Exception ex)
                {
                    ZENRARENCommonFunction.Log.LogHelper.WriteErrorLog(MethodBase.GetCurrentMethod().DeclaringType, "京东扫码支付返回异常：" + ex.Message, ex);
                }

                //返回结果日志
                strLog = string.Format("京东扫码支付返回结果 请求URL：{0}  请求Body：{1}  返回结果：{2}", strApiURL, strUserJson, strReturnJson);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(MethodBase.GetCurrentMethod().DeclaringType, strLog);
            }

            return objResult;
        }
        #endregion

        #region 京东撤销订单
        /// <summary>
        /// 京东撤销订单
        /// </summary>
        /// <param name="merchant_no">商户编号</param>
        /// <param name="terminal_id">终端编号</param>
        /// <param name="access_token">access_token令牌</param>
        /// <param name="out_order_no">商户订单号</param>
        /// <returns></returns>
        public static BelleRa.Model.JingDong.JDRevokeInfo JingDongCancel(string merchant_no, string terminal_id, string access_token, string out_order_no)
        {
            string strApiURL = string.Format("{0}://{1}{2}/pay/cancel", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);

            string strApiURLMethod = string.Format("{0}/pay/cancel", ZENRAREN_HTTP_API_PATH);

            BelleRa.Model.JingDong.JDRevokeInfo objResult = null;

            Dictionary<string, string> dicParam = new Dictionary<string, string>();

            // The body carries only the merchant number and the order number.
            dicParam.Add("merchant_no", merchant_no);
            dicParam.Add("out_order_no", out_order_no);

            string strUserJson = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dicParam);

            if (strUserJson != null && strUserJson.Length > 0)
            {
                Dictionary<string, string> dicHeaderList = JingDongPublicParameters(m_publicKeyPem, m_privateKeyPem, strUserJson, strApiURLMethod);

                string strJSONHeaderList = ZENRARENCommonFunction.Common.JsonHelper.ToJson(dicHeaderList);

                string strLog = "";

                //记录请求数据
                strLog = string.Format("京东撤销订单请求 请求URL：{0}  请求Header：{1}  请求Body：{2}", strApiURL, strJSONHeaderList, strUserJson);

                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(MethodBase.GetCurrentMethod().DeclaringType, strLog);

                String strReturnJson = "";

                //执行撤销订单
                strReturnJson = ZENRARENCommonFunction.Core.HttpHelper.PostDataGetHtml(strApiURL, strUserJson, true, dicHeaderList);

                // No try block wraps the post or the parse here, so network and JSON errors reach
                // the caller, and an empty reply returns null instead of a "fail" result.
                if (strReturnJson != null && strReturnJson.Length > 0)
                {
                    objResult = ZENRARENCommonFunction.Common.JsonHelper.FromJson<BelleRa.Model.JingDong.JDRevokeInfo>(strReturnJson);
                }

                //返回结果日志
                strLog = string.Format("京东撤销订单返回结果 请求URL：{0}  请求Body：{1}  返回结果：{2}", strApiURL, strUserJson, strReturnJson);
                ZENRARENCommonFunction.Log.LogHelper.WriteDebugLog(MethodBase.GetCurrentMethod().DeclaringType, strLog);
            }

            return objResult;
        }
        #endregion
        #region 加密解密等公共方法

        /// <summary>
        /// 京东H5公共参数
        /// </summary>
        /// <param name="publicKeyPem"></param>
        /// <param name="privateKeyPem"></param>
        /// <param name="strJSONRequestData"></param>
        /// <param name="strUrl"></param>
        /// <returns></returns>
        private static Dictionary<string, string> JingDongPublicParameters(string publicKeyPem, string privateKeyPem, string strJSONRequestData, string strUrl)
        {
            // Builds the three headers the post sends: access key, timestamp and signature.
            Dictionary<string, string> dicReturn = new Dictionary<string, string>();

            // Taken once so that the timestamp that is hashed and the timestamp header are the
            // same value.
            string strTimestamp = ZENRARENCommonFunction.Common.ToolsFunction.timeToTimeStamp(DateTime.Now);

            // The signature is the SHA1 of private key + timestamp + URL path + JSON body, joined
            // with no separators. The body must be exactly the string that is posted, and the path
            // must leave out the scheme and host. Re-serializing the body or adding the domain
            // after signing would change the hash. For example, for the barcode call the path is
            // "/zenraren-channel-jdapi-gateway/pay/barcode".
            string strSign = SHA1(string.Format("{0}{1}{2}{3}", privateKeyPem, strTimestamp, strUrl, strJSONRequestData));

            // The access-key header carries the public key as passed in, unhashed.
            dicReturn.Add("X-HMAC-ACCESS-KEY", publicKeyPem);

            dicReturn.Add("X-HMAC-ACCESS-TIMESTAMP", strTimestamp);

            // The signature must match the body and path actually sent, so it is computed after
            // the body string is final.
            dicReturn.Add("X-HMAC-ACCESS-SIGN", strSign);

            return dicReturn;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of content with SHA-1 and returns 40 uppercase hex characters,
        /// two per byte of the 20-byte digest.
        /// </summary>
        public static string SHA1(string content)
        {
            SHA1 sha1 = System.Security.Cryptography.SHA1.Create();

            byte[] bytes_sha1_in = System.Text.Encoding.UTF8.GetBytes(content);

            byte[] bytes_sha1_out = sha1.ComputeHash(bytes_sha1_in);

            // "x2" pads each byte to two lowercase digits, then ToUpper turns, for example, byte
            // 0x0a from "0a" into "0A".
            return string.Join("", bytes_sha1_out.Select(b => string.Format("{0:x2}", b))).ToUpper();
        }
        #endregion
    }
}
