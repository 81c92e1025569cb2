/*
 * Declares the CaiKeDuo reply shape. The base class carries the code, message, order number, fen
 * amount and QR link. The empty subclasses name each operation's reply without adding members.
 */
namespace BelleRa.Model.CaiKeDuo
{
    /// <summary>
    /// 采客多应答（XML子节点）：resp_code 0000成功，1001顾客支付中（退款处理中），其余失败
    /// </summary>
    public class CKDReturnInfo
    {
        /// <summary>
        /// These codes match OnlinePaymentManager.ReadReply's default success and paying codes, so
        /// no override is needed.
        /// </summary>
        public string resp_code { get; set; }
        public string resp_msg { get; set; }
        /// <summary>
        /// 微笑宝全局订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 交易金额，单位分
        /// </summary>
        public string total_fee { get; set; }
        public string code_url { get; set; }
    }

    public class CKDBarCodePayReturnInfo : CKDReturnInfo { }

    public class CKDPayQueryReturnInfo : CKDReturnInfo { }

    public class CKDPayRefundReturnInfo : CKDReturnInfo { }

    public class CKDPayRefundQueryReturnInfo : CKDReturnInfo { }

    public class CKDUserScanQRCodeToPayReturnInfo : CKDReturnInfo { }
}
