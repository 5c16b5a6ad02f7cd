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

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        public static string DbConnString
        {
            get
            {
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
