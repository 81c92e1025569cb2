/*
 * Routes YiXin barcode pay, query, refund and customer-scan payment through OnlinePaymentManager's
 * generic helpers via YiXinZhiFuPaymentAPI.YiXinZhiFuPayUnifiedIn, which signs each request with
 * the access token it is given. Activation reuses the ShouQianBa provider and terminal model
 * types. It reads the static m_YXZFServiceProviderInfo, so that object must be filled before the
 * thread starts. The resulting terminal info, or null, is reported through
 * delegateOnlinePaymentYiXinZhiFuPayActivateResult.
 */
using System.Collections.Generic;
using BelleRa.Model;
using BelleRa.Model.ShouQianBa;

namespace BelleRa.YiXinZhiFuPayment
{
    /// <summary>
    /// 翼新支付管理类（经由支付服务统一接口）
    /// </summary>
    class YiXinZhiFuPayManager
    {
        /// <summary>
        /// 翼新支付服务商激活信息，由YiXinPayActivate设置
        /// </summary>
        public static SQBServiceProviderInfo m_YXZFServiceProviderInfo = new SQBServiceProviderInfo();

        /// <summary>
        /// 翼新支付条码支付线程方法
        /// </summary>
        public static void ThreadYiXinZhiFuBarCodePayMethod(object barCodePayInfo)
        {
            OnlinePaymentManager.ServiceBarCodePay((PaymentInfo)barCodePayInfo, YiXinZhiFuPaymentAPI.YiXinZhiFuPayUnifiedIn);
        }

        /// <summary>
        /// 翼新支付交易查询线程方法
        /// </summary>
        public static void ThreadYiXinZhiFuPayQueryMethod(object payQueryInfo)
        {
            OnlinePaymentManager.ServicePayQuery((PayQueryInfo)payQueryInfo, ZENRARENPaymentPlatformEnum.ZENRARENPay_YiXinZhiFu, YiXinZhiFuPaymentAPI.YiXinZhiFuPayUnifiedIn);
        }

        /// <summary>
        /// 翼新支付交易退款线程方法
        /// </summary>
        public static void ThreadYiXinZhiFuPayRefundMethod(object payRefundInfo)
        {
            OnlinePaymentManager.ServicePayRefund((PayRefundInfo)payRefundInfo, YiXinZhiFuPaymentAPI.YiXinZhiFuPayUnifiedIn);
        }

        /// <summary>
        /// 翼新支付用户扫码支付线程方法
        /// </summary>
        public static void ThreadYiXinZhiFuUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            OnlinePaymentManager.ServiceUserScanQRCodeToPay((PaymentInfo)scanCodePayInfo, YiXinZhiFuPaymentAPI.YiXinZhiFuPayUnifiedIn);
        }

        /// <summary>
        /// 翼新支付服务商激活线程方法：用系统商密钥签名，下发终端号和终端密钥，被拒绝时回调null
        /// </summary>
        public static void ThreadYiXinZhiFuPayActivate()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Unlike the ShouQianBa activation, no vendor_sn is sent. Null values become empty
            // strings, so the three keys are always signed.
            fields.Add("appid", m_YXZFServiceProviderInfo.appid ?? "");
            fields.Add("code", m_YXZFServiceProviderInfo.code ?? "");
            fields.Add("device_id", m_YXZFServiceProviderInfo.device_id ?? "");
            // vendor_key serves as the signing key because the terminal key is what activation
            // hands out. The company name is added inside YiXinZhiFuPayUnifiedIn.
            SQBTerminalInfo terminalInfo = OnlinePaymentManager.ReadTerminalInfo(
                YiXinZhiFuPaymentAPI.YiXinZhiFuPayUnifiedIn("activate", fields, m_YXZFServiceProviderInfo.vendor_key));
            OnlinePaymentManager.delegateOnlinePaymentYiXinZhiFuPayActivateResult?.Invoke(terminalInfo);
        }
    }
}
