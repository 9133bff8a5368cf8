/*
 * Drives the YinShang payment client through PayOnLineBiz and the raw PayScanClass calls, checking
 * the numeric tradeResult codes and the JSON reply fields each flow is expected to produce. Each
 * test makes its own trade number and runs QR pre-create, code pay, query, refund or cancel.
 * Settings live in static PublicParamer fields shared by every test, so any test that changes them
 * calls TestSetup.LoadParams afterwards.
 */
using System;
using Newtonsoft.Json.Linq;
using WxAliLib;
using WxAliLib.YinShangPay;
using WxAliLib.YinShangPay.PayScan;
using Xunit;

public class YinShangTests
{
    /// <summary>
    /// Static, so every test uses the same instant; the first test parses it back to build its
    /// query client.
    /// </summary>
    private static readonly string PayTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

    /// <summary>
    /// xUnit makes a new instance for each test, so the parameters are reloaded before every test;
    /// reading Gateway only touches it.
    /// </summary>
    public YinShangTests()
    {
        TestSetup.LoadParams();
        _ = TestSetup.Gateway;
    }

    /// <summary>
    /// Amount is fixed at "0.01". With the default empty payCode the client is used for QR
    /// pre-create; passing a code sets it up for scan pay.
    /// </summary>
    private static PayOnLineClass Client(string tradeNo, string payCode = "")
    {
        return PayOnLineBiz.CreatePayClientInstance(1, "op1", "0.01", "", "沪A12345", payCode, "2026-12-14 08:00:00", tradeNo, PayTime, "01");
    }

    [Fact]
    public void QrOrderIsUnpaidUntilThePayerPays()
    {
        string tradeNo = PayOnLineBiz.BuildTradeNo();
        PayQRCodeRet qr = Client(tradeNo).PreCreate();
        Assert.True(qr.IsSuccess, qr.Message);
        PayOnLineClass query = PayOnLineBiz.CreateQueryClientInstance(1, DateTime.Parse(PayTime));
        // An order that exists but is unpaid is expected to report 2.
        Assert.Equal(2, query.Query(tradeNo).tradeResult);

        // The QR string with a wallet hint goes to the test payer, after which the same query must
        // report 1.
        TestSetup.Payer(qr.enCodeString + "?wallet=alipay");
        QueryRet paid = query.Query(tradeNo);
        Assert.Equal(1, paid.tradeResult);
        Assert.Equal(WxAliLib.Util.ConfigInfo.ChargeSource_AliPayPush, paid.ChargeSource);
        // An unknown trade number gives 0 here, while QueryPush on an unknown number gives 2 in
        // the last test.
        Assert.Equal(0, query.Query("no-such-bill").tradeResult);
    }

    [Fact]
    public void PayWithAnIssuedCodeThenQueryPush()
    {
        string tradeNo = PayOnLineBiz.BuildTradeNo();
        PayOnLineClass client = Client(tradeNo, TestSetup.Payer("paycode?wallet=wechat"));
        PayOnLineRet pay = client.Pay();
        Assert.True(pay.IsSuccess, pay.Message);
        Assert.Equal(WxAliLib.Util.ConfigInfo.ChargeSource_WeChatPush, pay.ChargeSource);

        QueryRet push = client.QueryPush(tradeNo);
        Assert.Equal(1, push.tradeResult);
        Assert.Equal(pay.platformTradeNo, push.platformTradeNo);
        Assert.Equal(WxAliLib.Util.ConfigInfo.ChargeSource_WeChatPush, push.ChargeSource);
    }

    [Fact]
    public void PayWithAnUnknownCodeIsDeclined()
    {
        string tradeNo = PayOnLineBiz.BuildTradeNo();
        PayOnLineClass client = Client(tradeNo, "134567890123456789");
        Assert.False(client.Pay().IsSuccess);
        // nothing was paid nor reversed: the open API does not know the order
        Assert.Equal(2, client.QueryPush(tradeNo).tradeResult);
    }

    [Fact]
    public void PayWhoseReplyIsLostIsReversed()
    {
        string tradeNo = PayOnLineBiz.BuildTradeNo();
        PayOnLineClass client = Client(tradeNo, TestSetup.Payer("paycode?wallet=wechat"));
        // Points scan pay at a path that gets no answer, then restores the settings before
        // querying.
        PublicParamer.ScanPaySuffixURL = "v2/poslink/transaction/nothing-answers";
        Assert.False(client.Pay().IsSuccess);
        TestSetup.LoadParams();

        JObject query = JObject.Parse(PayScanClass.Query(tradeNo, ""));
        // The raw query reports "4" for this order, and QueryPush reports 0 for it.
        Assert.Equal("4", (string)query["queryResCode"]);
        Assert.Equal(0, client.QueryPush(tradeNo).tradeResult);
    }

    [Fact]
    public void OpenApiCallsAreAnswered()
    {
        Assert.Equal("0000", (string)JObject.Parse(PayScanClass.AccessToken())["errCode"]);
        Assert.Equal("00", (string)JObject.Parse(PayScanClass.Activeterminal())["errCode"]);

        string refunded = PayOnLineBiz.BuildTradeNo(), voided = PayOnLineBiz.BuildTradeNo();
        PayOnLineRet first = Client(refunded, TestSetup.Payer("paycode?wallet=alipay")).Pay();
        PayOnLineRet second = Client(voided, TestSetup.Payer("paycode?wallet=unionpay")).Pay();
        // Refunds the full 0.01 under a fresh refund id.
        Assert.Equal("00", (string)JObject.Parse(PayScanClass.Refund(refunded, first.platformTradeNo, Guid.NewGuid().ToString("N"), 0.01m))["errCode"]);
        Assert.Equal("00", (string)JObject.Parse(PayScanClass.Cancel(second.platformTradeNo))["errCode"]);
        // Expected query codes: "3" after a refund, "2" after a void.
        Assert.Equal("3", (string)JObject.Parse(PayScanClass.Query(refunded, ""))["queryResCode"]);
        Assert.Equal("2", (string)JObject.Parse(PayScanClass.Query(voided, ""))["queryResCode"]);
        // a voided order can be neither voided nor refunded again
        Assert.NotEqual("00", (string)JObject.Parse(PayScanClass.Cancel(second.platformTradeNo))["errCode"]);

        // the client itself sends no refund or cancel
        PayOnLineClass client = Client(refunded);
        // The client's Refund returns this fixed message.
        Assert.Equal("银商不支持退款", client.Refund(refunded, "0.01", "").Message);
        Assert.False(client.Cancel(refunded).IsSuccess);
    }

    [Fact]
    public void RequestsSignedWithAWrongKeyAreRefused()
    {
        // try/finally keeps the wrong keys from leaking into later tests through the shared static
        // fields.
        try
        {
            PublicParamer.key = "wrong";
            Assert.False(Client(PayOnLineBiz.BuildTradeNo()).PreCreate().IsSuccess);
            PublicParamer.AppKey = "wrong";
            string tradeNo = PayOnLineBiz.BuildTradeNo();
            PayOnLineClass client = Client(tradeNo, TestSetup.Payer("paycode?wallet=wechat"));
            Assert.False(client.Pay().IsSuccess);
            // A request signed with the wrong AppKey is expected to give -1.
            Assert.Equal(-1, client.QueryPush(tradeNo).tradeResult);
            Assert.NotEqual("0000", (string)JObject.Parse(PayScanClass.AccessToken())["errCode"]);
        }
        finally
        {
            TestSetup.LoadParams();
        }
        Assert.Equal(2, PayOnLineBiz.CreateQueryClientInstance(1, DateTime.Now).QueryPush("any").tradeResult);
    }
}
