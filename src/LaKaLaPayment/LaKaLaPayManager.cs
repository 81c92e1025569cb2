/*
 * Connects the LaKaLa channel to the shared service flows. Each thread method casts its object
 * argument, which fits the ParameterizedThreadStart signature, to PaymentInfo, PayQueryInfo or
 * PayRefundInfo. It then calls the matching OnlinePaymentManager.Service* method with
 * LaKaLaPaymentAPI.LaKaLaPayUnifiedIn as the call. Results reach the caller through the flows'
 * delegates.
 */
using BelleRa.Model;

namespace BelleRa.LaKaLaPayment
{
    /// <summary>
    /// 拉卡拉支付管理类（经由支付服务统一接口）
    /// </summary>
    class LaKaLaPayManager
    {
        /// <summary>
        /// 拉卡拉支付条码支付线程方法
        /// </summary>
        public static void ThreadLaKaLaBarCodePayMethod(object barCodePayInfo)
        {
            OnlinePaymentManager.ServiceBarCodePay((PaymentInfo)barCodePayInfo, LaKaLaPaymentAPI.LaKaLaPayUnifiedIn);
        }

        /// <summary>
        /// 拉卡拉支付交易查询线程方法
        /// </summary>
        public static void ThreadLaKaLaPayQueryMethod(object payQueryInfo)
        {
            // The platform is passed in because RunPayQuery sets it on the result, overriding the
            // payment info's value.
            OnlinePaymentManager.ServicePayQuery((PayQueryInfo)payQueryInfo, ZENRARENPaymentPlatformEnum.ZENRARENPay_LaKaLa, LaKaLaPaymentAPI.LaKaLaPayUnifiedIn);
        }

        /// <summary>
        /// 拉卡拉支付交易退款线程方法
        /// </summary>
        public static void ThreadLaKaLaPayRefundMethod(object payRefundInfo)
        {
            OnlinePaymentManager.ServicePayRefund((PayRefundInfo)payRefundInfo, LaKaLaPaymentAPI.LaKaLaPayUnifiedIn);
        }

        /// <summary>
        /// 拉卡拉支付用户扫码支付线程方法
        /// </summary>
        public static void ThreadLaKaLaUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            OnlinePaymentManager.ServiceUserScanQRCodeToPay((PaymentInfo)scanCodePayInfo, LaKaLaPaymentAPI.LaKaLaPayUnifiedIn);
        }
    }
}
