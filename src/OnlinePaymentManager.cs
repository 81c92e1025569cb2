/*
 * Starts payment work for many payment platforms on background threads, choosing the
 * platform-specific manager method from a ZENRARENPaymentPlatformEnum value. Each public request
 * method records the caller's result delegate, either in a static field or, for bar-code payment,
 * inside the PaymentInfo order. It then calls a Start...Thread helper, which fills an info object
 * and starts a thread on the matching manager method. Static Thread fields act as busy slots:
 * while the stored thread is alive, a new request of that kind is refused with a warning log or a
 * plain false. The Set...Parameter methods push channel credentials into provider API classes and
 * manager state, and getPayType classifies a payment code by its two-digit prefix.
 */
using System.Threading;
using Newtonsoft.Json;
using ZENRARENCommonFunction.Common;
using ZENRARENCommonFunction.Http;
using ZENRARENCommonFunction.Log;
using BelleRa.SaoBeiPayment;
using BelleRa.Model;
using BelleRa.HaoMaQiPayment;
using BelleRa.ShouQianBaPayment;
using BelleRa.Model.ShouQianBa;
using BelleRa.Model.SaoBei;
using BelleRa.Model.AnHuiNongJin;
using BelleRa.AnHuiNongJinPay;
using BelleRa.QianFangPayment;
using BelleRa.SuiXingFuPayment;
using BelleRa.HeZiHaoDaPayment;
using BelleRa.JingDongPayment;
using BelleRa.QinHuangDaoBankPayment;

namespace BelleRa
{
    /**************************************在线支付的业务流程**************************************/
    public partial class OnlinePaymentManager
    {
        #region ====线程定义====
        /// <summary>
        /// 线程1：扫呗条码支付线程
        /// </summary>
        private static Thread m_threadBarCodePay = null;

        /// <summary>
        /// 线程：用户扫商户wap码支付线程
        /// </summary>
        private static Thread m_threadUserScanQRCodeToPay = null;

        /// <summary>
        /// 线程2：交易查询线程
        /// </summary>
        private static Thread m_threadPayQuery = null;

        /// <summary>
        /// 线程3：交易退款线程
        /// </summary>
        private static Thread m_threadPayRefund = null;

        /// <summary>
        /// 线程4：子商户信息查询线程
        /// </summary>
        private static Thread m_threadMerchantsQuery = null;

        /// <summary>
        /// 线程5：收钱吧服务商激活线程
        /// </summary>
        private static Thread m_threadShouQianBaPayActivate = null;

        /// <summary>
        /// 线程6：收钱吧终端签到线程
        /// </summary>
        private static Thread m_threadShouQianBaPayCheckIn = null;

        /// <summary>
        /// 线程7：安徽农金POS签到线程
        /// </summary>
        private static Thread m_threadAnHuiNongJinPayCheckIn = null;

        /// <summary>
        /// 线程8：翼新支付商户激活线程
        /// </summary>
        private static Thread m_threadYiXinPayActivate = null;
        #endregion

        #region ====委托和事件定义====
        /// <summary>
        /// 条码支付线程结果委托，使用时 实例化此委托并注册给线程
        /// <param name="paymentResult">返回扫呗支付结果</param>
        /// </summary>
        protected internal static OnlinePaymentBarCodePayResultDelegate delegateOnlinePaymentBarCodePayResult;

        /// <summary>
        /// 用户扫商户WAP码支付线程结果委托，使用时 实例化此委托并注册给线程
        /// <param name="paymentResult">返回扫呗支付结果</param>
        /// </summary>
        protected internal static OnlinePaymentUserScanQRCodePayResultDelegate delegateOnlinePaymentUserScanQRCodePayResult;

        /// <summary>
        /// 查询线程结果委托，使用时 实例化此委托并注册给线程
        /// <param name="queryResult">返回扫呗交易状态查询结果</param>
        /// </summary>
        protected internal static OnlinePaymentPayQueryResultDelegate delegateOnlinePaymentPayQueryResult;

        /// <summary>
        /// 退款线程结果委托，使用时 实例化此委托并注册给线程
        /// <param name="refundResult">返回扫呗退款结果</param>
        /// </summary>
        protected internal static OnlinePaymentPayRefundResultDelegate delegateOnlinePaymentPayRefundResult;

        /// <summary>
        /// 子商户信息查询线程结果委托，使用时 实例化此委托并注册给线程
        /// <param name="merchantsQueryResult">返回扫呗扫呗退款结果</param>
        /// </summary>
        protected internal static OnlinePaymentMerchantsQueryResultDelegate delegateOnlinePaymentMerchantsQueryResult;

        /// <summary>
        /// 收钱吧服务商激活线程结果委托，使用时 实例化此委托并注册给线程
        /// <param name="activateResult">返回收钱吧服务商激活结果</param>
        /// </summary>
        protected internal static OnlinePaymentShouQianBaPayActivateResultDelegate delegateOnlinePaymentShouQianBaPayActivateResult;

        /// <summary>
        /// 收钱吧终端签到线程结果委托，使用时 实例化此委托并注册给线程
        /// <param name="checkInResult">返回收钱吧终端签到结果</param>
        /// </summary>
        protected internal static OnlinePaymentShouQianBaPayCheckInResultDelegate delegateOnlinePaymentShouQianBaPayCheckInResult;

        /// <summary>
        /// 安徽农金POS签到线程结果委托，使用时 实例化此委托并注册给线程
        /// <param name="checkInResult">返回收钱吧终端签到结果</param>
        /// </summary>
        protected internal static OnlinePaymentAnHuiNongJinPayCheckInResultDelegate delegateOnlinePaymentAnHuiNongJinPayCheckInResult;

        /// <summary>
        /// 翼新支付服务商激活线程结果委托，使用时 实例化此委托并注册给线程
        /// <param name="activateResult">返回翼新支付服务商激活结果</param>
        /// </summary>
        protected internal static OnlinePaymentYiXinZhiFuPayActivateResultDelegate delegateOnlinePaymentYiXinZhiFuPayActivateResult;
        #endregion

        #region ====初始化方法====
        /// <summary>
        /// 设置钱方支付通道
        /// </summary>
        /// <param name="code">钱方支付渠道码</param>
        /// <param name="key">钱方秘钥</param>
        /// <param name="mchid">钱方商户ID</param>
        public static void SetQianFangParameter(string code, string key, string mchid)
        {
            // All three values must be non-empty. If any one is null or "", the method returns
            // before touching anything, so the QianFang settings stored earlier stay in force and
            // the caller gets no error.
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(mchid))
            {
                // The early return is silent: there is no log and no return value, so a caller
                // cannot tell a rejected call from one that stored its values.
                return;
            }
            // The three values are copied into the shared static
            // QianFangPayManager.m_QFParameterInfo, which outlives this call. The m_mchid stored
            // here is the value StartMerchantsQueryThread checks before it will start a QianFang
            // merchants query.
            QianFangPayManager.m_QFParameterInfo.m_code = code;
            QianFangPayManager.m_QFParameterInfo.m_key = key;
            QianFangPayManager.m_QFParameterInfo.m_mchid = mchid;
            // Only code and key are handed on to QianFangPaymentAPI. The merchant ID stays in the
            // manager's parameter object alone, so code that needs it must read it from there.
            QianFangPaymentAPI.SetQianFangCodeAndKey(code, key);
        }

        /// <summary>
        /// 设置合仔豪达支付通道
        /// </summary>
        /// <param name="appID">合仔豪达APPID</param>
        /// <param name="appSecret">合仔豪达SECRET</param>
        public static void SetHeZiHaoDaParameter(string appID, string appSecret)
        {
            // Both the app ID and the secret must be non-empty. Otherwise the call does nothing,
            // and whatever HeZiHaoDa pair was stored before remains in both places.
            if (string.IsNullOrEmpty(appID) || string.IsNullOrEmpty(appSecret))
            {
                return;
            }
            // The pair is written into HeZiHaoDaPayManager's static parameter object and, two
            // lines down, into HeZiHaoDaPaymentAPI. After a successful call both sides hold the
            // same values, and a later successful call overwrites both.
            HeZiHaoDaPayManager.m_HDParameterInfo.m_appID = appID;
            HeZiHaoDaPayManager.m_HDParameterInfo.m_appSecret = appSecret;
            HeZiHaoDaPaymentAPI.SetHeZiHaoDaAppIDAndSecret(appID, appSecret);
        }

        /// <summary>
        /// 设置京东支付通道
        /// </summary>
        /// <param name="key">京东私钥</param>
        /// <param name="terminalKey">京东公钥</param>
        public static void SetJingDongParameter(string key, string terminalKey)
        {
            // Both keys must be non-empty, or nothing is stored and the call returns quietly,
            // keeping any earlier key pair.
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(terminalKey))
            {
                return;
            }
            // The roles cross over here: terminalKey becomes the public key PEM and key becomes
            // the private key PEM. Swapping the two arguments at a call site would swap the roles
            // of the keys.
            JingDongPayManager.m_JDParameterInfo.m_publicKeyPem = terminalKey;
            JingDongPayManager.m_JDParameterInfo.m_privateKeyPem = key;
            // The API setter receives the public key first and the private key second, which is
            // the reverse of this method's own parameter order.
            JingDongPaymentAPI.SetJingDongAppIDAndSecret(terminalKey, key);
        }

        /// <summary>
        /// 设置秦皇岛银行e支付通道
        /// </summary>
        /// <param name="strChannelId">秦皇岛银行提供的通道ID</param>
        /// <param name="strWlkjKey">提供的key</param>
        /// <param name="strCompanyName">企业名称</param>
        public static void SetQinHuangDaoBankPayParameter(string strChannelId, string strWlkjKey, string strCompanyName)
        {
            // Three non-empty strings are required, and any empty one makes the call a silent
            // no-op. Unlike the QianFang and HeZiHaoDa setters, no manager object is written here;
            // the values go only to QinHuangDaoBankPayAPI.
            if (string.IsNullOrEmpty(strChannelId) || string.IsNullOrEmpty(strWlkjKey) || string.IsNullOrEmpty(strCompanyName))
            {
                return;
            }
            QinHuangDaoBankPayAPI.SetQinHuangDaoBankPayChannelIDAndWlkjKey(strChannelId, strWlkjKey, strCompanyName);
        }

        /// <summary>
        /// 设置富友支付
        /// </summary>
        /// <param name="strInstitutionId">富友分配的机构号</param>
        /// <param name="strKey">富友分配的md5密钥</param>
        /// <param name="strCompanyName">企业名称</param>
        public static void SetFuYouBankPayParameter(string strInstitutionId, string strKey, string strCompanyName)
        {
            // No emptiness check is made. Null or empty arguments go straight through to
            // FuYouPaymentAPI, and whatever that API does with them decides the outcome.
            FuYouPayment.FuYouPaymentAPI.SetFuYouPayChannelIDAndKey(strInstitutionId, strKey, strCompanyName);
        }

        /// <summary>
        /// 设置随行付支付
        /// </summary>
        /// <param name="strInstitutionId">机构号</param>
        /// <param name="strPrivateKey">商户私钥</param>
        /// <param name="strPublicKey">系统公钥</param>
        public static void SetSuiXingFuPayParameter(string strInstitutionId, string strPrivateKey, string strPublicKey)
        {
            // Like the FuYou setter, the three values are forwarded unchecked to
            // SuiXingFuPaymentAPI, with the institution number first, then the private key, then
            // the public key.
            SuiXingFuPaymentAPI.SetSuiXingFuPayChannelIDAndKey(strInstitutionId, strPrivateKey, strPublicKey);
        }

        /// <summary>
        /// 设置翼新支付参数
        /// </summary>
        /// <param name="strCompanyName">企业名称</param>
        public static void SetYiXinZhiFuPayParameter(string strCompanyName)
        {
            // Only the company name is set here. The YiXin activation credentials (vendor key, app
            // ID, code, device ID) are stored separately by YiXinPayActivate.
            YiXinZhiFuPayment.YiXinZhiFuPaymentAPI.SetYiXinZhiFuPayOtherInfo(strCompanyName);
        }

        /// <summary>
        /// 设置拉卡拉支付参数
        /// </summary>
        /// <param name="strCompanyName">企业名称</param>
        public static void SetLaKaLaPayParameter(string strCompanyName)
        {
            // Forwards the company name to LaKaLaPaymentAPI unchecked, so an empty name is passed
            // on as it is.
            LaKaLaPayment.LaKaLaPaymentAPI.SetLaKaLaPayOtherInfo(strCompanyName);
        }

        /// <summary>
        /// 设置易生数链参数
        /// </summary>
        /// <param name="strCompanyName">企业名称</param>
        public static void SetYiShengZhiFuPayParameter(string strCompanyName, string orgId, string puKey, string prKey)
        {
            // Forwards the company name, the organisation ID and both keys to
            // YiShengZhiFuPaymentAPI unchecked, in that order, with the public key ahead of the
            // private key.
            YiShengZhiFuPayment.YiShengZhiFuPaymentAPI.SetYiShengZhiFuPayOtherInfo(strCompanyName, orgId, puKey, prKey);
        }

        /// <summary>
        /// 设置开店宝参数
        /// </summary>
        /// <param name="channelCode">渠道编号(开店宝分配)</param>
        /// <param name="puKey">公钥</param>
        /// <param name="prKey">私钥</param>
        public static void SetKaiDianBaoPayParameter(string channelCode, string puKey, string prKey)
        {
            // Forwards the channel code and the key pair to KaiDianBaoPaymentAPI unchecked, with
            // the public key ahead of the private key.
            KaiDianBaoPayment.KaiDianBaoPaymentAPI.SetKaiDianBaoPayOtherInfo(channelCode, puKey, prKey);
        }

        /// <summary>
        /// 设置旺铺管家参数
        /// </summary>
        /// <param name="organizNo">机构号</param>
        /// <param name="puKey">公钥</param>
        /// <param name="prKey">私钥</param>
        public static void SetWangPuGuanJiaPayParameter(string organizNo, string puKey, string prKey)
        {
            // Forwards the institution number and the key pair to WangPuGuanJiaPaymentAPI
            // unchecked, with the public key ahead of the private key.
            WangPuGuanJiaPayment.WangPuGuanJiaPaymentAPI.SetWangPuGuanJiaPayOtherInfo(organizNo, puKey, prKey);
        }
        #endregion

        #region ====添加线程方法====
        /// <summary>
        /// 扫呗条码支付方法
        /// </summary>
        /// <param name="merchant_no">服务商的商户号</param>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">终端访问密钥</param>
        /// <param name="terminal_trace">终端交易唯一标识</param>
        /// <param name="auth_code">支付条码</param>
        /// <param name="total_fee">交易总额</param>
        /// <param name="delegateBarCodePayResult">条码支付回调函数委托</param>
        /// <param name="isAlone">是否单独创建线程。true为单独创建线程，一个线程不需要线程同步；false为公用同一个线程，服务器交互不安全需要线程同步</param>
        /// <param name="platformPay">支付平台</param>
        public static void BarCodePay(string merchant_no, string terminal_id, string access_token, string terminal_trace, string auth_no, string total_fee, OnlinePaymentBarCodePayResultDelegate delegateBarCodePayResult, bool isAlone = false, ZENRARENPaymentPlatformEnum platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei, string subject = "",string operatorIdAndName="",string storeNum = "",string traceNo = "")
        {
            // The callback travels with the order to its thread, so a later call, or a stop of the
            // WAP-code wait, does not take a running payment's result from its caller.
            StartBarCodePayThread(merchant_no, terminal_id, access_token, terminal_trace, auth_no, total_fee, isAlone, platformPay,subject, operatorIdAndName, storeNum, traceNo, delegateBarCodePayResult);
        }

        /// <summary>
        /// 交易查询方法
        /// </summary>
        /// <param name="merchant_no">服务商的商户号</param>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">终端访问密钥</param>
        /// <param name="terminal_trace">终端交易唯一标识</param>
        /// <param name="out_trade_no">扫呗订单号</param>
        /// <param name="delegatePayQueryResult">交易状态查询回调函数委托</param>
        /// <param name="isAlone">是否单独创建线程。true为单独创建线程，一个线程不需要线程同步；false为公用同一个线程，服务器交互不安全需要线程同步</param>
        /// <param name="platformPay">支付平台</param>
        public static void PayQuery(string merchant_no, string terminal_id, string access_token, string terminal_trace, string out_trade_no, OnlinePaymentPayQueryResultDelegate delegatePayQueryResult, bool isAlone = false, ZENRARENPaymentPlatformEnum platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei, string traceNo = "")
        {
            // Unlike BarCodePay, the callback goes into a shared static field and not into the
            // order. A second PayQuery call made before the first finishes replaces the stored
            // delegate.
            delegateOnlinePaymentPayQueryResult = delegatePayQueryResult;
            // The bool from StartPayQueryThread is dropped. When the query slot is busy, the
            // request is only logged, and nothing on this path calls the caller's delegate to say
            // so.
            StartPayQueryThread(merchant_no, terminal_id, access_token, terminal_trace, out_trade_no,isAlone, platformPay, traceNo);
        }

        /// <summary>
        /// 交易退款方法
        /// </summary>
        /// <param name="merchant_no">终端所属服务商的商户号</param>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">终端访问密钥</param>
        /// <param name="terminal_trace">终端交易唯一标识</param>
        /// <param name="refund_fee">退款金额，可小于订单金额</param>
        /// <param name="out_trade_no">扫呗订单号</param>
        /// <param name="delegatePayQueryResult">交易退款回调函数委托</param>
        /// <param name="platformPay">支付平台</param>
        public static void PayRefund(PayType pay_type, string merchant_no, string terminal_id, string access_token, string terminal_trace, string refund_fee, string out_trade_no, OnlinePaymentPayRefundResultDelegate delegatePayRefundResult, ZENRARENPaymentPlatformEnum platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei, string refund_request_no = "", string operatorIdAndName = "", string traceNo = "")
        {
            // The refund callback is also a single static field, so only the most recently
            // registered refund delegate is held at any time.
            delegateOnlinePaymentPayRefundResult = delegatePayRefundResult;
            // The start result is discarded. A refused refund, whether the refund slot is busy or
            // the platform has no case, leaves the caller with no return value and no callback
            // from this method.
            StartPayRefundThread(pay_type, merchant_no, terminal_id, access_token, terminal_trace, refund_fee, out_trade_no, platformPay, refund_request_no, operatorIdAndName, traceNo);
        }

        /// <summary>
        /// 用户扫商户WAP码支付方法
        /// </summary>
        /// <param name="merchant_no">服务商的商户号</param>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">终端访问密钥</param>
        /// <param name="terminal_trace">终端交易唯一标识</param>
        /// <param name="total_fee">交易总额</param>
        /// <param name="delegateBarCodePayResult">条码支付回调函数委托</param>
        /// <param name="platformPay">支付平台</param>
        /// <param name="userPayType">支付方式</param>
        public static string UserScanQRCodeToPay(string merchant_no, string terminal_id, string access_token, string terminal_trace, string total_fee,
            OnlinePaymentBarCodePayResultDelegate delegateBarCodePayResult,
            ZENRARENPaymentPlatformEnum platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei,
            PayType userPayType = PayType.PayType_WeChat,
            OnlinePaymentUserScanQRCodePayResultDelegate delegateUserScanQRCodePayResult = null,
            string subject = "",
            string operatorIdAndName = "",
            string storeNum = "",string traceNo = "")
        {
            // The WAP flow reports its final payment through the bar-code result callback, and it
            // uses the separate QR-code callback as well. Both are kept in static fields.
            delegateOnlinePaymentBarCodePayResult = delegateBarCodePayResult;
            delegateOnlinePaymentUserScanQRCodePayResult = delegateUserScanQRCodePayResult;
            // strSystemTime is filled only by the SaoBei URL call below. For every other platform
            // it stays "" when it is copied into the order's m_terminal_trace_time.
            string strSystemTime = "";
            string strSQPayQRCodeLink = "";
            // A payment link is built only for the SaoBei platform. It is built before the thread
            // starts, so the timestamp returned through out can travel with the order. For any
            // other platform, the string returned from this method stays "".
            if(platformPay == ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei)
            {
                strSQPayQRCodeLink = SaoBeiPaymentAPI.SaoBeiWapSDKPayGetURL(merchant_no, terminal_id, access_token, terminal_trace, total_fee, out strSystemTime);
            }
            // If the polling thread cannot be started, the link is blanked. Example: a second call
            // made while the first poll is still alive gets "" back, even for SaoBei, and no
            // second poll runs.
            if (!StartUserScanQRCodeToPayThread(merchant_no, terminal_id, access_token, terminal_trace, total_fee, strSystemTime, platformPay, userPayType, subject, operatorIdAndName, storeNum, traceNo))
            {
                strSQPayQRCodeLink = "";
            }
            // Callers get either the SaoBei link or "". "" covers both a refused start and any
            // platform other than SaoBei.
            return strSQPayQRCodeLink;
        }

        /// <summary>
        /// 停止当前的用户扫商户WAP码支付轮询线程
        /// </summary>
        /// <returns>停止是否成功，成功返回true，失败返回false</returns>
        public static bool StopCurrentUserScanQRCodeToPay()
        {
            // Starts as false. Only the abort of a live thread makes this return true, so it also
            // reports false when no WAP poll was ever started or the last one has already ended.
            bool bIsSuccess = false;
            // The WAP-code payment's result callback is cleared before the thread is aborted. This
            // way, a result that is already on its way is not delivered to the caller after it has
            // asked to stop.
            delegateOnlinePaymentBarCodePayResult = null;
            if (m_threadUserScanQRCodeToPay != null && m_threadUserScanQRCodeToPay.IsAlive)
            {
                // Thread.Abort asks the runtime to stop the polling thread from outside. The
                // delegate field was already cleared above, so a result the thread is still
                // producing has nowhere to go.
                m_threadUserScanQRCodeToPay.Abort();
                // Clearing the field lets the next StartUserScanQRCodeToPayThread pass its busy
                // check at once, without depending on when the aborted thread actually finishes.
                m_threadUserScanQRCodeToPay = null;
                bIsSuccess = true;
            }
            return bIsSuccess;
        }
        /// <summary>
        /// 子商户信息查询方法
        /// </summary>
        /// <param name="inst_no">服务商机构号</param>
        /// <param name="trace_no">服务商流水号</param>
        /// <param name="merchant_no">商户号</param>
        /// <param name="access_token">访问密钥  需要申请</param>
        /// <param name="delegatePayQueryResult">交易状态查询回调函数委托</param>
        /// <param name="platformPay">支付平台</param>
        public static void QueryMerchants(string inst_no, string trace_no, string merchant_no, string access_token, OnlinePaymentMerchantsQueryResultDelegate delegatePayQueryResult, ZENRARENPaymentPlatformEnum platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei)
        {
            // The merchants-query delegate is one static field, and a later QueryMerchants call
            // replaces it.
            delegateOnlinePaymentMerchantsQueryResult = delegatePayQueryResult;
            // The start result is ignored. A refusal (busy slot, QianFang without a stored
            // merchant ID, or a platform with no thread) is not reported to the caller from here.
            StartMerchantsQueryThread(inst_no, trace_no, merchant_no, access_token, platformPay);
        }

        /// <summary>
        /// 收钱吧服务商激活线程
        /// <param name="appid">应用app_id 需要申请</param>
        /// <param name="vendor_sn">平台型服务商sn</param>
        /// <param name="vendor_key">平台型服务商key</param>
        /// <param name="code">激活码 需要申请</param>
        /// <param name="delegatePayActivateResult">支付宝激活回调函数委托</param>
        ///</summary>
        public static void ShouQianBaPayActivate(string vendor_sn, string vendor_key, string appid, string code, string device_id, OnlinePaymentShouQianBaPayActivateResultDelegate delegatePayActivateResult)
        {
            // The delegate is stored before validation so the rejection below can be delivered
            // through it. It must not be null when any argument is empty, because it is then
            // invoked directly.
            delegateOnlinePaymentShouQianBaPayActivateResult = delegatePayActivateResult;
            // device_id is not part of this check and may be empty. vendor_sn, vendor_key, appid
            // and code must all be non-empty.
            if(string.IsNullOrEmpty(vendor_sn) || string.IsNullOrEmpty(vendor_key)
                || string.IsNullOrEmpty(appid) || string.IsNullOrEmpty(code))
            {
                // A null result, delivered synchronously on the caller's thread before any thread
                // exists, signals rejected input.
                delegateOnlinePaymentShouQianBaPayActivateResult(null);
                return;
            }
            // The five values are copied into the static
            // ShouQianBaPayManager.m_SQBServiceProviderInfo before the thread starts.
            // StartShouQianBaPayActivateThread starts its thread with no argument, so its own
            // parameters never reach that thread.
            ShouQianBaPayment.ShouQianBaPayManager.m_SQBServiceProviderInfo.vendor_sn = vendor_sn;
            ShouQianBaPayment.ShouQianBaPayManager.m_SQBServiceProviderInfo.vendor_key = vendor_key;
            ShouQianBaPayment.ShouQianBaPayManager.m_SQBServiceProviderInfo.appid = appid;
            ShouQianBaPayment.ShouQianBaPayManager.m_SQBServiceProviderInfo.code = code;
            ShouQianBaPayment.ShouQianBaPayManager.m_SQBServiceProviderInfo.device_id = device_id;
            // The return value is ignored. If an activation thread is still alive, the shared
            // object above has already been overwritten with the new values while no new thread
            // starts.
            StartShouQianBaPayActivateThread(vendor_sn, vendor_key, appid, code);
        }

        /// <summary>
        /// 收钱吧终端签到线程
        /// <param name="terminal_sn">终端号</param>
        /// <param name="terminal_key">终端密钥</param>
        /// <param name="delegatePayActivateResult">收钱吧终端签到回调函数委托</param>
        ///</summary>
        public static void ShouQianBaPayCheckIn(string terminal_sn, string terminal_key, OnlinePaymentShouQianBaPayCheckInResultDelegate delegatePayCheckInResult)
        {
            // Same pattern as activation: the delegate is stored first so that a null result can
            // reach it when the terminal serial or key is empty.
            delegateOnlinePaymentShouQianBaPayCheckInResult = delegatePayCheckInResult;
            if (string.IsNullOrEmpty(terminal_sn) || string.IsNullOrEmpty(terminal_key))
            {
                // The null result is reported synchronously and no thread is started. A null
                // delegate here would be invoked directly.
                delegateOnlinePaymentShouQianBaPayCheckInResult(null);
                return;
            }
            // Unlike activation, the terminal values are not put into shared manager state. The
            // helper packs them into an SQBTerminalInfo object that becomes the thread's argument.
            StartShouQianBaPayCheckInThread(terminal_sn, terminal_key);
        }

        /// <summary>
        /// 安徽农金pos签到线程
        /// <param name="merchant_no">平台提供商户编号</param>
        /// <param name="terminal_no">近场支付终端编号</param>
        /// <param name="terminal_key">终端PIN_KEY</param>
        /// <param name="delegatePayActivateResult">安徽农金pos签到回调函数委托</param>
        ///</summary>
        public static void AnHuiNongJinPayCheckIn(string merchant_no,string terminal_no, string terminal_key, OnlinePaymentAnHuiNongJinPayCheckInResultDelegate delegatePayCheckInResult)
        {
            // The delegate is stored first. merchant_no, terminal_no and terminal_key must all be
            // non-empty, or the delegate receives null at once on the caller's thread.
            delegateOnlinePaymentAnHuiNongJinPayCheckInResult = delegatePayCheckInResult;
            if (string.IsNullOrEmpty(merchant_no) || string.IsNullOrEmpty(terminal_no) || string.IsNullOrEmpty(terminal_key))
            {
                delegateOnlinePaymentAnHuiNongJinPayCheckInResult(null);
                return;
            }
            // The start result is ignored. StartAnHuiNongJinPayCheckInThread returns false without
            // any log when a check-in thread is still alive, so that case is invisible to the
            // caller.
            StartAnHuiNongJinPayCheckInThread(merchant_no, terminal_no, terminal_key);
        }

        /// <summary>
        /// 翼新支付服务商激活线程
        /// <param name="appid">应用编码 接渠道申请</param>
        /// <param name="vendor_sn">系统商编号</param>
        /// <param name="vendor_key">系统商秘钥</param>
        /// <param name="code">授权码</param>
        /// <param name="delegatePayActivateResult">翼新支付服务商激活回调函数委托</param>
        ///</summary>
        public static void YiXinPayActivate(string vendor_key, string appid, string code, string device_id, OnlinePaymentYiXinZhiFuPayActivateResultDelegate delegatePayActivateResult)
        {
            // Only vendor_key, appid and code are required to be non-empty. device_id is stored as
            // given, empty or not, and there is no vendor_sn in this flow.
            delegateOnlinePaymentYiXinZhiFuPayActivateResult = delegatePayActivateResult;
            if (string.IsNullOrEmpty(vendor_key)
                || string.IsNullOrEmpty(appid) || string.IsNullOrEmpty(code))
            {
                // A null result signals rejected input synchronously. The delegate must therefore
                // be non-null whenever any required value may be empty.
                delegateOnlinePaymentYiXinZhiFuPayActivateResult(null);
                return;
            }
            // The four values go into the static YiXinZhiFuPayManager.m_YXZFServiceProviderInfo.
            // The activation thread is started without an argument, so the parameters passed on to
            // StartYiXinPayActivateThread do not reach it.
            YiXinZhiFuPayment.YiXinZhiFuPayManager.m_YXZFServiceProviderInfo.vendor_key = vendor_key;
            YiXinZhiFuPayment.YiXinZhiFuPayManager.m_YXZFServiceProviderInfo.appid = appid;
            YiXinZhiFuPayment.YiXinZhiFuPayManager.m_YXZFServiceProviderInfo.code = code;
            YiXinZhiFuPayment.YiXinZhiFuPayManager.m_YXZFServiceProviderInfo.device_id = device_id;
            // The return value is ignored. A busy activation slot is only logged, and by then the
            // shared object above has already been overwritten.
            StartYiXinPayActivateThread(vendor_key, appid, code, device_id);
        }
        #endregion

        #region ====开启各种线程方法====
        /// <summary>
        /// 开启条码支付线程
        /// </summary>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">终端令牌</param>
        /// <param name="terminal_trace">终端交易唯一标识</param>
        /// <param name="auth_no">付款条码	23-24开头：支付宝;  25-30开头：微信; 付款码包含字母时需全大写</param>
        /// <param name="total_fee">价格  单位元</param>
        /// <returns>启动线程是否成功，成功返回ture，失败返回false</returns>
        static bool StartBarCodePayThread(string merchant_no, string terminal_id, string access_token, 
            string terminal_trace, string auth_no, string total_fee, bool isAlone = false, ZENRARENPaymentPlatformEnum platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei,
            string subject = "",string operatorIdAndName = "",string storeNum="",string traceNo = "", OnlinePaymentBarCodePayResultDelegate delegateBarCodePayResult = null)
        {
            // Every argument is copied into a new PaymentInfo, which becomes the thread's single
            // argument. Each bar-code order carries its own values and callback, even while
            // another order is in flight.
            bool bRet = false;
            PaymentInfo barCodePayInfo = new PaymentInfo();
            barCodePayInfo.m_merchant_no = merchant_no;
            barCodePayInfo.m_terminal_id = terminal_id;
            barCodePayInfo.m_access_token = access_token;
            barCodePayInfo.m_terminal_trace = terminal_trace;
            barCodePayInfo.m_auth_no = auth_no;
            barCodePayInfo.m_total_fee = total_fee;
            barCodePayInfo.m_platformPay = platformPay;
            barCodePayInfo.m_subject = subject;
            barCodePayInfo.m_operatorIdAndName = operatorIdAndName;
            // The local IP address is read on every call and stored with the order, so a change of
            // address between orders is reflected in the next one.
            barCodePayInfo.m_terminalIP = GetSystemInfo.GetIPAddress();
            barCodePayInfo.m_storeNum = storeNum;
            barCodePayInfo.m_trace_no = traceNo;
            // This may be null when the method is called with its defaults. BarCodePay passes its
            // caller's delegate through unchanged.
            barCodePayInfo.m_delegateBarCodePayResult = delegateBarCodePayResult;
            // isAlone true starts an untracked thread per order, so several payments can run at
            // once. false uses the single m_threadBarCodePay slot and refuses a new order while
            // the stored thread is alive.
            if(isAlone)
            {
                bRet = MultiThreadStartBarCodePay(barCodePayInfo);
            }
            else
            {
                bRet = SingleThreadStartBarCodePay(barCodePayInfo);
            }
            // BarCodePay discards this value. A refused or unmatched order therefore produces no
            // return value and no callback from this path.
            return bRet;
        }

        /// <summary>
        /// 创建独立线程执行条码支付
        /// </summary>
        /// <param name="barCodePayInfo">条码支付订单信息</param>
        /// <returns>启动线程是否成功，成功返回ture，失败返回false</returns>
        static bool MultiThreadStartBarCodePay(PaymentInfo barCodePayInfo)
        {
            // Each case builds a new Thread held only in a local variable. No reference is kept
            // after the method returns, so nothing here can later test IsAlive on it or stop it.
            bool bRet = false;
            // An enum value with no case here leaves bRet false and starts no thread.
            switch (barCodePayInfo.m_platformPay)
            {
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei:
                    {
                        // A Thread created with this constructor is a foreground thread by
                        // default. An unfinished payment thread keeps the process alive until its
                        // method returns.
                        Thread onlineThread = new Thread(new ParameterizedThreadStart(SaoBeiPayManager.ThreadSaoBeiBarCodePayMethod));
                        onlineThread.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang:
                    {
                        Thread onlineThread = new Thread(new ParameterizedThreadStart(QianFangPayManager.ThreadQianFangBarCodePayMethod));
                        onlineThread.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_ShouQianBa:
                    {
                        Thread onlineThread = new Thread(new ParameterizedThreadStart(ShouQianBaPayManager.ThreadShouQianBaBarCodePayMethod));
                        onlineThread.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                // Both SuiXingFu enum values run the same manager method. Which of the two was
                // chosen still travels inside the order as m_platformPay.
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFuDuiJie:
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFu:
                    {
                        Thread onlineThread = new Thread(new ParameterizedThreadStart(SuiXingFuPayManager.ThreadSuiXingFuBarCodePayMethod));
                        onlineThread.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_AnHuiNongJin:
                    {
                        Thread onlineThread = new Thread(new ParameterizedThreadStart(AHNongJinPayManager.ThreadAHNongJinBarCodePayMethod));
                        onlineThread.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_HaoMaQi:
                    {
                        Thread onlineThread = new Thread(new ParameterizedThreadStart(HaoMaQiPayManager.ThreadHaoMaQiBarCodePayMethod));
                        onlineThread.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_HeZiHaoDa:
                    {
                        // The HeZiHaoDa, JingDong and QinHuangDaoBank cases differ from those
                        // above only in the local variable name; each still starts one untracked
                        // thread with the order.
                        Thread threadHeZiHaoDaBarCodePay = new Thread(new ParameterizedThreadStart(HeZiHaoDaPayManager.ThreadHeZiHaoDaBarCodePayMethod));
                        threadHeZiHaoDaBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_JingDong:
                    {
                        Thread threadJingDongBarCodePay = new Thread(new ParameterizedThreadStart(JingDongPayManager.ThreadJingDongBarCodePayMethod));
                        threadJingDongBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_QinHuangDaoBank:
                    {
                        Thread threadQinHuangDaoBankBarCodePay = new Thread(new ParameterizedThreadStart(QinHuangDaoBankPayManager.ThreadQinHuangDaoBankBarCodePayMethod));
                        threadQinHuangDaoBankBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_CaiKeDuo:
                    {
                        Thread threadCaiKeDuoBarCodePay = new Thread(new ParameterizedThreadStart(CaiKeDuoPayment.CaiKeDuoPayManager.ThreadCaiKeDuoBarCodePayMethod));
                        threadCaiKeDuoBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_FuYou:
                    {
                        Thread threadFuYouBarCodePay = new Thread(new ParameterizedThreadStart(FuYouPayment.FuYouPayManager.ThreadFuYouBarCodePayMethod));
                        threadFuYouBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_LiMaFu:
                    {
                        Thread threadLiMaFuBarCodePay = new Thread(new ParameterizedThreadStart(LiMaFuPayment.LiMaFuPayManager.ThreadLiMaFuBarCodePayMethod));
                        threadLiMaFuBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_YiXinZhiFu:
                    {
                        Thread threadYiXinZhiFuBarCodePay = new Thread(new ParameterizedThreadStart(YiXinZhiFuPayment.YiXinZhiFuPayManager.ThreadYiXinZhiFuBarCodePayMethod));
                        threadYiXinZhiFuBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_LaKaLa:
                    {
                        Thread threadLaKaLaBarCodePay = new Thread(new ParameterizedThreadStart(LaKaLaPayment.LaKaLaPayManager.ThreadLaKaLaBarCodePayMethod));
                        threadLaKaLaBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_ZhangYin:
                    {
                        Thread threadZhangYinBarCodePay = new Thread(new ParameterizedThreadStart(ZhangYinPayment.ZhangYinPayManager.ThreadZhangYinBarCodePayMethod));
                        threadZhangYinBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_KaiDianBao:
                    {
                        Thread threadKaiDianBaoBarCodePay = new Thread(new ParameterizedThreadStart(KaiDianBaoPayment.KaiDianBaoPayManager.ThreadKaiDianBaoBarCodePayMethod));
                        threadKaiDianBaoBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_YiShengZhiFu:
                    {
                        Thread threadYiShengZhiFuBarCodePay = new Thread(new ParameterizedThreadStart(YiShengZhiFuPayment.YiShengZhiFuPayManager.ThreadYiShengZhiFuBarCodePayMethod));
                        threadYiShengZhiFuBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_XingYiFu:
                    {
                        Thread threadXingYiFuBarCodePay = new Thread(new ParameterizedThreadStart(XingYiFuPayment.XingYiFuPayManager.ThreadXingYiFuBarCodePayMethod));
                        threadXingYiFuBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_WangPuGuanJia:
                    {
                        Thread threadWangPuGuanJiaBarCodePay = new Thread(new ParameterizedThreadStart(WangPuGuanJiaPayment.WangPuGuanJiaPayManager.ThreadWangPuGuanJiaBarCodePayMethod));
                        threadWangPuGuanJiaBarCodePay.Start(barCodePayInfo);
                        bRet = true;
                    }
                    break;
                default:
                    break;
            }
            // true means a thread was started for the order, and false means the enum value
            // matched no case.
            return bRet;
        }

        /// <summary>
        /// 单一线程执行条码支付
        /// </summary>
        /// <param name="barCodePayInfo">条码支付订单信息</param>
        /// <returns>启动线程是否成功，成功返回ture，失败返回false</returns>
        static bool SingleThreadStartBarCodePay(PaymentInfo barCodePayInfo)
        {
            // While the shared bar-code thread is alive, a warning is logged and false is
            // returned. The order's callback is not invoked here, so the caller learns nothing
            // through the delegate.
            if (m_threadBarCodePay != null && m_threadBarCodePay.IsAlive)
            {
                bool bRet = false;
				LogHelper.WriteWarningLog(typeof(OnlinePaymentManager), "扫呗条码支付：您还有其他在线支付操作任务没有完成，请稍后再试", null);
				return bRet;
            }
            // A value with no case falls to default and starts nothing. m_threadBarCodePay then
            // keeps whatever thread it referenced before.
            switch (barCodePayInfo.m_platformPay)
            {
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei:
                    {
                        // The new thread is stored in the shared field before Start, so the next
                        // call's IsAlive check already sees it.
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(SaoBeiPayManager.ThreadSaoBeiBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(QianFangPayManager.ThreadQianFangBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_ShouQianBa:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(ShouQianBaPayManager.ThreadShouQianBaBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                // Both SuiXingFu values share one bar-code method, as in the multi-thread variant.
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFu:
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFuDuiJie:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(SuiXingFuPayManager.ThreadSuiXingFuBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_AnHuiNongJin:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(AHNongJinPayManager.ThreadAHNongJinBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_HaoMaQi:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(HaoMaQiPayManager.ThreadHaoMaQiBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_HeZiHaoDa:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(HeZiHaoDaPayManager.ThreadHeZiHaoDaBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_JingDong:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(JingDongPayManager.ThreadJingDongBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_QinHuangDaoBank:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(QinHuangDaoBankPayManager.ThreadQinHuangDaoBankBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_CaiKeDuo:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(CaiKeDuoPayment.CaiKeDuoPayManager.ThreadCaiKeDuoBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_FuYou:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(FuYouPayment.FuYouPayManager.ThreadFuYouBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_LiMaFu:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(LiMaFuPayment.LiMaFuPayManager.ThreadLiMaFuBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_YiXinZhiFu:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(YiXinZhiFuPayment.YiXinZhiFuPayManager.ThreadYiXinZhiFuBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_LaKaLa:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(LaKaLaPayment.LaKaLaPayManager.ThreadLaKaLaBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_ZhangYin:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(ZhangYinPayment.ZhangYinPayManager.ThreadZhangYinBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_KaiDianBao:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(KaiDianBaoPayment.KaiDianBaoPayManager.ThreadKaiDianBaoBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_YiShengZhiFu:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(YiShengZhiFuPayment.YiShengZhiFuPayManager.ThreadYiShengZhiFuBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_XingYiFu:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(XingYiFuPayment.XingYiFuPayManager.ThreadXingYiFuBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_WangPuGuanJia:
                    {
                        m_threadBarCodePay = new Thread(new ParameterizedThreadStart(WangPuGuanJiaPayment.WangPuGuanJiaPayManager.ThreadWangPuGuanJiaBarCodePayMethod));
                        m_threadBarCodePay.Start(barCodePayInfo);
                    }
                    break;
                default:
                    break;
            }
            // The busy check above is the only path in this method that returns false.
            return true;
        }

        /// <summary>
        /// 开启交易查询线程
        /// </summary>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">访问密钥</param>
        /// <param name="terminal_trace">终端交易唯一标识</param>
        /// <param name="out_trade_no">扫呗订单号</param>
        /// <param name="isAlone">是否单独创建线程。true为单独创建线程，一个线程不需要线程同步；false为公用同一个线程，服务器交互不安全需要线程同步</param>
        /// <returns>启动线程是否成功，成功返回ture，失败返回false</returns>
        static bool StartPayQueryThread(string merchant_no, string terminal_id, string access_token, string terminal_trace, string out_trade_no, 
            bool isAlone = false, ZENRARENPaymentPlatformEnum platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei, string traceNo = "")
        {
            // Queries go through m_threadPayQuery one at a time. While the stored thread is alive,
            // the request is logged and refused.
            if (m_threadPayQuery != null && m_threadPayQuery.IsAlive)
            {
                bool bRet = false;
				LogHelper.WriteWarningLog(typeof(OnlinePaymentManager),
                    "交易查询：您还有其他在线支付操作任务没有完成，请稍后再试", null);
                return bRet;
            }

            // The identifiers are written into the nested m_paymentInfo of a new PayQueryInfo,
            // with out_trade_no beside it. The whole object becomes the thread argument, and the
            // platform is chosen only by the switch below.
            PayQueryInfo payQueryInfo = new PayQueryInfo();
            payQueryInfo.m_paymentInfo.m_merchant_no = merchant_no;
            payQueryInfo.m_paymentInfo.m_terminal_id = terminal_id;
            payQueryInfo.m_paymentInfo.m_access_token = access_token;
            payQueryInfo.m_paymentInfo.m_terminal_trace = terminal_trace;
            payQueryInfo.m_paymentInfo.m_trace_no = traceNo;
            payQueryInfo.m_out_trade_no = out_trade_no;
            // There is no default. A value with no case starts no query thread.
            switch(platformPay)
            {
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei:
                    {
                        // For SaoBei, the thread is kept in m_threadPayQuery, so the busy check
                        // above covers it on the next call.
                        m_threadPayQuery = new Thread(new ParameterizedThreadStart(SaoBeiPayManager.ThreadSaoBeiPayQueryMethod));
                        m_threadPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang:
                    {
                        m_threadPayQuery = new Thread(new ParameterizedThreadStart(QianFangPayManager.ThreadQianFangPayQueryMethod));
                        m_threadPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_ShouQianBa:
                    {
                        m_threadPayQuery = new Thread(new ParameterizedThreadStart(ShouQianBaPayManager.ThreadShouQianBaPayQueryMethod));
                        m_threadPayQuery.Start(payQueryInfo);
                    }
                    break;
                // Both SuiXingFu values share one query method.
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFu:
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFuDuiJie:
                    {
                        m_threadPayQuery = new Thread(new ParameterizedThreadStart(SuiXingFuPayManager.ThreadSuiXingFuPayQueryMethod));
                        m_threadPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_AnHuiNongJin:
                    {
                        m_threadPayQuery = new Thread(new ParameterizedThreadStart(AHNongJinPayManager.ThreadAHNongJinPayQueryMethod));
                        m_threadPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_HaoMaQi:
                    {
                        m_threadPayQuery = new Thread(new ParameterizedThreadStart(HaoMaQiPayManager.ThreadHaoMaQiPayQueryMethod));
                        m_threadPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_HeZiHaoDa:
                    {
                        m_threadPayQuery = new Thread(new ParameterizedThreadStart(HeZiHaoDaPayManager.ThreadHeZiHaoDaPayQueryMethod));
                        m_threadPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_JingDong:
                    {
                        m_threadPayQuery = new Thread(new ParameterizedThreadStart(JingDongPayManager.ThreadJingDongPayQueryMethod));
                        m_threadPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_QinHuangDaoBank:
                    {
                        m_threadPayQuery = new Thread(new ParameterizedThreadStart(QinHuangDaoBankPayManager.ThreadQinHuangDaoBankPayQueryMethod));
                        m_threadPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_CaiKeDuo:
                    {
                        Thread threadCaiKeDuoPayQuery = new Thread(new ParameterizedThreadStart(CaiKeDuoPayment.CaiKeDuoPayManager.ThreadCaiKeDuoPayQueryMethod));
                        threadCaiKeDuoPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_FuYou:
                    {
                        Thread threadFuYouPayQuery = new Thread(new ParameterizedThreadStart(FuYouPayment.FuYouPayManager.ThreadFuYouPayQueryMethod));
                        threadFuYouPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_LiMaFu:
                    {
                        Thread threadLiMaFuPayQuery = new Thread(new ParameterizedThreadStart(LiMaFuPayment.LiMaFuPayManager.ThreadLiMaFuPayQueryMethod));
                        threadLiMaFuPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_YiXinZhiFu:
                    {
                        Thread threadYiXinZhiFuPayQuery = new Thread(new ParameterizedThreadStart(YiXinZhiFuPayment.YiXinZhiFuPayManager.ThreadYiXinZhiFuPayQueryMethod));
                        threadYiXinZhiFuPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_LaKaLa:
                    {
                        Thread threadLaKaLaPayQuery = new Thread(new ParameterizedThreadStart(LaKaLaPayment.LaKaLaPayManager.ThreadLaKaLaPayQueryMethod));
                        threadLaKaLaPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_ZhangYin:
                    {
                        Thread threadZhangYinPayQuery = new Thread(new ParameterizedThreadStart(ZhangYinPayment.ZhangYinPayManager.ThreadZhangYinPayQueryMethod));
                        threadZhangYinPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_KaiDianBao:
                    {
                        Thread threadKaiDianBaoPayQuery = new Thread(new ParameterizedThreadStart(KaiDianBaoPayment.KaiDianBaoPayManager.ThreadKaiDianBaoPayQueryMethod));
                        threadKaiDianBaoPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_YiShengZhiFu:
                    {
                        Thread threadYiShengZhiFuPayQuery = new Thread(new ParameterizedThreadStart(YiShengZhiFuPayment.YiShengZhiFuPayManager.ThreadYiShengZhiFuPayQueryMethod));
                        threadYiShengZhiFuPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_XingYiFu:
                    {
                        Thread threadXingYiFuPayQuery = new Thread(new ParameterizedThreadStart(XingYiFuPayment.XingYiFuPayManager.ThreadXingYiFuPayQueryMethod));
                        threadXingYiFuPayQuery.Start(payQueryInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_WangPuGuanJia:
                    {
                        Thread threadWangPuGuanJiaPayQuery = new Thread(new ParameterizedThreadStart(WangPuGuanJiaPayment.WangPuGuanJiaPayManager.ThreadWangPuGuanJiaPayQueryMethod));
                        threadWangPuGuanJiaPayQuery.Start(payQueryInfo);
                    }
                    break;
            }
            // The busy check above is the only path in this method that returns false.
            return true;
        }

        /// <summary>
        /// 开启交易退款线程
        /// </summary>
        /// <param name="merchant_no">终端所属服务商的商户号</param>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">终端访问密钥</param>
        /// <param name="terminal_trace">终端交易唯一标识</param>
        /// <param name="refund_fee">退款价格，需<=订单交易金额，单位元</param>
        /// <param name="out_trade_no">扫呗订单号</param>
        /// <returns>启动线程是否成功，成功返回ture，失败返回false</returns>
        static bool StartPayRefundThread(PayType pay_type, string merchant_no, string terminal_id, string access_token, string terminal_trace, string refund_fee, string out_trade_no, 
            ZENRARENPaymentPlatformEnum platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei, string refund_request_no = "", string operatorIdAndName = "",string traceNo = "")
        {
            // Starts as false. Only a matched platform case sets it to true.
            bool bRet = false;
            // Refunds go through m_threadPayRefund one at a time. While the stored thread is
            // alive, the request is logged and refused.
            if (m_threadPayRefund != null && m_threadPayRefund.IsAlive)
            {
                bRet = false;
				LogHelper.WriteWarningLog(typeof(OnlinePaymentManager),
                    "交易退款：您还有其他在线支付操作任务没有完成，请稍后再试", null);
                return bRet;
            }
            // Unlike the query info, the refund info also records the platform, the pay type, the
            // refund request number and the operator. refund_fee is kept as the string received,
            // with no parsing or range check here.
            PayRefundInfo payRefundInfo = new PayRefundInfo();
            payRefundInfo.m_pay_type = pay_type;
            payRefundInfo.m_paymentInfo.m_merchant_no = merchant_no;
            payRefundInfo.m_paymentInfo.m_terminal_id = terminal_id;
            payRefundInfo.m_paymentInfo.m_access_token = access_token;
            payRefundInfo.m_paymentInfo.m_terminal_trace = terminal_trace;
            payRefundInfo.m_paymentInfo.m_trace_no = traceNo;
            payRefundInfo.m_refund_fee = refund_fee;
            payRefundInfo.m_out_trade_no = out_trade_no;
            payRefundInfo.m_refund_request_no = refund_request_no;
            payRefundInfo.m_operatorIdAndName = operatorIdAndName;
            payRefundInfo.m_platformPay = platformPay;
            // A value with no case leaves bRet false and starts nothing.
            switch (platformPay)
            {
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei:
                    {
                        // For SaoBei, the thread is stored in the refund slot, so the busy check
                        // above covers it on the next call.
                        m_threadPayRefund = new Thread(new ParameterizedThreadStart(SaoBeiPayManager.ThreadSaoBeiPayRefundMethod));
                        m_threadPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang:
                    {
                        m_threadPayRefund = new Thread(new ParameterizedThreadStart(QianFangPayManager.ThreadQianFangPayRefundMethod));
                        m_threadPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_ShouQianBa:
                    {
                        m_threadPayRefund = new Thread(new ParameterizedThreadStart(ShouQianBaPayManager.ThreadShouQianBaPayRefundMethod));
                        m_threadPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                // Both SuiXingFu values share one refund method.
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFu:
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFuDuiJie:
                    {
                        m_threadPayRefund = new Thread(new ParameterizedThreadStart(SuiXingFuPayManager.ThreadSuiXingFuPayRefundMethod));
                        m_threadPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_AnHuiNongJin:
                    {
                        m_threadPayRefund = new Thread(new ParameterizedThreadStart(AHNongJinPayManager.ThreadAHNongJinPayRefundMethod));
                        m_threadPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_HaoMaQi:
                    {
                        m_threadPayRefund = new Thread(new ParameterizedThreadStart(HaoMaQiPayManager.ThreadHaoMaQiPayRefundMethod));
                        m_threadPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_HeZiHaoDa:
                    {
                        m_threadPayRefund = new Thread(new ParameterizedThreadStart(HeZiHaoDaPayManager.ThreadHeZiHaoDaPayRefundMethod));
                        m_threadPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_JingDong:
                    {
                        m_threadPayRefund = new Thread(new ParameterizedThreadStart(JingDongPayManager.ThreadJingDongPayRefundMethod));
                        m_threadPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_QinHuangDaoBank:
                    {
                        m_threadPayRefund = new Thread(new ParameterizedThreadStart(QinHuangDaoBankPayManager.ThreadQinHuangDaoBankPayRefundMethod));
                        m_threadPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_CaiKeDuo:
                    {
                        Thread threadCaiKeDuoPayRefund = new Thread(new ParameterizedThreadStart(CaiKeDuoPayment.CaiKeDuoPayManager.ThreadCaiKeDuoPayRefundMethod));
                        threadCaiKeDuoPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_FuYou:
                    {
                        Thread threadFuYouPayRefund = new Thread(new ParameterizedThreadStart(FuYouPayment.FuYouPayManager.ThreadFuYouPayRefundMethod));
                        threadFuYouPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_LiMaFu:
                    {
                        Thread threadLiMaFuPayRefund = new Thread(new ParameterizedThreadStart(LiMaFuPayment.LiMaFuPayManager.ThreadLiMaFuPayRefundMethod));
                        threadLiMaFuPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_YiXinZhiFu:
                    {
                        Thread threadYiXinZhiFuPayRefund = new Thread(new ParameterizedThreadStart(YiXinZhiFuPayment.YiXinZhiFuPayManager.ThreadYiXinZhiFuPayRefundMethod));
                        threadYiXinZhiFuPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_LaKaLa:
                    {
                        Thread threadLaKaLaPayRefund = new Thread(new ParameterizedThreadStart(LaKaLaPayment.LaKaLaPayManager.ThreadLaKaLaPayRefundMethod));
                        threadLaKaLaPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_ZhangYin:
                    {
                        Thread threadZhangYinPayRefund = new Thread(new ParameterizedThreadStart(ZhangYinPayment.ZhangYinPayManager.ThreadZhangYinPayRefundMethod));
                        threadZhangYinPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_KaiDianBao:
                    {
                        Thread threadKaiDianBaoPayRefund = new Thread(new ParameterizedThreadStart(KaiDianBaoPayment.KaiDianBaoPayManager.ThreadKaiDianBaoPayRefundMethod));
                        threadKaiDianBaoPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_YiShengZhiFu:
                    {
                        Thread threadYiShengZhiFuPayRefund = new Thread(new ParameterizedThreadStart(YiShengZhiFuPayment.YiShengZhiFuPayManager.ThreadYiShengZhiFuPayRefundMethod));
                        threadYiShengZhiFuPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_XingYiFu:
                    {
                        Thread threadXingYiFuPayRefund = new Thread(new ParameterizedThreadStart(XingYiFuPayment.XingYiFuPayManager.ThreadXingYiFuPayRefundMethod));
                        threadXingYiFuPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_WangPuGuanJia:
                    {
                        Thread threadWangPuGuanJiaPayRefund = new Thread(new ParameterizedThreadStart(WangPuGuanJiaPayment.WangPuGuanJiaPayManager.ThreadWangPuGuanJiaPayRefundMethod));
                        threadWangPuGuanJiaPayRefund.Start(payRefundInfo);
                        bRet = true;
                    }
                    break;
            }
            // true when a thread was started, and false when the slot was busy or the platform
            // matched no case.
            return bRet;
        }

        /// <summary>
        /// 开启用户扫商户WAP码支付线程
        /// </summary>
        /// <param name="terminal_id">终端号</param>
        /// <param name="access_token">终端令牌</param>
        /// <param name="terminal_trace">终端交易唯一标识</param>
        /// <param name="strSystemTime">生成时间</param>
        /// <param name="total_fee">交易金额</param>
        /// <returns></returns>
        static bool StartUserScanQRCodeToPayThread(string merchant_no, string terminal_id, string access_token, string terminal_trace, string total_fee, string strSystemTime,
            ZENRARENPaymentPlatformEnum platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei, PayType userPayType = PayType.PayType_WeChat,
            string subject = "", string operatorIdAndName = "", string storeNum = "", string traceNo = "")
        {
            // Starts as false. The value returned here decides whether UserScanQRCodeToPay keeps
            // or blanks the link.
            bool bRet = false;
            // When a WAP-code polling thread is still alive, this returns false and starts no new
            // thread, and UserScanQRCodeToPay then hands out no link for an order nobody polls.
            if (m_threadUserScanQRCodeToPay != null && m_threadUserScanQRCodeToPay.IsAlive)
            {
                bRet = false;
				LogHelper.WriteWarningLog(typeof(OnlinePaymentManager), "用户扫商户WAP码支付：您还有其他在线支付操作任务没有完成，请稍后再试", null);
                return bRet;
            }
            // The order gets the WAP timestamp as m_terminal_trace_time and the requested wallet
            // as m_userPayType. The other fields mirror the bar-code order except auth_no and the
            // callback, which are not set here.
            PaymentInfo scanCodePayInfo = new PaymentInfo();
            scanCodePayInfo.m_merchant_no = merchant_no;
            scanCodePayInfo.m_terminal_id = terminal_id;
            scanCodePayInfo.m_access_token = access_token;
            scanCodePayInfo.m_terminal_trace = terminal_trace;
            // Holds the strSystemTime received from the SaoBei URL call, or "" for other
            // platforms.
            scanCodePayInfo.m_terminal_trace_time = strSystemTime;
            scanCodePayInfo.m_total_fee = total_fee;
            scanCodePayInfo.m_platformPay = platformPay;
            scanCodePayInfo.m_userPayType = userPayType;
            scanCodePayInfo.m_subject = subject;
            scanCodePayInfo.m_operatorIdAndName = operatorIdAndName;
            scanCodePayInfo.m_terminalIP = GetSystemInfo.GetIPAddress();
            scanCodePayInfo.m_storeNum = storeNum;
            scanCodePayInfo.m_trace_no = traceNo;
            // There is no default. An unmatched value leaves bRet false, which makes
            // UserScanQRCodeToPay return "".
            switch (platformPay)
            {
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei:
                    {
                        // The thread is stored in the WAP slot. That is the thread
                        // StopCurrentUserScanQRCodeToPay aborts and the one the busy check above
                        // looks at.
                        m_threadUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(SaoBeiPayManager.ThreadSaoBeiUserScanQRCodeToPayMethod));
                        m_threadUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang:
                    {
                        m_threadUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(QianFangPayManager.ThreadQianFangUserScanQRCodeToPayMethod));
                        m_threadUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_ShouQianBa:
                    {
                        m_threadUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(ShouQianBaPayManager.ThreadShouQianBaUserScanQRCodeToPayMethod));
                        m_threadUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                // Both SuiXingFu values share one polling method.
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFu:
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFuDuiJie:
                    {
                        m_threadUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(SuiXingFuPayManager.ThreadSuiXingFuUserScanQRCodeToPayMethod));
                        m_threadUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_AnHuiNongJin:
                    {
                        m_threadUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(AHNongJinPayManager.ThreadAHNongJinUserScanQRCodeToPayMethod));
                        m_threadUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_HaoMaQi:
                    {
                        m_threadUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(HaoMaQiPayManager.ThreadHaoMaQiUserScanQRCodeToPayMethod));
                        m_threadUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_HeZiHaoDa:
                    {
                        m_threadUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(HeZiHaoDaPayManager.ThreadHeZiHaoDaUserScanQRCodeToPayMethod));
                        m_threadUserScanQRCodeToPay.Start(scanCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_JingDong:
                    {
                        m_threadUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(JingDongPayManager.ThreadJingDongUserScanQRCodeToPayMethod));
                        m_threadUserScanQRCodeToPay.Start(scanCodePayInfo);
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_CaiKeDuo:
                    {
                        // The CaiKeDuo thread is held only in a local variable, so
                        // StopCurrentUserScanQRCodeToPay has no reference to it.
                        Thread threadCaiKeDuoUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(CaiKeDuoPayment.CaiKeDuoPayManager.ThreadCaiKeDuoUserScanQRCodeToPayMethod));
                        threadCaiKeDuoUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_FuYou:
                    {
                        Thread threadFuYouUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(FuYouPayment.FuYouPayManager.ThreadFuYouUserScanQRCodeToPayMethod));
                        threadFuYouUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_LiMaFu:
                    {
                        Thread threadLiMaFuUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(LiMaFuPayment.LiMaFuPayManager.ThreadLiMaFuUserScanQRCodeToPayMethod));
                        threadLiMaFuUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_YiXinZhiFu:
                    {
                        Thread threadYiXinZhiFuUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(YiXinZhiFuPayment.YiXinZhiFuPayManager.ThreadYiXinZhiFuUserScanQRCodeToPayMethod));
                        threadYiXinZhiFuUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_LaKaLa:
                    {
                        Thread threadLaKaLaUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(LaKaLaPayment.LaKaLaPayManager.ThreadLaKaLaUserScanQRCodeToPayMethod));
                        threadLaKaLaUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_ZhangYin:
                    {
                        Thread threadZhangYinUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(ZhangYinPayment.ZhangYinPayManager.ThreadZhangYinUserScanQRCodeToPayMethod));
                        threadZhangYinUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_KaiDianBao:
                    {
                        Thread threadKaiDianBaoUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(KaiDianBaoPayment.KaiDianBaoPayManager.ThreadKaiDianBaoUserScanQRCodeToPayMethod));
                        threadKaiDianBaoUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_YiShengZhiFu:
                    {
                        Thread threadYiShengZhiFuUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(YiShengZhiFuPayment.YiShengZhiFuPayManager.ThreadYiShengZhiFuUserScanQRCodeToPayMethod));
                        threadYiShengZhiFuUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_XingYiFu:
                    {
                        Thread threadXingYiFuUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(XingYiFuPayment.XingYiFuPayManager.ThreadXingYiFuUserScanQRCodeToPayMethod));
                        threadXingYiFuUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_WangPuGuanJia:
                    {
                        Thread threadWangPuGuanJiaUserScanQRCodeToPay = new Thread(new ParameterizedThreadStart(WangPuGuanJiaPayment.WangPuGuanJiaPayManager.ThreadWangPuGuanJiaUserScanQRCodeToPayMethod));
                        threadWangPuGuanJiaUserScanQRCodeToPay.Start(scanCodePayInfo);
                        bRet = true;
                    }
                    break;
            }
            // true when a polling thread was started with bRet set, and false otherwise.
            return bRet;
        }

        /// <summary>
        /// 开启子商户信息查询线程
        /// </summary>
        /// <param name="inst_no">服务商机构号</param>
        /// <param name="trace_no">服务商流水号</param>
        /// <param name="merchant_no">商户号</param>
        /// <param name="access_token">访问密钥  需要申请</param>
        /// <param name="platformPay">支付平台</param>
        /// <returns>启动线程是否成功，成功返回ture，失败返回false</returns>
        static bool StartMerchantsQueryThread(string inst_no, string trace_no, string merchant_no, string access_token,
            ZENRARENPaymentPlatformEnum platformPay = ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei)
        {
            // Starts as false. Merchants queries go through m_threadMerchantsQuery one at a time.
            bool bRet = false;
            if (m_threadMerchantsQuery != null && m_threadMerchantsQuery.IsAlive)
            {
                bRet = false;
				LogHelper.WriteWarningLog(typeof(OnlinePaymentManager),
                    "子商户信息查询：您还有其他在线支付操作任务没有完成，请稍后再试", null);
                return bRet;
            }
            // Only the SaoBei and QianFang cases can start a thread.
            switch(platformPay)
            {
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei:
                    {
                        // The SaoBei query does not get its values as a thread argument. They are
                        // written into the static SaoBeiPayManager.m_merchantsQueryInfo, which a
                        // second query would overwrite.
                        SaoBeiPayManager.m_merchantsQueryInfo.m_merchant_no = merchant_no;
                        SaoBeiPayManager.m_merchantsQueryInfo.m_inst_no = inst_no;
                        SaoBeiPayManager.m_merchantsQueryInfo.m_access_token = access_token;
                        SaoBeiPayManager.m_merchantsQueryInfo.m_trace_no = trace_no;
                        // Uses the parameterless ThreadStart overload, matching the Start() call
                        // below, which passes no argument.
                        m_threadMerchantsQuery = new Thread(SaoBeiPayManager.ThreadSaoBeiMerchantsQueryMethod);
                        m_threadMerchantsQuery.Start();
                        bRet = true;
                    }
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang:
                    {
                        // A merchant ID stored earlier by SetQianFangParameter is required, and
                        // the four method arguments are not used on this path. Example: if
                        // SetQianFangParameter was called with an empty key, it returned before
                        // storing anything, so without an earlier successful call this returns
                        // false.
                        if (!string.IsNullOrEmpty(QianFangPayManager.m_QFParameterInfo.m_mchid))
                        {
                            m_threadMerchantsQuery = new Thread(QianFangPayManager.ThreadQianFangMerchantsQueryMethod);
                            m_threadMerchantsQuery.Start();
                            bRet = true;
                        }
                        else
                        {
                            // No thread, no log and no callback on this branch. The false value is
                            // dropped by QueryMerchants.
                            bRet = false;
                        }
                    }
                    break;
                // These platforms have empty cases: nothing starts and the method returns false.
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_ShouQianBa:
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFu:
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_FuYou:
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_LiMaFu:
                    break;
            }


            // true only when the SaoBei or QianFang branch started a thread.
            return bRet;
        }

        /// <summary>
        /// 开启收钱吧服务商激活线程
        /// </summary>
        /// <param name="vendor_sn">平台型服务商sn</param>
        /// <param name="vendor_key">平台型服务商key</param>
        /// <param name="appid">应用app_id 需要申请</param>
        /// <param name="code">激活码 需要申请</param>
        /// <returns>启动线程是否成功，成功返回ture，失败返回false</returns>
        static bool StartShouQianBaPayActivateThread(string vendor_sn, string vendor_key, string appid, string code)
        {
            // Activations run one at a time. A live thread leads to a warning log and false.
            if (m_threadShouQianBaPayActivate != null && m_threadShouQianBaPayActivate.IsAlive)
            {
                bool bRet = false;
				LogHelper.WriteWarningLog(typeof(OnlinePaymentManager),
                    "收钱吧服务商激活：您还有其他在线支付操作任务没有完成，请稍后再试", null);
                return bRet;
            }
            
            // The thread gets no argument, so vendor_sn, vendor_key, appid and code passed to this
            // method are not handed to it.
            m_threadShouQianBaPayActivate = new Thread(ShouQianBaPayManager.ThreadShouQianBaPayActivate);
            m_threadShouQianBaPayActivate.Start();

            return true;
        }

        /// <summary>
        /// 收钱吧终端签到线程
        /// <param name="terminal_sn">终端号</param>
        /// <param name="terminal_key">终端密钥</param>
        ///</summary>
        static bool StartShouQianBaPayCheckInThread(string terminal_sn, string terminal_key)
        {
            // Unlike most of the other start methods, a busy check-in slot returns false without
            // writing a log.
            if (m_threadShouQianBaPayCheckIn != null && m_threadShouQianBaPayCheckIn.IsAlive)
            {
                return false;
            }
            // The serial and key are packed into a new SQBTerminalInfo that is passed as the
            // thread argument, so each check-in carries its own values.
            SQBTerminalInfo sqbTerminalInfo = new SQBTerminalInfo();
            sqbTerminalInfo.terminal_sn = terminal_sn;
            sqbTerminalInfo.terminal_key = terminal_key;
            m_threadShouQianBaPayCheckIn = new Thread(new ParameterizedThreadStart(ShouQianBaPayManager.ThreadShouQianBaPayCheckIn));
            m_threadShouQianBaPayCheckIn.Start(sqbTerminalInfo);
            return true;
        }

        /// <summary>
        /// 安徽农金pos签到线程
        /// <param name="merchant_no">平台提供商户编号</param>
        /// <param name="terminal_no">近场支付终端编号</param>
        /// <param name="terminal_key">终端PIN_KEY</param>
        ///</summary>
        static bool StartAnHuiNongJinPayCheckInThread(string merchant_no, string terminal_no, string terminal_key)
        {
            // A busy slot returns false silently, with no log.
            if (m_threadAnHuiNongJinPayCheckIn != null && m_threadAnHuiNongJinPayCheckIn.IsAlive)
            {
                return false;
            }
            // The terminal key is stored in the field named merchant_key, and terminal_no in
            // terminal_no.
            AHNongJinTerminalInfo ahNongJinTerminalInfo = new AHNongJinTerminalInfo();
            ahNongJinTerminalInfo.merchant_no = merchant_no;
            ahNongJinTerminalInfo.merchant_key = terminal_key;
            ahNongJinTerminalInfo.terminal_no = terminal_no;
            // The filled AHNongJinTerminalInfo is the thread's only argument.
            m_threadAnHuiNongJinPayCheckIn = new Thread(new ParameterizedThreadStart(AHNongJinPayManager.ThreadAnHuiNongJinPayCheckIn));
            m_threadAnHuiNongJinPayCheckIn.Start(ahNongJinTerminalInfo);
            return true;
        }

        /// <summary>
        /// 开启翼新支付服务商激活线程
        /// </summary>
        /// <param name="vendor_key">系统商编号</param>
        /// <param name="appid">应用编码 接渠道申请</param>
        /// <param name="code">激活码 需要申请</param>
        /// <returns>启动线程是否成功，成功返回ture，失败返回false</returns>
        static bool StartYiXinPayActivateThread(string vendor_key, string appid, string code, string device_id)
        {
            // Activations run one at a time. A live thread leads to a warning log and false.
            if (m_threadYiXinPayActivate != null && m_threadYiXinPayActivate.IsAlive)
            {
                bool bRet = false;
				LogHelper.WriteWarningLog(typeof(OnlinePaymentManager),
                    "翼新支付服务商激活：您还有其他在线支付操作任务没有完成，请稍后再试", null);
                return bRet;
            }

            // Started with no argument; the vendor key, app ID, code and device ID reach the
            // activation only through the shared object filled by YiXinPayActivate.
            m_threadYiXinPayActivate = new Thread(YiXinZhiFuPayment.YiXinZhiFuPayManager.ThreadYiXinZhiFuPayActivate);
            m_threadYiXinPayActivate.Start();

            return true;
        }
        #endregion

        /// <summary>
        /// 通过扫呗条码获得条码类型
        /// </summary>
        /// <param name="auth_code">扫呗条码支付方法</param>
        /// <returns>经测试返回条码类型PayType代码，返回条码类型具体详情，参见BelleRa.PayType</returns>
        public static PayType getPayType(string auth_code)
        {
            // PayType_Alipay is the default. Null, a code shorter than two characters, and any
            // prefix with no case all return it.
            PayType barCodePayType = PayType.PayType_Alipay;
            if (auth_code == null || auth_code.Length < 2)
                return barCodePayType;
            // Only the first two characters are compared, as a string, so spaces or letters at the
            // start simply fail to match any case.
            string barCodePrefix = auth_code.Substring(0, 2);

            // Example: a code starting "13" yields PayType_WeChat, one starting "28" yields
            // PayType_Alipay, and one starting "99" matches nothing and keeps the Alipay default.
            switch (barCodePrefix)
            {
                // Prefix "62" maps to PayType_UnionpayQRCode.
                case "62":
                    barCodePayType = PayType.PayType_UnionpayQRCode;
                    break;
                // Prefix "18" maps to PayType_JDWallet, and "91" to PayType_QQWallet.
                case "18":
                    barCodePayType = PayType.PayType_JDWallet;
                    break;
                case "91":
                    barCodePayType = PayType.PayType_QQWallet;
                    break;
                // Prefixes 25 through 30 map to Alipay. These cases give the same result as the
                // default, but they name the range explicitly.
                case "25":
                case "26":
                case "27":
                case "28":
                case "29":
                case "30":
                    barCodePayType = PayType.PayType_Alipay;
                    break;
                // Prefixes 10 through 15 map to PayType_WeChat.
                case "10":
                case "11":
                case "12":
                case "13":
                case "14":
                case "15":
                    barCodePayType = PayType.PayType_WeChat;
                    break;
                // Prefix "51" maps to PayType_BestPay.
                case "51":
                    barCodePayType = PayType.PayType_BestPay;
                    break;

            }
            // The result is never null: every path ends with one of the PayType values assigned
            // above.
            return barCodePayType;
        }
    }
}
