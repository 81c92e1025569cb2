/*
 * Declares the ZhangYin reply and empty per-operation subclasses. Its order number is named
 * out_order_no, so it must be mapped by hand into ReadReply's out_trade_no argument.
 */
namespace BelleRa.Model.ZhangYin
{
    /// <summary>
    /// 掌银应答：resultCode 0000成功，1001顾客支付中（退款处理中），其余失败
    /// </summary>
    public class ZYReturnInfo
    {
        /// <summary>
        /// These codes match ReadReply's default success and paying codes.
        /// </summary>
        public string resultCode { get; set; }
        public string errorDesc { get; set; }
        /// <summary>
        /// 掌银订单号
        /// </summary>
        public string out_order_no { get; set; }
        /// <summary>
        /// 交易金额，单位分
        /// </summary>
        public string total_fee { get; set; }
        public string qr_code { get; set; }
    }

    public class ZYBarCodePayReturnInfo : ZYReturnInfo { }

    public class ZYPayQueryReturnInfo : ZYReturnInfo { }

    public class ZYUserScanQRCodeReturnInfo : ZYReturnInfo { }

    public class ZYPayRefundReturnInfo : ZYReturnInfo { }
}
