/*
 * Supplies payment settings as lazily loaded static properties read from the park_param section of
 * rfpayparam.ini in the application base directory, through the Win32 GetPrivateProfileString
 * call. Each getter reads its key only while its cached field is null or empty. It treats the
 * sentinel default or an empty result as absent and logs the outcome and any exception. It then
 * falls back: serverUrl, merchant_private_key and app_id get fixed built-in values, and park_id
 * gets ConfigInfo.publicParam.xb_car_park_id when that is set. Once a non-empty value is cached,
 * later reads return it without touching the file.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using ACS_Parking.Commons;
using Util;

namespace WxAliLib.Util
{
    /// <summary>
    /// Every member is static, so each cached value is shared across the whole process.
    /// </summary>
    public class ReformerConfig
    {
        /// <summary>
        /// 瑞丰支付请求地址
        /// </summary>
        public static string _serverUrl;
        /// <summary>
        /// _serverUrl is public, so a non-empty value assigned to it before the first read bypasses
        /// the file lookup entirely.
        /// </summary>
        public static string serverUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_serverUrl))
                {
                    try
                    {
                        // GetPrivateProfileString copies at most size minus one characters plus a
                        // terminator, so a URL longer than 99 characters is truncated.
                        System.Text.StringBuilder temp = new System.Text.StringBuilder(100);
                        GetPrivateProfileString("park_param", "serverUrl", "读取失败", temp, 100, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rfpayparam.ini"));
                        // The sentinel default comes back when the file or key is missing;
                        // matching it or an empty result leaves the field unset for the fallback
                        // below.
                        if (temp.ToString() != "读取失败" && temp.ToString() != "")
                        {
                            _serverUrl = temp.ToString();
                        }
                        LogFileCode.WriteCustomizeLogMessage(CustomizeLogStr.协同, "获取serverUrl:" + _serverUrl);
                    }
                    catch (Exception ex)
                    {
                        LogFile.WriteErrorLogMessage("获取serverUrl,异常" + ex.ToString());
                    }
                    // Runs after a failed read and after a caught exception alike, so this getter
                    // always returns a non-empty URL.
                    if (string.IsNullOrEmpty(_serverUrl))
                    {
                        _serverUrl = "https://payplatform.example/rest";
                    }
                }
                return _serverUrl;
            }
        }


        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// 瑞丰支付账户私钥
        /// </summary>
        private static string _merchant_private_key;

        public static string merchant_private_key
        {
            get
            {
                if (string.IsNullOrEmpty(_merchant_private_key))
                {
                    try
                    {
                        // The larger 4096-character buffer leaves room for a key value of up to
                        // 4095 characters kept on one ini line.
                        System.Text.StringBuilder temp = new System.Text.StringBuilder(4096);
                        GetPrivateProfileString("park_param", "merchant_private_key", "读取失败", temp, 4096, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rfpayparam.ini"));
                        if (temp.ToString() != "读取失败" && temp.ToString() != "")
                        {
                            _merchant_private_key = temp.ToString();
                        }
                        // Only a mask is logged, never the key text; an empty string is logged
                        // when nothing was read.
                        LogFile.WriteLogMessage("获取merchant_private_key:" + (string.IsNullOrEmpty(_merchant_private_key) ? "" : "******"));
                    }
                    catch (Exception ex)
                    {
                        LogFile.WriteLogMessage("获取merchant_private_key,异常" + ex.ToString());
                    }
                    // As with serverUrl, the fixed fallback means this getter never returns an
                    // empty value.
                    if (string.IsNullOrEmpty(_merchant_private_key))
                    {
                        _merchant_private_key = "YOUR_MERCHANT_PRIVATE_KEY";
                    }
                }
                return _merchant_private_key;
            }
        }

        /// <summary>
        /// 瑞丰平台申请的应用ID
        /// </summary>
        private static string _app_id;
        public static string app_id
        {
            get
            {
                if (string.IsNullOrEmpty(_app_id))
                {
                    try
                    {
                        System.Text.StringBuilder temp = new System.Text.StringBuilder(100);
                        GetPrivateProfileString("park_param", "app_id", "读取失败", temp, 100, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rfpayparam.ini"));
                        // Same sentinel and empty checks as the other settings; the 100-character
                        // buffer limits app_id to 99 characters.
                        if (temp.ToString() != "读取失败" && temp.ToString() != "")
                        {
                            _app_id = temp.ToString();
                        }
                        LogFileCode.WriteCustomizeLogMessage(CustomizeLogStr.协同, "获取app_id:" + _app_id);
                    }
                    catch (Exception ex)
                    {
                        LogFile.WriteErrorLogMessage("获取app_id,异常" + ex.ToString());
                    }
                    if (string.IsNullOrEmpty(_app_id))
                    {
                        _app_id = "YOUR_APP_ID";
                    }
                }
                return _app_id;
            }
        }

        /// <summary>
        /// 米格云平台停车场ID
        /// </summary>
        private static string _park_id;
        public static string park_id
        {
            get
            {
                if (string.IsNullOrEmpty(_park_id))
                {
                    try
                    {
                        System.Text.StringBuilder temp = new System.Text.StringBuilder(100);
                        GetPrivateProfileString("park_param", "park_id", "读取失败", temp, 100, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rfpayparam.ini"));
                        if (temp.ToString() != "读取失败" && temp.ToString() != "")
                        {
                            _park_id = temp.ToString();
                        }
                        LogFileCode.WriteCustomizeLogMessage(CustomizeLogStr.协同, "获取park_id:" + _park_id);
                    }
                    catch (Exception ex)
                    {
                        LogFile.WriteErrorLogMessage("获取park_id,异常" + ex.ToString());
                    }
                    // Unlike the other settings, park_id has no fixed fallback: if the file gives
                    // nothing and publicParam is null or its id is empty, null is returned and the
                    // next read tries the file again.
                    if (string.IsNullOrEmpty(_park_id))
                    {
                        if (ConfigInfo.publicParam != null && !string.IsNullOrEmpty(ConfigInfo.publicParam.xb_car_park_id))
                        {
                            _park_id = ConfigInfo.publicParam.xb_car_park_id;
                        }
                    }
                }
                return _park_id;
            }
        }

    }
}
