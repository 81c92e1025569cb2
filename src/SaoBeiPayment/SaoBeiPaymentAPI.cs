/*
 * Builds a signed link that the customer opens to place and pay a SaoBei order, and hands back the
 * order-creation time that the later poll must reuse. The five order fields are signed with the
 * terminal access token through ZENRARENPaymentServiceAPI.GetSign. They are then appended,
 * URL-escaped, to the service's wappay address.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelleRa.SaoBeiPayment
{
    /// <summary>
    /// 扫呗支付的API（经由支付服务统一接口）
    /// </summary>
    class SaoBeiPaymentAPI
    {
        /// <summary>
        /// 生成扫呗WAP支付链接，顾客打开链接即下单支付
        /// </summary>
        /// <param name="merchant_no">商户号</param>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">终端访问密钥</param>
        /// <param name="terminal_trace">终端交易唯一标识</param>
        /// <param name="total_fee">交易金额，单位元</param>
        /// <param name="strSystemTime">订单生成时间，轮询时使用</param>
        /// <returns>签名后的WAP支付链接</returns>
        public static string SaoBeiWapSDKPayGetURL(string merchant_no, string terminal_id, string access_token, string terminal_trace, string total_fee, out string strSystemTime)
        {
            // Local time in 14-digit yyyyMMddHHmmss form. It is sent as terminal_time and also
            // returned, so the polling query can send the identical value.
            strSystemTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add("merchant_no", merchant_no ?? "");
            fields.Add("terminal_id", terminal_id ?? "");
            fields.Add("terminal_trace", terminal_trace ?? "");
            fields.Add("terminal_time", strSystemTime);
            fields.Add("total_fee", OnlinePaymentManager.YuanToFen(total_fee) ?? "");
            // Signed before key_sign is added, so the signature covers only the five fields above,
            // over their unescaped values.
            fields.Add("key_sign", ZENRARENPaymentServiceAPI.GetSign(fields, access_token));
            return ZENRARENPaymentServiceAPI.GetURL("saobei", "wappay") + "?"
                + string.Join("&", fields.Select(f => f.Key + "=" + Uri.EscapeDataString(f.Value)));
        }
    }
}
