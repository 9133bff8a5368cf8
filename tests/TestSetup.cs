using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using PayGateway;
using WxAliLib.YinShangPay;

/// <summary>
/// What the tests share: the settings as the host loads them, the stand-in on the port that the
/// shipped ini files name, and the payer's calls.
/// </summary>
public static class TestSetup
{
    public static readonly Gateway Gateway = StartGateway();

    private static Gateway StartGateway()
    {
        Gateway gateway = new Gateway(18090);
        gateway.Start();
        return gateway;
    }

    /// <summary>
    /// PublicParamer reads PayQRCParamer.ini beside Application.StartupPath, which under the test
    /// host is the host's folder: put the file (or the given text) there and load it.
    /// </summary>
    public static void LoadParams(string iniText = null)
    {
        string target = Path.Combine(Application.StartupPath, "PayQRCParamer.ini");
        if (iniText == null)
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PayQRCParamer.ini"), target, true);
        else
            File.WriteAllText(target, iniText);
        PublicParamer.GetParamInfo();
    }

    public static void ResetParkId()
    {
        typeof(WxAliLib.Util.ReformerConfig).GetField("_park_id", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// A payer's call on the stand-in: pays a QR link, issues a pay code, binds a plate.
    /// </summary>
    public static string Payer(string urlOrPath)
    {
        using (WebClient client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
        {
            return client.DownloadString(urlOrPath.StartsWith("http") ? urlOrPath : Gateway.BaseUrl + urlOrPath);
        }
    }

    /// <summary>
    /// A merchant key the stand-in does not know (PKCS#8, Base64).
    /// </summary>
    public static string OtherPrivateKey()
    {
        RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
        generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
        return Convert.ToBase64String(PrivateKeyInfoFactory.CreatePrivateKeyInfo(generator.GenerateKeyPair().Private).GetEncoded());
    }
}
