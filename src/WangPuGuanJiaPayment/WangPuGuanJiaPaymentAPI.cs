/*
 * Holds the WangPuGuanJia institution number and key pair in static fields and adds them to each
 * request sent to the wangpuguanjia endpoints. The setter must run before the first request.
 */
using System.Collections.Generic;

namespace BelleRa.WangPuGuanJiaPayment
{
    /// <summary>
    /// 旺铺管家的API（经由支付服务统一接口）
    /// </summary>
    class WangPuGuanJiaPaymentAPI
    {
        private static string m_organizNo = "";
        private static string m_puKey = "";
        private static string m_prKey = "";

        /// <summary>
        /// 设置旺铺管家的机构号、公钥和私钥
        /// </summary>
        public static void SetWangPuGuanJiaPayOtherInfo(string organizNo, string puKey, string prKey)
        {
            m_organizNo = organizNo;
            m_puKey = puKey;
            m_prKey = prKey;
        }

        /// <summary>
        /// 旺铺管家统一接口：带上机构号和公钥，用私钥签名
        /// </summary>
        public static Dictionary<string, string> WangPuGuanJiaPayUnifiedIn(string op, Dictionary<string, string> fields, string access_token)
        {
            // Writes into the caller's dictionary, overwriting any existing inst_no or access_key.
            // A null setting is sent as an empty string.
            fields["inst_no"] = m_organizNo ?? "";
            fields["access_key"] = m_puKey ?? "";
            return ZENRARENPaymentServiceAPI.PayUnifiedIn("wangpuguanjia", op, fields, m_prKey);
        }
    }
}
