/*
 * Declares the LiMaFu reply shape, with empty subclasses for pay, user-scan and refund replies.
 */
namespace BelleRa.Model.LiMaFu
{
    /// <summary>
    /// 立马付应答：return_code 01成功，03顾客支付中（退款处理中），其余失败
    /// </summary>
    public class LMFReturnInfo
    {
        /// <summary>
        /// LiMaFuPayManager.ReadReply passes 01 and 03 as the success and paying codes to match
        /// this field.
        /// </summary>
        public string return_code { get; set; }
        public string return_msg { get; set; }
        public string out_trade_no { get; set; }
        /// <summary>
        /// 交易金额，单位分
        /// </summary>
        public string total_fee { get; set; }
        /// <summary>
        /// LiMaFuPayManager.ReadReply copies this value into m_qrcode_url when it is non-empty.
        /// </summary>
        public string qr_code { get; set; }
    }

    public class LMFBarCodePayReturnInfo : LMFReturnInfo { }

    public class LMFUserScanQRCodeToPayReturnInfo : LMFReturnInfo { }

    public class LMFPayRefundReturnInfo : LMFReturnInfo { }
}
