/*
 * Runs the four payment operations and the POS sign-in for one platform on worker threads. It
 * turns each operation into AHNongJinPaymentAPI requests and hands them to OnlinePaymentManager's
 * shared Run* loops, through delegates that read the reply into a PaymentResultInfo. The sign-in
 * must come first: it stores the issued batch number in the static m_terminalInfo, which every
 * pay, query and refund request reads. Its work key is what callers then pass in as the access
 * token. A refused sign-in leaves the earlier terminal info in place and reports null.
 */
using System.Collections.Generic;
using BelleRa.Model;
using BelleRa.Model.AnHuiNongJin;

namespace BelleRa.AnHuiNongJinPay
{
    /// <summary>
    /// 安徽农金支付管理类：先POS签到，签到下发的工作密钥作为access_token
    /// </summary>
    class AHNongJinPayManager
    {
        /// <summary>
        /// 最近一次签到的终端信息，支付、查询、退款使用其批次号
        /// </summary>
        public static AHNongJinTerminalInfo m_terminalInfo = new AHNongJinTerminalInfo();

        /// <summary>
        /// 安徽农金条码支付线程方法
        /// </summary>
        public static void ThreadAHNongJinBarCodePayMethod(object barCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)barCodePayInfo;
            // Read once, so the pay request and all of its polling queries carry the same batch
            // number even if another sign-in replaces m_terminalInfo meanwhile.
            string batch_no = m_terminalInfo.batch_no;
            // Both the trace number and the terminal trace go with every request, and the amount
            // goes out in fen. No cancel delegate is passed, unlike the CaiKeDuo and JingDong
            // bar-code pays.
            OnlinePaymentManager.RunBarCodePay(info,
                result => OnlinePaymentManager.ReadServiceReply(AHNongJinPaymentAPI.AHNongJinBarCodePay(batch_no, info.m_trace_no, info.m_merchant_no, info.m_terminal_id,
                    info.m_access_token, info.m_terminal_trace, info.m_auth_no, OnlinePaymentManager.YuanToFen(info.m_total_fee)), result),
                result => OnlinePaymentManager.ReadServiceReply(AHNongJinPaymentAPI.AHNongJinPayQuery(batch_no, info.m_trace_no, info.m_merchant_no, info.m_terminal_id,
                    info.m_access_token, info.m_terminal_trace, result.m_out_trade_no), result));
        }

        /// <summary>
        /// 安徽农金交易查询线程方法
        /// </summary>
        public static void ThreadAHNongJinPayQueryMethod(object payQueryInfo)
        {
            PayQueryInfo info = (PayQueryInfo)payQueryInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // Here the batch number is read inside the delegate, so each call uses whatever the
            // latest successful sign-in stored.
            OnlinePaymentManager.RunPayQuery(info, ZENRARENPaymentPlatformEnum.ZENRARENPay_AnHuiNongJin,
                result => OnlinePaymentManager.ReadServiceReply(AHNongJinPaymentAPI.AHNongJinPayQuery(m_terminalInfo.batch_no, payment.m_trace_no, payment.m_merchant_no,
                    payment.m_terminal_id, payment.m_access_token, payment.m_terminal_trace, info.m_out_trade_no), result));
        }

        /// <summary>
        /// 安徽农金交易退款线程方法
        /// </summary>
        public static void ThreadAHNongJinPayRefundMethod(object payRefundInfo)
        {
            PayRefundInfo info = (PayRefundInfo)payRefundInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // Reads the batch number live, as the query does. The refund carries the original
            // order number and the refund amount in fen.
            OnlinePaymentManager.RunPayRefund(info,
                result => OnlinePaymentManager.ReadServiceReply(AHNongJinPaymentAPI.AHNongJinPayRefund(m_terminalInfo.batch_no, payment.m_trace_no, payment.m_merchant_no,
                    payment.m_terminal_id, payment.m_access_token, payment.m_terminal_trace, OnlinePaymentManager.YuanToFen(info.m_refund_fee), info.m_out_trade_no), result));
        }

        /// <summary>
        /// 安徽农金用户扫码支付线程方法
        /// </summary>
        public static void ThreadAHNongJinUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)scanCodePayInfo;
            string batch_no = m_terminalInfo.batch_no;
            // The polling query passes an extra false argument that the bar-code polling does not
            // pass.
            OnlinePaymentManager.RunUserScanQRCodeToPay(info,
                result => OnlinePaymentManager.ReadServiceReply(AHNongJinPaymentAPI.AHNongJinNativePayGetQRCode(batch_no, info.m_trace_no, info.m_merchant_no, info.m_terminal_id,
                    info.m_access_token, info.m_terminal_trace, OnlinePaymentManager.YuanToFen(info.m_total_fee)), result),
                result => OnlinePaymentManager.ReadServiceReply(AHNongJinPaymentAPI.AHNongJinPayQuery(batch_no, info.m_trace_no, info.m_merchant_no, info.m_terminal_id,
                    info.m_access_token, info.m_terminal_trace, result.m_out_trade_no, false), result));
        }

        /// <summary>
        /// 安徽农金POS签到线程方法：用终端PIN_KEY签名，下发批次号和工作密钥，被拒绝时回调null
        /// </summary>
        public static void ThreadAnHuiNongJinPayCheckIn(object ahNongJinTerminalInfo)
        {
            AHNongJinTerminalInfo terminalInfo = (AHNongJinTerminalInfo)ahNongJinTerminalInfo;
            Dictionary<string, string> reply = AHNongJinPaymentAPI.AHNongJinSignIn(terminalInfo.merchant_no, terminalInfo.terminal_no, terminalInfo.merchant_key);
            // Only respcd 0000 counts as success; any other code, or a missing one, is treated as
            // a refusal. The passed object is reused as the result.
            if (OnlinePaymentManager.Value(reply, "respcd") == "0000")
            {
                terminalInfo.batch_no = OnlinePaymentManager.Value(reply, "batch_no");
                terminalInfo.work_key = OnlinePaymentManager.Value(reply, "work_key");
                // Replaces the shared terminal info only on success, after both fields are filled,
                // so a refused sign-in keeps the earlier batch number in use.
                m_terminalInfo = terminalInfo;
            }
            else
            {
                terminalInfo = null;
            }
            // With no subscriber the result is simply dropped.
            OnlinePaymentManager.delegateOnlinePaymentAnHuiNongJinPayCheckInResult?.Invoke(terminalInfo);
        }
    }
}
