/*
 * Runs LiMaFu payments through the shared polling flows, using direct LiMaFuPaymentAPI calls
 * instead of the unified service call. Each thread method casts its argument and builds a lambda
 * for the first request and another for the follow-up query. Both lambdas are read by the local
 * ReadReply. Amounts go out in fen via YuanToFen, and order numbers from earlier replies are read
 * back from result.m_out_trade_no.
 */
using BelleRa.Model;
using BelleRa.Model.LiMaFu;

namespace BelleRa.LiMaFuPayment
{
    /// <summary>
    /// 立马付支付管理类
    /// </summary>
    class LiMaFuPayManager
    {
        /// <summary>
        /// 读立马付的应答：return_code 01成功，03顾客支付中（退款处理中）
        /// </summary>
        static bool ReadReply(LMFReturnInfo reply, PaymentResultInfo result)
        {
            // Passes 01 and 03 instead of ReadReply's defaults 0000 and 1001. A 03 reply keeps the
            // flow polling and a 01 reply sets m_isSuccess. A null reply reads as having no code,
            // so it is marked as a timeout and stops polling.
            return OnlinePaymentManager.ReadReply(result, reply?.return_code, reply?.return_msg, reply?.out_trade_no, reply?.total_fee, reply?.qr_code,
                "01", "03");
        }

        /// <summary>
        /// 立马付条码支付线程方法
        /// </summary>
        public static void ThreadLiMaFuBarCodePayMethod(object barCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)barCodePayInfo;
            // The query lambda uses result.m_out_trade_no, which holds the order number that
            // ReadReply stored from the pay reply, and sends an empty time.
            OnlinePaymentManager.RunBarCodePay(info,
                result => ReadReply(LiMaFuPaymentAPI.LiMaFuBarCodePay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, info.m_auth_no, OnlinePaymentManager.YuanToFen(info.m_total_fee), info.m_terminalIP), result),
                result => ReadReply(LiMaFuPaymentAPI.LiMaFuPayQuery(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, result.m_out_trade_no, ""), result));
        }

        /// <summary>
        /// 立马付交易查询线程方法
        /// </summary>
        public static void ThreadLiMaFuPayQueryMethod(object payQueryInfo)
        {
            PayQueryInfo info = (PayQueryInfo)payQueryInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // Queries once by the caller's order number from info, not by a number from any reply.
            OnlinePaymentManager.RunPayQuery(info, ZENRARENPaymentPlatformEnum.ZENRARENPay_LiMaFu,
                result => ReadReply(LiMaFuPaymentAPI.LiMaFuPayQuery(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token,
                    payment.m_terminal_trace, info.m_out_trade_no, ""), result));
        }

        /// <summary>
        /// 立马付交易退款线程方法：退款处理中时按退款单号查询退款
        /// </summary>
        public static void ThreadLiMaFuPayRefundMethod(object payRefundInfo)
        {
            PayRefundInfo info = (PayRefundInfo)payRefundInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // A 03 reply to the refund starts polling of the refund query, keyed by
            // m_refund_request_no, up to PAY_QUERY_TIMES times.
            OnlinePaymentManager.RunPayRefund(info,
                result => ReadReply(LiMaFuPaymentAPI.LiMaFuPayRefund(info.m_pay_type, payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token,
                    payment.m_terminal_trace, OnlinePaymentManager.YuanToFen(info.m_refund_fee), info.m_out_trade_no), result),
                result => ReadReply(LiMaFuPaymentAPI.LiMaFuPayRefundQuery(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token,
                    payment.m_terminal_trace, info.m_refund_request_no, ""), result));
        }

        /// <summary>
        /// 立马付用户扫码支付线程方法：按下单时间轮询
        /// </summary>
        public static void ThreadLiMaFuUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)scanCodePayInfo;
            // The order call writes the order time into info.m_terminal_trace_time through its out
            // argument, and each later query sends that time. The order lambda must therefore run
            // before any query, and RunUserScanQRCodeToPay keeps that order.
            OnlinePaymentManager.RunUserScanQRCodeToPay(info,
                result => ReadReply(LiMaFuPaymentAPI.LiMaFuUserScanQRCodeToPay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, OnlinePaymentManager.YuanToFen(info.m_total_fee), out info.m_terminal_trace_time), result),
                result => ReadReply(LiMaFuPaymentAPI.LiMaFuPayQuery(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, result.m_out_trade_no, info.m_terminal_trace_time), result));
        }
    }
}
