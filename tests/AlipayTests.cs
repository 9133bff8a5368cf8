/*
 * Runs the Alipay channel of PayOnLineBiz end to end against TestSetup.Gateway: QR orders, pay
 * codes, refunds, cancels and a rejected signature. Each test gets its client from the factory,
 * with pay type 7 for paying and 2 for querying; these give Alipay clients only while Config.appId
 * is set. tradeResult reads 2 for an unpaid order, 1 for a paid one, and 0 for a missing, refunded
 * or cancelled one.
 */
using WxAliLib;
using WxAliLib.AliPay;
using WxAliLib.Util;
using Xunit;

public class AlipayTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this constructor restores the key that
    /// RequestSignedWithAnotherKeyIsRefused replaces. Requests are signed with the private key that
    /// ReformerConfig holds.
    /// </summary>
    public AlipayTests()
    {
        Config.appId = global::PayGateway.Gateway.Setting("alipay", "app_id");
        Config.merchant_private_key = ReformerConfig.merchant_private_key;
        Config.serverUrl = TestSetup.Gateway.BaseUrl + "alipay/gateway.do";
    }

    private static PayOnLineClass Client(string tradeNo, string payCode = "")
    {
        return PayOnLineBiz.CreatePayClientInstance(7, "op1", "8", "", "沪A12345", payCode, "2026-12-14 08:00:00", tradeNo, "", "");
    }

    private static QueryRet Query(string tradeNo)
    {
        return PayOnLineBiz.CreateQueryClientInstance(2, System.DateTime.Now).Query(tradeNo);
    }

    [Fact]
    public void QrOrderIsUnpaidUntilThePayerPays()
    {
        string tradeNo = PayOnLineBiz.BuildTradeNo();
        PayQRCodeRet qr = Client(tradeNo).PreCreate();
        Assert.True(qr.IsSuccess, qr.Message);
        Assert.Equal(2, Query(tradeNo).tradeResult);
        // Opening the QR link with wallet=alipay is the payer's step that turns the order from 2
        // to 1.
        TestSetup.Payer(qr.enCodeString + "?wallet=alipay");
        QueryRet paid = Query(tradeNo);
        Assert.Equal(1, paid.tradeResult);
        Assert.Equal(ConfigInfo.ChargeSource_AliPay, paid.ChargeSource);
        Assert.Equal(0, Query("no-such-order").tradeResult);
    }

    [Fact]
    public void PayTakesOnlyAnIssuedCode()
    {
        PayOnLineRet pay = Client(PayOnLineBiz.BuildTradeNo(), TestSetup.Payer("paycode?wallet=alipay")).Pay();
        Assert.True(pay.IsSuccess, pay.Message);
        Assert.NotEmpty(pay.platformTradeNo);

        PayOnLineRet declined = Client(PayOnLineBiz.BuildTradeNo(), "284567890123456789").Pay();
        Assert.False(declined.IsSuccess);
        Assert.Contains("ACQ.PAYMENT_AUTH_CODE_INVALID", declined.Message);
    }

    [Fact]
    public void RefundAndCancelChangeTheOrder()
    {
        string refunded = PayOnLineBiz.BuildTradeNo(), cancelled = PayOnLineBiz.BuildTradeNo();
        Assert.True(Client(refunded, TestSetup.Payer("paycode?wallet=alipay")).Pay().IsSuccess);
        PayOnLineClass query = PayOnLineBiz.CreateQueryClientInstance(2, System.DateTime.Now);
        // 8.01 is more than the 8 paid, so this refund is refused and the full refund below still
        // succeeds.
        Assert.False(query.Refund(refunded, "8.01", "").IsSuccess);
        PayOnLineRet refund = query.Refund(refunded, "8", "出场取消");
        Assert.True(refund.IsSuccess, refund.Message);
        Assert.Equal(0, Query(refunded).tradeResult);

        Assert.True(Client(cancelled).PreCreate().IsSuccess);
        Assert.True(query.Cancel(cancelled).IsSuccess);
        Assert.Equal(0, Query(cancelled).tradeResult);
        Assert.False(query.Cancel("no-such-order").IsSuccess);
    }

    [Fact]
    public void RequestSignedWithAnotherKeyIsRefused()
    {
        Config.merchant_private_key = TestSetup.OtherPrivateKey();
        PayQRCodeRet qr = Client(PayOnLineBiz.BuildTradeNo()).PreCreate();
        Assert.False(qr.IsSuccess);
        Assert.Contains("isv.invalid-signature", qr.Message);
    }
}
