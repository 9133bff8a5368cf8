/*
 * PayGateway: a stand-in for the remote payment services that WxAliLib talks to (the YinShang QR
 * and open APIs, the Reformer platform, WeChat Pay v2 and the Alipay gateway), listening on
 * 127.0.0.1. It is not any of those services. Each service checks the request's signature with
 * the merchant's key from PayGateway.ini, keeps the orders it is given in memory and answers from
 * them. Nothing is paid unless a payer's call pays it:
 *   GET /qr/{id}?wallet=alipay|wechat|...        pays the QR order whose link this is
 *   GET /paycode?wallet=alipay|wechat|...        issues a pay code (answered as text)
 *   GET /plate?plate=...&wallet=alipay|wechat    binds a plate to a wallet for plate payment
 * Run: mono PayGateway.exe <port>. The tests host it in-process.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using ACS_Parking.Commons;
using Org.BouncyCastle.Security;
using WxAliLib.ReformerPay;

namespace PayGateway
{
    /// <summary>
    /// 替身中的一笔订单
    /// </summary>
    public class Order
    {
        public const string Unpaid = "UNPAID", Paid = "PAID", Refunded = "REFUNDED", Closed = "CLOSED", Reversed = "REVERSED", Voided = "VOIDED";
        public string Id;           //平台订单号
        public string TradeNo;      //商户订单号
        public int Amount;          //金额(分)
        public int RefundedAmount;  //已退金额(分)
        public string Status = Unpaid;
        public string Wallet = "";  //付款钱包
    }

    /// <summary>
    /// 一次请求
    /// </summary>
    public class Call
    {
        public string Path;
        public string Body;
        public NameValueCollection Headers;

        /// <summary>
        /// 表单请求的字段
        /// </summary>
        public Dictionary<string, string> Form()
        {
            NameValueCollection form = HttpUtility.ParseQueryString(Body);
            return form.AllKeys.Where(k => k != null).ToDictionary(k => k, k => form[k]);
        }
    }

    public class Gateway
    {
        public readonly string BaseUrl;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        private readonly Dictionary<string, Order> qrOrders = new Dictionary<string, Order>();
        private readonly Dictionary<string, string> payCodes = new Dictionary<string, string>();
        private readonly Dictionary<string, string> plates = new Dictionary<string, string>();
        private readonly Dictionary<string, Func<Call, string>> services = new Dictionary<string, Func<Call, string>>();
        private readonly Random random = new Random();
        private int sequence;

        public Gateway(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            services.Add("yinshang/qr", new YinShangQrApi(this).Handle);
            services.Add("yinshang/open/", new YinShangOpenApi(this).Handle);
            services.Add("reformer/", new ReformerPlatform(this).Handle);
            services.Add("wechat/", new WeChatPay(this).Handle);
            services.Add("alipay/", new AlipayGateway(this).Handle);
        }

        public static void Main(string[] args)
        {
            Gateway gateway = new Gateway(args.Length > 0 ? int.Parse(args[0]) : 18090);
            gateway.Start();
            Console.WriteLine("PayGateway listening on " + gateway.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Serve(listener.GetContext());
                    }
                    catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>
        /// PayGateway.ini 中登记的商户参数
        /// </summary>
        public static string Setting(string section, string key)
        {
            StringBuilder value = new StringBuilder();
            FileClass.GetPrivateProfileString(section, key, "", value, 4096, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PayGateway.ini"));
            return value.ToString();
        }

        private void Serve(HttpListenerContext context)
        {
            string reply;
            try
            {
                Call call = new Call { Path = context.Request.Url.AbsolutePath.TrimStart('/'), Headers = context.Request.Headers };
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    call.Body = reader.ReadToEnd();
                }
                lock (this)
                {
                    reply = Route(call, context.Request.QueryString);
                }
                if (reply == null)
                {
                    // 没有这个接口：不应答
                    context.Response.Abort();
                    return;
                }
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                reply = ex.ToString();
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = reply.StartsWith("<") ? "text/xml;charset=utf-8" : reply.StartsWith("{") ? "application/json;charset=utf-8" : "text/plain;charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private string Route(Call call, NameValueCollection query)
        {
            string wallet = query["wallet"] ?? "";
            if (call.Path.StartsWith("qr/"))
            {
                Order order;
                if (!qrOrders.TryGetValue(call.Path.Substring(3), out order) || order.Status != Order.Unpaid || wallet == "")
                {
                    return "订单不存在、不可支付或未指明钱包";
                }
                order.Status = Order.Paid;
                order.Wallet = wallet;
                return "已支付 " + order.TradeNo;
            }
            if (call.Path == "paycode" && wallet != "")
            {
                string code = (wallet == "wechat" ? "13" : wallet == "alipay" ? "28" : "62") + random.Next(10000000, 99999999) + random.Next(10000000, 99999999);
                payCodes[code] = wallet;
                return code;
            }
            if (call.Path == "plate" && !string.IsNullOrEmpty(query["plate"]) && wallet != "")
            {
                plates[query["plate"]] = wallet;
                return "已绑定 " + query["plate"];
            }
            KeyValuePair<string, Func<Call, string>> service = services.FirstOrDefault(s => call.Path.StartsWith(s.Key));
            if (service.Value == null)
            {
                return null;
            }
            call.Path = call.Path.Substring(service.Key.Length);
            return service.Value(call);
        }

        /// <summary>
        /// 新建订单，二维码订单同时登记其支付链接
        /// </summary>
        public Order NewOrder(string service, string tradeNo, int amount, bool qr)
        {
            Order order = new Order { Id = DateTime.Now.ToString("yyyyMMdd") + (++sequence).ToString().PadLeft(8, '0'), TradeNo = tradeNo, Amount = amount };
            // A repeated service and trade number replaces the stored order with a new unpaid one.
            // WeChat Pay and Alipay instead keep the first order and answer a repeat with it or
            // with an error.
            orders[service + "/" + tradeNo] = order;
            if (qr)
            {
                qrOrders[order.Id] = order;
            }
            return order;
        }

        public Order FindOrder(string service, string tradeNo)
        {
            Order order;
            orders.TryGetValue(service + "/" + (tradeNo ?? ""), out order);
            return order;
        }

        public Order FindOrderById(string id)
        {
            return orders.Values.FirstOrDefault(o => o.Id == id);
        }

        public string QrLink(Order order)
        {
            return BaseUrl + "qr/" + order.Id;
        }

        /// <summary>
        /// 用掉一个付款码，返回其钱包；未发放、已用过或钱包不符(walletWanted 不为空时)返回 null
        /// </summary>
        public string TakePayCode(string code, string walletWanted)
        {
            string wallet;
            if (code == null || !payCodes.TryGetValue(code, out wallet) || (walletWanted != null && wallet != walletWanted))
            {
                return null;
            }
            payCodes.Remove(code);
            return wallet;
        }

        public string PlateWallet(string plate)
        {
            string wallet;
            plates.TryGetValue(plate ?? "", out wallet);
            return wallet;
        }

        /// <summary>
        /// 用商户公钥验证 SHA256withRSA 签名(签名内容为除 sign 外字段的排序串)
        /// </summary>
        public static bool VerifyRsa2(Dictionary<string, string> form)
        {
            try
            {
                string sign;
                form.TryGetValue("sign", out sign);
                byte[] content = Encoding.UTF8.GetBytes(ReformerPlateformClient.GetSignContent(form.Where(kv => kv.Key != "sign").ToDictionary(kv => kv.Key, kv => kv.Value)));
                var signer = SignerUtilities.GetSigner("SHA256withRSA");
                signer.Init(false, PublicKeyFactory.CreateKey(Convert.FromBase64String(Setting("merchant", "public_key"))));
                signer.BlockUpdate(content, 0, content.Length);
                return signer.VerifySignature(Convert.FromBase64String(sign));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
