using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using BelleRa.Example;
using BelleRa.Model;
using BelleRa.Model.AnHuiNongJin;
using BelleRa.Model.ShouQianBa;
using Xunit;

namespace BelleRa.Tests
{
    /// <summary>
    /// The rules and error paths the jobs rest on.
    /// </summary>
    [Collection("stand-in")]
    public class PaymentRuleTests
    {
        [Fact]
        public void EmptyOrRefusedActivationAndCheckInReportNull()
        {
            AssertReportsNull<SQBTerminalInfo>(done => OnlinePaymentManager.ShouQianBaPayActivate("SQB-VENDOR-01", "sqb-vendor-key-01", "SQB-APP-01", "", "POS-01", r => done(r)));
            AssertReportsNull<SQBTerminalInfo>(done => OnlinePaymentManager.ShouQianBaPayCheckIn("T1", "", r => done(r)));
            AssertReportsNull<AHNongJinTerminalInfo>(done => OnlinePaymentManager.AnHuiNongJinPayCheckIn("AH1001", "AHT0001", "", r => done(r)));
            AssertReportsNull<SQBTerminalInfo>(done => OnlinePaymentManager.YiXinPayActivate("yx-vendor-key-01", "", "YX-ACT-0003", "POS-01", r => done(r)));

            AssertReportsNull<SQBTerminalInfo>(done => OnlinePaymentManager.ShouQianBaPayActivate("SQB-VENDOR-01", "sqb-vendor-key-01", "SQB-APP-01", "SQB-ACT-9999", "POS-01", r => done(r)));
            AssertReportsNull<SQBTerminalInfo>(done => OnlinePaymentManager.ShouQianBaPayCheckIn("T1", "wrong", r => done(r)));
            AssertReportsNull<AHNongJinTerminalInfo>(done => OnlinePaymentManager.AnHuiNongJinPayCheckIn("AH1001", "AHT0001", "wrong", r => done(r)));
            AssertReportsNull<SQBTerminalInfo>(done => OnlinePaymentManager.YiXinPayActivate("wrong", "YX-APP-01", "YX-ACT-0003", "POS-01", r => done(r)));
        }

        /// <summary>
        /// Every report is recorded before it is passed on to Wait's done. Comparing the list with
        /// a one-element array holding null fails the test on no report, on two reports or on a
        /// non-null report.
        /// </summary>
        private static void AssertReportsNull<T>(System.Action<System.Action<T>> start) where T : class
        {
            List<T> reported = new List<T>();
            Program.Wait<T>(done => start(r => { reported.Add(r); done(r); }), 30);
            Assert.Equal(new T[] { null }, reported);
        }

        [Theory]
        [InlineData(ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei)]
        [InlineData(ZENRARENPaymentPlatformEnum.ZENRARENPay_LaKaLa)]
        public void ASingleThreadPaymentIsRefusedWhileOneIsRunning(ZENRARENPaymentPlatformEnum platform)
        {
            // Both payments use the same account with isAlone false. The second is started while
            // the 1000.00 payment is still running, so only the first may proceed.
            string[] account = StandIn.Account(platform);
            string first = StandIn.Trace(), second = StandIn.Trace();
            List<PaymentResultInfo> results = new List<PaymentResultInfo>();

            OnlinePaymentManager.BarCodePay(account[0], account[1], account[2], first, StandIn.WeChatCode, "1000.00", r => results.Add(r), false, platform);
            OnlinePaymentManager.BarCodePay(account[0], account[1], account[2], second, StandIn.WeChatCode, "1.00", r => results.Add(r), false, platform);
            // The five-second sleep gives the first payment time to finish. The query for the
            // second trace then shows whether that payment ever reached the gateway.
            Thread.Sleep(5000);
            PaymentResultInfo query = Program.Wait<PaymentResultInfo>(done => OnlinePaymentManager.PayQuery(account[0], account[1], account[2], second, "", r => done(r), false, platform), 30);

            // Only the first payment's callback fired. The refused second payment reports nothing,
            // and the gateway answers "order not found" for its trace.
            Assert.Equal(new[] { first }, results.ConvertAll(r => r.m_terminal_trace));
            Assert.False(query.m_isSuccess);
            Assert.Equal("order not found", query.m_result_msg);
        }

        [Fact]
        public void ASecondQRCodePaymentGetsNoLinkWhileOneIsWaiting()
        {
            string[] account = StandIn.Account(ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei);

            // UserScanQRCodeToPay returns the payment link. The second request comes while the
            // first is still waiting and gets "", not a link.
            string first = OnlinePaymentManager.UserScanQRCodeToPay(account[0], account[1], account[2], StandIn.Trace(), "3.00", r => { });
            string second = OnlinePaymentManager.UserScanQRCodeToPay(account[0], account[1], account[2], StandIn.Trace(), "4.00", r => { });

            // Stopping comes before the other asserts, so no waiting QR payment is left behind
            // even if one of them fails. True means a payment was waiting.
            Assert.True(OnlinePaymentManager.StopCurrentUserScanQRCodeToPay());
            Assert.NotEmpty(first);
            Assert.Equal("", second);
        }

        [Fact]
        public void ACallThatGetsNoReplyIsReportedAsUnknown()
        {
            ZENRARENPaymentPlatformEnum platform = ZENRARENPaymentPlatformEnum.ZENRARENPay_QinHuangDaoBank;
            string[] account = StandIn.Account(platform);
            // This payment goes through while the gateway is still up, so the refund below has a
            // real out_trade_no and pay type to refer to.
            PaymentResultInfo paid = StandIn.BarCodePay(platform, StandIn.Trace(), StandIn.WeChatCode, "2.00", account: account);
            // The returned account is discarded and only the preparing done inside Account is
            // wanted. QueryMerchants below passes its own merchant number.
            StandIn.Account(ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang);

            PaymentResultInfo unpaid = null, unrefunded = null;
            MerchantsQueryResultInfo merchant = null;
            WhileTheGatewayIsDown("BelleRa.QinHuangDaoBankPayment.QinHuangDaoBankPayAPI", () =>
            {
                unpaid = StandIn.BarCodePay(platform, StandIn.Trace(), StandIn.WeChatCode, "2.00", account: account);
                string trace = StandIn.Trace();
                // The same fresh trace is passed both as the refund's terminal trace and as the
                // last argument.
                unrefunded = Program.Wait<PaymentResultInfo>(done => OnlinePaymentManager.PayRefund(paid.m_pay_type, account[0], account[1], account[2], trace, "2.00", paid.m_out_trade_no,
                    r => done(r), platform, trace), 30);
            });
            WhileTheGatewayIsDown("BelleRa.QianFangPaymentAPI", () => merchant = Program.Wait<MerchantsQueryResultInfo>(done =>
                OnlinePaymentManager.QueryMerchants("", StandIn.Trace(), "QF1001", "", r => done(r), ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang), 30));

            // The payment and the refund must come back with the timeout error code. The merchant
            // query is only required to fail with some message.
            Assert.False(unpaid.m_isSuccess);
            Assert.Equal(ZENRARENPaymentErrorCode.ZENRARENPayErrorCode_Timeout, unpaid.m_errorCode);
            Assert.False(unrefunded.m_isSuccess);
            Assert.Equal(ZENRARENPaymentErrorCode.ZENRARENPayErrorCode_Timeout, unrefunded.m_errorCode);
            Assert.False(merchant.m_isSuccess);
            Assert.NotEmpty(merchant.m_result_msg);
        }

        /// <summary>Points the API class at a port where nothing listens while run runs.</summary>
        private static void WhileTheGatewayIsDown(string apiClass, System.Action run)
        {
            // The private static ZENRAREN_HTTP_API_ADDRESS field is looked up by name on the given
            // class. A misspelled class name makes GetType return null and throw here.
            FieldInfo address = typeof(OnlinePaymentManager).Assembly.GetType(apiClass).GetField("ZENRAREN_HTTP_API_ADDRESS", BindingFlags.NonPublic | BindingFlags.Static);
            object gateway = address.GetValue(null);
            // Port 1 on the loopback address is where nothing listens, so every call made by run
            // fails to connect.
            address.SetValue(null, "127.0.0.1:1");
            try
            {
                run();
            }
            finally
            {
                address.SetValue(null, gateway);
            }
        }

        /// <summary>
        /// AllPlatforms yields one case for every value of the platform enum.
        /// </summary>
        [Theory]
        [MemberData(nameof(StandIn.AllPlatforms), MemberType = typeof(StandIn))]
        public void AQueryIsNotRefusedWhileARefundRuns(ZENRARENPaymentPlatformEnum platform)
        {
            string[] account = StandIn.Account(platform);
            PaymentResultInfo paid = StandIn.BarCodePay(platform, StandIn.Trace(), StandIn.WeChatCode, "2.00", account: account);
            string refundTrace = StandIn.Trace();

            PaymentResultInfo refunded = Program.Wait<PaymentResultInfo>(refundDone =>
            {
                // The query is started inside the refund's Wait delegate, right after PayRefund,
                // so it runs while the refund is still outstanding.
                OnlinePaymentManager.PayRefund(paid.m_pay_type, account[0], account[1], account[2], refundTrace, "2.00", paid.m_out_trade_no, r => refundDone(r), platform, refundTrace);
                // The query has a limit of 10 inside the outer limit of 30. A non-null result
                // means the query produced a report instead of being refused during the refund.
                Assert.NotNull(Program.Wait<PaymentResultInfo>(done => OnlinePaymentManager.PayQuery(account[0], account[1], account[2], paid.m_terminal_trace, paid.m_out_trade_no,
                    r => done(r), false, platform), 10));
            }, 30);

            Assert.True(refunded.m_isSuccess, refunded.m_result_msg);
        }

        [Theory]
        [MemberData(nameof(StandIn.AllPlatforms), MemberType = typeof(StandIn))]
        public void APaymentWaitingForThePasswordIsPolledToSuccess(ZENRARENPaymentPlatformEnum platform)
        {
            // With this payment code and 1000.00, the payment is expected to end as a successful
            // Alipay payment for the full amount.
            PaymentResultInfo paid = StandIn.BarCodePay(platform, StandIn.Trace(), "281234567890123456", "1000.00");

            Assert.True(paid.m_isSuccess, paid.m_result_msg);
            Assert.Equal("1000.00", paid.m_total_fee);
            Assert.Equal(PayType.PayType_Alipay, paid.m_pay_type);
        }

        [Theory]
        [InlineData(ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei, "SB1001", "wrong", "wrong signature")]
        [InlineData(ZENRARENPaymentPlatformEnum.ZENRARENPay_HaoMaQi, "HMQ9999", "hmq-token-01", "unknown merchant")]
        [InlineData(ZENRARENPaymentPlatformEnum.ZENRARENPay_ZhangYin, "ZY1001", "wrong", "wrong signature")]
        public void AWrongKeyOrAnUnknownMerchantFails(ZENRARENPaymentPlatformEnum platform, string merchant, string token, string message)
        {
            PaymentResultInfo result = StandIn.BarCodePay(platform, StandIn.Trace(), StandIn.WeChatCode, "1.00", account: new[] { merchant, "T01", token });

            Assert.False(result.m_isSuccess);
            // The error code stays Success even though the payment failed, because the call itself
            // completed and the refusal arrives as the gateway's message.
            Assert.Equal(ZENRARENPaymentErrorCode.ZENRARENPayErrorCode_Success, result.m_errorCode);
            Assert.Equal(message, result.m_result_msg);
        }

        [Theory]
        [InlineData("12345")]
        [InlineData("13456789012345678A")]
        public void AnInvalidPaymentCodeFails(string authNo)
        {
            PaymentResultInfo result = StandIn.BarCodePay(ZENRARENPaymentPlatformEnum.ZENRARENPay_LaKaLa, StandIn.Trace(), authNo, "1.00");

            Assert.False(result.m_isSuccess);
            Assert.Equal("invalid payment code", result.m_result_msg);
        }

        /// <summary>The setters of these platforms ignore an incomplete set of values.</summary>
        public static IEnumerable<object[]> IncompleteCredentials
        {
            // In each case one of the values passed to the setter is empty, and the platform's
            // setter is expected to ignore the whole set.
            get
            {
                return new[]
                {
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang, (System.Action)(() => OnlinePaymentManager.SetQianFangParameter("QFCODE01", "", "QF1001")) },
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_HeZiHaoDa, (System.Action)(() => OnlinePaymentManager.SetHeZiHaoDaParameter("", "wrong")) },
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_JingDong, (System.Action)(() => OnlinePaymentManager.SetJingDongParameter("wrong", "")) },
                    new object[] { ZENRARENPaymentPlatformEnum.ZENRARENPay_QinHuangDaoBank, (System.Action)(() => OnlinePaymentManager.SetQinHuangDaoBankPayParameter("QHD-CH-01", "wrong", "")) },
                };
            }
        }

        [Theory]
        [MemberData(nameof(IncompleteCredentials))]
        public void AnIncompleteSetOfCredentialsKeepsTheEarlierOnes(ZENRARENPaymentPlatformEnum platform, System.Action setIncomplete)
        {
            string[] account = StandIn.Account(platform);
            // Account has already set working credentials for the platform. The incomplete set
            // comes afterwards, and the payment below only succeeds if the earlier values were
            // kept.
            setIncomplete();

            Assert.True(StandIn.BarCodePay(platform, StandIn.Trace(), StandIn.WeChatCode, "1.00", account: account).m_isSuccess);
        }
    }
}
