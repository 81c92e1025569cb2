/*
 * Holds one platform's institution number, signing key and company name in static fields, and
 * wraps the payment service's unified call with them. SetFuYouPayChannelIDAndKey must run first;
 * until then requests go out with empty values.
 */
using System.Collections.Generic;

namespace BelleRa.FuYouPayment
{
    /// <summary>
    /// 富友支付的API（经由支付服务统一接口）
    /// </summary>
    class FuYouPaymentAPI
    {
        /// <summary>
        /// Static, so one setting serves every thread, and a later call to the setter applies to
        /// all requests made after it.
        /// </summary>
        private static string m_strInstitutionId = "";
        private static string m_strKey = "";
        private static string m_companyName = "";

        /// <summary>
        /// 设置富友的机构号、md5密钥和企业名称
        /// </summary>
        public static void SetFuYouPayChannelIDAndKey(string strInstitutionId, string strKey, string strCompanyName)
        {
            m_strInstitutionId = strInstitutionId;
            m_strKey = strKey;
            m_companyName = strCompanyName;
        }

        /// <summary>
        /// 富友统一接口：带上机构号和企业名称，用md5密钥签名
        /// </summary>
        public static Dictionary<string, string> FuYouPayUnifiedIn(string op, Dictionary<string, string> fields, string access_token)
        {
            // Writes into the caller's dictionary, overwriting any inst_no or company_name already
            // there. The ?? guards against null having been passed to the setter.
            fields["inst_no"] = m_strInstitutionId ?? "";
            fields["company_name"] = m_companyName ?? "";
            return ZENRARENPaymentServiceAPI.PayUnifiedIn("fuyou", op, fields, m_strKey);
        }
    }
}
