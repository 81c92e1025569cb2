/*
 * Connects the QinHuangDao bank API to the shared online payment flows. Each thread method unboxes
 * its request object, then hands OnlinePaymentManager lambdas that call QinHuangDaoBankPayAPI and
 * pass the reply through ReadReply into the shared PaymentResultInfo. Barcode pay and refund also
 * pass a second lambda for the follow-up query, so when that query runs is left to
 * OnlinePaymentManager. Amounts go through YuanToFen before they are sent.
 */
using BelleRa.Model;
using BelleRa.Model.QinHuangDaoBank;

namespace BelleRa.QinHuangDaoBankPayment
{
    /// <summary>
    /// 秦皇岛银行支付管理类
    /// </summary>
    class QinHuangDaoBankPayManager
    {
        /// <summary>
        /// 读秦皇岛银行的应答：respCode 0000成功，1001顾客支付中（退款处理中）
        /// </summary>
        static bool ReadReply(QHDBankReturnInfo reply, PaymentResultInfo result)
        {
            // The null-conditional reads let a null reply reach OnlinePaymentManager.ReadReply as
            // all-null fields instead of throwing here.
            return OnlinePaymentManager.ReadReply(result, reply?.respCode, reply?.respDesc, reply?.out_trade_no, reply?.total_fee, null);
        }

        /// <summary>
        /// 秦皇岛银行条码支付线程方法：终端流水号作为商户订单号
        /// </summary>
        public static void ThreadQinHuangDaoBankBarCodePayMethod(object barCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)barCodePayInfo;
            // The query lambda reads result.m_out_trade_no at the moment it runs, not the terminal
            // trace, so it uses whatever order number the result holds after the pay step's
            // ReadReply.
            OnlinePaymentManager.RunBarCodePay(info,
                result => ReadReply(QinHuangDaoBankPayAPI.QinHuangDaoBankBarCodePay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, info.m_auth_no, OnlinePaymentManager.YuanToFen(info.m_total_fee)), result),
                result => ReadReply(QinHuangDaoBankPayAPI.QinHuangDaoBankPayQuery(info.m_merchant_no, info.m_terminal_id, info.m_access_token, result.m_out_trade_no), result));
        }

        /// <summary>
        /// 秦皇岛银行交易查询线程方法
        /// </summary>
        public static void ThreadQinHuangDaoBankPayQueryMethod(object payQueryInfo)
        {
            PayQueryInfo info = (PayQueryInfo)payQueryInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // Merchant credentials come from the original payment, while the order number comes
            // from the query info itself.
            OnlinePaymentManager.RunPayQuery(info, ZENRARENPaymentPlatformEnum.ZENRARENPay_QinHuangDaoBank,
                result => ReadReply(QinHuangDaoBankPayAPI.QinHuangDaoBankPayQuery(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token, info.m_out_trade_no), result));
        }

        /// <summary>
        /// 秦皇岛银行交易退款线程方法：退款处理中时查询退款
        /// </summary>
        public static void ThreadQinHuangDaoBankPayRefundMethod(object payRefundInfo)
        {
            PayRefundInfo info = (PayRefundInfo)payRefundInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // Converted once, so the refund and the refund query send the same amount string
            // together with the same refund request number.
            string refund_fee = OnlinePaymentManager.YuanToFen(info.m_refund_fee);
            OnlinePaymentManager.RunPayRefund(info,
                result => ReadReply(QinHuangDaoBankPayAPI.QinHuangDaoBankPayRefund(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token,
                    info.m_out_trade_no, refund_fee, info.m_refund_request_no), result),
                result => ReadReply(QinHuangDaoBankPayAPI.QinHuangDaoBankPayRefundQuery(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token,
                    info.m_out_trade_no, refund_fee, info.m_refund_request_no), result));
        }
    }
}
