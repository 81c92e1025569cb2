/*
 * Routes XingYiFu barcode pay, query, refund and customer-scan payment through
 * OnlinePaymentManager's generic service helpers. No setup call is needed here.
 * XingYiFuPayUnifiedIn comes from ZENRARENPaymentServiceAPI.For("xingyifu"), so each request is
 * posted to the xingyifu endpoints and signed with whatever access token the helper supplies. No
 * fields are added beyond those the helper builds, and replies get only the generic reading.
 */
using BelleRa.Model;

namespace BelleRa.XingYiFuPayment
{
    /// <summary>
    /// 星驿付支付管理类（经由支付服务统一接口）
    /// </summary>
    class XingYiFuPayManager
    {
        /// <summary>
        /// 星驿付支付统一接口，用终端访问密钥签名
        /// </summary>
        static readonly PaymentServiceCall XingYiFuPayUnifiedIn = ZENRARENPaymentServiceAPI.For("xingyifu");

        /// <summary>
        /// 星驿付支付条码支付线程方法
        /// </summary>
        public static void ThreadXingYiFuBarCodePayMethod(object barCodePayInfo)
        {
            OnlinePaymentManager.ServiceBarCodePay((PaymentInfo)barCodePayInfo, XingYiFuPayUnifiedIn);
        }

        /// <summary>
        /// 星驿付支付交易查询线程方法
        /// </summary>
        public static void ThreadXingYiFuPayQueryMethod(object payQueryInfo)
        {
            OnlinePaymentManager.ServicePayQuery((PayQueryInfo)payQueryInfo, ZENRARENPaymentPlatformEnum.ZENRARENPay_XingYiFu, XingYiFuPayUnifiedIn);
        }

        /// <summary>
        /// 星驿付支付交易退款线程方法
        /// </summary>
        public static void ThreadXingYiFuPayRefundMethod(object payRefundInfo)
        {
            OnlinePaymentManager.ServicePayRefund((PayRefundInfo)payRefundInfo, XingYiFuPayUnifiedIn);
        }

        /// <summary>
        /// 星驿付支付用户扫码支付线程方法
        /// </summary>
        public static void ThreadXingYiFuUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            OnlinePaymentManager.ServiceUserScanQRCodeToPay((PaymentInfo)scanCodePayInfo, XingYiFuPayUnifiedIn);
        }
    }
}
