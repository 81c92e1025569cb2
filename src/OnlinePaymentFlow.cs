/*
 * Holds the polling flows shared by the payment platforms. A platform caller supplies PaymentStep
 * lambdas that call the platform and read its reply into a PaymentResultInfo. RunBarCodePay,
 * RunUserScanQRCodeToPay, RunPayQuery and RunPayRefund decide how often to call those lambdas and
 * which delegate receives the result. ReadReply turns a reply into the result and tells the flow
 * whether to keep polling; YuanToFen and FenToYuan convert amounts. The Service* methods build the
 * same flows on a PaymentServiceCall, and the flows block their thread while sleeping between
 * queries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using BelleRa.Model;
using BelleRa.Model.ShouQianBa;

namespace BelleRa
{
    /// <summary>
    /// 一次支付平台调用：把应答写进result，返回true表示顾客还在支付（退款时为退款还在处理）
    /// </summary>
    internal delegate bool PaymentStep(PaymentResultInfo result);

    /// <summary>
    /// 支付服务统一接口的一次调用：op为操作名，access_token为商户或终端的密钥
    /// </summary>
    internal delegate Dictionary<string, string> PaymentServiceCall(string op, Dictionary<string, string> fields, string access_token);

    /**************************************各支付平台共用的支付流程**************************************/
    public partial class OnlinePaymentManager
    {
        #region ====轮询设置====
        /// <summary>
        /// 查询间隔（毫秒）
        /// </summary>
        private const int PAY_QUERY_INTERVAL = 2000;

        /// <summary>
        /// 条码支付和退款的最多查询次数
        /// </summary>
        private const int PAY_QUERY_TIMES = 30;

        /// <summary>
        /// 用户扫码支付的最多查询次数（5分钟）
        /// </summary>
        private const int QRCODE_PAY_QUERY_TIMES = 150;
        #endregion

        #region ====共用流程====
        /// <summary>
        /// 条码支付：支付，顾客还在支付时每2秒查询一次；查询次数用完则超时，并撤销订单（有撤销接口时）
        /// </summary>
        internal static void RunBarCodePay(PaymentInfo info, PaymentStep pay, PaymentStep query, Action<PaymentResultInfo> cancel = null)
        {
            // The starting pay type comes from getPayType applied to the customer's code; a reader
            // such as ReadServiceReply may replace it from the reply.
            PaymentResultInfo result = NewResult(info, getPayType(info.m_auth_no));
            // Poll always runs after pay and gets its return value as the waiting flag. Cancel
            // runs only if the customer is still paying after all 30 queries (about 60 seconds)
            // and a cancel action was given.
            if (Poll(result, pay(result), query, PAY_QUERY_TIMES) && cancel != null)
            {
                cancel(result);
            }
            // Uses the PaymentInfo's own delegate; when it is null, the result is dropped.
            info.m_delegateBarCodePayResult?.Invoke(result);
        }

        /// <summary>
        /// 用户扫码支付：下单（order为null时链接已生成），把二维码交给二维码委托，再每2秒查询一次，最多5分钟；最终结果经由条码支付委托
        /// </summary>
        internal static void RunUserScanQRCodeToPay(PaymentInfo info, PaymentStep order, PaymentStep query)
        {
            PaymentResultInfo result = NewResult(info, info.m_userPayType);
            // With a null order the flag stays true, so polling starts at once and the QR delegate
            // is not called.
            bool waiting = true;
            if (order != null)
            {
                waiting = order(result);
                // The QR delegate fires only when the order reply says paying; an immediate
                // success or failure skips it and goes straight to the final result.
                if (waiting)
                {
                    delegateOnlinePaymentUserScanQRCodePayResult?.Invoke(result);
                }
            }
            // Allows up to 150 queries 2 seconds apart, which is 300 seconds.
            Poll(result, waiting, query, QRCODE_PAY_QUERY_TIMES);
            // The final result goes to the static delegate, not to the PaymentInfo's delegate as
            // in RunBarCodePay.
            delegateOnlinePaymentBarCodePayResult?.Invoke(result);
        }

        /// <summary>
        /// 交易查询：查询一次
        /// </summary>
        internal static void RunPayQuery(PayQueryInfo info, ZENRARENPaymentPlatformEnum platformPay, PaymentStep query)
        {
            // The pay type starts as WeChat and changes only if the query's reader sets
            // m_pay_type.
            PaymentResultInfo result = NewResult(info.m_paymentInfo, PayType.PayType_WeChat);
            // Overrides the platform NewResult copied from m_paymentInfo.
            result.m_platformPay = platformPay;
            result.m_out_trade_no = info.m_out_trade_no;
            // The return value is ignored, so a paying reply is delivered as it is, with no retry
            // or timeout mark.
            query(result);
            delegateOnlinePaymentPayQueryResult?.Invoke(result);
        }

        /// <summary>
        /// 交易退款：退款，退款还在处理且有退款查询接口时每2秒查询一次
        /// </summary>
        internal static void RunPayRefund(PayRefundInfo info, PaymentStep refund, PaymentStep refundQuery = null)
        {
            PaymentResultInfo result = NewResult(info.m_paymentInfo, info.m_pay_type);
            result.m_platformPay = info.m_platformPay;
            result.m_out_trade_no = info.m_out_trade_no;
            result.m_refund_fee = info.m_refund_fee;
            // Without a refund query, this flag is unused, and a still-processing refund is
            // delivered without a timeout mark.
            bool processing = refund(result);
            if (refundQuery != null)
            {
                Poll(result, processing, refundQuery, PAY_QUERY_TIMES);
            }
            delegateOnlinePaymentPayRefundResult?.Invoke(result);
        }

        /// <summary>
        /// 还在等待时每2秒查询一次，最多times次；仍在等待则记为超时
        /// </summary>
        /// <returns>仍在等待返回true</returns>
        private static bool Poll(PaymentResultInfo result, bool waiting, PaymentStep query, int times)
        {
            // The thread sleeps before each query, so the first query comes 2 seconds after the
            // step. A false flag skips the loop entirely.
            for (int i = 0; waiting && i < times; i++)
            {
                Thread.Sleep(PAY_QUERY_INTERVAL);
                waiting = query(result);
            }
            if (waiting)
            {
                // Overwrites the Success code that ReadReply set for a paying reply. For example,
                // 30 replies of 1001 end here as a timeout.
                result.m_errorCode = ZENRARENPaymentErrorCode.ZENRARENPayErrorCode_Timeout;
            }
            return waiting;
        }

        private static PaymentResultInfo NewResult(PaymentInfo info, PayType payType)
        {
            // Copies the platform, terminal trace and yuan total so that even a reply without
            // these fields yields a complete result.
            PaymentResultInfo result = new PaymentResultInfo();
            result.m_platformPay = info.m_platformPay;
            result.m_pay_type = payType;
            result.m_terminal_trace = info.m_terminal_trace;
            result.m_total_fee = info.m_total_fee;
            return result;
        }

        /// <summary>
        /// 读支付平台的应答：返回码、返回信息，有值时读订单号、金额（分）、二维码；
        /// 没有返回码（请求失败或应答无法读取）时结果未知，记为超时
        /// </summary>
        /// <returns>顾客还在支付（退款还在处理）返回true</returns>
        internal static bool ReadReply(PaymentResultInfo result, string code, string msg, string out_trade_no, string total_fee, string qr_code,
            string successCode = "0000", string payingCode = "1001")
        {
            result.m_result_code = code ?? "";
            result.m_result_msg = msg ?? "";
            // m_isSuccess is true only for an exact match; a failure code such as 2001 gives
            // false.
            result.m_isSuccess = code == successCode;
            // Any non-empty code, failures included, counts as Success here, because this error
            // code only tells whether a reply was read. A null code is marked as a timeout, and
            // because the method then returns false, polling stops.
            result.m_errorCode = string.IsNullOrEmpty(code) ? ZENRARENPaymentErrorCode.ZENRARENPayErrorCode_Timeout : ZENRARENPaymentErrorCode.ZENRARENPayErrorCode_Success;
            // A previously known order number survives replies that omit it, and the query lambdas
            // read it back from the result.
            if (!string.IsNullOrEmpty(out_trade_no))
            {
                result.m_out_trade_no = out_trade_no;
            }
            if (!string.IsNullOrEmpty(total_fee))
            {
                // Converts a fen amount to yuan, for example "1234" to "12.34".
                result.m_total_fee = FenToYuan(total_fee);
            }
            if (!string.IsNullOrEmpty(qr_code))
            {
                result.m_qrcode_url = qr_code;
            }
            // A null code never equals the paying code, so a failed request ends polling.
            return code == payingCode;
        }

        /// <summary>
        /// 元转分，如"12.34"转为"1234"；不是数字时原样返回
        /// </summary>
        internal static string YuanToFen(string yuan)
        {
            decimal value;
            if (decimal.TryParse(yuan, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
            {
                // decimal.Round rounds half to even: "12.345" becomes 1234.5 and then "1234",
                // while "12.355" becomes "1236". NumberStyles.Number also accepts "1,234.5",
                // giving "123450".
                return decimal.Round(value * 100).ToString(CultureInfo.InvariantCulture);
            }
            // A null or non-numeric input comes back unchanged; ServiceFields turns null into an
            // empty field.
            return yuan;
        }

        /// <summary>
        /// 分转元，如"1234"转为"12.34"；不是整数时原样返回
        /// </summary>
        internal static string FenToYuan(string fen)
        {
            long value;
            if (long.TryParse(fen, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                // For example, "5" becomes "0.05" and "-150" becomes "-1.50"; "12.5" fails the
                // integer parse and is returned as it is.
                return (value / 100m).ToString("0.00", CultureInfo.InvariantCulture);
            }
            return fen;
        }
        #endregion

        #region ====支付服务统一接口的流程====
        /// <summary>
        /// 读支付服务的应答：respcd 0000成功，1001顾客支付中，其余失败；pay_type为PayType的值
        /// </summary>
        internal static bool ReadServiceReply(Dictionary<string, string> reply, PaymentResultInfo result)
        {
            int payType;
            // A pay_type that does not parse, or that names no defined PayType value, keeps the
            // earlier pay type.
            if (int.TryParse(Value(reply, "pay_type"), out payType) && Enum.IsDefined(typeof(PayType), payType))
            {
                result.m_pay_type = (PayType)payType;
            }
            // Uses ReadReply's default codes 0000 and 1001.
            return ReadReply(result, Value(reply, "respcd"), Value(reply, "returnmsg"),
                Value(reply, "out_trade_no"), Value(reply, "total_fee"), Value(reply, "qr_code"));
        }

        /// <summary>
        /// 应答中的字段值，没有时为null
        /// </summary>
        internal static string Value(Dictionary<string, string> reply, string key)
        {
            string value = null;
            if (reply != null)
            {
                // TryGetValue leaves the value null when the key is missing, as does a null reply.
                reply.TryGetValue(key, out value);
            }
            return value;
        }

        /// <summary>
        /// 激活、签到的应答读成终端信息，被拒绝时为null
        /// </summary>
        internal static SQBTerminalInfo ReadTerminalInfo(Dictionary<string, string> reply)
        {
            // A null reply or a missing code also gives null.
            if (Value(reply, "respcd") != "0000")
            {
                return null;
            }
            SQBTerminalInfo terminalInfo = new SQBTerminalInfo();
            // A missing terminal_sn or terminal_key leaves that field null, even on success.
            terminalInfo.terminal_sn = Value(reply, "terminal_sn");
            terminalInfo.terminal_key = Value(reply, "terminal_key");
            return terminalInfo;
        }

        /// <summary>
        /// 统一接口的请求字段：商户号、终端号、终端流水号，再加上成对给出的字段
        /// </summary>
        internal static Dictionary<string, string> ServiceFields(PaymentInfo info, params string[] pairs)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Null members of the info become empty strings.
            fields.Add("merchant_no", info.m_merchant_no ?? "");
            fields.Add("terminal_id", info.m_terminal_id ?? "");
            fields.Add("terminal_trace", info.m_terminal_trace ?? "");
            // The indexer lets a later pair replace a base field or an earlier pair; an odd
            // trailing key is dropped. For example, ("auth_no", a, "total_fee", "1234") yields
            // five fields.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                fields[pairs[i]] = pairs[i + 1] ?? "";
            }
            return fields;
        }

        /// <summary>
        /// Sends barcodepay, then polls with barcodepayquery using the order number the pay reply
        /// stored. Passing a custom reader replaces ReadServiceReply for both calls.
        /// </summary>
        internal static void ServiceBarCodePay(PaymentInfo info, PaymentServiceCall call, Func<Dictionary<string, string>, PaymentResultInfo, bool> read = null)
        {
            read = read ?? ReadServiceReply;
            RunBarCodePay(info,
                result => read(call("barcodepay", ServiceFields(info, "auth_no", info.m_auth_no, "total_fee", YuanToFen(info.m_total_fee)), info.m_access_token), result),
                result => read(call("barcodepayquery", ServiceFields(info, "out_trade_no", result.m_out_trade_no), info.m_access_token), result));
        }

        /// <summary>
        /// Sends barcodepayquery once, using the order number and credentials of the original
        /// payment.
        /// </summary>
        internal static void ServicePayQuery(PayQueryInfo info, ZENRARENPaymentPlatformEnum platformPay, PaymentServiceCall call, Func<Dictionary<string, string>, PaymentResultInfo, bool> read = null)
        {
            read = read ?? ReadServiceReply;
            RunPayQuery(info, platformPay,
                result => read(call("barcodepayquery", ServiceFields(info.m_paymentInfo, "out_trade_no", info.m_out_trade_no), info.m_paymentInfo.m_access_token), result));
        }

        /// <summary>
        /// Passes no refund query, so a 1001 reply to the refund is delivered without polling.
        /// </summary>
        internal static void ServicePayRefund(PayRefundInfo info, PaymentServiceCall call, Func<Dictionary<string, string>, PaymentResultInfo, bool> read = null)
        {
            read = read ?? ReadServiceReply;
            RunPayRefund(info,
                result => read(call("refund", ServiceFields(info.m_paymentInfo, "out_trade_no", info.m_out_trade_no, "refund_fee", YuanToFen(info.m_refund_fee)), info.m_paymentInfo.m_access_token), result));
        }

        /// <param name="pay_type">支付平台的支付方式代码，默认为PayType的值</param>
        internal static void ServiceUserScanQRCodeToPay(PaymentInfo info, PaymentServiceCall call, string pay_type = null, Func<Dictionary<string, string>, PaymentResultInfo, bool> read = null)
        {
            // Unless pay_type is given, the request sends the integer value of m_userPayType.
            // nativepayquery then polls with the order number from the nativepay reply.
            read = read ?? ReadServiceReply;
            RunUserScanQRCodeToPay(info,
                result => read(call("nativepay", ServiceFields(info, "total_fee", YuanToFen(info.m_total_fee), "pay_type", pay_type ?? ((int)info.m_userPayType).ToString()), info.m_access_token), result),
                result => read(call("nativepayquery", ServiceFields(info, "out_trade_no", result.m_out_trade_no), info.m_access_token), result));
        }
        #endregion
    }
}
