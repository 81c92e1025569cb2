using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BelleRa.Example;
using BelleRa.Model;
using BelleRa.Model.AnHuiNongJin;
using BelleRa.Model.ShouQianBa;
using Xunit;

namespace BelleRa.Tests
{
    /// <summary>
    /// One test a job, through OnlinePaymentManager as a point-of-sale program calls it.
    /// </summary>
    [Collection("stand-in")]
    public class PaymentJobTests
    {
        public static IEnumerable<object[]> PlatformsSingleAndMultiThread
        {
            // Each platform row p becomes two rows, (p[0], false) and (p[0], true), so BarCodePay
            // runs with both values of isAlone; for example, three platforms give six cases.
            get { return StandIn.AllPlatforms.SelectMany(p => new[] { new[] { p[0], false }, new[] { p[0], true } }); }
        }

        public static IEnumerable<object[]> QRCodePlatforms
        {
            // Keeps every platform except ZENRARENPay_QinHuangDaoBank.
            get { return StandIn.AllPlatforms.Where(p => (ZENRARENPaymentPlatformEnum)p[0] != ZENRARENPaymentPlatformEnum.ZENRARENPay_QinHuangDaoBank); }
        }

        /// <summary>The platforms whose QR wait the manager keeps in the thread that Stop aborts.</summary>
        public static IEnumerable<object[]> StoppablePlatforms
        {
            // Relies on the numeric order of the enum: it keeps QR platforms whose value is at
            // most ZENRARENPay_JingDong's, plus ZENRARENPay_SuiXingFuDuiJie, so inserting or
            // reordering enum members changes which platforms this test covers.
            get { return QRCodePlatforms.Where(p => (int)p[0] <= (int)ZENRARENPaymentPlatformEnum.ZENRARENPay_JingDong || (ZENRARENPaymentPlatformEnum)p[0] == ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFuDuiJie); }
        }

        [Theory]
        [MemberData(nameof(PlatformsSingleAndMultiThread))]
        public void BarCodePayIsPaid(ZENRARENPaymentPlatformEnum platform, bool isAlone)
        {
            // A fresh trace for each call lets the test match the echoed m_terminal_trace to this
            // payment alone.
            string trace = StandIn.Trace();
            PaymentResultInfo paid = StandIn.BarCodePay(platform, trace, StandIn.WeChatCode, "12.34", isAlone);

            // Passing m_result_msg as the assertion message shows the gateway's answer when the
            // payment fails.
            Assert.True(paid.m_isSuccess, paid.m_result_msg);
            Assert.Equal(ZENRARENPaymentErrorCode.ZENRARENPayErrorCode_Success, paid.m_errorCode);
            Assert.Equal(platform, paid.m_platformPay);
            Assert.Equal(trace, paid.m_terminal_trace);
            Assert.Equal("12.34", paid.m_total_fee);
            // The pay type follows from the auth code StandIn.WeChatCode, not from the platform.
            Assert.Equal(PayType.PayType_WeChat, paid.m_pay_type);
            Assert.NotEmpty(paid.m_out_trade_no);
        }

        [Theory]
        [MemberData(nameof(StandIn.AllPlatforms), MemberType = typeof(StandIn))]
        public void PayQueryFindsThePaidOrder(ZENRARENPaymentPlatformEnum platform)
        {
            // As the ShouQianBa and AnHuiNongJin tests build it, the account is merchant number,
            // terminal number and key, and the same three values serve both the payment and the
            // query.
            string[] account = StandIn.Account(platform);
            string trace = StandIn.Trace();
            PaymentResultInfo paid = StandIn.BarCodePay(platform, trace, StandIn.WeChatCode, "8.50", account: account);

            // The query looks the order up by the payment's own trace and the m_out_trade_no that
            // the payment returned.
            PaymentResultInfo query = Program.Wait<PaymentResultInfo>(done => OnlinePaymentManager.PayQuery(account[0], account[1], account[2], trace, paid.m_out_trade_no, r => done(r), false, platform), 30);

            Assert.True(query.m_isSuccess, query.m_result_msg);
            Assert.Equal(paid.m_out_trade_no, query.m_out_trade_no);
            Assert.Equal("8.50", query.m_total_fee);
        }

        [Theory]
        [MemberData(nameof(StandIn.AllPlatforms), MemberType = typeof(StandIn))]
        public void PayRefundRefundsAtMostWhatIsLeft(ZENRARENPaymentPlatformEnum platform)
        {
            string[] account = StandIn.Account(platform);
            PaymentResultInfo paid = StandIn.BarCodePay(platform, StandIn.Trace(), StandIn.WeChatCode, "20.00", account: account);

            // Each refund gets its own new trace, which it passes both as the terminal trace and
            // as the last argument.
            Func<string, PaymentResultInfo> refund = fee =>
            {
                string trace = StandIn.Trace();
                return Program.Wait<PaymentResultInfo>(done => OnlinePaymentManager.PayRefund(paid.m_pay_type, account[0], account[1], account[2], trace, fee, paid.m_out_trade_no,
                    r => done(r), platform, trace), 30);
            };
            // The two refunds total 15.00 + 5.01 = 20.01 against a 20.00 payment, so only 5.00 is
            // left for the second, one cent short.
            PaymentResultInfo first = refund("15.00");
            PaymentResultInfo second = refund("5.01");

            Assert.True(first.m_isSuccess, first.m_result_msg);
            Assert.Equal("15.00", first.m_refund_fee);
            Assert.Equal(paid.m_out_trade_no, first.m_out_trade_no);
            Assert.False(second.m_isSuccess);
            // The request itself is expected to succeed with error code Success, while the refusal
            // shows only in m_isSuccess being false and in the message.
            Assert.Equal(ZENRARENPaymentErrorCode.ZENRARENPayErrorCode_Success, second.m_errorCode);
            Assert.Contains("exceeds", second.m_result_msg);
        }

        [Theory]
        [MemberData(nameof(QRCodePlatforms))]
        public void UserScanQRCodeToPayIsPaidWhenTheCustomerOpensTheCode(ZENRARENPaymentPlatformEnum platform)
        {
            string[] account = StandIn.Account(platform);
            PaymentResultInfo shown = null;

            // SaoBei returns a link that the test opens itself, while the other platforms deliver
            // the code through the qr callback, which opens m_qrcode_url; either way, opening
            // stands for the customer paying.
            PaymentResultInfo paid = Program.Wait<PaymentResultInfo>(done =>
            {
                string link = OnlinePaymentManager.UserScanQRCodeToPay(account[0], account[1], account[2], StandIn.Trace(), "6.60", r => done(r), platform, PayType.PayType_Alipay,
                    qr => { shown = qr; Program.Open(qr.m_qrcode_url); });
                if (platform == ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei)
                {
                    Program.Open(link);
                }
            }, 30);

            Assert.True(paid.m_isSuccess, paid.m_result_msg);
            Assert.Equal("6.60", paid.m_total_fee);
            // The qr callback must stay unused for SaoBei and must run for every other platform.
            Assert.Equal(platform == ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei, shown == null);
        }

        [Theory]
        [MemberData(nameof(StoppablePlatforms))]
        public void StopCurrentUserScanQRCodeToPayEndsTheWait(ZENRARENPaymentPlatformEnum platform)
        {
            string[] account = StandIn.Account(platform);
            ManualResetEvent shown = new ManualResetEvent(false);

            // The result callback is ignored, because the test only needs the wait to be in
            // progress when Stop is called.
            OnlinePaymentManager.UserScanQRCodeToPay(account[0], account[1], account[2], StandIn.Trace(), "3.00", r => { }, platform, PayType.PayType_WeChat, qr => shown.Set());
            // SaoBei never calls the qr callback, so its wait simply times out after one second;
            // the other platforms get up to ten seconds to show the code. The return value is
            // ignored, so the test goes on either way.
            shown.WaitOne(TimeSpan.FromSeconds(platform == ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei ? 1 : 10));

            // The first Stop finds the running wait and returns true; the second finds nothing
            // left to stop and returns false.
            Assert.True(OnlinePaymentManager.StopCurrentUserScanQRCodeToPay());
            Assert.False(OnlinePaymentManager.StopCurrentUserScanQRCodeToPay());
        }

        [Theory]
        [InlineData(ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei, "SB1001", "扫呗测试商户", false)]
        [InlineData(ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang, "QF1001", "钱方测试商户", true)]
        public void QueryMerchantsAnswersTheMerchant(ZENRARENPaymentPlatformEnum platform, string merchant, string name, bool hasUrl)
        {
            string[] account = StandIn.Account(platform);

            // "SB-INST-01" is passed for both platforms, together with account[0] and account[2].
            MerchantsQueryResultInfo result = Program.Wait<MerchantsQueryResultInfo>(done =>
                OnlinePaymentManager.QueryMerchants("SB-INST-01", StandIn.Trace(), account[0], account[2], r => done(r), platform), 30);

            Assert.True(result.m_isSuccess, result.m_result_msg);
            Assert.Equal(merchant, result.m_merchant_no);
            Assert.Equal(name, result.m_merchant_name);
            // QianFang's merchant URL ends in "/QF1001", while SaoBei's does not end in "/SB1001".
            Assert.Equal(hasUrl, result.m_merchants_url.EndsWith("/" + merchant));
        }

        [Fact]
        public void ShouQianBaActivationThenCheckInIssuesTheTerminalKeys()
        {
            // Activation must come first, because check-in uses the terminal_sn and terminal_key
            // it issues.
            SQBTerminalInfo activated = Program.Wait<SQBTerminalInfo>(done => OnlinePaymentManager.ShouQianBaPayActivate(
                "SQB-VENDOR-01", "sqb-vendor-key-01", "SQB-APP-01", "SQB-ACT-0002", "POS-02", r => done(r)), 30);
            SQBTerminalInfo checkedIn = Program.Wait<SQBTerminalInfo>(done => OnlinePaymentManager.ShouQianBaPayCheckIn(
                activated.terminal_sn, activated.terminal_key, r => done(r)), 30);

            Assert.NotEmpty(activated.terminal_key);
            Assert.Equal(activated.terminal_sn, checkedIn.terminal_sn);
            // Check-in must replace the key, and the next payment proves that the new key is the
            // one that works.
            Assert.NotEqual(activated.terminal_key, checkedIn.terminal_key);
            Assert.True(StandIn.BarCodePay(ZENRARENPaymentPlatformEnum.ZENRARENPay_ShouQianBa, StandIn.Trace(), StandIn.WeChatCode, "1.00",
                account: new[] { "SQB1001", checkedIn.terminal_sn, checkedIn.terminal_key }).m_isSuccess);
        }

        [Fact]
        public void AnHuiNongJinSignInIssuesAWorkingKey()
        {
            AHNongJinTerminalInfo signedIn = Program.Wait<AHNongJinTerminalInfo>(done => OnlinePaymentManager.AnHuiNongJinPayCheckIn(
                "AH1001", "AHT0001", "ahnj-pin-key-01", r => done(r)), 30);

            Assert.Equal("AH1001", signedIn.merchant_no);
            Assert.NotEmpty(signedIn.batch_no);
            // The work_key from sign-in takes the key slot of the account, so the payment depends
            // on sign-in having run.
            Assert.True(StandIn.BarCodePay(ZENRARENPaymentPlatformEnum.ZENRARENPay_AnHuiNongJin, StandIn.Trace(), StandIn.WeChatCode, "1.00",
                account: new[] { "AH1001", "AHT0001", signedIn.work_key }).m_isSuccess);
        }

        [Fact]
        public void YiXinActivationIssuesATerminalKey()
        {
            // The setter runs before activation, because YiXinPayActivate takes no name argument
            // of its own.
            OnlinePaymentManager.SetYiXinZhiFuPayParameter("示例企业");
            SQBTerminalInfo activated = Program.Wait<SQBTerminalInfo>(done => OnlinePaymentManager.YiXinPayActivate(
                "yx-vendor-key-01", "YX-APP-01", "YX-ACT-0002", "POS-02", r => done(r)), 30);

            Assert.True(StandIn.BarCodePay(ZENRARENPaymentPlatformEnum.ZENRARENPay_YiXinZhiFu, StandIn.Trace(), StandIn.WeChatCode, "1.00",
                account: new[] { "YX1001", activated.terminal_sn, activated.terminal_key }).m_isSuccess);
        }

        /// <summary>A setter with one wrong secret, for each platform that has a setter.</summary>
        public static IEnumerable<object[]> WrongCredentials
        {
            // Each setter is wrapped in an Action, so enumerating the test data changes no state;
            // the setter runs only inside the test.
            get
            {
                return new[]
                {
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang, (Action)(() => OnlinePaymentManager.SetQianFangParameter("QFCODE01", "wrong", "QF1001")) },
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_HeZiHaoDa, (Action)(() => OnlinePaymentManager.SetHeZiHaoDaParameter("HD-APP-01", "wrong")) },
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_JingDong, (Action)(() => OnlinePaymentManager.SetJingDongParameter("wrong", "jd-public-key-01")) },
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_QinHuangDaoBank, (Action)(() => OnlinePaymentManager.SetQinHuangDaoBankPayParameter("QHD-CH-01", "wrong", "示例企业")) },
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_FuYou, (Action)(() => OnlinePaymentManager.SetFuYouBankPayParameter("FY-INST-01", "wrong", "示例企业")) },
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFu, (Action)(() => OnlinePaymentManager.SetSuiXingFuPayParameter("SXF-INST-01", "wrong", "sxf-public-key-01")) },
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_YiShengZhiFu, (Action)(() => OnlinePaymentManager.SetYiShengZhiFuPayParameter("示例企业", "YS-ORG-01", "ys-public-key-01", "wrong")) },
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_KaiDianBao, (Action)(() => OnlinePaymentManager.SetKaiDianBaoPayParameter("KDB-CH-01", "kdb-public-key-01", "wrong")) },
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_WangPuGuanJia, (Action)(() => OnlinePaymentManager.SetWangPuGuanJiaPayParameter("WP-ORG-01", "wp-public-key-01", "wrong")) },
                };
            }
        }

        [Theory]
        [MemberData(nameof(WrongCredentials))]
        public void SetParameterDecidesTheCredentialsThePaymentUses(ZENRARENPaymentPlatformEnum platform, Action setWrongCredentials)
        {
            // The account is read before the wrong setter runs.
            string[] account = StandIn.Account(platform);
            setWrongCredentials();
            // The first payment uses the wrong secret and must be refused; the second call passes
            // no account and must succeed right after the wrong setting.
            PaymentResultInfo refused = StandIn.BarCodePay(platform, StandIn.Trace(), StandIn.WeChatCode, "1.00", account: account);
            PaymentResultInfo paid = StandIn.BarCodePay(platform, StandIn.Trace(), StandIn.WeChatCode, "1.00");

            Assert.False(refused.m_isSuccess);
            // The refusal message is expected to echo the wrong value, which shows that the
            // setter's value is the one the payment sent.
            Assert.Contains("wrong", refused.m_result_msg);
            Assert.True(paid.m_isSuccess, paid.m_result_msg);
        }

        /// <summary>
        /// Only the first two digits differ between rows: 62 gives UnionpayQRCode, 18 JDWallet, 91
        /// QQWallet, 25 and 30 Alipay, 10 and 15 WeChat and 51 BestPay, while the unknown 99, the
        /// one-digit "1" and null all fall back to Alipay.
        /// </summary>
        [Theory]
        [InlineData("621234567890123456", PayType.PayType_UnionpayQRCode)]
        [InlineData("181234567890123456", PayType.PayType_JDWallet)]
        [InlineData("911234567890123456", PayType.PayType_QQWallet)]
        [InlineData("251234567890123456", PayType.PayType_Alipay)]
        [InlineData("301234567890123456", PayType.PayType_Alipay)]
        [InlineData("101234567890123456", PayType.PayType_WeChat)]
        [InlineData("151234567890123456", PayType.PayType_WeChat)]
        [InlineData("511234567890123456", PayType.PayType_BestPay)]
        [InlineData("991234567890123456", PayType.PayType_Alipay)]
        [InlineData("1", PayType.PayType_Alipay)]
        [InlineData(null, PayType.PayType_Alipay)]
        public void GetPayTypeReadsThePrefix(string authNo, PayType expected)
        {
            Assert.Equal(expected, OnlinePaymentManager.getPayType(authNo));
        }
    }
}
