/*
 * Reads an INI value through kernel32's GetPrivateProfileString into a private buffer of the
 * requested size, then replaces the caller's StringBuilder contents with what was read.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace ACS_Parking.Commons
{
    /// <summary>
    /// 配置文件读写
    /// </summary>
    public class FileClass
    {
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int NativeGetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// 读取ini配置项：先读入 size 大小的缓冲区，再复制到调用方的 StringBuilder
        /// </summary>
        public static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath)
        {
            StringBuilder buffer = new StringBuilder(size);
            // Returns the number of characters copied, not counting the terminator. When the key
            // is absent, def is copied instead.
            int length = NativeGetPrivateProfileString(section, key, def, buffer, size, filePath);
            retVal.Clear().Append(buffer.ToString());
            return length;
        }
    }
}
