/*
 * Implements the four payment operations for one platform on worker threads, pairing
 * CaiKeDuoPaymentAPI requests with OnlinePaymentManager's shared Run* loops. Every reply goes
 * through ReadReply, which maps the platform's reply fields onto PaymentResultInfo. Bar-code pay
 * adds a cancel step keyed by the terminal trace, and refund adds a refund-query step carrying the
 * same fen amount. Amounts are converted from yuan to fen before sending, while reply totals pass
 * through unconverted.
 */
using BelleRa.Model;
using BelleRa.Model.CaiKeDuo;

namespace BelleRa.CaiKeDuoPayment
{
    /// <summary>
    /// 采客多支付管理类（终端号即微笑宝接口密钥）
    /// </summary>
    class CaiKeDuoPayManager
    {
        /// <summary>
        /// 读采客多的应答：resp_code 0000成功，1001顾客支付中（退款处理中）
        /// </summary>
        static bool ReadReply(CKDReturnInfo reply, PaymentResultInfo result)
        {
            // Null-conditional reads let a missing reply reach ReadReply as all nulls instead of
            // throwing. No success or paying codes are passed here, so ReadReply's defaults apply.
            return OnlinePaymentManager.ReadReply(result, reply?.resp_code, reply?.resp_msg, reply?.out_trade_no, reply?.total_fee, reply?.code_url);
        }

        /// <summary>
        /// 采客多条码支付线程方法：按微笑宝订单号轮询，超时撤销订单
        /// </summary>
        public static void ThreadCaiKeDuoBarCodePayMethod(object barCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)barCodePayInfo;
            // The query delegate uses result.m_out_trade_no from the pay reply. The cancel
            // delegate goes by the terminal trace, and its outcome is not read into the result.
            OnlinePaymentManager.RunBarCodePay(info,
                result => ReadReply(CaiKeDuoPaymentAPI.CaiKeDuoBarCodePay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, info.m_auth_no, OnlinePaymentManager.YuanToFen(info.m_total_fee)), result),
                result => ReadReply(CaiKeDuoPaymentAPI.CaiKeDuoPayQuery(info.m_merchant_no, info.m_terminal_id, info.m_access_token, result.m_out_trade_no), result),
                result => CaiKeDuoPaymentAPI.CaiKeDuoPayCancel(info.m_merchant_no, info.m_terminal_id, info.m_access_token, info.m_terminal_trace));
        }

        /// <summary>
        /// 采客多交易查询线程方法
        /// </summary>
        public static void ThreadCaiKeDuoPayQueryMethod(object payQueryInfo)
        {
            PayQueryInfo info = (PayQueryInfo)payQueryInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // Queries the order number supplied by the caller rather than one from a new reply.
            OnlinePaymentManager.RunPayQuery(info, ZENRARENPaymentPlatformEnum.ZENRARENPay_CaiKeDuo,
                result => ReadReply(CaiKeDuoPaymentAPI.CaiKeDuoPayQuery(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token, info.m_out_trade_no), result));
        }

        /// <summary>
        /// 采客多交易退款线程方法：退款处理中时查询退款
        /// </summary>
        public static void ThreadCaiKeDuoPayRefundMethod(object payRefundInfo)
        {
            PayRefundInfo info = (PayRefundInfo)payRefundInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // Converted once, so the refund and the refund query send the identical fen amount.
            string refund_fee = OnlinePaymentManager.YuanToFen(info.m_refund_fee);
            OnlinePaymentManager.RunPayRefund(info,
                result => ReadReply(CaiKeDuoPaymentAPI.CaiKeDuoPayRefund(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token,
                    payment.m_terminal_trace, refund_fee, info.m_out_trade_no), result),
                result => ReadReply(CaiKeDuoPaymentAPI.CaiKeDuoPayRefundQuery(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token,
                    payment.m_terminal_trace, refund_fee, info.m_out_trade_no), result));
        }

        /// <summary>
        /// 采客多用户扫码支付线程方法
        /// </summary>
        public static void ThreadCaiKeDuoUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)scanCodePayInfo;
            // Polling queries with the order number read from the QR reply.
            OnlinePaymentManager.RunUserScanQRCodeToPay(info,
                result => ReadReply(CaiKeDuoPaymentAPI.CaiKeDuoUserScanQRCodeToPay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, OnlinePaymentManager.YuanToFen(info.m_total_fee)), result),
                result => ReadReply(CaiKeDuoPaymentAPI.CaiKeDuoPayQuery(info.m_merchant_no, info.m_terminal_id, info.m_access_token, result.m_out_trade_no), result));
        }
    }
}
