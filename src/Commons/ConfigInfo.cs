namespace ACS_Parking.Commons
{
    /// <summary>
    /// 系统配置：与 WxAliLib.Util.ConfigInfo 为同一个配置类，GetGUID、UseYinShangPay、publicParam 均在其中
    /// </summary>
    public class ConfigInfo : WxAliLib.Util.ConfigInfo
    {
    }
}
