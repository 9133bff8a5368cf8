/*
 * Uncategorized logging that forwards to LogFileCode.WriteLog under the fixed names Log and
 * ErrorLog, producing files such as Log_yyyyMMdd.log in the Log folder.
 */
using ACS_Parking.Commons;

namespace Util
{
    /// <summary>
    /// 通用日志
    /// </summary>
    public class LogFile
    {
        public static void WriteLogMessage(string message)
        {
            LogFileCode.WriteLog("Log", message);
        }

        public static void WriteErrorLogMessage(string message)
        {
            LogFileCode.WriteLog("ErrorLog", message);
        }
    }
}
