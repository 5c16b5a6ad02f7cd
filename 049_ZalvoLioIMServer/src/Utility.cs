/*
 * Supplies the database connection string from ImServer.ini in the application base directory. It
 * reads key ConnectStr of section IMService with a managed ini reader, passes it through
 * DbConfig.Decrypt and caches the result in a static field. A missing file is logged and thrown on
 * every access until a non-blank value has been cached.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace ZalvoLio.IMServer
{
    /// <summary>
    /// 服务器工具类，用来管理服务器数据库的读取
    /// </summary>
    public class Utility
    {
        private static string _DbConnString;

        /// <summary>
        /// kernel32 的 GetPrivateProfileString 在 Mono（非 Windows）上不存在，这里按它的规则读 ini：
        /// 节名、键名不分大小写，值去掉首尾空白和一对引号，找不到取 def，最多 size-1 个字符。
        /// </summary>
        private static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath)
        {
            string value = def ?? "";
            if (File.Exists(filePath))
            {
                // Lines before the first section header have no section and never match.
                string current = null;
                foreach (string raw in File.ReadAllLines(filePath, Encoding.Default))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        current = line.Substring(1, line.Length - 2).Trim();
                        continue;
                    }
                    int eq = line.IndexOf('=');
                    // Skipped lines are comment lines starting with ';', lines without '=' or with
                    // an empty key, and keys outside the wanted section.
                    if (line.StartsWith(";") || eq <= 0 || !string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                        || !string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    value = line.Substring(eq + 1).Trim();
                    // One matching pair of quotes is removed, e.g. "abc" becomes abc, while a
                    // mismatched "abc' stays as is. The first matching key wins.
                    if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                    {
                        value = value.Substring(1, value.Length - 2);
                    }
                    break;
                }
            }
            // With size 255 at most 254 characters are kept; the return value is the kept length.
            if (value.Length > size - 1)
            {
                value = value.Substring(0, size - 1);
            }
            retVal.Clear().Append(value);
            return value.Length;
        }
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        public static string DbConnString
        {
            get
            {
                // Only a non-blank result is cached, so a blank decrypted value makes every access
                // reread the file.
                if (string.IsNullOrWhiteSpace(_DbConnString))
                {
                    string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImServer.ini");
                    if (!File.Exists(path))
                    {
                        Logging.Log.Error("指定的服务器配置文件" + path + "不存在");
                        throw new Exception("指定的服务器配置文件" + path + "不存在");
                    }
                    StringBuilder spset = new StringBuilder(255);
                    GetPrivateProfileString("IMService", "ConnectStr", "", spset, 255, path);
                    _DbConnString = Frame.Config.DbConfig.Decrypt(spset.ToString());
                }
                return _DbConnString;
            }
        }
    }
}
