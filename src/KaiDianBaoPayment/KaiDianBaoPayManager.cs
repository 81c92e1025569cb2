/*
 * Connects the KaiDianBao channel to the shared service flows. Each thread method casts its object
 * argument to the info type the flow expects. It then hands that info to the matching
 * OnlinePaymentManager.Service* method, with KaiDianBaoPaymentAPI.KaiDianBaoPayUnifiedIn as the
 * call. The object parameter fits the ParameterizedThreadStart signature, and a wrong argument
 * type throws InvalidCastException. Results reach the caller through the delegates the flows
 * invoke.
 */
using BelleRa.Model;

namespace BelleRa.KaiDianBaoPayment
{
    /// <summary>
    /// 开店宝管理类（经由支付服务统一接口）
    /// </summary>
    class KaiDianBaoPayManager
    {
        /// <summary>
        /// 开店宝条码支付线程方法
        /// </summary>
        public static void ThreadKaiDianBaoBarCodePayMethod(object barCodePayInfo)
        {
            OnlinePaymentManager.ServiceBarCodePay((PaymentInfo)barCodePayInfo, KaiDianBaoPaymentAPI.KaiDianBaoPayUnifiedIn);
        }

        /// <summary>
        /// 开店宝交易查询线程方法
        /// </summary>
        public static void ThreadKaiDianBaoPayQueryMethod(object payQueryInfo)
        {
            // The platform is passed in because RunPayQuery stamps it on the result, replacing the
            // value copied from the payment info.
            OnlinePaymentManager.ServicePayQuery((PayQueryInfo)payQueryInfo, ZENRARENPaymentPlatformEnum.ZENRARENPay_KaiDianBao, KaiDianBaoPaymentAPI.KaiDianBaoPayUnifiedIn);
        }

        /// <summary>
        /// 开店宝交易退款线程方法
        /// </summary>
        public static void ThreadKaiDianBaoPayRefundMethod(object payRefundInfo)
        {
            OnlinePaymentManager.ServicePayRefund((PayRefundInfo)payRefundInfo, KaiDianBaoPaymentAPI.KaiDianBaoPayUnifiedIn);
        }

        /// <summary>
        /// 开店宝用户扫码支付线程方法
        /// </summary>
        public static void ThreadKaiDianBaoUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            OnlinePaymentManager.ServiceUserScanQRCodeToPay((PaymentInfo)scanCodePayInfo, KaiDianBaoPaymentAPI.KaiDianBaoPayUnifiedIn);
        }
    }
}
