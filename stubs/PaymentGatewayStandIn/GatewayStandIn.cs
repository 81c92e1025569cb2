// Stand-in for the payment gateways and the maker's payment service, for runs and tests on
// 127.0.0.1: it checks each request's signature with the keys of registry.json, keeps orders in
// memory and answers every request from the request and those orders, in the gateway's own format.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PaymentGatewayStandIn
{
    /// <summary>
    /// One order of one gateway's merchant. Amounts are in fen.
    /// </summary>
    public class Order
    {
        public string Gateway, Merchant, TerminalTrace, OutTradeNo, QrToken;
        public long Total, Refunded;
        /// <summary>The wallet, as a BelleRa PayType number.</summary>
        public int Wallet;
        public bool Paid, Closed;
    }

    /// <summary>
    /// One HTTP request as a gateway handler sees it.
    /// </summary>
    public class GatewayRequest
    {
        /// <summary>Path after the gateway's prefix, e.g. "/v1/qhd/mapp/query".</summary>
        public string Path;
        public string Body, Host, Query;
        public WebHeaderCollection Headers = new WebHeaderCollection();
        public string Header(string name) { return Headers[name] ?? ""; }
    }

    /// <summary>
    /// The stand-in server: an HttpListener on 127.0.0.1 that routes the first path segment to a
    /// gateway ("/qianfang/...", "/service/...", ...), and "/qrcode/&lt;token&gt;" to the customer's phone
    /// opening a QR or WAP link.
    /// </summary>
    public partial class GatewayStandIn : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly JObject m_registry;
        private readonly List<Order> m_orders = new List<Order>();
        /// <summary>Keys issued at activation, check-in and sign-in: gateway → id → key.</summary>
        private readonly Dictionary<string, Dictionary<string, string>> m_issued = new Dictionary<string, Dictionary<string, string>>();
        private readonly HashSet<string> m_usedCodes = new HashSet<string>();
        private readonly Dictionary<string, Func<GatewayRequest, string>> m_gateways;
        private readonly object m_lock = new object();
        private long m_counter = 100000;

        public int Port { get; private set; }

        public GatewayStandIn(int port)
        {
            Port = port;
            using (Stream stream = typeof(GatewayStandIn).Assembly.GetManifestResourceStream("registry.json"))
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                m_registry = JObject.Parse(reader.ReadToEnd());
            }
            m_gateways = new Dictionary<string, Func<GatewayRequest, string>>
            {
                { "service", Service },
                { "qianfang", QianFang },
                { "caikeduo", CaiKeDuo },
                { "hezihaoda", HeZiHaoDa },
                { "jingdong", JingDong },
                { "limafu", LiMaFu },
                { "qinhuangdao", QinHuangDao },
                { "zhangyin", ZhangYin },
                { "qrcode", OpenQRCode },
            };
            m_listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            m_listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        private void Listen()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string reply;
            try
            {
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                int slash = path.IndexOf('/', 1);
                string gateway = slash < 0 ? path.Substring(1) : path.Substring(1, slash - 1);
                GatewayRequest request = new GatewayRequest();
                request.Path = slash < 0 ? "" : path.Substring(slash);
                request.Host = context.Request.Headers["Host"];
                request.Query = context.Request.Url.Query.TrimStart('?');
                request.Headers.Add(context.Request.Headers);
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    request.Body = reader.ReadToEnd();
                }
                Func<GatewayRequest, string> handler;
                lock (m_lock)
                {
                    reply = m_gateways.TryGetValue(gateway, out handler) ? handler(request) : "unknown gateway " + gateway;
                }
            }
            catch (Exception ex)
            {
                reply = "stand-in error: " + ex.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = reply.StartsWith("<") ? "text/xml; charset=utf-8" : "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        #region orders
        /// <summary>Bar-code pay: a code of 16–24 digits pays; 1000 yuan or more waits for the password.</summary>
        private Order Pay(string gateway, string merchant, string trace, string authNo, string fee, out string error)
        {
            if (!Regex.IsMatch(authNo ?? "", @"^\d{16,24}$"))
            {
                error = "invalid payment code";
                return null;
            }
            Order order = NewOrder(gateway, merchant, trace, fee, out error);
            if (order != null)
            {
                order.Wallet = WalletOf(authNo);
                order.Paid = order.Total < 100000;
            }
            return order;
        }

        /// <summary>QR order: waits until its link is opened.</summary>
        private Order Native(string gateway, string merchant, string trace, string fee, int wallet, out string error)
        {
            Order order = NewOrder(gateway, merchant, trace, fee, out error);
            if (order != null)
            {
                order.Wallet = wallet;
                order.QrToken = Guid.NewGuid().ToString("N");
            }
            return order;
        }

        private string QrUrl(GatewayRequest request, Order order)
        {
            return order == null || order.QrToken == null ? "" : string.Format("http://{0}/qrcode/{1}", request.Host, order.QrToken);
        }

        private Order NewOrder(string gateway, string merchant, string trace, string fee, out string error)
        {
            long total;
            error = null;
            if (!long.TryParse(fee, out total) || total <= 0)
            {
                error = "invalid amount";
            }
            else if (string.IsNullOrEmpty(trace) || Find(gateway, merchant, trace) != null)
            {
                error = "missing or repeated terminal trace";
            }
            if (error != null)
            {
                return null;
            }
            Order order = new Order { Gateway = gateway, Merchant = merchant, TerminalTrace = trace, Total = total };
            order.OutTradeNo = gateway.ToUpperInvariant() + (++m_counter);
            m_orders.Add(order);
            return order;
        }

        /// <summary>An order by the gateway's order number or the merchant's terminal trace.</summary>
        private Order Find(string gateway, string merchant, string id)
        {
            return m_orders.FirstOrDefault(o => o.Gateway == gateway && o.Merchant == merchant
                && !string.IsNullOrEmpty(id) && (o.OutTradeNo == id || o.TerminalTrace == id));
        }

        /// <summary>Query: a bar-code order waiting for the password is paid at the next query.</summary>
        private Order Query(string gateway, string merchant, string id, out string error)
        {
            Order order = Find(gateway, merchant, id);
            error = order == null ? "order not found" : null;
            if (order != null && order.QrToken == null && !order.Closed)
            {
                order.Paid = true;
            }
            return order;
        }

        /// <summary>Refund: only a paid order, at most what is left of it.</summary>
        private Order Refund(string gateway, string merchant, string id, string fee, out string error)
        {
            Order order = Find(gateway, merchant, id);
            long amount;
            if (order == null || !order.Paid)
            {
                error = "no paid order " + id;
            }
            else if (!long.TryParse(fee, out amount) || amount <= 0 || amount > order.Total - order.Refunded)
            {
                error = string.Format("refund of {0} fen exceeds the {1} fen left", fee, order.Total - order.Refunded);
            }
            else
            {
                order.Refunded += amount;
                error = null;
            }
            return order;
        }

        /// <summary>Cancel: an unpaid order is closed.</summary>
        private Order Cancel(string gateway, string merchant, string id, out string error)
        {
            Order order = Find(gateway, merchant, id);
            error = order == null ? "order not found" : order.Paid ? "order already paid" : null;
            if (error == null)
            {
                order.Closed = true;
            }
            return order;
        }

        private string OpenQRCode(GatewayRequest request)
        {
            Order order = m_orders.FirstOrDefault(o => o.QrToken != null && o.QrToken == request.Path.TrimStart('/'));
            if (order == null || order.Closed)
            {
                return "no such order";
            }
            order.Paid = true;
            return "paid " + order.OutTradeNo;
        }

        /// <summary>The answer for an order: 0 paid, 1 waiting, 2 failed (with the message).</summary>
        private static int StateOf(Order order, ref string error)
        {
            if (error == null && order != null && order.Closed)
            {
                error = "order closed";
            }
            return error != null ? 2 : order.Paid ? 0 : 1;
        }

        /// <summary>Wallet of a payment code from its prefix, as a BelleRa PayType number.</summary>
        private static int WalletOf(string authNo)
        {
            int prefix = int.Parse(authNo.Substring(0, 2));
            if (prefix >= 10 && prefix <= 15) return 1;
            if (prefix == 91) return 4;
            if (prefix == 18) return 5;
            if (prefix == 62) return 7;
            if (prefix == 51) return 12;
            return 2;
        }
        #endregion

        #region registry and signatures
        private JToken Registry(string gateway, string part)
        {
            JToken entry = m_registry[gateway];
            return entry == null ? null : entry[part];
        }

        /// <summary>The key the registry holds under id, or null.</summary>
        private string RegistryKey(string gateway, string id)
        {
            JToken keys = Registry(gateway, "keys");
            return keys == null || id == null ? null : (string)keys[id];
        }

        /// <summary>The key issued under id at activation, check-in or sign-in, or null.</summary>
        private string IssuedKey(string gateway, string id)
        {
            Dictionary<string, string> issued;
            string key = null;
            if (id != null && m_issued.TryGetValue(gateway, out issued))
            {
                issued.TryGetValue(id, out key);
            }
            return key;
        }

        private bool KnownMerchant(string gateway, string merchant)
        {
            JToken merchants = Registry(gateway, "merchants");
            return merchants != null && merchant != null && merchants[merchant] != null;
        }

        /// <summary>Issues a fresh key under id.</summary>
        private string Issue(string gateway, string id)
        {
            if (!m_issued.ContainsKey(gateway))
            {
                m_issued[gateway] = new Dictionary<string, string>();
            }
            return m_issued[gateway][id] = Guid.NewGuid().ToString("N");
        }

        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        private static bool Same(string a, string b)
        {
            return a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The fields of a flat JSON object as strings (null stays null).</summary>
        private static Dictionary<string, string> JsonFields(string body)
        {
            return JObject.Parse(body).Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.Null ? null : p.Value.ToString());
        }

        /// <summary>Raw k=v&amp;k=v pairs, values not decoded.</summary>
        private static Dictionary<string, string> FormFields(string body)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string pair in (body ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                fields[eq < 0 ? pair : pair.Substring(0, eq)] = eq < 0 ? "" : pair.Substring(eq + 1);
            }
            return fields;
        }

        private static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : null;
        }

        private static string Json(params object[] pairs)
        {
            Dictionary<string, object> reply = new Dictionary<string, object>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                reply[(string)pairs[i]] = pairs[i + 1];
            }
            return JsonConvert.SerializeObject(reply);
        }
        #endregion
    }
}
