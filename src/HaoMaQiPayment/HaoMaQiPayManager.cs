/*
 * Maps the four payment operations for one platform onto OnlinePaymentManager's generic Service*
 * helpers. All four share one PaymentServiceCall, built once from the "haomaqi" service name when
 * the class is first used.
 */
using BelleRa.Model;

namespace BelleRa.HaoMaQiPayment
{
    /// <summary>
    /// 好码齐支付管理类（经由支付服务统一接口）
    /// </summary>
    class HaoMaQiPayManager
    {
        /// <summary>
        /// 好码齐支付统一接口，用终端访问密钥签名
        /// </summary>
        static readonly PaymentServiceCall HaoMaQiPayUnifiedIn = ZENRARENPaymentServiceAPI.For("haomaqi");

        /// <summary>
        /// 好码齐支付条码支付线程方法
        /// </summary>
        public static void ThreadHaoMaQiBarCodePayMethod(object barCodePayInfo)
        {
            // Unlike the FuYou wrapper, no institution fields are added before the call.
            OnlinePaymentManager.ServiceBarCodePay((PaymentInfo)barCodePayInfo, HaoMaQiPayUnifiedIn);
        }

        /// <summary>
        /// 好码齐支付交易查询线程方法
        /// </summary>
        public static void ThreadHaoMaQiPayQueryMethod(object payQueryInfo)
        {
            OnlinePaymentManager.ServicePayQuery((PayQueryInfo)payQueryInfo, ZENRARENPaymentPlatformEnum.ZENRARENPay_HaoMaQi, HaoMaQiPayUnifiedIn);
        }

        /// <summary>
        /// 好码齐支付交易退款线程方法
        /// </summary>
        public static void ThreadHaoMaQiPayRefundMethod(object payRefundInfo)
        {
            // The refund goes through the same shared call as the pay and the query.
            OnlinePaymentManager.ServicePayRefund((PayRefundInfo)payRefundInfo, HaoMaQiPayUnifiedIn);
        }

        /// <summary>
        /// 好码齐支付用户扫码支付线程方法
        /// </summary>
        public static void ThreadHaoMaQiUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            OnlinePaymentManager.ServiceUserScanQRCodeToPay((PaymentInfo)scanCodePayInfo, HaoMaQiPayUnifiedIn);
        }
    }
}
