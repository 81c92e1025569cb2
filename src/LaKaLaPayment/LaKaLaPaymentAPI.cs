/*
 * Adapts the shared service call for LaKaLa by adding a company name, stored once in a static
 * field, to every request's fields.
 */
using System.Collections.Generic;

namespace BelleRa.LaKaLaPayment
{
    /// <summary>
    /// 拉卡拉支付的API（经由支付服务统一接口）
    /// </summary>
    class LaKaLaPaymentAPI
    {
        private static string m_companyName = "";

        /// <summary>
        /// 设置拉卡拉的企业名称
        /// </summary>
        public static void SetLaKaLaPayOtherInfo(string strCompanyName)
        {
            m_companyName = strCompanyName;
        }

        /// <summary>
        /// 拉卡拉统一接口：带上企业名称，用终端访问密钥签名
        /// </summary>
        public static Dictionary<string, string> LaKaLaPayUnifiedIn(string op, Dictionary<string, string> fields, string access_token)
        {
            fields["company_name"] = m_companyName ?? "";
            // Unlike KaiDianBao, the caller's access_token is passed on unchanged as the key.
            return ZENRARENPaymentServiceAPI.PayUnifiedIn("lakala", op, fields, access_token);
        }
    }
}
