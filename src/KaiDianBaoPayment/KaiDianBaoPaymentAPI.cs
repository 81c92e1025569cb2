/*
 * Adapts the shared service call for KaiDianBao. SetKaiDianBaoPayOtherInfo stores a channel code
 * and two keys in static fields that every later call reads. KaiDianBaoPayUnifiedIn adds the first
 * two to the request fields and passes the third on as the key.
 */
using System.Collections.Generic;

namespace BelleRa.KaiDianBaoPayment
{
    /// <summary>
    /// 开店宝的API（经由支付服务统一接口）
    /// </summary>
    class KaiDianBaoPaymentAPI
    {
        private static string m_channelCode = "";
        private static string m_puKey = "";
        private static string m_prKey = "";

        /// <summary>
        /// 设置开店宝的渠道编号、公钥和私钥
        /// </summary>
        public static void SetKaiDianBaoPayOtherInfo(string channelCode, string puKey, string prKey)
        {
            m_channelCode = channelCode;
            m_puKey = puKey;
            m_prKey = prKey;
        }

        /// <summary>
        /// 开店宝统一接口：带上渠道编号和公钥，用私钥签名
        /// </summary>
        public static Dictionary<string, string> KaiDianBaoPayUnifiedIn(string op, Dictionary<string, string> fields, string access_token)
        {
            // Writes into the caller's dictionary, replacing any inst_no or access_key already
            // present.
            fields["inst_no"] = m_channelCode ?? "";
            fields["access_key"] = m_puKey ?? "";
            // The access_token argument is not used here; m_prKey goes in its place.
            return ZENRARENPaymentServiceAPI.PayUnifiedIn("kaidianbao", op, fields, m_prKey);
        }
    }
}
