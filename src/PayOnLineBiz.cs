/*
 * Chooses a concrete online-payment client for a numeric pay type and builds trade numbers for new
 * orders. Both factories share one routing: the WeChat and Alipay codes get the direct client when
 * that channel's app id is configured, and otherwise a Reformer client tagged 1 or 2. Code 1 gets
 * a YinShang client. The trade-number layout depends on whether YinShang or a Reformer park id is
 * configured.
 */
using ACS_Parking.Commons;
using WxAliLib.AliPay;
using WxAliLib.ReformerPay;
using WxAliLib.WXSDK;
using WxAliLib.WXSDK.lib;
using WxAliLib.YinShangPay;
using System;
using System.Text;

namespace WxAliLib
{
    public class PayOnLineBiz
    {
        /// <summary>
        /// Unknown pay types and any exception thrown while constructing a client both return null,
        /// so callers must check the result before use.
        /// </summary>
        public static PayOnLineClass CreateQueryClientInstance(int PayType, DateTime payTime)
        {
            PayOnLineClass client = null;
            try
            {
                // The switch matches the code's string form, so 8 and 3 share the WeChat branch,
                // while 4 falls to default and leaves client null.
                switch (PayType.ToString())
                {
                    case "8":
                    case "3":
                        //微信
                        if (!string.IsNullOrEmpty(WxPayConfig.APPID))
                        {
                            client = new Wx_PayOnLineClass();
                        }
                        else
                        {
                            client = new Reformer_PayOnLineClass(1);
                        }
                        break;
                    case "7":
                    case "2":
                        //支付宝
                        if (!string.IsNullOrEmpty(WxAliLib.AliPay.Config.appId))
                        {
                            client = new Ali_PayOnLineClass();
                        }
                        else
                        {
                            client = new Reformer_PayOnLineClass(2);
                        }
                        break;
                    case "1":
                        client = new YinShang_PayOnLineClass(payTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        break;                    
                    default:
                        break;
                }

            }
            catch
            {
                client = null;
            }
            return client;
        }

        /// <summary>
        /// Routes the same way as CreateQueryClientInstance, but the chosen client receives the
        /// order fields. Only the YinShang client receives payTime and stationNo. Unknown types or
        /// constructor failures return null.
        /// </summary>
        public static PayOnLineClass CreatePayClientInstance(int PayType, string OperatorId, string PayMoney, string Serial, string Carcode, string MobilePayCode, string InTime, 
            string TradeNo,string payTime,string stationNo)
        {
            PayOnLineClass client = null;
            try
            {
                switch (PayType.ToString())
                {
                    case "8":
                    case "3":
                        //微信
                        if (!string.IsNullOrEmpty(WxPayConfig.APPID))
                        {
                            client = new Wx_PayOnLineClass(OperatorId, PayMoney, Serial, Carcode, MobilePayCode, InTime, TradeNo);
                        }
                        else
                        {
                            client = new Reformer_PayOnLineClass(OperatorId, PayMoney, Serial, Carcode, MobilePayCode, InTime, TradeNo, 1);
                        }
                        break;
                    case "7":
                    case "2":
                        //支付宝
                        if (!string.IsNullOrEmpty(WxAliLib.AliPay.Config.appId))
                        {
                            client = new Ali_PayOnLineClass(OperatorId, PayMoney, Serial, Carcode, MobilePayCode, InTime, TradeNo);
                        }
                        else
                        {
                            client = new Reformer_PayOnLineClass(OperatorId, PayMoney, Serial, Carcode, MobilePayCode, InTime, TradeNo, 2);
                        }
                        break;
                    case "1":
                        client = new YinShang_PayOnLineClass(OperatorId, PayMoney, Serial, Carcode, MobilePayCode, InTime, TradeNo,payTime,stationNo);
                        break;                    
                    default:
                        break;

                }
            }
            catch
            {
                client = null;
            }
            return client;
        }

        /// <summary>
        /// Uses the current local time, and both shorter overloads pass station type 0 and an empty
        /// station number.
        /// </summary>
        public static string BuildTradeNo()
        {
            return BuildTradeNo(DateTime.Now);
        }
        public static string BuildTradeNo(DateTime payTime)
        {
            return BuildTradeNo(payTime, 0, "");
        }
        /// <summary>
        /// 生成交易订单号，全局唯一
        /// </summary>
        /// <param name="payTime">交易时间</param>
        /// <param name="stationType">通道类型 0：出口 1：入口</param>
        /// <param name="stationNo">通道编号</param>
        /// <returns></returns>
        public static string BuildTradeNo(DateTime payTime, int stationType, string stationNo)
        {
            string tradeNo = "";
            try
            {
                // Four bytes from the cryptographic generator seed each Random below, so every
                // call draws from its own seed rather than the default one.
                byte[] intBytes = new byte[4];
                using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
                {
                    rng.GetBytes(intBytes);
                }
                if (ConfigInfo.UseYinShangPay)
                {
                    // The YinShang layout is msgSrcId, or an MD5-derived string of a fresh GUID
                    // when msgSrcId is empty. It is followed by a 17-digit millisecond timestamp
                    // and then a random value from 1 to 9999998 padded to 7 digits, so 42 becomes
                    // 0000042.
                    tradeNo = (string.IsNullOrEmpty(PublicParamer.msgSrcId) ? global::Util.MD5Encrypt.GetMd5Str16(ConfigInfo.GetGUID()) : PublicParamer.msgSrcId)
                        + payTime.ToString("yyyyMMddHHmmssfff")
                        + new Random(BitConverter.ToInt32(intBytes, 0)).Next(1, 9999999).ToString().PadLeft(7, '0');
                }
                else
                {
                    if (!string.IsNullOrEmpty(Util.ReformerConfig.park_id))
                    {
                        // The Reformer layout is a 17-digit millisecond timestamp, then a random
                        // value from 0 to 999 padded to 3 digits, then at most the first 8
                        // characters of park_id. A park_id of 1234567890 contributes 12345678,
                        // while 123 stays whole.
                        tradeNo = payTime.ToString("yyyyMMddHHmmssfff")
                            + new Random(BitConverter.ToInt32(intBytes, 0)).Next(0, 1000).ToString().PadLeft(3, '0')
                            + Util.ReformerConfig.park_id.Substring(0, Util.ReformerConfig.park_id.Length > 8 ? 8 : Util.ReformerConfig.park_id.Length);
                    }
                    else
                    {
                        // With neither configuration, the number is an MD5-derived GUID string,
                        // then a seconds-only timestamp, then an unpadded random value from 1 to
                        // 98. Its length can therefore differ by one character.
                        tradeNo = global::Util.MD5Encrypt.GetMd5Str16(ConfigInfo.GetGUID()) + payTime.ToString("yyyyMMddHHmmss") + new Random().Next(1, 99);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and turned into an empty string, so callers must treat an
                // empty trade number as failure.
                global::Util.LogFile.WriteErrorLogMessage("获取订单异常" + ex.ToString());
                tradeNo = "";
            }


            return tradeNo;
        }
    }
}
