/*
 * Loads payment settings from an INI file in the executable's folder into public static fields,
 * and declares holder classes for pay and query responses of the B-scan-C product.
 * PublicParamer.GetParamInfo reads each key in turn from the sections PayQRCPInfo,
 * PayQRCPGoodsInfo and PayQRCP_B_Scan_C_Info. For each key it stores either the text read or a
 * fallback: empty for most keys, and a fixed message type, wallet option or URL suffix for the
 * rest. The static fields are shared across the process and hold null (PayQRCodeTimeOut holds 0)
 * until GetParamInfo runs, so it must be called before they are read, and each later call
 * overwrites them. ResponseScanPay and ResponseScanQuery carry per-response values initialised to
 * empty strings or zero.
 */
using System;
using System.Text;
using System.Windows.Forms;
using ACS_Parking.Commons;
using Util;

namespace WxAliLib.YinShangPay
{
    /// <summary>
    /// 公共参数
    /// </summary>
    public class PublicParamer
    {
        /// <summary>
        /// 密钥
        /// </summary>
        public static string key;
        /// <summary>
        /// 商户号
        /// </summary>
        public static string mid;
        /// <summary>
        /// 终端号
        /// </summary>
        public static string tid;
        /// <summary>
        /// 机构号
        /// </summary>
        public static string instMid;
        /// <summary>
        /// 来源
        /// </summary>
        public static string msgSrc;
        /// <summary>
        /// 来源编号 
        /// </summary>
        public static string msgSrcId;
        /// <summary>
        /// 支付请求URL
        /// </summary>
        public static string PostURL;
        /// <summary>
        /// 二维码支付超时时间
        /// </summary>
        public static int PayQRCodeTimeOut;
        /// <summary>
        /// 生成二维码消息类型
        /// </summary>
        public static string PreCreate_msgType;
        /// <summary>
        /// 二维码付款方式
        /// </summary>
        public static string PreCreate_walletOption;
        /// <summary>
        /// 查询订单状态消息类型（查询）
        /// </summary>
        public static string queryOrder_msgType;
        /// <summary>
        /// 商品ID
        /// </summary>
        public static string goodsId;
        /// <summary>
        /// 商品名称
        /// </summary>
        public static string goodsName;
        /// <summary>
        /// 商品数量
        /// </summary>
        public static string quantity;
        /// <summary>
        /// 商品价格
        /// </summary>
        public static string price;
        /// <summary>
        /// 商品类别
        /// </summary>
        public static string goodsCategory;
        /// <summary>
        /// 商品描述
        /// </summary>
        public static string body;

        /// <summary>
        /// B扫C产品参数
        /// </summary>
        public static string AppId;
        /// <summary>
        /// AppKey, merchantCode and terminalCode are read from the PayQRCP_B_Scan_C_Info section,
        /// as AppId is. Each becomes an empty string when that section lacks its key.
        /// </summary>
        public static string AppKey;
        public static string merchantCode;
        public static string terminalCode;
        /// <summary>
        /// ScanBasePostURL has no built-in fallback, unlike the Scan*SuffixURL fields that follow
        /// it, each of which gets a relative path when its key is absent.
        /// </summary>
        public static string ScanBasePostURL;
        public static string ScanAccessTokenSuffixURL;
        public static string ScanActiveterminalSuffixURL;
        public static string ScanPaySuffixURL;
        public static string ScanPayReverseSuffixURL;
        public static string ScanCancelSuffixURL;
        public static string ScanRefundSuffixURL;
        public static string ScanQuerySuffixURL;

        #region 银商
        /// <summary>
        /// 获取银商二维码支付参数
        /// </summary>
        public static void GetParamInfo()
        {
            // One try block covers every read, so an exception part way through stops the method
            // at that point. Fields read earlier keep their new values, and later fields keep
            // whatever they held before (null on a first call) instead of their fallbacks.
            try
            {
                // The file is looked for only in the application's startup folder, joined with a
                // backslash, so the path is Windows-style; no check is made that the file exists
                // before the reads start.
                string sPathname = Application.StartupPath + @"\PayQRCParamer.ini";

                // Each key is read into a new StringBuilder, so text left from one key can never
                // be taken for the next; the 100 passed with each call is the size given for the
                // result.
                StringBuilder temp = new StringBuilder();
                // "读取失败" is passed as the default text, standing for a key that could not be read.
                FileClass.GetPrivateProfileString("PayQRCPInfo", "key", "读取失败", temp, 100, sPathname);
                // The value is kept only if it is neither that default text nor empty; both cases
                // take the fallback in the else branch. A key whose value is literally "读取失败" is
                // therefore treated as missing too.
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    key = temp.ToString();
                }
                else
                {
                    // An absent key becomes an empty string rather than null, so when this method
                    // completes, every string field holds a non-null value.
                    key = "";
                }

                // The buffer is replaced rather than cleared before each key, the same pattern
                // every read below repeats.
                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPInfo", "mid", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    mid = temp.ToString();
                }
                else
                {
                    mid = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPInfo", "tid", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    tid = temp.ToString();
                }
                else
                {
                    tid = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPInfo", "instMid", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    instMid = temp.ToString();
                }
                else
                {
                    instMid = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPInfo", "msgSrc", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    msgSrc = temp.ToString();
                }
                else
                {
                    msgSrc = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPInfo", "msgSrcId", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    msgSrcId = temp.ToString();
                }
                else
                {
                    msgSrcId = "";
                }

                temp = new StringBuilder();
                // PostURL falls back to an empty string, so no default address is ever supplied
                // from code.
                FileClass.GetPrivateProfileString("PayQRCPInfo", "PostURL", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    PostURL = temp.ToString();
                }
                else
                {
                    PostURL = "";
                }

                temp = new StringBuilder();
                // Read from the same PayQRCPInfo section as the credentials, but stored as an int
                // rather than as text.
                FileClass.GetPrivateProfileString("PayQRCPInfo", "PayQRCodeTimeOut", "读取失败", temp, 100, sPathname);
                // This branch runs for any non-empty, non-default text; TryParse writes
                // PayQRCodeTimeOut directly through its out argument, so a failed parse overwrites
                // any earlier value with 0.
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    // A non-numeric value such as "30s" gives 0, as an absent key does, and the
                    // fields after this one are still read.
                    int.TryParse(temp.ToString(), out PayQRCodeTimeOut);
                }
                else
                {
                    PayQRCodeTimeOut = 0;
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPInfo", "PreCreate_msgType", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    PreCreate_msgType = temp.ToString();
                }
                else
                {
                    // Unlike the credentials, the two message types and the wallet option have
                    // built-in defaults, so the file may leave these keys out; for example, with
                    // no PreCreate_msgType key the field becomes "yuedan.getQRCode".
                    PreCreate_msgType = "yuedan.getQRCode";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPInfo", "PreCreate_walletOption", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    PreCreate_walletOption = temp.ToString();
                }
                else
                {
                    // PreCreate_walletOption defaults to "SINGLE" in the same way when its key is
                    // missing or empty.
                    PreCreate_walletOption = "SINGLE";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPInfo", "queryOrder_msgType", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    queryOrder_msgType = temp.ToString();
                }
                else
                {
                    // An empty queryOrder_msgType value is also replaced by "yuedan.query", since
                    // empty and missing values are handled alike.
                    queryOrder_msgType = "yuedan.query";
                }


                // From here the goods fields are read from the separate PayQRCPGoodsInfo section,
                // and each one falls back to an empty string.
                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPGoodsInfo", "goodsId", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    goodsId = temp.ToString();
                }
                else
                {
                    goodsId = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPGoodsInfo", "goodsName", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    goodsName = temp.ToString();
                }
                else
                {
                    goodsName = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPGoodsInfo", "quantity", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    // quantity, and price below it, are kept as the raw text from the file with no
                    // numeric check or conversion, so a value such as "2.5" or "abc" is stored
                    // unchanged.
                    quantity = temp.ToString();
                }
                else
                {
                    quantity = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPGoodsInfo", "price", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    price = temp.ToString();
                }
                else
                {
                    price = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPGoodsInfo", "goodsCategory", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    goodsCategory = temp.ToString();
                }
                else
                {
                    goodsCategory = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCPGoodsInfo", "body", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    body = temp.ToString();
                }
                else
                {
                    body = "";
                }


                // The B-scan-C fields come from a third section, PayQRCP_B_Scan_C_Info; its
                // credentials fall back to empty.
                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCP_B_Scan_C_Info", "AppId", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    AppId = temp.ToString();
                }
                else
                {
                    AppId = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCP_B_Scan_C_Info", "AppKey", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    AppKey = temp.ToString();
                }
                else
                {
                    AppKey = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCP_B_Scan_C_Info", "merchantCode", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    merchantCode = temp.ToString();
                }
                else
                {
                    merchantCode = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCP_B_Scan_C_Info", "terminalCode", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    terminalCode = temp.ToString();
                }
                else
                {
                    terminalCode = "";
                }

                temp = new StringBuilder();
                // A missing or empty base URL leaves ScanBasePostURL empty while the suffix fields
                // below still get their defaults, so the base and the suffixes are set
                // independently of each other.
                FileClass.GetPrivateProfileString("PayQRCP_B_Scan_C_Info", "ScanBasePostURL", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    ScanBasePostURL = temp.ToString();
                }
                else
                {
                    ScanBasePostURL = "";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCP_B_Scan_C_Info", "ScanAccessTokenSuffixURL", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    ScanAccessTokenSuffixURL = temp.ToString();
                }
                else
                {
                    // Each suffix field falls back to a relative path with no leading slash; here
                    // the default is "v1/token/access".
                    ScanAccessTokenSuffixURL = "v1/token/access";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCP_B_Scan_C_Info", "ScanActiveterminalSuffixURL", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    ScanActiveterminalSuffixURL = temp.ToString();
                }
                else
                {
                    ScanActiveterminalSuffixURL = "v2/poslink/transaction/activeterminal";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCP_B_Scan_C_Info", "ScanPaySuffixURL", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    ScanPaySuffixURL = temp.ToString();
                }
                else
                {
                    ScanPaySuffixURL = "v2/poslink/transaction/pay";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCP_B_Scan_C_Info", "ScanPayReverseSuffixURL", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    ScanPayReverseSuffixURL = temp.ToString();
                }
                else
                {
                    ScanPayReverseSuffixURL = "v2/poslink/transaction/reversepayment";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCP_B_Scan_C_Info", "ScanCancelSuffixURL", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    ScanCancelSuffixURL = temp.ToString();
                }
                else
                {
                    ScanCancelSuffixURL = "v2/poslink/transaction/voidpayment";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCP_B_Scan_C_Info", "ScanRefundSuffixURL", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    ScanRefundSuffixURL = temp.ToString();
                }
                else
                {
                    ScanRefundSuffixURL = "v2/poslink/transaction/refund";
                }

                temp = new StringBuilder();
                FileClass.GetPrivateProfileString("PayQRCP_B_Scan_C_Info", "ScanQuerySuffixURL", "读取失败", temp, 100, sPathname);
                if (!temp.ToString().Equals("读取失败") && !temp.ToString().Equals(""))
                {
                    ScanQuerySuffixURL = temp.ToString();
                }
                else
                {
                    // This is the last read; if nothing has thrown by this point, the method
                    // returns with every field assigned either a value from the file or its
                    // fallback.
                    ScanQuerySuffixURL = "v2/poslink/transaction/query";
                }


            }
            catch (Exception er)
            {
                // The full exception text, stack trace included, goes to the pay error log after a
                // fixed prefix, and the exception is not rethrown. The caller therefore gets no
                // signal from the call that loading stopped early.
                LogFileCode.WriteCustomizeErrorLogMessage(CustomizeLogStr.PayErrorLog, "加载获取配置参数异常：" + er.ToString());
            }
        }
        #endregion
    }

    /// <summary>
    /// Declares no fields or methods beyond a constructor that does nothing; with no access
    /// modifier, the class is internal to its assembly.
    /// </summary>
    class PayScanRes
    {
        public PayScanRes()
        {
        }
    }

    /// <summary>
    /// B扫C产品,付款响应内容信息
    /// </summary>
    public class ResponseScanPay
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public string errCode = string.Empty;
        /// <summary>
        /// 错误说明
        /// </summary>
        public string errInfo = string.Empty;
        /// <summary>
        /// 交易开始时间
        /// </summary>
        public string transactionTime = string.Empty;
        /// <summary>
        /// 交易日期
        /// </summary>
        public string transactionDate = string.Empty;
        /// <summary>
        /// 商户清算日期
        /// </summary>
        public string settlementDate = string.Empty;
        /// <summary>
        /// 交易检索参考号
        /// </summary>
        public string retrievalRefNum = string.Empty;
        /// <summary>
        /// 实际交易金额
        /// </summary>
        public int actualTransactionAmount = 0;
        /// <summary>
        /// 交易金额
        /// </summary>
        public string amount = string.Empty;
        /// <summary>
        /// 订单号
        /// </summary>
        public string orderId = string.Empty;
        /// <summary>
        /// 互动营销优惠说明
        /// </summary>
        public string marketingAllianceDiscountInstruction = string.Empty;
        /// <summary>
        /// 商户优惠说明
        /// </summary>
        public string thirdPartyDiscountInstruction = string.Empty;
        /// <summary>
        /// 第三方商户名称
        /// </summary>
        public string thirdPartyName = string.Empty;
        /// <summary>
        /// 买家ID
        /// </summary>
        public string thirdPartyBuyerId = string.Empty;
        /// <summary>
        /// 买家第三方会员卡账号
        /// </summary>
        public string thirdPartyBuyerUserName = string.Empty;
        /// <summary>
        /// 第三方商户订单号
        /// </summary>
        public string thirdPartyOrderId = string.Empty;
        /// <summary>
        /// 第三方商户支付信息
        /// </summary>
        public string thirdPartyPayInformation = string.Empty;
    }

    /// <summary>
    /// B扫C产品,交易查询响应内容信息
    /// </summary>
    public class ResponseScanQuery
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public string errCode = string.Empty;
        /// <summary>
        /// 错误说明
        /// </summary>
        public string errInfo = string.Empty;
        /// <summary>
        /// 原始交易的交易开始时间
        /// </summary>
        public string originalTransactionTime = string.Empty;
        /// <summary>
        /// 查询结果码
        /// </summary>
        public string queryResCode = string.Empty;
        /// <summary>
        /// 查询结果描述
        /// </summary>
        public string queryResDesc = string.Empty;
        /// <summary>
        /// 支付交易号
        /// </summary>
        public string originalPayCode = string.Empty;
        /// <summary>
        /// 商户批次号
        /// </summary>
        public string originalBatchNo = string.Empty;
        /// <summary>
        /// 交易网络参考号
        /// </summary>
        public string originalSystemTraceNum = string.Empty;
        /// <summary>
        /// 原始交易检索参考号
        /// </summary>
        public string origialRetrievalRefNum = string.Empty;
        /// <summary>
        /// 交易金额
        /// </summary>
        public int originalTransactionAmount = 0;
        /// <summary>
        /// 订单号
        /// </summary>
        public string orderId = string.Empty;
        /// <summary>
        /// 退货金额
        /// </summary>
        public int refundedAmount = 0;
        /// <summary>
        /// 实际交易金额
        /// </summary>
        public int actualTransactionAmount = 0;
        /// <summary>
        /// 互动营销优惠说明
        /// </summary>
        public string marketingAllianceDiscountInstruction = string.Empty;
        /// <summary>
        /// 商户优惠说明
        /// </summary>
        public string thirdPartyDiscountInstruction = string.Empty;
        /// <summary>
        /// 第三方商户名称
        /// </summary>
        public string thirdPartyName = string.Empty;
        /// <summary>
        /// 买家ID
        /// </summary>
        public string thirdPartyBuyerId = string.Empty;
        /// <summary>
        /// 买家第三方会员卡账号
        /// </summary>
        public string thirdPartyBuyerUserName = string.Empty;
        /// <summary>
        /// 第三方商户订单号
        /// </summary>
        public string thirdPartyOrderId = string.Empty;
    }


}
