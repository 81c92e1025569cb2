/*
 * Routes SuiXingFu barcode pay, query, refund and customer-scan payment to OnlinePaymentManager's
 * generic service helpers, with no platform-specific reply handling. Every call goes through
 * SuiXingFuPaymentAPI.SuiXingFuPayUnifiedIn, which adds the institution number and public key and
 * signs with the stored private key. SetSuiXingFuPayChannelIDAndKey must therefore run before any
 * of these threads start, or the requests carry empty values.
 */
using BelleRa.Model;

namespace BelleRa.SuiXingFuPayment
{
    /// <summary>
    /// 随行付支付管理类（经由支付服务统一接口）
    /// </summary>
    class SuiXingFuPayManager
    {
        /// <summary>
        /// 随行付支付条码支付线程方法
        /// </summary>
        public static void ThreadSuiXingFuBarCodePayMethod(object barCodePayInfo)
        {
            OnlinePaymentManager.ServiceBarCodePay((PaymentInfo)barCodePayInfo, SuiXingFuPaymentAPI.SuiXingFuPayUnifiedIn);
        }

        /// <summary>
        /// 随行付支付交易查询线程方法
        /// </summary>
        public static void ThreadSuiXingFuPayQueryMethod(object payQueryInfo)
        {
            OnlinePaymentManager.ServicePayQuery((PayQueryInfo)payQueryInfo, ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFu, SuiXingFuPaymentAPI.SuiXingFuPayUnifiedIn);
        }

        /// <summary>
        /// 随行付支付交易退款线程方法
        /// </summary>
        public static void ThreadSuiXingFuPayRefundMethod(object payRefundInfo)
        {
            OnlinePaymentManager.ServicePayRefund((PayRefundInfo)payRefundInfo, SuiXingFuPaymentAPI.SuiXingFuPayUnifiedIn);
        }

        /// <summary>
        /// 随行付支付用户扫码支付线程方法
        /// </summary>
        public static void ThreadSuiXingFuUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            OnlinePaymentManager.ServiceUserScanQRCodeToPay((PaymentInfo)scanCodePayInfo, SuiXingFuPaymentAPI.SuiXingFuPayUnifiedIn);
        }
    }
}
