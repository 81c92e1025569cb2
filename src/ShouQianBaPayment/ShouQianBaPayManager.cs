/*
 * Routes ShouQianBa barcode pay, query, refund and customer-scan payment through
 * OnlinePaymentManager's service helpers. Each helper is given ReadReply, so the platform's
 * numeric pay_type is mapped onto the POS PayType after the generic reply is read. Activation
 * signs with the vendor key from the static m_SQBServiceProviderInfo. Check-in signs with the
 * current terminal key and reuses that object's device_id, so the provider info must be set before
 * either thread runs. Both report through OnlinePaymentManager delegates rather than return
 * values.
 */
using System.Collections.Generic;
using BelleRa.Model;
using BelleRa.Model.ShouQianBa;

namespace BelleRa.ShouQianBaPayment
{
    /// <summary>
    /// 收钱吧支付管理类（经由支付服务统一接口）
    /// </summary>
    class ShouQianBaPayManager
    {
        /// <summary>
        /// 收钱吧服务商激活信息，由ShouQianBaPayActivate设置
        /// </summary>
        public static SQBServiceProviderInfo m_SQBServiceProviderInfo = new SQBServiceProviderInfo();

        /// <summary>
        /// 收钱吧统一接口，用终端密钥（激活时为服务商key）签名
        /// </summary>
        static readonly PaymentServiceCall ShouQianBaPayUnifiedIn = ZENRARENPaymentServiceAPI.For("shouqianba");

        /// <summary>
        /// 读收钱吧的应答，pay_type为收钱吧的支付方式代码
        /// </summary>
        static bool ReadReply(Dictionary<string, string> reply, PaymentResultInfo result)
        {
            // The generic reader runs first, and its paying flag is returned unchanged; the code
            // below only refines m_pay_type.
            bool paying = OnlinePaymentManager.ReadServiceReply(reply, result);
            int payway;
            // A missing or non-numeric pay_type fails TryParse and leaves m_pay_type as
            // ReadServiceReply set it.
            if (int.TryParse(OnlinePaymentManager.Value(reply, "pay_type"), out payway))
            {
                // Casting any int to the enum succeeds, so codes outside the four cases fall
                // through the switch and change nothing.
                switch ((ShouQianBaPayTypeEnum)payway)
                {
                    case ShouQianBaPayTypeEnum.ShouQianBaPayType_Alipay:
                        result.m_pay_type = PayType.PayType_Alipay;
                        break;
                    case ShouQianBaPayTypeEnum.ShouQianBaPayType_WeChat:
                        result.m_pay_type = PayType.PayType_WeChat;
                        break;
                    case ShouQianBaPayTypeEnum.ShouQianBaPayType_JDPay:
                        result.m_pay_type = PayType.PayType_JDWallet;
                        break;
                    case ShouQianBaPayTypeEnum.ShouQianBaPayType_QQPay:
                        result.m_pay_type = PayType.PayType_QQWallet;
                        break;
                }
            }
            return paying;
        }

        /// <summary>
        /// PayType对应的收钱吧支付方式，没有对应的按微信
        /// </summary>
        static ShouQianBaPayTypeEnum ToShouQianBaPayType(PayType payType)
        {
            // For example, PayType_WeChat, or any PayType without a case here, yields the WeChat
            // code.
            switch (payType)
            {
                case PayType.PayType_Alipay:
                    return ShouQianBaPayTypeEnum.ShouQianBaPayType_Alipay;
                case PayType.PayType_JDWallet:
                    return ShouQianBaPayTypeEnum.ShouQianBaPayType_JDPay;
                case PayType.PayType_QQWallet:
                    return ShouQianBaPayTypeEnum.ShouQianBaPayType_QQPay;
                default:
                    return ShouQianBaPayTypeEnum.ShouQianBaPayType_WeChat;
            }
        }

        /// <summary>
        /// 收钱吧条码支付线程方法
        /// </summary>
        public static void ThreadShouQianBaBarCodePayMethod(object barCodePayInfo)
        {
            OnlinePaymentManager.ServiceBarCodePay((PaymentInfo)barCodePayInfo, ShouQianBaPayUnifiedIn, ReadReply);
        }

        /// <summary>
        /// 收钱吧交易查询线程方法
        /// </summary>
        public static void ThreadShouQianBaPayQueryMethod(object payQueryInfo)
        {
            OnlinePaymentManager.ServicePayQuery((PayQueryInfo)payQueryInfo, ZENRARENPaymentPlatformEnum.ZENRARENPay_ShouQianBa, ShouQianBaPayUnifiedIn, ReadReply);
        }

        /// <summary>
        /// 收钱吧交易退款线程方法
        /// </summary>
        public static void ThreadShouQianBaPayRefundMethod(object payRefundInfo)
        {
            OnlinePaymentManager.ServicePayRefund((PayRefundInfo)payRefundInfo, ShouQianBaPayUnifiedIn, ReadReply);
        }

        /// <summary>
        /// 收钱吧用户扫码支付线程方法
        /// </summary>
        public static void ThreadShouQianBaUserScanQRCodeToPayMethod(object scanCodePayInfo)
        {
            PaymentInfo info = (PaymentInfo)scanCodePayInfo;
            // The platform code is sent as the enum's numeric value in decimal. For example, an
            // Alipay PayType is sent as the number behind ShouQianBaPayType_Alipay.
            OnlinePaymentManager.ServiceUserScanQRCodeToPay(info, ShouQianBaPayUnifiedIn,
                ((int)ToShouQianBaPayType(info.m_userPayType)).ToString(), ReadReply);
        }

        /// <summary>
        /// 收钱吧服务商激活线程方法：下发终端号和终端密钥，被拒绝时回调null
        /// </summary>
        public static void ThreadShouQianBaPayActivate()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Null activation fields become empty strings, so all four keys are present in the
            // signed request.
            fields.Add("vendor_sn", m_SQBServiceProviderInfo.vendor_sn ?? "");
            fields.Add("appid", m_SQBServiceProviderInfo.appid ?? "");
            fields.Add("code", m_SQBServiceProviderInfo.code ?? "");
            fields.Add("device_id", m_SQBServiceProviderInfo.device_id ?? "");
            // Signed with vendor_key instead of a terminal key, since the terminal key is what
            // this call hands out.
            SQBTerminalInfo terminalInfo = OnlinePaymentManager.ReadTerminalInfo(
                ShouQianBaPayUnifiedIn("activate", fields, m_SQBServiceProviderInfo.vendor_key));
            OnlinePaymentManager.delegateOnlinePaymentShouQianBaPayActivateResult?.Invoke(terminalInfo);
        }

        /// <summary>
        /// 收钱吧终端签到线程方法：用当前终端密钥签名，下发新的终端密钥，被拒绝时回调null
        /// </summary>
        public static void ThreadShouQianBaPayCheckIn(object sqbTerminalInfo)
        {
            SQBTerminalInfo terminalInfo = (SQBTerminalInfo)sqbTerminalInfo;
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add("terminal_sn", terminalInfo.terminal_sn ?? "");
            // device_id is read from the shared provider info, not from terminalInfo, so
            // m_SQBServiceProviderInfo must still hold it when check-in runs.
            fields.Add("device_id", m_SQBServiceProviderInfo.device_id ?? "");
            OnlinePaymentManager.delegateOnlinePaymentShouQianBaPayCheckInResult?.Invoke(
                OnlinePaymentManager.ReadTerminalInfo(ShouQianBaPayUnifiedIn("checkin", fields, terminalInfo.terminal_key)));
        }
    }
}
