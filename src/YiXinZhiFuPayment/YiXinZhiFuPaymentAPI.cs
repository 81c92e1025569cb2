/*
 * Adds the configured company name to each YiXin request and signs it with the caller's access
 * token, not a stored key. SetYiXinZhiFuPayOtherInfo should run first.
 */
using System.Collections.Generic;

namespace BelleRa.YiXinZhiFuPayment
{
    /// <summary>
    /// 翼新支付的API（经由支付服务统一接口）
    /// </summary>
    class YiXinZhiFuPaymentAPI
    {
        private static string m_companyName = "";

        /// <summary>
        /// 设置翼新支付的企业名称
        /// </summary>
        public static void SetYiXinZhiFuPayOtherInfo(string strCompanyName)
        {
            m_companyName = strCompanyName;
        }

        /// <summary>
        /// 翼新支付统一接口：带上企业名称，用终端密钥（激活时为系统商密钥）签名
        /// </summary>
        public static Dictionary<string, string> YiXinZhiFuPayUnifiedIn(string op, Dictionary<string, string> fields, string access_token)
        {
            // Overwrites any company_name already in the caller's dictionary. A null setting is
            // sent as an empty string.
            fields["company_name"] = m_companyName ?? "";
            return ZENRARENPaymentServiceAPI.PayUnifiedIn("yixinzhifu", op, fields, access_token);
        }
    }
}
