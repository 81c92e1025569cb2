/*
 * Holds the YiShengZhiFu company name, institution number and key pair in static fields and adds
 * them to each request sent to the yishengzhifu endpoints. The setter must run first, or the
 * fields remain empty strings.
 */
using System.Collections.Generic;

namespace BelleRa.YiShengZhiFuPayment
{
    /// <summary>
    /// 易生数链的API（经由支付服务统一接口）
    /// </summary>
    class YiShengZhiFuPaymentAPI
    {
        private static string m_companyName = "";
        private static string m_orgId = "";
        private static string m_puKey = "";
        private static string m_prKey = "";

        /// <summary>
        /// 设置易生数链的企业名称、机构号、公钥和私钥
        /// </summary>
        public static void SetYiShengZhiFuPayOtherInfo(string strCompanyName, string orgId, string puKey, string prKey)
        {
            m_companyName = strCompanyName;
            m_orgId = orgId;
            m_puKey = puKey;
            m_prKey = prKey;
        }

        /// <summary>
        /// 易生数链统一接口：带上企业名称、机构号和公钥，用私钥签名
        /// </summary>
        public static Dictionary<string, string> YiShengZhiFuPayUnifiedIn(string op, Dictionary<string, string> fields, string access_token)
        {
            // All three keys are written into the caller's dictionary, replacing any values it
            // already held. Null settings become empty strings.
            fields["company_name"] = m_companyName ?? "";
            fields["inst_no"] = m_orgId ?? "";
            fields["access_key"] = m_puKey ?? "";
            return ZENRARENPaymentServiceAPI.PayUnifiedIn("yishengzhifu", op, fields, m_prKey);
        }
    }
}
