/*
 * Routes YiShengZhiFu barcode pay, query, refund and customer-scan payment through
 * OnlinePaymentManager's generic service helpers, with no platform-specific reply handling. Every
 * call goes through YiShengZhiFuPaymentAPI.YiShengZhiFuPayUnifiedIn, which adds the company name,
 * institution number and public key and signs with the stored private key.
 * SetYiShengZhiFuPayOtherInfo must run before these threads start.
 */
using BelleRa.Model;

namespace BelleRa.YiShengZhiFuPayment
{
    /// <summary>
    /// 易生数链管理类（经由支付服务统一接口）
    /// </summary>
    class YiShengZhiFuPayManager
    {
        /// <summary>
        /// 易生数链条码支付线程方法
        /// </summary>
        public static void ThreadYiShengZhiFuBarCodePayMethod(object barCodePayInfo)
        {
            OnlinePaymentManager.ServiceBarCodePay((PaymentInfo)barCodePayInfo, YiShengZhiFuPaymentAPI.YiShengZhiFuPayUnifiedIn);
        }

        /// <summary>
        /// 易生数链交易查询线程方法
        /// </summary>
        public static void ThreadYiShengZhiFuPayQueryMethod(object payQueryInfo)
        {
            OnlinePaymentManager.ServicePayQuery((PayQueryInfo)payQueryInfo, ZENRARENPaymentPlatformEnum.ZENRARENPay_YiShengZhiFu, YiShengZhiFuPaymentAPI.YiShengZhiFuPayUnifiedIn);
        }

        /// <summary>
        /// 易生数链交易退款线程方法
        /// </summary>
        public static void ThreadYiShengZhiFuPayRefundMethod(object payRefundInfo)
        {
            OnlinePaymentManager.ServicePayRefund((PayRefundInfo)payRefundInfo, YiShengZhiFuPaymentAPI.YiShengZhiFuPayUnifiedIn);
        }

        /// <summary>
        /// 易生数链用户扫码支付线程方法
        /// </summary>
        public static void ThreadYiShengZhiFuUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            OnlinePaymentManager.ServiceUserScanQRCodeToPay((PaymentInfo)scanCodePayInfo, YiShengZhiFuPaymentAPI.YiShengZhiFuPayUnifiedIn);
        }
    }
}
