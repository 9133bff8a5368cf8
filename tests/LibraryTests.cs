/*
 * Checks the library's logic without paying: which client class the factory picks for each pay
 * type and set of app ids, how trade numbers and bodies are built, and what PublicParamer and
 * ReformerConfig read from PayQRCParamer.ini or default to. Tests that change static settings put
 * them back in finally blocks, leaving the shipped ini and empty app ids for later tests.
 */
using System;
using System.Text.RegularExpressions;
using WxAliLib;
using WxAliLib.AliPay;
using WxAliLib.ReformerPay;
using WxAliLib.Util;
using WxAliLib.WXSDK;
using WxAliLib.WXSDK.lib;
using WxAliLib.YinShangPay;
using Xunit;

public class LibraryTests
{
    [Fact]
    public void EachPayTypeGetsItsChannel()
    {
        // With both app ids empty, each of the types 3, 8, 2 and 7 gets the Reformer client: 3 and
        // 8 with payType 1, and 2 and 7 with payType 2. Type 1 gets YinShang and type 5 gets null.
        WxPayConfig.APPID = "";
        Config.appId = "";
        foreach (int type in new[] { 3, 8, 2, 7 })
        {
            var pay = Assert.IsType<Reformer_PayOnLineClass>(PayOnLineBiz.CreatePayClientInstance(type, "1", "1", "", "", "", "", "", "", ""));
            var query = Assert.IsType<Reformer_PayOnLineClass>(PayOnLineBiz.CreateQueryClientInstance(type, DateTime.Now));
            Assert.Equal(type == 3 || type == 8 ? 1 : 2, pay.payType);
            Assert.Equal(pay.payType, query.payType);
        }
        Assert.IsType<YinShang_PayOnLineClass>(PayOnLineBiz.CreatePayClientInstance(1, "1", "1", "", "", "", "", "", "", ""));
        Assert.IsType<YinShang_PayOnLineClass>(PayOnLineBiz.CreateQueryClientInstance(1, DateTime.Now));
        Assert.Null(PayOnLineBiz.CreatePayClientInstance(5, "1", "1", "", "", "", "", "", "", ""));
        Assert.Null(PayOnLineBiz.CreateQueryClientInstance(5, DateTime.Now));

        // Once the app ids are set, types 8 and 3 switch to WeChat and types 7 and 2 switch to
        // Alipay.
        WxPayConfig.APPID = "wx";
        Config.appId = "ali";
        try
        {
            Assert.IsType<Wx_PayOnLineClass>(PayOnLineBiz.CreatePayClientInstance(8, "1", "1", "", "", "", "", "", "", ""));
            Assert.IsType<Wx_PayOnLineClass>(PayOnLineBiz.CreateQueryClientInstance(3, DateTime.Now));
            Assert.IsType<Ali_PayOnLineClass>(PayOnLineBiz.CreatePayClientInstance(7, "1", "1", "", "", "", "", "", "", ""));
            Assert.IsType<Ali_PayOnLineClass>(PayOnLineBiz.CreateQueryClientInstance(2, DateTime.Now));
        }
        finally
        {
            WxPayConfig.APPID = "";
            Config.appId = "";
        }
    }

    [Fact]
    public void TradeNumbersTakeTheFormOfTheSettings()
    {
        DateTime payTime = new DateTime(2024, 1, 2, 3, 4, 5, 123);
        TestSetup.LoadParams();
        ACS_Parking.Commons.ConfigInfo.UseYinShangPay = true;
        try
        {
            // With YinShang on, the number is msgSrcId 3194, then payTime in 17 digits down to
            // milliseconds, then 7 more digits.
            Assert.Matches("^319420240102030405123[0-9]{7}$", PayOnLineBiz.BuildTradeNo(payTime));
            PublicParamer.msgSrcId = "";
            // An empty msgSrcId gives way to 16 hex characters in front.
            Assert.Matches("^[0-9A-F]{16}20240102030405123[0-9]{7}$", PayOnLineBiz.BuildTradeNo(payTime));
        }
        finally
        {
            ACS_Parking.Commons.ConfigInfo.UseYinShangPay = false;
            TestSetup.LoadParams();
        }

        TestSetup.ResetParkId();
        ConfigInfo.publicParam.xb_car_park_id = null;
        // With YinShang off and no park id, the time stops at seconds and ends in one or two
        // digits. With park id ABCDEFGHIJ it keeps milliseconds, adds 3 digits and ends in
        // ABCDEFGH, the first 8 characters.
        Assert.Matches("^[0-9A-F]{16}20240102030405[0-9]{1,2}$", PayOnLineBiz.BuildTradeNo(payTime));
        ConfigInfo.publicParam.xb_car_park_id = "ABCDEFGHIJ";
        Assert.Matches("^20240102030405123[0-9]{3}ABCDEFGH$", PayOnLineBiz.BuildTradeNo(payTime));
    }

    [Fact]
    public void BodyNamesStoreThenPlateOrSerialThenEntry()
    {
        Config.storeName = "东门收费处";
        Assert.Equal("东门收费处,沪A12345,2024-01-02 08:00:00", PayOnLineBiz.CreatePayClientInstance(1, "1", "1", "000012345", "沪A12345", "", "2024-01-02 08:00:00", "", "", "").BuildBody());
        // Without a plate, the serial takes its place, 000012345 becoming 00012345. With nothing
        // given, only the store name and two commas remain.
        Assert.Equal("东门收费处,00012345,2024-01-02 08:00:00", PayOnLineBiz.CreatePayClientInstance(1, "1", "1", "000012345", "", "", "2024-01-02 08:00:00", "", "", "").BuildBody());
        Assert.Equal("东门收费处,,", PayOnLineBiz.CreatePayClientInstance(1, "1", "1", "", "", "", "", "", "", "").BuildBody());
    }

    [Fact]
    public void ParamsAreReadFromTheIniWithDefaultsForMissingKeys()
    {
        try
        {
            // A key present with an empty value gives 0 for the timeout, and a missing key gives
            // empty text. The message types, wallet option and reverse suffix fall back to their
            // defaults.
            TestSetup.LoadParams("[PayQRCPInfo]\nkey=abc\nPayQRCodeTimeOut=\n");
            Assert.Equal("abc", PublicParamer.key);
            Assert.Equal("", PublicParamer.mid);
            Assert.Equal(0, PublicParamer.PayQRCodeTimeOut);
            Assert.Equal("yuedan.getQRCode", PublicParamer.PreCreate_msgType);
            Assert.Equal("SINGLE", PublicParamer.PreCreate_walletOption);
            Assert.Equal("yuedan.query", PublicParamer.queryOrder_msgType);
            Assert.Equal("", PublicParamer.ScanBasePostURL);
            Assert.Equal("v2/poslink/transaction/reversepayment", PublicParamer.ScanPayReverseSuffixURL);
        }
        finally
        {
            TestSetup.LoadParams();
        }
        Assert.Equal("3194", PublicParamer.msgSrcId);
        Assert.Equal(120, PublicParamer.PayQRCodeTimeOut);
        Assert.Equal("bills.getQRCode", PublicParamer.PreCreate_msgType);
        Assert.Equal("停车费", PublicParamer.goodsName);
        Assert.Equal("http://127.0.0.1:18090/yinshang/open/", PublicParamer.ScanBasePostURL);
    }

    [Fact]
    public void ReformerSettingsComeFromTheIniAndParkIdFallsBackToTheHost()
    {
        Assert.Equal("http://127.0.0.1:18090/reformer/gateway", ReformerConfig.serverUrl);
        Assert.Equal("rf2024000188", ReformerConfig.app_id);
        // longer than the 100 characters the other keys get
        Assert.StartsWith("MIIE", ReformerConfig.merchant_private_key);
        Assert.True(ReformerConfig.merchant_private_key.Length > 1000);

        // Clearing the private _park_id first makes park_id follow publicParam.xb_car_park_id:
        // null while that is null, then P0001.
        TestSetup.ResetParkId();
        ConfigInfo.publicParam.xb_car_park_id = null;
        Assert.Null(ReformerConfig.park_id);
        ConfigInfo.publicParam.xb_car_park_id = "P0001";
        Assert.Equal("P0001", ReformerConfig.park_id);
    }
}
