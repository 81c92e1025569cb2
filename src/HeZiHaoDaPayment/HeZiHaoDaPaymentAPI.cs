/*
 * Builds, signs and sends JSON POST requests to a payment service for four operations: paying with
 * a customer's authorization code, paying from a payment code the customer shows, querying an
 * order and refunding it. Each public method fills a body dictionary and serializes it once to
 * JSON. It hands that exact string to HeZiHaoDaPublicParameters, which signs it with a timestamp
 * and the app secret, then posts the same string with those headers and deserializes the reply
 * into a model. The app ID and secret are static fields shared by every call in the process, so
 * SetHeZiHaoDaAppIDAndSecret must run before any request; until then both are empty strings.
 * Exceptions from the HTTP call and from parsing are logged and swallowed, so callers get null or
 * a model whose errorDesc holds the raw response.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Data;
using System.Security.Cryptography;
using ZENRARENCommonFunction.Core;
using ZENRARENCommonFunction.Log;
using ZENRARENCommonFunction.Common;
using Hashtable = System.Collections.Hashtable;


namespace BelleRa.HeZiHaoDaPayment
{ 
    /// <summary>
    /// 核子与投资者的交互 API
    /// 注：1、代码中使用到的格式化字符串函数string.Format，意思为格式化输出; "{0}"表示第一个字符，并依次替换
    ///     例如："string.Format("HD API响应:{0}", strReponse);"  ，说明替换{0}为变量strReponse的值
    /// </summary>
    class HeZiHaoDaPaymentAPI
    {
        /// <summary>
        /// Read once, when the class is first used, so later config changes do not reach this
        /// process; a missing key falls back to https.
        /// </summary>
        private static string ZENRAREN_HTTP_API_PROTOCOL = System.Configuration.ConfigurationManager.AppSettings["HeZiHaoDaPaymentAPI.Protocol"] ?? "https";
        /// <summary>
        /// Host part of every request URL, also read once from app settings, with a built-in
        /// fallback when the key is absent.
        /// </summary>
        private static string ZENRAREN_HTTP_API_ADDRESS = System.Configuration.ConfigurationManager.AppSettings["HeZiHaoDaPaymentAPI.Address"] ?? "pay-api.example";
        /// <summary>
        /// Inserted between host and route; because it is empty, each URL is protocol, "://", host,
        /// then a route such as /v1/api/mall/bank/pay.
        /// </summary>
        private static string ZENRAREN_HTTP_API_PATH = "";
        /// <summary>
        /// Set only by SetHeZiHaoDaAppIDAndSecret and sent as the x_hd_merchant header on every
        /// request.
        /// </summary>
        private static string m_strHDAppID = "";
        /// <summary>
        /// Never sent as a header; it only enters the MD5 input in HeZiHaoDaPublicParameters, so
        /// the server must hold the same secret to check the signature.
        /// </summary>
        private static string m_strHDAppSecret = "";

        //应用场景API
        //以下方法为具体应用场景的API
       

        /// <summary>
        /// 设置核子的AppID和AppSecret
        /// </summary>
        public static void SetHeZiHaoDaAppIDAndSecret(string appID, string appSecret)
        {
            // Overwrites the values used by all later requests in this process; credentials are
            // not passed per call, so the most recent call wins.
            m_strHDAppID = appID;             //应用ID  需用户输入
            m_strHDAppSecret = appSecret;     //应用密钥 需用户输入
        }

        //应用管理--委托支付
        //	主扫支付
        //客户扫商户出示的收款二维码，当客户为HD平台用户时：客户扫商户二维码付款，商户提示客户输入6位支付密码，
        //客户输入6位支付密码确认支付，商户扫描确认交易后进行收款操作。当客户为非HD平台用户时，进入微信或支付宝获取授权。然后在商户或客户手机上进行支付宝或微信付款。
        //本接口采用同步调用方式,C端调用核子服务端,服务端直接向之富运通平台发交易请求。
        //【输入参数】
        //access_token		数字口令		请求时Token
        //merchant_no	         商户号	        商户号  
        //terminal_id		   终端号		终端号 
        //out_trade_no		商户订单号		商户订单号 
        //auth_no			支付授权码		支付授权码 
        //total_fee			总金额		交易金额 单位为分 
        //【返回参数】
        //result_code			业务结果			成功或失败 
        //err_code_des			错误代码描述			错误代码 
        public static Model.HeZiHaoDa.HDBarcodePayReturnInfo HeZiHaoDaBarCodePay(string merchant_no, string terminal_id, string access_token, string out_trade_no, string auth_no, string total_fee)
        {
            string strRequestUrl = string.Format("{0}://{1}{2}/v1/api/mall/bank/paybyqrcode", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            // Stays null if serialization yields nothing or if parsing throws; see the return at
            // the end.
            Model.HeZiHaoDa.HDBarcodePayReturnInfo model = null;

            Dictionary<string, string> data = new Dictionary<string, string>();
            // The upper bound of Next is exclusive, so the nonce runs from 1000 to 9998. It is
            // part of the signed body, so otherwise identical payment requests produce different
            // signatures.
            int nextRand = new Random().Next(1000, 9999);

            // Keys must be distinct because Dictionary.Add throws on a duplicate. The signature
            // covers the text ToJson produces, not the dictionary itself.
            data.Add("merchant_no", merchant_no);
            data.Add("terminal_id", terminal_id);
            data.Add("auth_no", auth_no);
            data.Add("out_trade_no", out_trade_no);
            data.Add("total_fee", total_fee);
            data.Add("nonce", nextRand.ToString());
            // This exact string is both signed and posted; re-serializing or reformatting it
            // between those steps would make the signature stop matching the body.
            string requestJsonStr = JsonHelper.ToJson(data);

            // If serialization returns null or an empty string, nothing is sent or logged and the
            // method returns null.
            if (requestJsonStr != null && requestJsonStr.Length > 0)
            {
                // Built only after the body is final, because the signature is computed over this
                // body text.
                Dictionary<string, string> headParams = HeZiHaoDaPublicParameters(m_strHDAppID, m_strHDAppSecret, requestJsonStr);
                string headParamsJsonStr = JsonHelper.ToJson(headParams);

                // Logged before sending, so the request is recorded even when the call fails.
                string strLogRequest = string.Format("{0} - 请求:url:{1},请求头:{2},请求主体:{3}",
                    "核子微信支付宝二维码支付API", strRequestUrl, headParamsJsonStr, requestJsonStr);
                LogHelper.WriteDebugLog(typeof(HeZiHaoDaPaymentAPI), strLogRequest);

                string strReponse = "";
                try
                {
                    strReponse = HttpHelper.PostDataGetHtml(strRequestUrl, requestJsonStr, true, headParams);
                }
                catch (Exception ex)
                {
                    // On a failed call strReponse stays "", so the next block produces a model
                    // whose errorDesc is empty.
                    LogHelper.WriteErrorLog(typeof(HeZiHaoDaPaymentAPI), "接口发生异常:" + ex.Message, ex);
                }
                try
                {
                    // A null or empty reply skips parsing; a reply that is not valid JSON may make
                    // FromJson throw, which lands in the catch below.
                    if (strReponse != null && strReponse.Length > 0)
                        model = JsonHelper.FromJson<Model.HeZiHaoDa.HDBarcodePayReturnInfo>(strReponse);

                    // Callers get an object instead of null when the reply was empty or parsed to
                    // null; the raw text is kept in errorDesc for diagnosis.
                    if (model == null)
                    {
                        model = new BelleRa.Model.HeZiHaoDa.HDBarcodePayReturnInfo();
                        model.errorDesc = strReponse;
                    }
                }
                catch (Exception ex)
                {
                    // If FromJson throws, the null check above is skipped, so model stays null and
                    // the caller receives null rather than an error model.
                    LogHelper.WriteErrorLog(typeof(HeZiHaoDaPaymentAPI), "接口发生异常:" + ex.Message, ex);
                }

                // The second log pairs the request body with the raw response; the headers are not
                // repeated.
                strLogRequest = string.Format("{0} - 请求:url:{1},请求主体:{2}, 响应:{3}",
                    "核子微信支付宝二维码支付API", strRequestUrl, requestJsonStr, strReponse);
                LogHelper.WriteDebugLog(typeof(HeZiHaoDaPaymentAPI), strLogRequest);
            }
            // Null only when the body was empty or parsing threw; otherwise a parsed model or one
            // carrying errorDesc.
            return model;
        }

        //	订单查询
        //根据订单查询当前订单是否支付成功。
        //access_token		数字口令		请求时Token
        //merchant_no	         商户号	        商户号  
        //terminal_id		   终端号		终端号
        //out_trade_no		        商户订单号		商户订单号 
        public static Model.HeZiHaoDa.HDOrderQueryDataInfo HeZiHaoDaPayQuery(string merchant_no, string terminal_id, string access_token, string out_trade_no)
        {
            string strRequestUrl = string.Format("{0}://{1}{2}/v1/api/mall/bank/consume/queryorder", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            Model.HeZiHaoDa.HDOrderQueryDataInfo model = null;

            // The body carries only the merchant number and the order number, with no nonce. Two
            // queries for the same order in the same second therefore hash identical input.
            string requestJsonStr = JsonHelper.ToJson(new Dictionary<string, string>()
            {
                { "merchant_no", merchant_no },
                { "out_trade_no", out_trade_no }

            });
            if (requestJsonStr != null && requestJsonStr.Length > 0)
            {
                Dictionary<string, string> headParams = HeZiHaoDaPublicParameters(m_strHDAppID, m_strHDAppSecret, requestJsonStr);
                string headParamsJsonStr = JsonHelper.ToJson(headParams);

                string strLogRequest = string.Format("{0} - 请求:url:{1},请求头:{2},请求主体:{3}",
                    "核子微信支付宝订单查询API", strRequestUrl, headParamsJsonStr, requestJsonStr);
                LogHelper.WriteDebugLog(typeof(HeZiHaoDaPaymentAPI), strLogRequest);

                string strReponse = "";
                try
                {
                    strReponse = HttpHelper.PostDataGetHtml(strRequestUrl, requestJsonStr, true, headParams);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(HeZiHaoDaPaymentAPI), "接口发生异常:" + ex.Message, ex);
                }

                // The same rules as in the payment method apply: empty replies give a model with
                // errorDesc, and a parse exception leaves model null.
                try
                {
                    if (strReponse != null && strReponse.Length > 0)
                        model = JsonHelper.FromJson<Model.HeZiHaoDa.HDOrderQueryDataInfo>(strReponse);

                    if (model == null)
                    {
                        model = new BelleRa.Model.HeZiHaoDa.HDOrderQueryDataInfo();
                        model.errorDesc = strReponse;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(HeZiHaoDaPaymentAPI), "接口发生异常:" + ex.Message, ex);
                }

                strLogRequest = string.Format("{0} - 请求:url:{1},请求主体:{2}, 响应:{3}",
                    "核子微信支付宝订单查询API", strRequestUrl, requestJsonStr, strReponse);
                LogHelper.WriteDebugLog(typeof(HeZiHaoDaPaymentAPI), strLogRequest);
            }
            // Null when serialization produced nothing or parsing threw.
            return model;
        }

        //	订单退款
        //客户在交易成功后，发起退款操作。商户可以发起多次退款，累计退款金额不能大于交易成功总金额。
        //表格
        //【输入参数】
        //access_token		数字口令		请求时Token
        //merchant_no	         商户号	        商户号  
        //terminal_id		   终端号		终端号
        //out_order_no		商户订单号		商户订单号 
        //refund_fee		退款金额		退款金额 单位为分 
        //out_refund_trade_no	退款单号		退款单号 
        public static Model.HeZiHaoDa.HDPayRefundReturnInfo HeZiHaoDaPayRefund(string merchant_no, string terminal_id, string access_token, string out_order_no, string refund_fee, string out_refund_trade_no)
        {
            string strRequestUrl = string.Format("{0}://{1}{2}/v1/api/mall/bank/consume/refund", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            Model.HeZiHaoDa.HDPayRefundReturnInfo model = null;

            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("merchant_no", merchant_no);
            data.Add("terminal_id", terminal_id);
            data.Add("out_refund_trade_no", out_refund_trade_no);
            // The caller's out_order_no is sent under the key out_trade_no to identify the
            // original order; out_refund_trade_no above names this particular refund.
            data.Add("out_trade_no", out_order_no);
            // A string amount in cents passed through as given; for example, "150" means 1.50 in
            // the main currency unit.
            data.Add("refund_fee", refund_fee);
            string requestJsonStr = JsonHelper.ToJson(data);
            if (requestJsonStr != null && requestJsonStr.Length > 0)
            {
                Dictionary<string, string> headParams = HeZiHaoDaPublicParameters(m_strHDAppID, m_strHDAppSecret, requestJsonStr);
                string headParamsJsonStr = JsonHelper.ToJson(headParams);

                string strLogRequest = string.Format("{0} - 请求:url:{1},请求头:{2},请求主体:{3}",
                    "核子微信支付宝订单退款API", strRequestUrl, headParamsJsonStr, requestJsonStr);
                LogHelper.WriteDebugLog(typeof(HeZiHaoDaPaymentAPI), strLogRequest);

                string strReponse = "";
                try
                {
                    strReponse = HttpHelper.PostDataGetHtml(strRequestUrl, requestJsonStr, true, headParams);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(HeZiHaoDaPaymentAPI), "接口发生异常:" + ex.Message, ex);
                }

                try
                {
                    // A refund reply follows the same parse path: empty text skips parsing, and an
                    // exception leaves model null.
                    if (strReponse != null && strReponse.Length > 0)
                        model = JsonHelper.FromJson<Model.HeZiHaoDa.HDPayRefundReturnInfo>(strReponse);

                    if (model == null)
                    {
                        model = new BelleRa.Model.HeZiHaoDa.HDPayRefundReturnInfo();
                        model.errorDesc = strReponse;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(HeZiHaoDaPaymentAPI), "接口发生异常:" + ex.Message, ex);
                }

                strLogRequest = string.Format("{0} - 请求:url:{1},请求主体:{2}, 响应:{3}",
                    "核子微信支付宝订单退款API", strRequestUrl, requestJsonStr, strReponse);
                LogHelper.WriteDebugLog(typeof(HeZiHaoDaPaymentAPI), strLogRequest);
            }
            // Null only on empty serialization or a parse exception.
            return model;
        }
        /// <summary>
        /// 用户扫码付款 -- 为本平台的私有支付方式
        /// </summary>
        /// <param name="merchant_no">商户号</param>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">数字口令</param>
        /// <param name="terminal_trace">支付申请码</param>
        /// <param name="total_fee">交易金额 单位为分</param>
        //	用户扫码付款
        //客户出示付款申请码，商户扫描付款申请码发起交易。客户需要在支付前正确设置好支付方式，支持支付宝、
        //微信、银联卡快捷支付，如果客户未设置支付方式则无法将付款申请码变成二维码，只能由门店内店员输入数字。
        //【输入参数】
        //access_token		数字口令		请求时Token
        //merchant_no	         商户号	        商户号  
        //terminal_id		   终端号		终端号
        //terminal_trace	支付申请码		支付申请码
        //total_fee			交易金额		交易金额 单位为分 
        public static Model.HeZiHaoDa.HDUserScanQRCodeReturnInfo HeZiHaoDaUserScanQRCodeToPay(string merchant_no, string terminal_id, string access_token, string terminal_trace, string total_fee)
        {
            string strRequestUrl = string.Format("{0}://{1}{2}/v1/api/mall/bank/pay", ZENRAREN_HTTP_API_PROTOCOL, ZENRAREN_HTTP_API_ADDRESS, ZENRAREN_HTTP_API_PATH);
            Model.HeZiHaoDa.HDUserScanQRCodeReturnInfo model = null;

            Dictionary<string, string> data = new Dictionary<string, string>();
            // Adds a nonce to the signed body, as the authorization-code payment does.
            int nextRand = new Random().Next(1000, 9999);

            data.Add("merchant_no", merchant_no);
            data.Add("terminal_id", terminal_id);
            // The code the customer shows is sent under the key out_trade_no; this route sends no
            // auth_no, unlike HeZiHaoDaBarCodePay.
            data.Add("out_trade_no", terminal_trace);
            data.Add("total_fee", total_fee);
            data.Add("nonce", nextRand.ToString());
            string requestJsonStr = JsonHelper.ToJson(data);

            if (requestJsonStr != null && requestJsonStr.Length > 0)
            {
                Dictionary<string, string> headParams = HeZiHaoDaPublicParameters(m_strHDAppID, m_strHDAppSecret, requestJsonStr);
                string headParamsJsonStr = JsonHelper.ToJson(headParams);

                // The log label is the same text as in HeZiHaoDaBarCodePay, so only the URL in the
                // log line tells the two routes apart.
                string strLogRequest = string.Format("{0} - 请求:url:{1},请求头:{2},请求主体:{3}",
                    "核子微信支付宝二维码支付API", strRequestUrl, headParamsJsonStr, requestJsonStr);
                LogHelper.WriteDebugLog(typeof(HeZiHaoDaPaymentAPI), strLogRequest);

                string strReponse = "";
                try
                {
                    strReponse = HttpHelper.PostDataGetHtml(strRequestUrl, requestJsonStr, true, headParams);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(HeZiHaoDaPaymentAPI), "接口发生异常:" + ex.Message, ex);
                }
                try
                {
                    // The reply is parsed into the payment-code result type, with the same null
                    // and exception handling as the other methods.
                    if (strReponse != null && strReponse.Length > 0)
                        model = JsonHelper.FromJson<Model.HeZiHaoDa.HDUserScanQRCodeReturnInfo>(strReponse);

                    if (model == null)
                    {
                        model = new BelleRa.Model.HeZiHaoDa.HDUserScanQRCodeReturnInfo();
                        model.errorDesc = strReponse;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(typeof(HeZiHaoDaPaymentAPI), "接口发生异常:" + ex.Message, ex);
                }

                strLogRequest = string.Format("{0} - 请求:url:{1},请求主体:{2}, 响应:{3}",
                    "核子微信支付宝二维码支付API", strRequestUrl, requestJsonStr, strReponse);
                LogHelper.WriteDebugLog(typeof(HeZiHaoDaPaymentAPI), strLogRequest);
            }
            // Null when serialization produced nothing or parsing threw; otherwise a parsed or
            // error-carrying model.
            return model;
        }

        /// <summary>
        /// 生成公共参数
        /// </summary>
        /// <param name="appID">appID</param>
        /// <param name="appSecret">appSecret</param>
        /// <param name="strRequestJsonStr">请求主体的JSON字符串</param>
        private static Dictionary<string, string> HeZiHaoDaPublicParameters(string appID, string appSecret, string strRequestJsonStr)
        {
            // Returns five header entries, which the callers pass to HttpHelper together with the
            // body.
            Dictionary<string, string> headParams = new Dictionary<string, string>();

            // Local time at one-second resolution, 14 digits from year to second. The same string
            // goes into both the hash and a header, so the server can rebuild the input.
            string strTimestamp = DateTime.Now.ToString("yyyyMMddHHmmss");

            // Joined in the order timestamp, secret, body with no separators. For example,
            // timestamp T, secret "abc" and body {"a":"1"} hash the text T followed by
            // abc{"a":"1"}. Reordering breaks verification.
            string dataToSign = strTimestamp + appSecret + strRequestJsonStr;

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // UTF-8 bytes, so non-ASCII body text hashes the same way as on a server that also
            // uses UTF-8.
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(dataToSign);
            // MD5 always yields 16 bytes, whatever the input length.
            byte[] hashBytes = md5.ComputeHash(dataBytes);

            // Base64 of 16 bytes is always 24 characters ending in "==", for example a value like
            // "q1w2...==".
            string strSignature = Convert.ToBase64String(hashBytes);

            // Identifies the caller; the server uses it to look up the matching secret.
            headParams.Add("x_hd_merchant", appID);
            // Must carry the same timestamp string that was hashed, or the rebuilt input differs.
            headParams.Add("x_hd_timestamp", strTimestamp);
            // Fixed protocol version label, sent unchanged with every request.
            headParams.Add("x_hd_version", "v1.0");
            headParams.Add("x_hd_signature", strSignature);
            // Names the hash algorithm so the server knows how to verify x_hd_signature.
            headParams.Add("x_hd_encrypt", "md5");

            return headParams;
        }
    }
}
