/*
 * Runs QianFang payments through the shared polling flows using direct QianFangPaymentAPI calls.
 * Each thread method casts its argument and passes lambdas that call the API and read the reply
 * with the local ReadReply, which also maps QianFang's pay type onto PayType. ToQianFangPayType
 * does the reverse mapping for user-scan orders, and amounts go out in fen. The merchant query
 * reads the static m_QFParameterInfo and reports through OnlinePaymentManager's merchants-query
 * delegate.
 */
using BelleRa.Model;
using BelleRa.Model.QianFang;

namespace BelleRa.QianFangPayment
{
    /// <summary>
    /// 钱方支付管理类
    /// </summary>
    class QianFangPayManager
    {
        /// <summary>
        /// 钱方支付参数，由SetQianFangParameter设置
        /// </summary>
        public static QFParameterInfo m_QFParameterInfo = new QFParameterInfo();

        /// <summary>
        /// 读钱方的应答：respcd 0000成功，1001顾客支付中
        /// </summary>
        static bool ReadReply(QFReturnInfo reply, PaymentResultInfo result)
        {
            int payType;
            // The pay type changes only for a reply whose pay_type parses as an integer and
            // matches one of the four cases. Any other value, failed replies included, keeps the
            // type set earlier.
            if (reply != null && int.TryParse(reply.pay_type, out payType))
            {
                switch ((QianFangPayTypeEnum)payType)
                {
                    case QianFangPayTypeEnum.QianFangPayType_WeChat:
                        result.m_pay_type = PayType.PayType_WeChat;
                        break;
                    case QianFangPayTypeEnum.QianFangPayType_Alipay:
                        result.m_pay_type = PayType.PayType_Alipay;
                        break;
                    case QianFangPayTypeEnum.QianFangPayType_QQPay:
                        result.m_pay_type = PayType.PayType_QQWallet;
                        break;
                    case QianFangPayTypeEnum.QianFangPayType_YunShanFu:
                        result.m_pay_type = PayType.PayType_UnionpayQRCode;
                        break;
                }
            }
            // Uses syssn as the order number and txamt as the fen amount, with the default codes
            // 0000 and 1001. A null reply has no code, so the result is marked as a timeout and
            // polling stops.
            return OnlinePaymentManager.ReadReply(result, reply?.respcd, reply?.resperr, reply?.syssn, reply?.txamt, reply?.qrcode);
        }

        /// <summary>
        /// PayType对应的钱方支付类型，没有对应的按微信
        /// </summary>
        static QianFangPayTypeEnum ToQianFangPayType(PayType payType)
        {
            switch (payType)
            {
                case PayType.PayType_Alipay:
                    return QianFangPayTypeEnum.QianFangPayType_Alipay;
                case PayType.PayType_QQWallet:
                    return QianFangPayTypeEnum.QianFangPayType_QQPay;
                case PayType.PayType_UnionpayQRCode:
                    return QianFangPayTypeEnum.QianFangPayType_YunShanFu;
                default:
                    // Any PayType outside the three cases above, WeChat included, maps here.
                    return QianFangPayTypeEnum.QianFangPayType_WeChat;
            }
        }

        /// <summary>
        /// 钱方条码支付线程方法：终端流水号作为商户订单号，按钱方流水号轮询
        /// </summary>
        public static void ThreadQianFangBarCodePayMethod(object barCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)barCodePayInfo;
            // The query keys on result.m_out_trade_no, which holds the syssn stored from the pay
            // reply, and sends an empty time.
            OnlinePaymentManager.RunBarCodePay(info,
                result => ReadReply(QianFangPaymentAPI.QianFangBarCodePay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, info.m_auth_no, OnlinePaymentManager.YuanToFen(info.m_total_fee)), result),
                result => ReadReply(QianFangPaymentAPI.QianFangPayQuery(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, result.m_out_trade_no, ""), result));
        }

        /// <summary>
        /// 钱方交易查询线程方法
        /// </summary>
        public static void ThreadQianFangPayQueryMethod(object payQueryInfo)
        {
            PayQueryInfo info = (PayQueryInfo)payQueryInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // Sets ZENRARENPay_QianFang on the result and queries once by the caller's order
            // number.
            OnlinePaymentManager.RunPayQuery(info, ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang,
                result => ReadReply(QianFangPaymentAPI.QianFangPayQuery(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token,
                    payment.m_terminal_trace, info.m_out_trade_no, ""), result));
        }

        /// <summary>
        /// 钱方交易退款线程方法：退款终端流水号作为商户订单号
        /// </summary>
        public static void ThreadQianFangPayRefundMethod(object payRefundInfo)
        {
            PayRefundInfo info = (PayRefundInfo)payRefundInfo;
            PaymentInfo payment = info.m_paymentInfo;
            // No refund query is passed, so a 1001 reply is delivered as is. The order number goes
            // fourth and the terminal trace sixth, unlike the pay and query calls, which send the
            // terminal trace fourth.
            OnlinePaymentManager.RunPayRefund(info,
                result => ReadReply(QianFangPaymentAPI.QianFangPayRefund(payment.m_merchant_no, payment.m_terminal_id, payment.m_access_token,
                    info.m_out_trade_no, OnlinePaymentManager.YuanToFen(info.m_refund_fee), payment.m_terminal_trace), result));
        }

        /// <summary>
        /// 钱方用户扫码支付线程方法
        /// </summary>
        public static void ThreadQianFangUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)scanCodePayInfo;
            // The order call sets info.m_terminal_trace_time through its out argument before any
            // query reads it. The requested PayType is translated by ToQianFangPayType.
            OnlinePaymentManager.RunUserScanQRCodeToPay(info,
                result => ReadReply(QianFangPaymentAPI.QianFangUserScanQRCodeToPay(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, OnlinePaymentManager.YuanToFen(info.m_total_fee), out info.m_terminal_trace_time, ToQianFangPayType(info.m_userPayType)), result),
                result => ReadReply(QianFangPaymentAPI.QianFangPayQuery(info.m_merchant_no, info.m_terminal_id, info.m_access_token,
                    info.m_terminal_trace, result.m_out_trade_no, info.m_terminal_trace_time), result));
        }

        /// <summary>
        /// 钱方子商户信息查询线程方法：查询SetQianFangParameter设置的商户
        /// </summary>
        public static void ThreadQianFangMerchantsQueryMethod()
        {
            // Reads m_QFParameterInfo.m_mchid, so the parameters must be set before this runs.
            QFMerchantsQueryReturnInfo reply = QianFangPaymentAPI.QianFangQueryMerchants(m_QFParameterInfo.m_mchid);
            MerchantsQueryResultInfo result = new MerchantsQueryResultInfo();
            // On a null reply, the result goes out as constructed, with none of the fields below
            // set.
            if (reply != null)
            {
                // Only 0000 counts as success; this query has no paying state.
                result.m_isSuccess = reply.respcd == "0000";
                result.m_result_msg = reply.resperr ?? "";
                result.m_merchant_no = reply.mchid ?? "";
                result.m_merchant_name = reply.shopname ?? "";
                result.m_merchants_url = reply.url ?? "";
            }
            // Uses OnlinePaymentManager's static delegate; when it is null, the result is dropped.
            OnlinePaymentManager.delegateOnlinePaymentMerchantsQueryResult?.Invoke(result);
        }
    }
}
