/*
 * Appends timestamped lines to per-category log files in a Log folder under the application's base
 * directory. The file name comes from the enum name, with _Error added for error messages, and
 * ends with the current day as yyyyMMdd, so a new file starts each day.
 */
using System;
using System.IO;

namespace ACS_Parking.Commons
{
    /// <summary>
    /// 日志分类，每类写入同名的日志文件
    /// </summary>
    public enum CustomizeLogStr
    {
        协同,
        中国银行,
        BankOnline银商线下支付记录查询,
        PayErrorLog
    }

    /// <summary>
    /// 分类日志：每条带时间戳追加到程序目录下 Log 文件夹中以分类命名的文件
    /// </summary>
    public class LogFileCode
    {
        private static readonly object locker = new object();

        public static void WriteCustomizeLogMessage(CustomizeLogStr logType, string message)
        {
            WriteLog(logType.ToString(), message);
        }

        public static void WriteCustomizeErrorLogMessage(CustomizeLogStr logType, string message)
        {
            WriteLog(logType + "_Error", message);
        }

        /// <summary>
        /// 写日志，失败时不抛出异常
        /// </summary>
        public static void WriteLog(string fileName, string message)
        {
            // Any failure, such as a missing permission or a full disk, is swallowed, so writing a
            // log never throws into a payment call.
            try
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                // The lock serializes writes within the process, so concurrent calls don't collide
                // on the same file.
                lock (locker)
                {
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, fileName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
