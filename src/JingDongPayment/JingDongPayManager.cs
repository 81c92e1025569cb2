/*
 * Runs the four payment operations for one platform on worker threads, pairing JingDongPaymentAPI
 * requests with OnlinePaymentManager's Run* loops. ReadReply maps every reply, using "success" and
 * "paying" as the status values. Bar-code pay adds a cancel keyed by the terminal trace. Refund
 * adds a refund query keyed by order number, terminal trace and refund request number. Both the
 * outgoing amounts and the reported total pass through YuanToFen.
 */
using BelleRa.Model;
using BelleRa.Model.JingDong;

namespace BelleRa.JingDongPayment
{
    /// <summary>
    /// 京东支付管理类
    /// </summary>
    class JingDongPayManager
    {
        /// <summary>
        /// 京东支付参数，由SetJingDongParameter设置
        /// </summary>
        public static JDParameterInfo m_JDParameterInfo = new JDParameterInfo();

        /// <summary>
        /// 读京东的应答：result success成功，paying顾客支付中（退款处理中）；金额单位元
        /// </summary>
        static bool ReadReply(JDReturnInfo reply, PaymentResultInfo result)
        {
            // error?.errorMsg yields null when the reply carries no error object. The total is
            // converted with the same YuanToFen the requests use, so it arrives in the unit of the
            // amounts sent.
            return OnlinePaymentManager.ReadReply(result, reply?.result, reply?.error?.errorMsg, reply?.out_trade_no,
                OnlinePaymentManager.YuanToFen(reply?.total_fee), reply?.code_url, "success", "paying");
        }

        /// <summary>
        /// 京东条码支付线程方法：终端流水号作为商户订单号，超时撤销订单
        /// </summary>
        public static void ThreadJingDongBarCodePayMethod(object barCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)barCodePayInfo;
            // Polling queries with the pay reply's order number. The cancel goes by the terminal
            // trace, which is the order number this request sent, and its outcome is not read.
            OnlinePaymentManager.RunBarCodePay(info,
                result => ReadReply(JingDongPaymentAPI.JingDongBarCodePay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, info.m_auth_no, OnlinePaymentManager.YuanToFen(info.m_total_fee)), result),
                result => ReadReply(JingDongPaymentAPI.JingDongPayQuery(info.m_merchant_no, info.m_terminal_id, info.m_access_token, result.m_out_trade_no), result),
                result => JingDongPaymentAPI.JingDongCancel(info.m_merchant_no, info.m_terminal_id, info.m_access_token, info.m_terminal_trace));
        }

        /// <summary>
        /// 京东交易查询线程方法
        /// </summary>
        public static void ThreadJingDongPayQueryMethod(object payQueryInfo)
        {
            PayQueryInfo info = (PayQueryInfo)payQueryInfo;
            PaymentInfo payment = info.m_paymentInfo;
            OnlinePaymentManager.RunPayQuery(info, ZENRARENPaymentPlatformEnum.ZENRARENPay_JingDong,
                result => ReadReply(JingDongPaymentAPI.JingDongPayQuery(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token, info.m_out_trade_no), result));
        }

        /// <summary>
        /// 京东交易退款线程方法：退款处理中时查询退款
        /// </summary>
        public static void ThreadJingDongPayRefundMethod(object payRefundInfo)
        {
            PayRefundInfo info = (PayRefundInfo)payRefundInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // The refund query carries no access token; it sends merchant, terminal, order number,
            // terminal trace and the same refund request number as the refund.
            OnlinePaymentManager.RunPayRefund(info,
                result => ReadReply(JingDongPaymentAPI.JingDongPayRefund(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token,
                    info.m_out_trade_no, OnlinePaymentManager.YuanToFen(info.m_refund_fee), info.m_refund_request_no), result),
                result => ReadReply(JingDongPaymentAPI.JingDongPayRefundQuery(payment.m_merchant_no, payment.m_terminal_id,
                    info.m_out_trade_no, payment.m_terminal_trace, info.m_refund_request_no), result));
        }

        /// <summary>
        /// 京东用户扫码支付线程方法
        /// </summary>
        public static void ThreadJingDongUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)scanCodePayInfo;
            // Polling uses the order number read from the QR reply.
            OnlinePaymentManager.RunUserScanQRCodeToPay(info,
                result => ReadReply(JingDongPaymentAPI.JingDongUserScanQRCodeToPay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, OnlinePaymentManager.YuanToFen(info.m_total_fee)), result),
                result => ReadReply(JingDongPaymentAPI.JingDongPayQuery(info.m_merchant_no, info.m_terminal_id, info.m_access_token, result.m_out_trade_no), result));
        }
    }
}
