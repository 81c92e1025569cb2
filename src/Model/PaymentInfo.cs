/*
 * Plain data holders carry a payment order, a query or a refund to the payment code and carry its
 * outcome back. PayQueryInfo and PayRefundInfo each wrap a PaymentInfo that is already created,
 * and add the platform order number. Amounts are strings in yuan. Every string field starts empty
 * rather than null, and every enum field starts as SaoBei or WeChat.
 */
namespace BelleRa.Model
{
    /// <summary>
    /// 支付订单信息（条码支付、用户扫码支付）
    /// </summary>
    public class PaymentInfo
    {
        /// <summary>
        /// Merchant number, terminal id and access token together identify the caller to the
        /// platform; for AHNongJin the work key from sign-in is used as the access token.
        /// </summary>
        public string m_merchant_no = "";
        public string m_terminal_id = "";
        public string m_access_token = "";
        /// <summary>
        /// 终端交易唯一标识
        /// </summary>
        public string m_terminal_trace = "";
        /// <summary>
        /// 支付条码
        /// </summary>
        public string m_auth_no = "";
        /// <summary>
        /// 交易金额，单位元
        /// </summary>
        public string m_total_fee = "";
        /// <summary>
        /// Chooses the payment provider the order goes to; SaoBei unless set.
        /// </summary>
        public ZENRARENPaymentPlatformEnum m_platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei;
        public string m_subject = "";
        public string m_operatorIdAndName = "";
        public string m_terminalIP = "";
        public string m_storeNum = "";
        /// <summary>
        /// POS流水号
        /// </summary>
        public string m_trace_no = "";
        /// <summary>
        /// 订单生成时间（用户扫码支付）
        /// </summary>
        public string m_terminal_trace_time = "";
        /// <summary>
        /// The wallet the customer pays with when scanning the code; WeChat unless set.
        /// </summary>
        public PayType m_userPayType = PayType.PayType_WeChat;
        /// <summary>
        /// 条码支付结果委托，随订单交给线程
        /// </summary>
        public OnlinePaymentBarCodePayResultDelegate m_delegateBarCodePayResult = null;
    }

    /// <summary>
    /// 交易查询信息
    /// </summary>
    public class PayQueryInfo
    {
        /// <summary>
        /// Created here so a caller can fill the order fields directly without allocating it first.
        /// </summary>
        public PaymentInfo m_paymentInfo = new PaymentInfo();
        /// <summary>
        /// 支付平台订单号
        /// </summary>
        public string m_out_trade_no = "";
    }

    /// <summary>
    /// 交易退款信息
    /// </summary>
    public class PayRefundInfo
    {
        /// <summary>
        /// Refund pay type, kept apart from the nested order's m_userPayType.
        /// </summary>
        public PayType m_pay_type = PayType.PayType_WeChat;
        public PaymentInfo m_paymentInfo = new PaymentInfo();
        /// <summary>
        /// 退款金额，单位元
        /// </summary>
        public string m_refund_fee = "";
        /// <summary>
        /// 支付平台订单号
        /// </summary>
        public string m_out_trade_no = "";
        /// <summary>
        /// 退款单号
        /// </summary>
        public string m_refund_request_no = "";
        /// <summary>
        /// Operator and platform are set on the refund itself, in addition to the nested
        /// PaymentInfo's fields of the same names.
        /// </summary>
        public string m_operatorIdAndName = "";
        public ZENRARENPaymentPlatformEnum m_platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei;
    }

    /// <summary>
    /// 支付、查询、退款的结果
    /// </summary>
    public class PaymentResultInfo
    {
        /// <summary>
        /// Success：服务商给出了最终答复；Timeout：等待超时，或没有得到可读的答复
        /// </summary>
        public ZENRARENPaymentErrorCode m_errorCode = ZENRARENPaymentErrorCode.ZENRARENPayErrorCode_Success;
        /// <summary>
        /// 已支付（退款时为已退款）
        /// </summary>
        public bool m_isSuccess = false;
        /// <summary>
        /// 服务商的返回码
        /// </summary>
        public string m_result_code = "";
        /// <summary>
        /// 服务商的返回信息
        /// </summary>
        public string m_result_msg = "";
        /// <summary>
        /// Platform, pay type and terminal trace tell which order and provider this result belongs
        /// to.
        /// </summary>
        public ZENRARENPaymentPlatformEnum m_platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei;
        public PayType m_pay_type = PayType.PayType_WeChat;
        public string m_terminal_trace = "";
        /// <summary>
        /// 支付平台订单号
        /// </summary>
        public string m_out_trade_no = "";
        /// <summary>
        /// 交易金额，单位元
        /// </summary>
        public string m_total_fee = "";
        /// <summary>
        /// 退款金额，单位元
        /// </summary>
        public string m_refund_fee = "";
        /// <summary>
        /// 用户扫码支付的二维码内容
        /// </summary>
        public string m_qrcode_url = "";
    }

    /// <summary>
    /// 子商户信息查询的结果
    /// </summary>
    public class MerchantsQueryResultInfo
    {
        /// <summary>
        /// Stays false unless the query succeeds, so an unfilled result reads as a failure.
        /// </summary>
        public bool m_isSuccess = false;
        public string m_result_msg = "";
        public string m_merchant_no = "";
        public string m_merchant_name = "";
        public string m_merchants_url = "";
    }
}
