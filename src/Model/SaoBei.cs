/*
 * Carries the merchant number, inst_no, access token and trace number for one SaoBei sub-merchant
 * query.
 */
namespace BelleRa.Model.SaoBei
{
    /// <summary>
    /// 扫呗子商户信息查询参数
    /// </summary>
    public class SBMerchantsQueryInfo
    {
        public string m_merchant_no = "";
        public string m_inst_no = "";
        public string m_access_token = "";
        public string m_trace_no = "";
    }
}
