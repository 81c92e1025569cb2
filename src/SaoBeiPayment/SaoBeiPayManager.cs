/*
 * Routes SaoBei barcode pay, query, refund and customer-scan polling through
 * OnlinePaymentManager's generic service helpers. All of these share one SaoBeiPayUnifiedIn
 * delegate, which posts to the payment service's saobei endpoints signed with the caller's access
 * token. The merchants query takes no argument and reads the static m_merchantsQueryInfo instead,
 * so that field must be filled before its thread starts. Its outcome goes to
 * delegateOnlinePaymentMerchantsQueryResult rather than being returned.
 */
using System.Collections.Generic;
using BelleRa.Model;
using BelleRa.Model.SaoBei;

namespace BelleRa.SaoBeiPayment
{
    /// <summary>
    /// 扫呗支付管理类（经由支付服务统一接口）
    /// </summary>
    class SaoBeiPayManager
    {
        /// <summary>
        /// 子商户信息查询参数，由QueryMerchants设置
        /// </summary>
        public static SBMerchantsQueryInfo m_merchantsQueryInfo = new SBMerchantsQueryInfo();

        /// <summary>
        /// 扫呗统一接口，用访问密钥签名
        /// </summary>
        static readonly PaymentServiceCall SaoBeiPayUnifiedIn = ZENRARENPaymentServiceAPI.For("saobei");

        /// <summary>
        /// 扫呗条码支付线程方法
        /// </summary>
        public static void ThreadSaoBeiBarCodePayMethod(object barCodePayInfo)
        {
            OnlinePaymentManager.ServiceBarCodePay((PaymentInfo)barCodePayInfo, SaoBeiPayUnifiedIn);
        }

        /// <summary>
        /// 扫呗交易查询线程方法
        /// </summary>
        public static void ThreadSaoBeiPayQueryMethod(object payQueryInfo)
        {
            OnlinePaymentManager.ServicePayQuery((PayQueryInfo)payQueryInfo, ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei, SaoBeiPayUnifiedIn);
        }

        /// <summary>
        /// 扫呗交易退款线程方法
        /// </summary>
        public static void ThreadSaoBeiPayRefundMethod(object payRefundInfo)
        {
            OnlinePaymentManager.ServicePayRefund((PayRefundInfo)payRefundInfo, SaoBeiPayUnifiedIn);
        }

        /// <summary>
        /// 扫呗用户扫码支付线程方法：WAP链接已由SaoBeiWapSDKPayGetURL生成，按终端流水号和订单生成时间轮询
        /// </summary>
        public static void ThreadSaoBeiUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)scanCodePayInfo;
            // terminal_time must equal the strSystemTime that SaoBeiWapSDKPayGetURL handed back
            // when it built the link, since the poll identifies the order by terminal trace plus
            // that time.
            OnlinePaymentManager.RunUserScanQRCodeToPay(info, null,
                result => OnlinePaymentManager.ReadServiceReply(SaoBeiPayUnifiedIn("nativepayquery",
                    OnlinePaymentManager.ServiceFields(info, "terminal_time", info.m_terminal_trace_time), info.m_access_token), result));
        }

        /// <summary>
        /// 扫呗子商户信息查询线程方法
        /// </summary>
        public static void ThreadSaoBeiMerchantsQueryMethod()
        {
            // Null query parameters are sent as empty strings, so the signed request carries all
            // three keys.
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add("inst_no", m_merchantsQueryInfo.m_inst_no ?? "");
            fields.Add("trace_no", m_merchantsQueryInfo.m_trace_no ?? "");
            fields.Add("merchant_no", m_merchantsQueryInfo.m_merchant_no ?? "");
            // When the call fails or the body can't be read, PayUnifiedIn returns respcd 9999
            // instead of throwing, which makes m_isSuccess false below.
            Dictionary<string, string> reply = SaoBeiPayUnifiedIn("merchantsquery", fields, m_merchantsQueryInfo.m_access_token);

            MerchantsQueryResultInfo result = new MerchantsQueryResultInfo();
            // Only the exact code 0000 counts as success. For example, the 9999 fallback fails,
            // and returnmsg then holds the raw response body.
            result.m_isSuccess = OnlinePaymentManager.Value(reply, "respcd") == "0000";
            result.m_result_msg = OnlinePaymentManager.Value(reply, "returnmsg") ?? "";
            result.m_merchant_no = OnlinePaymentManager.Value(reply, "merchant_no") ?? "";
            result.m_merchant_name = OnlinePaymentManager.Value(reply, "merchant_name") ?? "";
            // The null-conditional Invoke skips the callback when nothing is subscribed, and the
            // result is then dropped.
            OnlinePaymentManager.delegateOnlinePaymentMerchantsQueryResult?.Invoke(result);
        }
    }
}
