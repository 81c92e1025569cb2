/*
 * Runs ZhangYin bar-code pay, user-scan QR pay, payment query and refund on worker threads. Each
 * thread method casts its argument and hands OnlinePaymentManager one or two lambdas that call
 * ZhangYinPaymentAPI. Every lambda passes the API's reply through ReadReply, so all four paths
 * fill a PaymentResultInfo the same way. Every query identifies the payment by its
 * m_terminal_trace.
 */
using BelleRa.Model;
using BelleRa.Model.ZhangYin;

namespace BelleRa.ZhangYinPayment
{
    /// <summary>
    /// 掌银支付管理类
    /// </summary>
    class ZhangYinPayManager
    {
        /// <summary>
        /// 读掌银的应答：resultCode 0000成功，1001顾客支付中（退款处理中）
        /// </summary>
        static bool ReadReply(ZYReturnInfo reply, PaymentResultInfo result)
        {
            // If reply is null, the null-conditional reads pass null for every field instead of
            // throwing here. The arguments go to OnlinePaymentManager.ReadReply in this order:
            // result, code, message, order number, amount and QR code.
            return OnlinePaymentManager.ReadReply(result, reply?.resultCode, reply?.errorDesc, reply?.out_order_no, reply?.total_fee, reply?.qr_code);
        }

        /// <summary>
        /// 掌银条码支付线程方法：终端流水号作为外部订单号，按它轮询
        /// </summary>
        public static void ThreadZhangYinBarCodePayMethod(object barCodePayInfo)
        {
            // The cast throws if the thread was started with anything other than a PaymentInfo.
            PaymentInfo info = (PaymentInfo)barCodePayInfo;
            // The first lambda sends the payment with the amount converted by YuanToFen. The
            // second lambda re-queries the same payment by terminal trace.
            OnlinePaymentManager.RunBarCodePay(info,
                result => ReadReply(ZhangYinPaymentAPI.ZhangYinBarCodePay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, info.m_auth_no, OnlinePaymentManager.YuanToFen(info.m_total_fee)), result),
                result => ReadReply(ZhangYinPaymentAPI.ZhangYinPayQuery(info.m_merchant_no, info.m_access_token, info.m_terminal_trace), result));
        }

        /// <summary>
        /// 掌银交易查询线程方法：按终端流水号查询
        /// </summary>
        public static void ThreadZhangYinPayQueryMethod(object payQueryInfo)
        {
            PayQueryInfo info = (PayQueryInfo)payQueryInfo;
            // The query reuses the merchant number, access token and terminal trace of the
            // original payment.
            PaymentInfo payment = info.m_paymentInfo;
            OnlinePaymentManager.RunPayQuery(info, ZENRARENPaymentPlatformEnum.ZENRARENPay_ZhangYin,
                result => ReadReply(ZhangYinPaymentAPI.ZhangYinPayQuery(payment.m_merchant_no, payment.m_access_token, payment.m_terminal_trace), result));
        }

        /// <summary>
        /// 掌银交易退款线程方法：退款处理中时查询退款
        /// </summary>
        public static void ThreadZhangYinPayRefundMethod(object payRefundInfo)
        {
            PayRefundInfo info = (PayRefundInfo)payRefundInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // The refund amount and order number come from the PayRefundInfo, while the merchant,
            // terminal, token and trace come from the original payment. The second lambda queries
            // the refund by both the trace and the order number.
            OnlinePaymentManager.RunPayRefund(info,
                result => ReadReply(ZhangYinPaymentAPI.ZhangYinPayRefund(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token,
                    payment.m_terminal_trace, info.m_out_trade_no, OnlinePaymentManager.YuanToFen(info.m_refund_fee)), result),
                result => ReadReply(ZhangYinPaymentAPI.ZhangYinPayRefundQuery(payment.m_merchant_no, payment.m_access_token,
                    payment.m_terminal_trace, info.m_out_trade_no), result));
        }

        /// <summary>
        /// 掌银用户扫码支付线程方法
        /// </summary>
        public static void ThreadZhangYinUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)scanCodePayInfo;
            // Unlike bar-code pay, no auth code is sent, and the reply's qr_code reaches the
            // result through ReadReply.
            OnlinePaymentManager.RunUserScanQRCodeToPay(info,
                result => ReadReply(ZhangYinPaymentAPI.ZhangYinUserScanQRCodeToPay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, OnlinePaymentManager.YuanToFen(info.m_total_fee)), result),
                result => ReadReply(ZhangYinPaymentAPI.ZhangYinPayQuery(info.m_merchant_no, info.m_access_token, info.m_terminal_trace), result));
        }
    }
}
