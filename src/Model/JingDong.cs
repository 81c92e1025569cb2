/*
 * Declares JingDong key material as PEM text and the reply shape. In the reply, the error message
 * sits in a nested object, and empty subclasses name each operation's reply, including revoke.
 */
namespace BelleRa.Model.JingDong
{
    /// <summary>
    /// 京东支付参数
    /// </summary>
    public class JDParameterInfo
    {
        public string m_publicKeyPem = "";
        public string m_privateKeyPem = "";
    }

    public class JDReturnInfoError
    {
        public string errorMsg { get; set; }
    }

    /// <summary>
    /// 京东应答：result success成功，paying顾客支付中（退款处理中），fail失败
    /// </summary>
    public class JDReturnInfo
    {
        /// <summary>
        /// The amount in this reply is in yuan, whereas ReadReply expects fen: passing "12" there
        /// would give "0.12".
        /// </summary>
        public string result { get; set; }
        /// <summary>
        /// Being a reference property, it stays null unless filled, so reading errorMsg needs a
        /// null-conditional.
        /// </summary>
        public JDReturnInfoError error { get; set; }
        public string out_trade_no { get; set; }
        /// <summary>
        /// 交易金额，单位元
        /// </summary>
        public string total_fee { get; set; }
        public string code_url { get; set; }
    }

    public class JDBarcodePayReturnInfo : JDReturnInfo { }

    public class JDOrderQueryDataInfo : JDReturnInfo { }

    public class JDPayRefundReturnInfo : JDReturnInfo { }

    public class JDPayQueryRefundReturnInfo : JDReturnInfo { }

    public class JDUserScanQRCodeReturnInfo : JDReturnInfo { }

    public class JDRevokeInfo : JDReturnInfo { }
}
