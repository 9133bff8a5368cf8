/*
 * Runs the Reformer channel against TestSetup.Gateway with pay types 3, 8 and 2. The constructor
 * reads TestSetup.Gateway so its static initializer starts the gateway before any call. It also
 * clears the WeChat and Alipay app ids; if they were set, the factory would hand out WeChat or
 * Alipay clients instead.
 */
using WxAliLib;
using WxAliLib.ReformerPay;
using WxAliLib.ReformerPay.Request;
using WxAliLib.ReformerPay.Response;
using WxAliLib.Util;
using Xunit;

public class ReformerTests
{
    public ReformerTests()
    {
        _ = TestSetup.Gateway;
        WxAliLib.WXSDK.lib.WxPayConfig.APPID = "";
        WxAliLib.AliPay.Config.appId = "";
    }

    private static PayOnLineClass Client(int payType, string plate, string tradeNo)
    {
        return PayOnLineBiz.CreatePayClientInstance(payType, "op1", "12.34", "", plate, "", "2026-12-14 08:00:00", tradeNo, "", "");
    }

    [Fact]
    public void QrOrderIsUnpaidUntilThePayerPays()
    {
        string tradeNo = PayOnLineBiz.BuildTradeNo();
        PayQRCodeRet qr = Client(3, "沪A12345", tradeNo).PreCreate();
        Assert.True(qr.IsSuccess, qr.Message);
        PayOnLineClass query = PayOnLineBiz.CreateQueryClientInstance(3, System.DateTime.Now);
        Assert.Equal(2, query.Query(tradeNo).tradeResult);

        TestSetup.Payer(qr.enCodeString + "?wallet=wechat");
        QueryRet paid = query.Query(tradeNo);
        Assert.Equal(1, paid.tradeResult);
        Assert.Equal(ConfigInfo.ChargeSource_WeChat, paid.ChargeSource);
        Assert.Equal(0, query.Query("no-such-order").tradeResult);

        // A reply whose data lacks a key, read as the client reads it, gives "" for that key.
        QueryOrderResponse partial = LitJson.JsonMapper.ToObject<QueryOrderResponse>("{\"code\":\"0000\",\"data\":{\"trade_status\":\"TRADE_SUCCESS\"}}");
        Assert.Equal("TRADE_SUCCESS", partial.trade_status);
        Assert.Equal("", partial.out_trade_no);
    }

    [Fact]
    public void PlatePaysOnlyWhenBound()
    {
        // Binds plate 浙B88888 to an Alipay wallet at the gateway. Only a bound plate can pay by
        // plate, so the never-bound 浙B00000 below is refused.
        TestSetup.Payer("plate?plate=" + System.Uri.EscapeDataString("浙B88888") + "&wallet=alipay");
        string tradeNo = PayOnLineBiz.BuildTradeNo();
        PayOnLineRet pay = Client(2, "浙B88888", tradeNo).Pay();
        Assert.True(pay.IsSuccess, pay.Message);
        Assert.Equal(ConfigInfo.ChargeSource_AliPay, pay.ChargeSource);
        Assert.Equal(1, PayOnLineBiz.CreateQueryClientInstance(2, System.DateTime.Now).Query(tradeNo).tradeResult);

        Assert.False(Client(2, "浙B00000", PayOnLineBiz.BuildTradeNo()).Pay().IsSuccess);
    }

    [Fact]
    public void RequestSignedWithAnotherKeyIsRefused()
    {
        var client = new ReformerPlateformClient(ReformerConfig.serverUrl, ReformerConfig.app_id, TestSetup.OtherPrivateKey());
        // 4001 is what the gateway's ReformerPlatform answers when the app id or the RSA signature
        // does not match.
        Assert.Equal("4001", client.Execute(new QueryOrderRequest { trade_no = "any" }).code);
    }

    [Fact]
    public void RefundAndCancelAreNotOffered()
    {
        PayOnLineClass client = PayOnLineBiz.CreateQueryClientInstance(8, System.DateTime.Now);
        // The Reformer client answers refund and cancel with these fixed messages.
        Assert.Equal("瑞丰平台不支持退款", client.Refund("1", "1", "").Message);
        Assert.Equal("瑞丰平台不支持撤单", client.Cancel("1").Message);
    }
}
