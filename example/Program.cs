/*
 * Drives one payment platform end to end from the command line. Prepare stores that platform's
 * parameters, or obtains a terminal key through activation or sign-in. Main then runs a bar-code
 * pay, a query, two refunds, a QR pay and a QR wait that it stops, and for two platforms a
 * merchant query, printing each result. Wait turns every asynchronous OnlinePaymentManager call
 * into a blocking one: it hands the call a callback and blocks until the callback fires or the
 * timeout passes. The pay must come first, because the order number it returns feeds the query and
 * both refunds.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using BelleRa;
using BelleRa.Model;
using BelleRa.Model.AnHuiNongJin;
using BelleRa.Model.ShouQianBa;

namespace BelleRa.Example
{
    /// <summary>
    /// What a point-of-sale program does with one platform, against the accounts of the gateway stand-in:
    /// credentials, activation or sign-in, bar-code pay, query, refund, QR pay, merchant query, pay type.
    /// Arguments: platform name (default SaoBei), payment code, amount in yuan, [activation code].
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// merchant_no, terminal_id, access_token of each platform's account in the stand-in's registry
        /// (ShouQianBa, YiXinZhiFu and AnHuiNongJin get their terminal key by activation or sign-in).
        /// </summary>
        public static readonly Dictionary<ZENRARENPaymentPlatformEnum, string[]> Accounts = new Dictionary<ZENRARENPaymentPlatformEnum, string[]>
        {
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei, new[] { "SB1001", "SBT01", "sb-token-01" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang, new[] { "QF1001", "QFT01", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_ShouQianBa, new[] { "SQB1001", "", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFu, new[] { "SXF1001", "SXFT01", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_AnHuiNongJin, new[] { "AH1001", "AHT0001", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_HaoMaQi, new[] { "HMQ1001", "HMQT01", "hmq-token-01" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_HeZiHaoDa, new[] { "HD1001", "HDT01", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_JingDong, new[] { "JD1001", "JDT01", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_QinHuangDaoBank, new[] { "QHD1001", "QHDT01", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_CaiKeDuo, new[] { "CKD1001", "ckd-api-key-01", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_FuYou, new[] { "FY1001", "FYT01", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFuDuiJie, new[] { "SXF1001", "SXFT02", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_LiMaFu, new[] { "LMF1001", "LMFT01", "lmf-token-01" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_YiXinZhiFu, new[] { "YX1001", "", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_LaKaLa, new[] { "LKL1001", "LKLT01", "lkl-token-01" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_ZhangYin, new[] { "ZY1001", "ZYT01", "zy-token-01" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_KaiDianBao, new[] { "KDB1001", "KDBT01", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_YiShengZhiFu, new[] { "YS1001", "YST01", "" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_XingYiFu, new[] { "XYF1001", "XYFT01", "xyf-token-01" } },
            { ZENRARENPaymentPlatformEnum.ZENRARENPay_WangPuGuanJia, new[] { "WP1001", "WPT01", "" } },
        };

        /// <summary>
        /// Sets the platform's credentials and, where it needs one, activates (then checks in) or signs in.
        /// </summary>
        /// <returns>merchant_no, terminal_id, access_token to pay with; null when activation or sign-in is refused</returns>
        public static string[] Prepare(ZENRARENPaymentPlatformEnum platform, string activationCode = null)
        {
            // Cloned because the default path returns this array to the caller, so a change to it
            // cannot alter the registry that Main reads again for the merchant query.
            string[] account = (string[])Accounts[platform].Clone();
            // Six of the registry's twenty platforms have no case here and get the unchanged copy.
            // Cases ending in break only store platform parameters before the copy is returned.
            // The last three cases return a new array or null.
            switch (platform)
            {
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang:
                    // The last argument repeats the merchant number the registry holds for this
                    // platform.
                    OnlinePaymentManager.SetQianFangParameter("QFCODE01", "qf-secret-key-01", "QF1001");
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_HeZiHaoDa:
                    OnlinePaymentManager.SetHeZiHaoDaParameter("HD-APP-01", "hd-app-secret-01");
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_JingDong:
                    OnlinePaymentManager.SetJingDongParameter("jd-private-key-01", "jd-public-key-01");
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_QinHuangDaoBank:
                    OnlinePaymentManager.SetQinHuangDaoBankPayParameter("QHD-CH-01", "qhd-wlkj-key-01", "示例企业");
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_FuYou:
                    OnlinePaymentManager.SetFuYouBankPayParameter("FY-INST-01", "fy-md5-key-01", "示例企业");
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFu:
                // Both variants share one parameter set; their accounts have the same merchant
                // number and differ only in terminal id.
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_SuiXingFuDuiJie:
                    OnlinePaymentManager.SetSuiXingFuPayParameter("SXF-INST-01", "sxf-private-key-01", "sxf-public-key-01");
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_LaKaLa:
                    OnlinePaymentManager.SetLaKaLaPayParameter("示例企业");
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_YiShengZhiFu:
                    OnlinePaymentManager.SetYiShengZhiFuPayParameter("示例企业", "YS-ORG-01", "ys-public-key-01", "ys-private-key-01");
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_KaiDianBao:
                    OnlinePaymentManager.SetKaiDianBaoPayParameter("KDB-CH-01", "kdb-public-key-01", "kdb-private-key-01");
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_WangPuGuanJia:
                    OnlinePaymentManager.SetWangPuGuanJiaPayParameter("WP-ORG-01", "wp-public-key-01", "wp-private-key-01");
                    break;
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_ShouQianBa:
                    // Uses the activation code given on the command line, or a default. The lambda
                    // forwards the worker's result into Wait's callback, so a refusal or a timeout
                    // both arrive here as null.
                    SQBTerminalInfo activated = Wait<SQBTerminalInfo>(done => OnlinePaymentManager.ShouQianBaPayActivate(
                        "SQB-VENDOR-01", "sqb-vendor-key-01", "SQB-APP-01", activationCode ?? "SQB-ACT-0001", "POS-01", r => done(r)));
                    Print("activation", activated);
                    // Check-in runs only after a successful activation and presents the activated
                    // terminal's sn and key. The terminal_key in the check-in reply is what gets
                    // returned as the access token.
                    SQBTerminalInfo checkedIn = activated == null ? null
                        : Wait<SQBTerminalInfo>(done => OnlinePaymentManager.ShouQianBaPayCheckIn(activated.terminal_sn, activated.terminal_key, r => done(r)));
                    Print("check-in", checkedIn);
                    // The registry's empty terminal id and token slots are filled with the
                    // checked-in terminal_sn and terminal_key. Null means either step failed, and
                    // Main then skips every payment step.
                    return checkedIn == null ? null : new[] { account[0], checkedIn.terminal_sn, checkedIn.terminal_key };
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_YiXinZhiFu:
                    OnlinePaymentManager.SetYiXinZhiFuPayParameter("示例企业");
                    // Unlike the case above, there is no check-in: the activated terminal's sn and
                    // key are used directly.
                    SQBTerminalInfo terminal = Wait<SQBTerminalInfo>(done => OnlinePaymentManager.YiXinPayActivate(
                        "yx-vendor-key-01", "YX-APP-01", activationCode ?? "YX-ACT-0001", "POS-01", r => done(r)));
                    Print("activation", terminal);
                    return terminal == null ? null : new[] { account[0], terminal.terminal_sn, terminal.terminal_key };
                case ZENRARENPaymentPlatformEnum.ZENRARENPay_AnHuiNongJin:
                    // Signs in with the registry's merchant number and terminal number plus a pin
                    // key. On success the sign-in worker also keeps the terminal info in
                    // AHNongJinPayManager, whose batch number every later pay, query and refund
                    // for this platform reads.
                    AHNongJinTerminalInfo signedIn = Wait<AHNongJinTerminalInfo>(done => OnlinePaymentManager.AnHuiNongJinPayCheckIn(
                        account[0], account[1], "ahnj-pin-key-01", r => done(r)));
                    Console.WriteLine("sign-in: {0}", signedIn == null ? "refused (null)" : "batch_no=" + signedIn.batch_no + " work_key=" + signedIn.work_key);
                    // The issued work key fills the empty access-token slot; the terminal id stays
                    // the registry's.
                    return signedIn == null ? null : new[] { account[0], account[1], signedIn.work_key };
            }
            // Reached by the break cases and by platforms with no case, so the registry's values
            // are used as they are.
            return account;
        }

        /// <summary>
        /// Starts a call and waits until its delegate reports (null when nothing came in time).
        /// </summary>
        public static T Wait<T>(Action<Action<T>> start, int seconds = 360) where T : class
        {
            // Written from the reporting thread through the closure below and read after the wait.
            T value = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // start runs on this thread, so anything it does before returning, such as opening a
            // link, happens before WaitOne begins.
            start(result => { value = result; done.Set(); });
            // The return of WaitOne is ignored. After the timeout (360 seconds by default), value
            // is still null unless the callback came in meanwhile.
            done.WaitOne(TimeSpan.FromSeconds(seconds));
            // The worker reports just before it ends; a call of the same kind is refused while it is alive.
            Thread.Sleep(200);
            return value;
        }

        /// <summary>
        /// Opens a QR or WAP link as the customer's phone would.
        /// </summary>
        public static string Open(string url)
        {
            // The WebClient is disposed after one GET. DownloadString throws WebException on an
            // HTTP error or an unreachable host, and nothing here catches it.
            using (WebClient client = new WebClient())
            {
                return client.DownloadString(url);
            }
        }

        /// <summary>
        /// Arguments are positional, so an activation code can only be given after the platform,
        /// the payment code and the amount.
        /// </summary>
        public static void Main(string[] args)
        {
            string name = args.Length > 0 ? args[0] : "SaoBei";
            string authNo = args.Length > 1 ? args[1] : "134567890123456789";
            string amount = args.Length > 2 ? args[2] : "12.34";
            // The prefix is added here, so "SaoBei" parses to ZENRARENPay_SaoBei. This Enum.Parse
            // overload is case-sensitive and throws ArgumentException for a name that is not in
            // the enum.
            ZENRARENPaymentPlatformEnum platform = (ZENRARENPaymentPlatformEnum)Enum.Parse(typeof(ZENRARENPaymentPlatformEnum), "ZENRARENPay_" + name);
            // Seventeen digits from year to millisecond form the terminal trace. The suffixes R1,
            // R2, Q1 and Q2 derive the refund and QR traces from it, so no two requests in one run
            // share a trace.
            string trace = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            Console.WriteLine("== {0}: pay {1} yuan with code {2}", name, amount, authNo);

            // A fourth argument, when present, replaces the default activation code.
            string[] account = Prepare(platform, args.Length > 3 ? args[3] : null);
            // A null account means activation or sign-in was refused and skips all payment steps;
            // the merchant query and the pay-type line below still run.
            if (account != null)
            {
                string merchantNo = account[0], terminalId = account[1], key = account[2];
                // Every step after this reads paid.m_out_trade_no, the order number the platform
                // returned, and the refunds also take paid.m_pay_type.
                PaymentResultInfo paid = Wait<PaymentResultInfo>(done => OnlinePaymentManager.BarCodePay(merchantNo, terminalId, key, trace, authNo, amount, r => done(r), false, platform));
                Print("bar-code pay", paid);
                // Queries with the same terminal trace as the pay, plus the returned order number.
                Print("pay query", Wait<PaymentResultInfo>(done => OnlinePaymentManager.PayQuery(merchantNo, terminalId, key, trace, paid.m_out_trade_no, r => done(r), false, platform)));
                // Refunds the full amount. The refund trace is passed again as the final argument,
                // so trace and refund request number match.
                Print("refund", Wait<PaymentResultInfo>(done => OnlinePaymentManager.PayRefund(paid.m_pay_type, merchantNo, terminalId, key, trace + "R1", amount,
                    paid.m_out_trade_no, r => done(r), platform, trace + "R1")));
                // Asks for 0.01 more after the full refund, so the printed result shows how the
                // platform answers a refund beyond the paid total.
                Print("refund 0.01 more", Wait<PaymentResultInfo>(done => OnlinePaymentManager.PayRefund(paid.m_pay_type, merchantNo, terminalId, key, trace + "R2", "0.01",
                    paid.m_out_trade_no, r => done(r), platform, trace + "R2")));

                if (platform == ZENRARENPaymentPlatformEnum.ZENRARENPay_QinHuangDaoBank)
                {
                    Console.WriteLine("QR pay: the dispatch has no QinHuangDaoBank case");
                }
                else
                {
                    // The whole QR flow runs inside Wait's start delegate. UserScanQRCodeToPay
                    // returns a WAP link string, reports the QR code through its last callback,
                    // and reports the final result through r.
                    PaymentResultInfo qrPaid = Wait<PaymentResultInfo>(done =>
                    {
                        // The pay type is derived from the bar code given on the command line. The
                        // QR callback opens the code's URL as a customer's phone would.
                        string link = OnlinePaymentManager.UserScanQRCodeToPay(merchantNo, terminalId, key, trace + "Q1", amount, r => done(r), platform,
                            OnlinePaymentManager.getPayType(authNo), qr => Console.WriteLine("QR code: {0} -> {1}", qr.m_qrcode_url, Open(qr.m_qrcode_url)));
                        // An empty string means no WAP link was issued. Otherwise the link is
                        // opened as well, still before WaitOne starts.
                        if (link != "")
                        {
                            Console.WriteLine("WAP link: {0} -> {1}", link, Open(link));
                        }
                    });
                    Print("QR pay", qrPaid);
                    // A second QR pay starts without a wait and without a QR callback, so nothing
                    // opens its code. After half a second the stop call's return value is printed,
                    // and any later result still reaches the "QR pay after stop" print.
                    OnlinePaymentManager.UserScanQRCodeToPay(merchantNo, terminalId, key, trace + "Q2", amount, r => Print("QR pay after stop", r), platform);
                    Thread.Sleep(500);
                    Console.WriteLine("stop QR wait: {0}", OnlinePaymentManager.StopCurrentUserScanQRCodeToPay());
                }
            }

            // Runs only for these two platforms. It reads merchant number and access token from
            // the registry, not from the prepared account; the QianFang token there is empty.
            if (platform == ZENRARENPaymentPlatformEnum.ZENRARENPay_SaoBei || platform == ZENRARENPaymentPlatformEnum.ZENRARENPay_QianFang)
            {
                MerchantsQueryResultInfo merchant = Wait<MerchantsQueryResultInfo>(done => OnlinePaymentManager.QueryMerchants(
                    "SB-INST-01", trace, Accounts[platform][0], Accounts[platform][2], r => done(r), platform));
                Console.WriteLine("merchant query: success={0} msg={1} merchant={2} name={3} url={4}", merchant.m_isSuccess, merchant.m_result_msg,
                    merchant.m_merchant_no, merchant.m_merchant_name, merchant.m_merchants_url);
            }
            // Printed whether or not any payment ran, since it needs only the code.
            Console.WriteLine("pay type of {0}: {1}", authNo, OnlinePaymentManager.getPayType(authNo));
            // A QR wait that could not be stopped keeps polling; the point-of-sale program ends here.
            Environment.Exit(0);
        }

        /// <summary>
        /// Null means Wait timed out or the call reported nothing; otherwise every field is printed
        /// as it is, empty or not.
        /// </summary>
        private static void Print(string job, PaymentResultInfo r)
        {
            Console.WriteLine(r == null ? job + ": no result" : string.Format("{0}: success={1} error_code={2} code={3} msg={4} out_trade_no={5} total={6} refund={7} pay_type={8}",
                job, r.m_isSuccess, r.m_errorCode, r.m_result_code, r.m_result_msg, r.m_out_trade_no, r.m_total_fee, r.m_refund_fee, r.m_pay_type));
        }

        /// <summary>
        /// A null terminal is shown as a refusal, matching how Prepare treats it.
        /// </summary>
        private static void Print(string job, SQBTerminalInfo terminal)
        {
            Console.WriteLine("{0}: {1}", job, terminal == null ? "refused (null)" : "terminal_sn=" + terminal.terminal_sn + " terminal_key=" + terminal.terminal_key);
        }
    }
}
