/*
 * Checks that the connected ERP database is a supported V3 installation and records its version.
 * It also turns text into a short letter code by keeping printable ASCII and mapping every other
 * character, through its GB2312 bytes, to one letter. ProductVerIsOK reads through erpdb and sets
 * Ver and is61Later for the rest of the partial class, and GetPYString calls GetPYChar once per
 * non-ASCII character.
 */
using System;
using System.Data;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Frame.DataSync
{
    public partial class ECT2V3 : IDataSync
    {
        public bool ProductVerIsOK(out string ErrMsg)
        {
            ErrMsg = "";

            //判断是否是新版本数据库
            Object isNewVer =
                erpdb.ExecuteScalar(CommandType.Text,
                "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            // ExecuteScalar gives null when the query returns no row, so a database without a
            // sysdata user table is rejected before any version is read.
            if (isNewVer == null)
            {
                ErrMsg = "连接的数据库错误，请选择正确的V3数据库!";
                return false;
            }

            //判断是否是支持的版本
            try
            {
                isNewVer = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='Version'");
                if (isNewVer == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的V3数据库!";
                    return false;
                }

                Ver = (String)isNewVer;

                // The first matching prefix ends the check with success and an empty ErrMsg; if
                // none matches, the loop falls through to the unsupported-version message.
                foreach (String item in supportVer)
                {
                    if (ver.StartsWith(item))
                    {
                        //判断是否是6.1或以后的新版本
                        if (ver.StartsWith("6.1-") || ver.StartsWith("6.2-") ||
                            ver.StartsWith("8.15-") || ver.StartsWith("9.0-") ||
                            ver.StartsWith("9.1-") || ver.StartsWith("9.2-") ||
                            ver.StartsWith("9.3-") || ver.StartsWith("9.4-") ||
                            ver.StartsWith("9.5-") || ver.StartsWith("9.7-"))
                        {
                            // This method only ever sets is61Later to true and never clears it.
                            is61Later = true;
                        }
                        return true;
                    }
                }
                ErrMsg = "不支持的版本，现在只支持V3 II(6.1-9.7)(含TOP版)";
                return false;
            }
            catch (Exception ex)
            {
                ErrMsg = "发生错误：" + ex.Message;
                return false;
            }
        }

        public String GetPYString(string str)
        {
            string tempStr = "";

            //去除空格和回车和特殊字符
            try
            {
                // A null input throws here and is caught below, which yields an empty string.
                str = str.Replace(" ", "").Replace("\n", "").Replace("\r", "").Replace("\\", "");

                foreach (char c in str)
                {
                    // Characters from '!' to '~' are copied unchanged; everything else, including
                    // tabs, becomes one letter or '*'.
                    if (c >= 33 && c <= 126)
                    {
                        tempStr += c.ToString();
                    }
                    else
                    {
                        tempStr += GetPYChar(c.ToString());
                    }
                }
                return tempStr;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public string GetPYChar(string c)
        {
            byte[] array = System.Text.Encoding.GetEncoding("GB2312").GetBytes(c);
            // A character that encodes to fewer than two bytes has no GB2312 letter.
            if (array.Length < 2)
            {
                return "*";
            }
            // The two bytes form one big-endian code; for example bytes 0xB0 and 0xA1 give
            // 176*256+161 = 45217, which fails the first test, passes the second and returns "a".
            int i = array[0] * 256 + array[1];

            // The bounds ascend, so a code gets the letter of the first bound it is below; codes
            // under 45217, or 55290 and above, give '*'.
            if (i < 45217) return "*";
            if (i < 45253) return "a";
            if (i < 45761) return "b";
            if (i < 46318) return "c";
            if (i < 46826) return "d";
            if (i < 47010) return "e";
            if (i < 47297) return "f";
            if (i < 47614) return "g";
            if (i < 48119) return "h";
            if (i < 49062) return "j";
            if (i < 49324) return "k";
            if (i < 49896) return "l";
            if (i < 50371) return "m";
            if (i < 50614) return "n";
            if (i < 50622) return "o";
            if (i < 50906) return "p";
            if (i < 51387) return "q";
            if (i < 51446) return "r";
            if (i < 52218) return "s";
            if (i < 52698) return "t";
            if (i < 52980) return "w";
            if (i < 53689) return "x";
            if (i < 54481) return "y";
            if (i < 55290) return "z";
            return "*";
        }
    }
}
