/*
 * Runs the four payment operations for one platform on worker threads, handing HeZiHaoDaPaymentAPI
 * requests to OnlinePaymentManager's Run* loops. Every reply is read through ReadReply, with
 * SUCCESS and USERPAYING as the success and paying codes. The terminal trace is sent as the order
 * number, and QR polling queries by it, while bar-code polling uses the order number from the pay
 * reply. Neither bar-code pay nor refund passes a cancel or refund-query step.
 */
using BelleRa.Model;
using BelleRa.Model.HeZiHaoDa;

namespace BelleRa.HeZiHaoDaPayment
{
    /// <summary>
    /// 合仔豪达支付管理类
    /// </summary>
    class HeZiHaoDaPayManager
    {
        /// <summary>
        /// 合仔豪达支付参数，由SetHeZiHaoDaParameter设置
        /// </summary>
        public static HDParameterInfo m_HDParameterInfo = new HDParameterInfo();

        /// <summary>
        /// 读合仔豪达的应答：result_code SUCCESS成功，USERPAYING顾客支付中
        /// </summary>
        static bool ReadReply(HDReturnInfo reply, PaymentResultInfo result)
        {
            // The message comes from errorDesc, and total_fee passes through unconverted; a null
            // reply yields nulls throughout.
            return OnlinePaymentManager.ReadReply(result, reply?.result_code, reply?.errorDesc, reply?.out_trade_no, reply?.total_fee, reply?.code_url,
                "SUCCESS", "USERPAYING");
        }

        /// <summary>
        /// 合仔豪达条码支付线程方法：终端流水号作为商户订单号
        /// </summary>
        public static void ThreadHeZiHaoDaBarCodePayMethod(object barCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)barCodePayInfo;
            // No cancel delegate is passed, unlike the CaiKeDuo and JingDong bar-code pays.
            OnlinePaymentManager.RunBarCodePay(info,
                result => ReadReply(HeZiHaoDaPaymentAPI.HeZiHaoDaBarCodePay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, info.m_auth_no, OnlinePaymentManager.YuanToFen(info.m_total_fee)), result),
                result => ReadReply(HeZiHaoDaPaymentAPI.HeZiHaoDaPayQuery(info.m_merchant_no, info.m_terminal_id, info.m_access_token, result.m_out_trade_no), result));
        }

        /// <summary>
        /// 合仔豪达交易查询线程方法
        /// </summary>
        public static void ThreadHeZiHaoDaPayQueryMethod(object payQueryInfo)
        {
            PayQueryInfo info = (PayQueryInfo)payQueryInfo;
            PaymentInfo payment = info.m_paymentInfo;
            OnlinePaymentManager.RunPayQuery(info, ZENRARENPaymentPlatformEnum.ZENRARENPay_HeZiHaoDa,
                result => ReadReply(HeZiHaoDaPaymentAPI.HeZiHaoDaPayQuery(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token, info.m_out_trade_no), result));
        }

        /// <summary>
        /// 合仔豪达交易退款线程方法
        /// </summary>
        public static void ThreadHeZiHaoDaPayRefundMethod(object payRefundInfo)
        {
            PayRefundInfo info = (PayRefundInfo)payRefundInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // The caller's refund request number goes with the refund. With no second delegate,
            // the refund reply alone is read into the result.
            OnlinePaymentManager.RunPayRefund(info,
                result => ReadReply(HeZiHaoDaPaymentAPI.HeZiHaoDaPayRefund(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token,
                    info.m_out_trade_no, OnlinePaymentManager.YuanToFen(info.m_refund_fee), info.m_refund_request_no), result));
        }

        /// <summary>
        /// 合仔豪达用户扫码支付线程方法：终端流水号作为商户订单号
        /// </summary>
        public static void ThreadHeZiHaoDaUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)scanCodePayInfo;
            // Polling queries by info.m_terminal_trace, the order number this request sent, rather
            // than by a number read from the QR reply.
            OnlinePaymentManager.RunUserScanQRCodeToPay(info,
                result => ReadReply(HeZiHaoDaPaymentAPI.HeZiHaoDaUserScanQRCodeToPay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, OnlinePaymentManager.YuanToFen(info.m_total_fee)), result),
                result => ReadReply(HeZiHaoDaPaymentAPI.HeZiHaoDaPayQuery(info.m_merchant_no, info.m_terminal_id, info.m_access_token, info.m_terminal_trace), result));
        }
    }
}
