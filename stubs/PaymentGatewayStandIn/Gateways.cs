// Stand-in for the payment gateways and the maker's payment service: one handler a gateway, each
// reading the request in the format its BelleRa API sends, checking the signature, and answering
// from the orders in the format that API parses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace PaymentGatewayStandIn
{
    public partial class GatewayStandIn
    {
        /// <summary>Answer code and message: codes are {done, waiting, failed}.</summary>
        private static string[] Answer(Order order, string error, params string[] codes)
        {
            int state = StateOf(order, ref error);
            return new[] { codes[state], error ?? (state == 0 ? "SUCCESS" : "waiting for the customer") };
        }

        private static string Sorted(Dictionary<string, string> fields, bool skipEmpty, params string[] leaveOut)
        {
            return string.Join("&", fields.Where(f => !leaveOut.Contains(f.Key) && !(skipEmpty && string.IsNullOrEmpty(f.Value)))
                .OrderBy(f => f.Key, StringComparer.Ordinal).Select(f => f.Key + "=" + f.Value));
        }

        private static string Id(Dictionary<string, string> fields, string first, string second)
        {
            string id = Field(fields, first);
            return string.IsNullOrEmpty(id) ? Field(fields, second) : id;
        }

        #region the maker's payment service (AnHuiNongJin and the providers without a gateway of their own)
        /// <summary>AnHuiNongJin signs these values, concatenated in this order, + "&amp;" + key.</summary>
        private static readonly Dictionary<string, string[]> m_ahnjSignOrder = new Dictionary<string, string[]>
        {
            { "sign_in", new[] { "merchant_no", "terminal_id" } },
            { "barcodepay", new[] { "batch_no", "merchant_no", "times", "terminal_trace", "auth_no", "terminal_id", "trace_no", "total_fee" } },
            { "barcodepayquery", new[] { "batch_no", "out_trade_no", "merchant_no", "times", "terminal_trace", "terminal_id", "trace_no" } },
            { "nativepayquery", new[] { "batch_no", "out_trade_no", "merchant_no", "times", "terminal_trace", "terminal_id", "trace_no" } },
            { "refund", new[] { "batch_no", "out_trade_no", "terminal_trace", "merchant_no", "times", "refund_fee", "terminal_id", "trace_no" } },
            { "nativepay", new[] { "batch_no", "merchant_no", "times", "terminal_trace", "terminal_id", "trace_no", "total_fee" } },
        };

        /// <summary>ShouQianBa payway codes of the BelleRa PayType numbers.</summary>
        private static readonly Dictionary<int, int> m_shouQianBaPayway = new Dictionary<int, int> { { 1, 3 }, { 2, 1 }, { 4, 6 }, { 5, 5 } };

        private string Service(GatewayRequest request)
        {
            Match match = Regex.Match(request.Path, @"^/ZENRARENPaymentService/APIEntry/v1\.0/(\w+)payunifiedin/(\w+)$");
            if (!match.Success || m_registry[match.Groups[1].Value] == null)
            {
                return Json("respcd", "2001", "returnmsg", "unknown operation " + request.Path);
            }
            string gateway = match.Groups[1].Value, op = match.Groups[2].Value;
            Dictionary<string, string> f = op == "wappay"
                ? FormFields(request.Query).ToDictionary(p => p.Key, p => Uri.UnescapeDataString(p.Value))
                : JsonFields(request.Body);
            string merchant = Field(f, "merchant_no"), trace = Field(f, "terminal_trace");
            string error = gateway == "ahnj" ? CheckAnHuiNongJin(op, f) : CheckService(gateway, op, f);
            Order order = null;
            if (error == null)
            {
                switch (op)
                {
                    case "sign_in":
                        string batch = (++m_counter % 1000000).ToString("000000");
                        return Json("respcd", "0000", "returnmsg", "signed in", "batch_no", batch, "work_key", Issue(gateway, merchant + ":" + Field(f, "terminal_id")));
                    case "activate":
                        return Activate(gateway, Field(f, "code"));
                    case "checkin":
                        return Json("respcd", "0000", "returnmsg", "checked in", "terminal_sn", Field(f, "terminal_sn"), "terminal_key", Issue(gateway, Field(f, "terminal_sn")));
                    case "merchantsquery":
                        return Json("respcd", "0000", "returnmsg", "SUCCESS", "merchant_no", merchant, "merchant_name", (string)Registry(gateway, "merchants")[merchant]);
                    case "barcodepay":
                        order = Pay(gateway, merchant, trace, Field(f, "auth_no"), Field(f, "total_fee"), out error);
                        break;
                    case "barcodepayquery":
                    case "nativepayquery":
                        order = Query(gateway, merchant, Id(f, "out_trade_no", "terminal_trace"), out error);
                        if (order == null && op == "nativepayquery")
                        {
                            return Json("respcd", "1001", "returnmsg", "waiting for the customer to open the link");
                        }
                        break;
                    case "nativepay":
                    case "wappay":
                        int payType;
                        int.TryParse(Field(f, "pay_type"), out payType);
                        if (gateway == "shouqianba")
                        {
                            payType = m_shouQianBaPayway.FirstOrDefault(p => p.Value == payType).Key;
                        }
                        order = Native(gateway, merchant, trace, Field(f, "total_fee"), payType, out error);
                        if (order != null && op == "wappay")
                        {
                            order.Paid = true;
                        }
                        break;
                    case "refund":
                        order = Refund(gateway, merchant, Field(f, "out_trade_no"), Field(f, "refund_fee"), out error);
                        break;
                    default:
                        error = "unknown operation " + op;
                        break;
                }
            }
            string[] answer = Answer(order, error, "0000", "1001", "2001");
            int wallet = order == null ? 0 : order.Wallet;
            return Json("respcd", answer[0], "returnmsg", answer[1],
                "out_trade_no", order == null ? null : order.OutTradeNo,
                "total_fee", order == null ? null : order.Total.ToString(),
                "pay_type", wallet == 0 ? null : (gateway == "shouqianba" && m_shouQianBaPayway.ContainsKey(wallet) ? m_shouQianBaPayway[wallet] : wallet).ToString(),
                "qr_code", op == "nativepay" ? QrUrl(request, order) : null);
        }

        /// <summary>key_sign = MD5(sorted k=v&amp;... + "&amp;key=" + the key its registry names).</summary>
        private string CheckService(string gateway, string op, Dictionary<string, string> f)
        {
            string key;
            if (op == "activate")
            {
                JToken vendors = Registry(gateway, "vendors");
                string vendor = Id(f, "vendor_sn", "appid");
                key = vendors == null || vendor == null ? null : (string)vendors[vendor];
            }
            else
            {
                string id = Id(f, (string)Registry(gateway, "key_field"), "terminal_sn");
                key = IssuedKey(gateway, id) ?? RegistryKey(gateway, id);
                if (op != "checkin" && !KnownMerchant(gateway, Field(f, "merchant_no")))
                {
                    return "unknown merchant";
                }
            }
            return key != null && Same(Field(f, "key_sign"), Md5(Sorted(f, false, "key_sign") + "&key=" + key)) ? null : "wrong signature";
        }

        /// <summary>Sign-in is signed with the terminal's PIN key, the rest with the working key it issued.</summary>
        private string CheckAnHuiNongJin(string op, Dictionary<string, string> f)
        {
            if (!m_ahnjSignOrder.ContainsKey(op))
            {
                return "unknown operation " + op;
            }
            if (!KnownMerchant("ahnj", Field(f, "merchant_no")))
            {
                return "unknown merchant";
            }
            string terminal = Field(f, "merchant_no") + ":" + Field(f, "terminal_id");
            string key = op == "sign_in" ? RegistryKey("ahnj", terminal) : IssuedKey("ahnj", terminal);
            string signed = string.Concat(m_ahnjSignOrder[op].Select(name => Field(f, name)));
            return key != null && Same(Field(f, "key_sign"), Md5(signed + "&" + key)) ? null : op == "sign_in" ? "wrong signature" : "wrong signature or not signed in";
        }

        /// <summary>Activation: each registry code issues one terminal number and key, once.</summary>
        private string Activate(string gateway, string code)
        {
            JToken codes = Registry(gateway, "codes");
            if (codes == null || code == null || !codes.Values<string>().Contains(code) || !m_usedCodes.Add(gateway + ":" + code))
            {
                return Json("respcd", "2001", "returnmsg", "activation code unknown or used");
            }
            string terminal = "T" + (++m_counter);
            return Json("respcd", "0000", "returnmsg", "activated", "terminal_sn", terminal, "terminal_key", Issue(gateway, terminal));
        }
        #endregion

        #region QianFang: form body, uuid and signature headers
        private static readonly Dictionary<int, int> m_qianFangPayType = new Dictionary<int, int> { { 1, 800201 }, { 2, 800101 }, { 4, 800601 }, { 7, 800701 } };

        private string QianFang(GatewayRequest request)
        {
            bool merchants = request.Path == "/appserver/resource/generateMerchantsUrl";
            string signed = merchants ? request.Query : request.Body;
            Dictionary<string, string> f = FormFields(signed);
            string merchant = Field(f, merchants ? "mchid" : "merchant_no");
            string key = RegistryKey("qianfang", request.Header("uuid"));
            string error = key == null || !Same(request.Header("signature"), Md5(signed + key)) ? "wrong signature"
                : !KnownMerchant("qianfang", merchant) ? "unknown merchant" : null;
            if (merchants)
            {
                return error != null ? Json("respcd", "2001", "resperr", error)
                    : Json("respcd", "0000", "resperr", "SUCCESS", "mchid", merchant, "shopname", (string)Registry("qianfang", "merchants")[merchant],
                        "url", string.Format("http://{0}/qianfang/merchants/{1}", request.Host, merchant));
            }
            Order order = null;
            if (error == null)
            {
                if (f.ContainsKey("auth_no"))
                {
                    order = Pay("qianfang", merchant, Field(f, "out_trade_no"), Field(f, "auth_no"), Field(f, "total_fee"), out error);
                }
                else if (f.ContainsKey("refund_fee"))
                {
                    order = Refund("qianfang", merchant, Field(f, "syssn"), Field(f, "refund_fee"), out error);
                }
                else if (Field(f, "service") == "wxqrcode")
                {
                    int payType;
                    int.TryParse(Field(f, "pay_type"), out payType);
                    order = Native("qianfang", merchant, Field(f, "out_trade_no"), Field(f, "total_fee"), m_qianFangPayType.FirstOrDefault(p => p.Value == payType).Key, out error);
                }
                else
                {
                    order = Query("qianfang", merchant, Id(f, "syssn", "out_trade_no"), out error);
                }
            }
            string[] answer = Answer(order, error, "0000", "1001", "2001");
            return Json("respcd", answer[0], "resperr", answer[1], "syssn", order == null ? null : order.OutTradeNo,
                "txamt", order == null ? null : order.Total.ToString(),
                "pay_type", order != null && m_qianFangPayType.ContainsKey(order.Wallet) ? m_qianFangPayType[order.Wallet].ToString() : null,
                "qrcode", QrUrl(request, order));
        }
        #endregion

        #region CaiKeDuo: sorted form body signed with the merchant's key, XML replies
        private string CaiKeDuo(GatewayRequest request)
        {
            Dictionary<string, string> f = FormFields(request.Body);
            string merchant = Field(f, "merchant_no"), trace = Field(f, "terminal_trace");
            string key = RegistryKey("caikeduo", merchant);
            string error = key == null ? "unknown merchant"
                : !Same(Field(f, "sign"), Md5(Sorted(f, false, "sign") + "&key=" + key)) ? "wrong signature" : null;
            Order order = null;
            if (error == null)
            {
                switch (Field(f, "method"))
                {
                    case "wsbpay.msg.scanpay":
                        order = Pay("caikeduo", merchant, trace, Field(f, "auth_no"), Field(f, "total_fee"), out error);
                        break;
                    case "wsbpay.msg.scanpay.query":
                        order = Query("caikeduo", merchant, Field(f, "out_trade_no"), out error);
                        break;
                    case "wsbpay.msg.scanpay.cancel":
                        order = Cancel("caikeduo", merchant, trace, out error);
                        break;
                    case "wsbpay.msg.scanpay.refund":
                        order = Refund("caikeduo", merchant, Field(f, "out_trade_no"), Field(f, "refund_fee"), out error);
                        break;
                    case "wsbpay.msg.codepay":
                        order = Native("caikeduo", merchant, trace, Field(f, "total_fee"), Field(f, "code_type") == "alipay" ? 2 : 1, out error);
                        break;
                    default:
                        error = "unknown method " + Field(f, "method");
                        break;
                }
            }
            string[] answer = Answer(order, error, "0000", "1001", "2001");
            return string.Format("<xml><resp_code>{0}</resp_code><resp_msg>{1}</resp_msg><out_trade_no>{2}</out_trade_no><total_fee>{3}</total_fee><code_url>{4}</code_url></xml>",
                answer[0], System.Security.SecurityElement.Escape(answer[1]), order == null ? "" : order.OutTradeNo,
                order == null ? "" : order.Total.ToString(), System.Security.SecurityElement.Escape(QrUrl(request, order)));
        }
        #endregion

        #region HeZiHaoDa: JSON body, x_hd_* headers with Base64(MD5(timestamp + secret + body))
        private string HeZiHaoDa(GatewayRequest request)
        {
            Dictionary<string, string> f = JsonFields(request.Body);
            string merchant = Field(f, "merchant_no"), trade = Field(f, "out_trade_no");
            string secret = RegistryKey("hezihaoda", request.Header("x_hd_merchant"));
            string error = secret == null ? "unknown app"
                : request.Header("x_hd_signature") != Convert.ToBase64String(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(request.Header("x_hd_timestamp") + secret + request.Body))) ? "wrong signature"
                : !KnownMerchant("hezihaoda", merchant) ? "unknown merchant" : null;
            Order order = null;
            if (error == null)
            {
                switch (request.Path)
                {
                    case "/v1/api/mall/bank/paybyqrcode":
                        order = Pay("hezihaoda", merchant, trade, Field(f, "auth_no"), Field(f, "total_fee"), out error);
                        break;
                    case "/v1/api/mall/bank/consume/queryorder":
                        order = Query("hezihaoda", merchant, trade, out error);
                        break;
                    case "/v1/api/mall/bank/consume/refund":
                        order = Refund("hezihaoda", merchant, trade, Field(f, "refund_fee"), out error);
                        break;
                    case "/v1/api/mall/bank/pay":
                        order = Native("hezihaoda", merchant, trade, Field(f, "total_fee"), 1, out error);
                        break;
                    default:
                        error = "unknown operation " + request.Path;
                        break;
                }
            }
            string[] answer = Answer(order, error, "SUCCESS", "USERPAYING", "FAIL");
            return Json("result_code", answer[0], "errorDesc", answer[1], "out_trade_no", order == null ? null : order.TerminalTrace,
                "total_fee", order == null ? null : order.Total.ToString(), "code_url", QrUrl(request, order));
        }
        #endregion

        #region JingDong: JSON body in yuan, X-HMAC-ACCESS-* headers with SHA1(private + timestamp + path + body)
        private string JingDong(GatewayRequest request)
        {
            Dictionary<string, string> f = JsonFields(request.Body);
            string merchant = Field(f, "merchant_no");
            string privateKey = RegistryKey("jingdong", request.Header("X-HMAC-ACCESS-KEY"));
            string sign = privateKey == null ? null : string.Concat(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(
                privateKey + request.Header("X-HMAC-ACCESS-TIMESTAMP") + request.Path + request.Body)).Select(b => b.ToString("X2")));
            string error = sign == null ? "unknown access key" : sign != request.Header("X-HMAC-ACCESS-SIGN") ? "wrong signature"
                : !KnownMerchant("jingdong", merchant) ? "unknown merchant" : null;
            Order order = null;
            if (error == null)
            {
                switch (request.Path.Substring(request.Path.IndexOf("/pay/", StringComparison.Ordinal) + 1))
                {
                    case "pay/barcode":
                        order = Pay("jingdong", merchant, Field(f, "out_trade_no"), Field(f, "auth_no"), Fen(Field(f, "total_fee")), out error);
                        break;
                    case "pay/query":
                        order = Query("jingdong", merchant, Field(f, "out_trade_no"), out error);
                        break;
                    case "pay/refund":
                        order = Refund("jingdong", merchant, Field(f, "out_order_no"), Fen(Field(f, "refund_fee")), out error);
                        break;
                    case "pay/qrcodepay":
                        order = Native("jingdong", merchant, Field(f, "terminal_trace"), Fen(Field(f, "total_fee")), 5, out error);
                        break;
                    case "pay/cancel":
                        order = Cancel("jingdong", merchant, Field(f, "out_order_no"), out error);
                        break;
                    default:
                        error = "unknown operation " + request.Path;
                        break;
                }
            }
            string[] answer = Answer(order, error, "success", "paying", "fail");
            return Json("result", answer[0], "error", new Dictionary<string, string> { { "errorMsg", answer[1] } },
                "out_trade_no", order == null ? null : order.OutTradeNo,
                "total_fee", order == null ? null : (order.Total / 100m).ToString("0.00", CultureInfo.InvariantCulture),
                "code_url", QrUrl(request, order));
        }

        private static string Fen(string yuan)
        {
            decimal value;
            return decimal.TryParse(yuan, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? decimal.Round(value * 100).ToString(CultureInfo.InvariantCulture) : yuan;
        }
        #endregion

        #region LiMaFu: JSON body, MD5 of fixed fields per service + "&amp;key=" + the merchant's token
        private static readonly Dictionary<string, string[]> m_liMaFuSigned = new Dictionary<string, string[]>
        {
            { "unified.trade.micropay", new[] { "merchant_no", "terminal_id", "terminal_trace", "terminal_time", "auth_no", "total_fee" } },
            { "unified.trade.native", new[] { "merchant_no", "terminal_id", "terminal_trace", "terminal_time", "total_fee" } },
            { "unified.trade.query", new[] { "merchant_no", "terminal_id", "terminal_trace", "terminal_time", "out_trade_no" } },
            { "unified.trade.refund", new[] { "version", "merchant_no", "terminal_id", "terminal_trace", "terminal_time", "refund_fee", "out_trade_no" } },
        };

        private string LiMaFu(GatewayRequest request)
        {
            Dictionary<string, string> f = JsonFields(request.Body);
            string merchant = Field(f, "merchant_no"), trace = Field(f, "terminal_trace"), service = Field(f, "service") ?? "";
            string key = RegistryKey("limafu", merchant);
            string error = key == null ? "unknown merchant" : !m_liMaFuSigned.ContainsKey(service) ? "unknown service " + service
                : !Same(Field(f, "sign"), Md5(string.Join("&", m_liMaFuSigned[service].Select(n => n + "=" + Field(f, n))) + "&key=" + key)) ? "wrong signature" : null;
            Order order = null;
            if (error == null)
            {
                switch (service)
                {
                    case "unified.trade.micropay":
                        order = Pay("limafu", merchant, trace, Field(f, "auth_no"), Field(f, "total_fee"), out error);
                        break;
                    case "unified.trade.native":
                        order = Native("limafu", merchant, trace, Field(f, "total_fee"), 1, out error);
                        break;
                    case "unified.trade.query":
                        order = Query("limafu", merchant, Id(f, "out_trade_no", "terminal_trace"), out error);
                        break;
                    default:
                        order = Refund("limafu", merchant, Field(f, "out_trade_no"), Field(f, "refund_fee"), out error);
                        break;
                }
            }
            string[] answer = Answer(order, error, "01", "03", "02");
            return Json("return_code", answer[0], "return_msg", answer[1], "out_trade_no", order == null ? null : order.OutTradeNo,
                "total_fee", order == null ? null : order.Total.ToString(), "qr_code", QrUrl(request, order));
        }
        #endregion

        #region QinHuangDaoBank: JSON body, wlkj-Digest = MD5(full URL + key + body)
        private string QinHuangDao(GatewayRequest request)
        {
            Dictionary<string, string> f = JsonFields(request.Body);
            string merchant = Field(f, "merchant_no"), trade = Field(f, "out_trade_no");
            string key = RegistryKey("qinhuangdao", Field(f, "channel_id"));
            string url = string.Format("http://{0}/qinhuangdao{1}", request.Host, request.Path);
            string error = key == null ? "unknown channel" : !Same(request.Header("wlkj-Digest"), Md5(url + key + request.Body)) ? "wrong digest"
                : !KnownMerchant("qinhuangdao", merchant) ? "unknown merchant" : null;
            Order order = null;
            if (error == null)
            {
                switch (request.Path)
                {
                    case "/v1/qhd/mapp/bar_code_pay":
                        order = Pay("qinhuangdao", merchant, trade, Field(f, "auth_no"), Field(f, "total_fee"), out error);
                        break;
                    case "/v1/qhd/mapp/query":
                        order = Query("qinhuangdao", merchant, trade, out error);
                        break;
                    case "/v1/qhd/mapp/bank/refund":
                        order = Refund("qinhuangdao", merchant, trade, Field(f, "refund_fee"), out error);
                        break;
                    default:
                        error = "unknown operation " + request.Path;
                        break;
                }
            }
            string[] answer = Answer(order, error, "0000", "1001", "2001");
            return Json("respCode", answer[0], "respDesc", answer[1], "out_trade_no", order == null ? null : order.OutTradeNo,
                "total_fee", order == null ? null : order.Total.ToString());
        }
        #endregion

        #region ZhangYin: JSON body, UPPER(MD5(sorted non-empty k=v&amp;... + token))
        private string ZhangYin(GatewayRequest request)
        {
            Dictionary<string, string> f = JsonFields(request.Body);
            string merchant = Field(f, "merchant_no"), trace = Field(f, "terminal_trace");
            string key = RegistryKey("zhangyin", merchant);
            string error = key == null ? "unknown merchant" : !Same(Field(f, "sign"), Md5(Sorted(f, true, "sign") + key)) ? "wrong signature" : null;
            Order order = null;
            if (error == null)
            {
                switch (request.Path)
                {
                    case "/wbUniformOrder.do":
                        order = f.ContainsKey("auth_no")
                            ? Pay("zhangyin", merchant, trace, Field(f, "auth_no"), Field(f, "total_fee"), out error)
                            : Native("zhangyin", merchant, trace, Field(f, "total_fee"), 1, out error);
                        break;
                    case "/wbUniformOrderQuery.do":
                        order = Query("zhangyin", merchant, trace, out error);
                        break;
                    case "/wbUniformOrderRefund.do":
                        order = Refund("zhangyin", merchant, Field(f, "out_order_no"), Field(f, "total_fee"), out error);
                        break;
                    default:
                        error = "unknown operation " + request.Path;
                        break;
                }
            }
            string[] answer = Answer(order, error, "0000", "1001", "2001");
            return Json("resultCode", answer[0], "errorDesc", answer[1], "out_order_no", order == null ? null : order.OutTradeNo,
                "total_fee", order == null ? null : order.Total.ToString(), "qr_code", QrUrl(request, order));
        }
        #endregion
    }
}
