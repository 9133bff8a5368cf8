/*
 * Runs the WeChat Pay channel against the gateway's WeChatPay handler, whose paths API_URL
 * prefixes with wechat/. The constructor copies the gateway's appid, mch_id and key into
 * WxPayConfig, so the factory hands out WeChat clients for pay type 8 and query type 3. It runs
 * again for each test, which undoes the wrong key that RequestSignedWithAWrongKeyIsRefused sets.
 */
using WxAliLib;
using WxAliLib.WXSDK.lib;
using Xunit;

public class WeChatTests
{
    public WeChatTests()
    {
        WxPayConfig.APPID = global::PayGateway.Gateway.Setting("wechat", "appid");
        WxPayConfig.MCHID = global::PayGateway.Gateway.Setting("wechat", "mch_id");
        WxPayConfig.KEY = global::PayGateway.Gateway.Setting("wechat", "key");
        WxPayConfig.API_URL = TestSetup.Gateway.BaseUrl + "wechat/";
    }

    private static PayOnLineClass Client(string tradeNo, string payCode = "")
    {
        return PayOnLineBiz.CreatePayClientInstance(8, "op1", "5.00", "", "沪A12345", payCode, "2026-12-14 08:00:00", tradeNo, "", "");
    }

    private static QueryRet Query(string tradeNo)
    {
        return PayOnLineBiz.CreateQueryClientInstance(3, System.DateTime.Now).Query(tradeNo);
    }

    [Fact]
    public void QrOrderIsUnpaidUntilThePayerPays()
    {
        string tradeNo = PayOnLineBiz.BuildTradeNo();
        PayQRCodeRet qr = Client(tradeNo).PreCreate();
        Assert.True(qr.IsSuccess, qr.Message);
        Assert.Equal(2, Query(tradeNo).tradeResult);
        TestSetup.Payer(qr.enCodeString + "?wallet=wechat");
        QueryRet paid = Query(tradeNo);
        Assert.Equal(1, paid.tradeResult);
        Assert.Equal(WxAliLib.Util.ConfigInfo.ChargeSource_WeChat, paid.ChargeSource);
    }

    [Fact]
    public void PayTakesOnlyAnIssuedCode()
    {
        PayOnLineRet pay = Client(PayOnLineBiz.BuildTradeNo(), TestSetup.Payer("paycode?wallet=wechat")).Pay();
        Assert.True(pay.IsSuccess, pay.Message);
        Assert.NotEmpty(pay.platformTradeNo);

        // The handler finds no wallet for this never-issued code and no order under the number, so
        // it answers AUTH_CODE_INVALID rather than OUT_TRADE_NO_USED.
        PayOnLineRet declined = Client(PayOnLineBiz.BuildTradeNo(), "134567890123456789").Pay();
        Assert.False(declined.IsSuccess);
        Assert.Contains("AUTH_CODE_INVALID", declined.Message);
        // an Alipay code is no WeChat code
        Assert.False(Client(PayOnLineBiz.BuildTradeNo(), TestSetup.Payer("paycode?wallet=alipay")).Pay().IsSuccess);
    }

    [Fact]
    public void RefundAndCancelChangeTheOrder()
    {
        string refunded = PayOnLineBiz.BuildTradeNo(), cancelled = PayOnLineBiz.BuildTradeNo();
        Assert.True(Client(refunded, TestSetup.Payer("paycode?wallet=wechat")).Pay().IsSuccess);
        PayOnLineClass query = PayOnLineBiz.CreateQueryClientInstance(3, System.DateTime.Now);
        // 5.01 is above the 5.00 order amount, which the handler refuses with TRADE_STATE_ERROR.
        Assert.False(query.Refund(refunded, "5.01", "").IsSuccess);
        PayOnLineRet refund = query.Refund(refunded, "5.00", "出场取消");
        Assert.True(refund.IsSuccess, refund.Message);
        Assert.Equal(0, Query(refunded).tradeResult);
        // After the full refund the order is no longer Paid, so the same refund a second time is
        // refused.
        Assert.False(query.Refund(refunded, "5.00", "").IsSuccess);

        Assert.True(Client(cancelled).PreCreate().IsSuccess);
        Assert.True(query.Cancel(cancelled).IsSuccess);
        Assert.Equal(0, Query(cancelled).tradeResult);
        Assert.False(query.Cancel("no-such-order").IsSuccess);
    }

    [Fact]
    public void RequestSignedWithAWrongKeyIsRefused()
    {
        WxPayConfig.KEY = "wrong";
        PayQRCodeRet qr = Client(PayOnLineBiz.BuildTradeNo()).PreCreate();
        Assert.False(qr.IsSuccess);
        // The handler checks the sign with its own key and answers FAIL with 签名错误 before it looks
        // at any order.
        Assert.Contains("签名错误", qr.Message);
    }
}
