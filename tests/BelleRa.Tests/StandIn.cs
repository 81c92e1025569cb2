using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using BelleRa.Example;
using BelleRa.Model;
using Xunit;

namespace BelleRa.Tests
{
    /// <summary>
    /// Starts the gateway stand-in in-process at the port the App.config points the endpoints at.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        private readonly PaymentGatewayStandIn.GatewayStandIn m_standIn;

        public StandInFixture()
        {
            m_standIn = new PaymentGatewayStandIn.GatewayStandIn(new Uri("http://" + ConfigurationManager.AppSettings["ZENRARENPaymentService.Address"]).Port);
            m_standIn.Start();
        }

        public void Dispose()
        {
            m_standIn.Dispose();
        }
    }

    /// <summary>
    /// One collection: the manager's delegates are static, so the tests run one after another.
    /// </summary>
    [CollectionDefinition("stand-in")]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
    }

    public static class StandIn
    {
        /// <summary>A payment code that pays with WeChat.</summary>
        public const string WeChatCode = "134567890123456789";

        private static readonly Dictionary<ZENRARENPaymentPlatformEnum, string[]> m_activated = new Dictionary<ZENRARENPaymentPlatformEnum, string[]>();
        private static long m_trace = DateTime.Now.Ticks;

        public static IEnumerable<object[]> AllPlatforms
        {
            get { return Enum.GetValues(typeof(ZENRARENPaymentPlatformEnum)).Cast<object>().Select(p => new[] { p }); }
        }

        /// <summary>
        /// merchant_no, terminal_id, access_token to pay with; activation codes are used once, so
        /// ShouQianBa and YiXinZhiFu are activated once for all tests.
        /// </summary>
        public static string[] Account(ZENRARENPaymentPlatformEnum platform)
        {
            if (platform != ZENRARENPaymentPlatformEnum.ZENRARENPay_ShouQianBa && platform != ZENRARENPaymentPlatformEnum.ZENRARENPay_YiXinZhiFu)
            {
                return Program.Prepare(platform);
            }
            if (!m_activated.ContainsKey(platform))
            {
                m_activated[platform] = Program.Prepare(platform);
            }
            return m_activated[platform];
        }

        public static string Trace()
        {
            return (++m_trace).ToString();
        }

        public static PaymentResultInfo BarCodePay(ZENRARENPaymentPlatformEnum platform, string trace, string authNo, string amount, bool isAlone = true, string[] account = null)
        {
            string[] payingAccount = account ?? Account(platform);
            return Program.Wait<PaymentResultInfo>(done => OnlinePaymentManager.BarCodePay(payingAccount[0], payingAccount[1], payingAccount[2], trace, authNo, amount, r => done(r), isAlone, platform), 30);
        }
    }
}
