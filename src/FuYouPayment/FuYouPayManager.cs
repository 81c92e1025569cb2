/*
 * Routes each of the four payment operations for one platform to OnlinePaymentManager's generic
 * Service* helpers, with FuYouPaymentAPI.FuYouPayUnifiedIn as the transport. Each method here only
 * casts the thread argument and picks the matching helper. Institution fields and signing are
 * added inside that transport, not here.
 */
using BelleRa.Model;

namespace BelleRa.FuYouPayment
{
    /// <summary>
    /// 富友支付管理类（经由支付服务统一接口）
    /// </summary>
    class FuYouPayManager
    {
        /// <summary>
        /// 富友支付条码支付线程方法
        /// </summary>
        public static void ThreadFuYouBarCodePayMethod(object barCodePayInfo)
        {
            OnlinePaymentManager.ServiceBarCodePay((PaymentInfo)barCodePayInfo, FuYouPaymentAPI.FuYouPayUnifiedIn);
        }

        /// <summary>
        /// 富友支付交易查询线程方法
        /// </summary>
        public static void ThreadFuYouPayQueryMethod(object payQueryInfo)
        {
            // Only the query helper also takes the platform value.
            OnlinePaymentManager.ServicePayQuery((PayQueryInfo)payQueryInfo, ZENRARENPaymentPlatformEnum.ZENRARENPay_FuYou, FuYouPaymentAPI.FuYouPayUnifiedIn);
        }

        /// <summary>
        /// 富友支付交易退款线程方法
        /// </summary>
        public static void ThreadFuYouPayRefundMethod(object payRefundInfo)
        {
            OnlinePaymentManager.ServicePayRefund((PayRefundInfo)payRefundInfo, FuYouPaymentAPI.FuYouPayUnifiedIn);
        }

        /// <summary>
        /// 富友支付用户扫码支付线程方法
        /// </summary>
        public static void ThreadFuYouUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            OnlinePaymentManager.ServiceUserScanQRCodeToPay((PaymentInfo)scanCodePayInfo, FuYouPaymentAPI.FuYouPayUnifiedIn);
        }
    }
}
