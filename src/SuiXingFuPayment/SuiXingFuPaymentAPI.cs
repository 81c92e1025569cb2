/*
 * Holds the SuiXingFu institution number and key pair in static fields and adds them to every
 * request sent to the payment service's suixingfu endpoints. The setter must run first; until then
 * all three fields stay empty strings.
 */
using System.Collections.Generic;

namespace BelleRa.SuiXingFuPayment
{
    /// <summary>
    /// 随行付支付的API（经由支付服务统一接口）
    /// </summary>
    class SuiXingFuPaymentAPI
    {
        private static string m_strInstitutionId = "";
        private static string m_strPrivateKey = "";
        private static string m_strPublicKey = "";

        /// <summary>
        /// 设置随行付的机构号、商户私钥和系统公钥
        /// </summary>
        public static void SetSuiXingFuPayChannelIDAndKey(string strInstitutionId, string strPrivateKey, string strPublicKey)
        {
            m_strInstitutionId = strInstitutionId;
            m_strPrivateKey = strPrivateKey;
            m_strPublicKey = strPublicKey;
        }

        /// <summary>
        /// 随行付统一接口：带上机构号和公钥，用私钥签名
        /// </summary>
        public static Dictionary<string, string> SuiXingFuPayUnifiedIn(string op, Dictionary<string, string> fields, string access_token)
        {
            // The indexer writes into the caller's own dictionary and overwrites any inst_no or
            // access_key it already held. A null setting is sent as an empty string.
            fields["inst_no"] = m_strInstitutionId ?? "";
            fields["access_key"] = m_strPublicKey ?? "";
            return ZENRARENPaymentServiceAPI.PayUnifiedIn("suixingfu", op, fields, m_strPrivateKey);
        }
    }
}
