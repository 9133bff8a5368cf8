using System;
using System.Threading;
using WxAliLib;
using WxAliLib.Util;
using WxAliLib.WXSDK.lib;
using WxAliLib.YinShangPay;

/// <summary>
/// The caller's part, as a cashier program does it: load the settings, make a trade number, take
/// a QR payment (PreCreate) or a pay code (Pay), then query until the payer has paid.
/// Usage: Example.exe payType amount plate [payCode] [--direct]
/// --direct sets the WeChat and Alipay merchant settings (the stand-in's merchant account), so
/// that pay types 2, 3, 7 and 8 go to those services rather than the Reformer platform.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        bool direct = Array.IndexOf(args, "--direct") >= 0;
        args = Array.FindAll(args, a => a != "--direct");
        if (args.Length < 3)
        {
            Console.WriteLine("usage: Example.exe payType amount plate [payCode] [--direct]");
            return 2;
        }
        int payType = int.Parse(args[0]);
        string payCode = args.Length > 3 ? args[3] : "";

        PublicParamer.GetParamInfo();
        ConfigInfo.UseYinShangPay = payType == 1;
        ConfigInfo.publicParam.xb_car_park_id = "P0001";
        WxAliLib.AliPay.Config.storeName = "东门收费处";
        if (direct)
        {
            WxPayConfig.APPID = "wx8a3f1c2d4e5b6a70";
            WxPayConfig.MCHID = "1900012345";
            WxPayConfig.KEY = "8561e001cbd0148b90cd3566ae1d861f";
            WxPayConfig.API_URL = "http://127.0.0.1:18090/wechat/";
            WxAliLib.AliPay.Config.appId = "2021000118600001";
            WxAliLib.AliPay.Config.serverUrl = "http://127.0.0.1:18090/alipay/gateway.do";
            // the merchant key made for the stand-in, the one rfpayparam.ini holds
            WxAliLib.AliPay.Config.merchant_private_key = ReformerConfig.merchant_private_key;
        }

        DateTime payTime = DateTime.Now;
        string tradeNo = PayOnLineBiz.BuildTradeNo(payTime);
        PayOnLineClass client = PayOnLineBiz.CreatePayClientInstance(payType, "0001", args[1], "", args[2], payCode,
            payTime.AddHours(-2).ToString("yyyy-MM-dd HH:mm:ss"), tradeNo, payTime.ToString("yyyy-MM-dd HH:mm:ss"), "01");
        if (client == null)
        {
            Console.WriteLine("不支持的支付类型: " + payType);
            return 1;
        }
        Console.WriteLine("client: " + client.GetType().Name);
        if (payCode == "")
        {
            Print("PreCreate", client.PreCreate());
        }
        else
        {
            Print("Pay", client.Pay());
        }

        // the cashier polls until the order is no longer unpaid, for two minutes at most
        // a pay code payment is asked after through the push query (YinShang's open API)
        PayOnLineClass query = PayOnLineBiz.CreateQueryClientInstance(payType, payTime);
        Func<QueryRet> ask = () => payCode == "" ? query.Query(tradeNo) : query.QueryPush(tradeNo);
        QueryRet result = ask();
        Print("Query", result);
        for (int i = 0; i < 60 && result.tradeResult == 2; i++)
        {
            Thread.Sleep(2000);
            result = ask();
            if (result.tradeResult != 2)
            {
                Print("Query", result);
            }
        }
        return 0;
    }

    private static void Print(string call, object result)
    {
        Console.WriteLine(call + ":");
        foreach (var field in result.GetType().GetFields())
        {
            Console.WriteLine("  " + field.Name + " = " + field.GetValue(result));
        }
    }
}
