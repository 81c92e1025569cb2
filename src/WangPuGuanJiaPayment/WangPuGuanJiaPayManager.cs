/*
 * Routes WangPuGuanJia barcode pay, query, refund and customer-scan payment through
 * OnlinePaymentManager's generic service helpers, with no platform-specific reply handling. Each
 * call goes through WangPuGuanJiaPaymentAPI.WangPuGuanJiaPayUnifiedIn, which adds the institution
 * number and public key and signs with the stored private key. SetWangPuGuanJiaPayOtherInfo must
 * therefore run before these threads start, or every request carries empty credentials.
 */
using BelleRa.Model;

namespace BelleRa.WangPuGuanJiaPayment
{
    /// <summary>
    /// 旺铺管家管理类（经由支付服务统一接口）
    /// </summary>
    class WangPuGuanJiaPayManager
    {
        /// <summary>
        /// 旺铺管家条码支付线程方法
        /// </summary>
        public static void ThreadWangPuGuanJiaBarCodePayMethod(object barCodePayInfo)
        {
            OnlinePaymentManager.ServiceBarCodePay((PaymentInfo)barCodePayInfo, WangPuGuanJiaPaymentAPI.WangPuGuanJiaPayUnifiedIn);
        }

        /// <summary>
        /// 旺铺管家交易查询线程方法
        /// </summary>
        public static void ThreadWangPuGuanJiaPayQueryMethod(object payQueryInfo)
        {
            OnlinePaymentManager.ServicePayQuery((PayQueryInfo)payQueryInfo, ZENRARENPaymentPlatformEnum.ZENRARENPay_WangPuGuanJia, WangPuGuanJiaPaymentAPI.WangPuGuanJiaPayUnifiedIn);
        }

        /// <summary>
        /// 旺铺管家交易退款线程方法
        /// </summary>
        public static void ThreadWangPuGuanJiaPayRefundMethod(object payRefundInfo)
        {
            OnlinePaymentManager.ServicePayRefund((PayRefundInfo)payRefundInfo, WangPuGuanJiaPaymentAPI.WangPuGuanJiaPayUnifiedIn);
        }

        /// <summary>
        /// 旺铺管家用户扫码支付线程方法
        /// </summary>
        public static void ThreadWangPuGuanJiaUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            OnlinePaymentManager.ServiceUserScanQRCodeToPay((PaymentInfo)scanCodePayInfo, WangPuGuanJiaPaymentAPI.WangPuGuanJiaPayUnifiedIn);
        }
    }
}
