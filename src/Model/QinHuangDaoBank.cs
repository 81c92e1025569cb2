/*
 * Declares the QinHuangDaoBank reply, which has a code, description, order number and fen amount
 * but no QR field. The empty subclasses name the pay, query and refund replies.
 */
namespace BelleRa.Model.QinHuangDaoBank
{
    /// <summary>
    /// 秦皇岛银行应答：respCode 0000成功，1001顾客支付中（退款处理中），其余失败
    /// </summary>
    public class QHDBankReturnInfo
    {
        /// <summary>
        /// These codes match ReadReply's default success and paying codes.
        /// </summary>
        public string respCode { get; set; }
        public string respDesc { get; set; }
        public string out_trade_no { get; set; }
        /// <summary>
        /// 交易金额，单位分
        /// </summary>
        public string total_fee { get; set; }
    }

    public class QHDBankBarcodePayReturnInfo : QHDBankReturnInfo { }

    public class QHDBankOrderQueryDataInfo : QHDBankReturnInfo { }

    public class QHDBankPayRefundReturnInfo : QHDBankReturnInfo { }
}
