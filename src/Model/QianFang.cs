/*
 * Declares QianFang parameters and reply shapes. The merchants-query reply adds shop fields to the
 * common base.
 */
namespace BelleRa.Model.QianFang
{
    /// <summary>
    /// 钱方支付参数
    /// </summary>
    public class QFParameterInfo
    {
        public string m_code = "";
        public string m_key = "";
        /// <summary>
        /// ThreadQianFangMerchantsQueryMethod queries the merchant held here.
        /// </summary>
        public string m_mchid = "";
    }

    /// <summary>
    /// 钱方应答：respcd 0000成功，1001顾客支付中，其余失败
    /// </summary>
    public class QFReturnInfo
    {
        /// <summary>
        /// QianFangPayManager.ReadReply reads this with ReadReply's default codes. It uses syssn as
        /// the order number and txamt as the fen amount.
        /// </summary>
        public string respcd { get; set; }
        public string resperr { get; set; }
        /// <summary>
        /// 钱方系统流水号
        /// </summary>
        public string syssn { get; set; }
        /// <summary>
        /// 交易金额，单位分
        /// </summary>
        public string txamt { get; set; }
        /// <summary>
        /// 支付类型，见QianFangPayTypeEnum
        /// </summary>
        public string pay_type { get; set; }
        public string qrcode { get; set; }
    }

    public class QFBarcodePayReturnInfo : QFReturnInfo { }

    public class QFPayQueryReturnInfo : QFReturnInfo { }

    public class QFPayRefundReturnInfo : QFReturnInfo { }

    public class QFUserScanQRCodeReturnInfo : QFReturnInfo { }

    /// <summary>
    /// QianFangPayManager copies mchid, shopname and url into MerchantsQueryResultInfo.
    /// </summary>
    public class QFMerchantsQueryReturnInfo : QFReturnInfo
    {
        public string mchid { get; set; }
        public string shopname { get; set; }
        public string url { get; set; }
    }
}
