/*
 * Static helpers for the sync code: null-tolerant conversions of database values, a
 * one-letter-per-character spelling of a string driven by GB2312 code ranges, and a dash-free
 * GUID. The converters map null and DBNull to fixed defaults and otherwise defer to
 * System.Convert. GetPYString walks the string and calls GetPYChar for each character outside
 * printable ASCII.
 */
using System;
using System.Text;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;

using ZalvoLio.Frame.DataSync;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// 处理类型转换;
    /// </summary >
    public class Utility
    {
        #region 类型转换

        /// <summary>
        /// 转换为bool;
        /// </summary >
        public static bool ConvertToBool(object v)
        {
            // null and DBNull both give false; any other value goes to Convert.ToBoolean, which
            // throws for text other than true or false.
            if (v == null || v == DBNull.Value)
            {
                return false;
            }
            return Convert.ToBoolean(v);
        }

        /// <summary>
        /// 转换为字符串;
        /// </summary >
        public static string ConvertToStr(object v)
        {
            if (v == null || v == DBNull.Value)
            {
                return string.Empty;
            }
            return Convert.ToString(v);
        }

        /// <summary>
        /// 转换为时间;
        /// </summary >
        public static DateTime ConvertToDateTime(object v)
        {
            if (v == null || v == DBNull.Value)
            {
                // Empty input yields 1900-01-01, the same placeholder date CrmLinkManAddInit sends
                // for a birthday.
                return new DateTime(1900, 1, 1);
            }
            return Convert.ToDateTime(v);
        }

        /// <summary>
        /// 转换为Decimal
        /// </summary >
        public static decimal ConvertToDec(object v)
        {
            if (v == null || v == DBNull.Value)
            {
                return decimal.Zero;
            }
            return Convert.ToDecimal(v);
        }
        #endregion
        #region 汉字转拼音

        ///<summary>将汉字字符串转为大写字母拼音</summary>
        ///<param name="str">汉字字符串</param>
        ///<returns>拼音字符串</returns>
        public static string GetPYString(string str){
            try
            {
                // Spaces, line breaks and backslashes are removed first, so "a b" becomes "ab".
                // Tabs are not removed; since a tab is below '!' and encodes to one byte, each one
                // later becomes "*".
                str = str.Replace(" ", "");
                str = str.Replace("\n", "");
                str = str.Replace("\r", "");
                str = str.Replace("\\", "");

                string tempStr = "";

                foreach (char c in str)
                {
                    // Printable ASCII from '!' to '~' is copied unchanged, so digits and letter
                    // case survive. Every other character becomes one lowercase letter or "*" from
                    // GetPYChar.
                    if (c >= '!' && c <= '~')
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
            catch (Exception ex)
            {
                // Any failure, such as a null str, is written to the console and returns an empty
                // string instead of throwing.
                System.Console.Write(ex.Message);
                return "";
            }
        }
        /// <summary>
        /// 单字拼音转换类
        /// </summary >
        ///<param name="c">汉字</param>
        ///<returns>拼音</returns>
        public static string GetPYChar(string c)
        {
            // Only the first two encoded bytes are used, so anything after the first double-byte
            // character is ignored.
            byte[] array;
            // The bytes come from the GB2312 code page, which the thresholds below are based on.
            array = System.Text.Encoding.GetEncoding("GB2312").GetBytes(c);
            // A character that encodes to fewer than two bytes has no GB2312 letter.
            if (array.Length < 2)
            {
                return "*";
            }
            // The first two bytes are combined big-endian, e.g. bytes 0xB0,0xA1 give 176*256+161 =
            // 45217.
            int i = array[0] * 256 + array[1];
            // Each threshold is an exclusive upper bound tested in ascending order, so the first
            // bound above i picks the letter. For example, 45217 to 45252 gives "a" and 45253
            // gives "b", while 55290 and above fall through to "*". No branch returns i, u or v.
            if (i < 45217)
            {
                return "*";
            }
            if (i < 45253)
            {
                return "a";
            }
            if (i < 45761)
            {
                return "b";
            }
            if (i < 46318)
            {
                return "c";
            }
            if (i < 46826)
            {
                return "d";
            }
            if (i < 47010)
            {
                return "e";
            }
            if (i < 47297)
            {
                return "f";
            }
            if (i < 47614)
            {
                return "g";
            }
            if (i < 48119)
            {
                return "h";
            }
            if (i < 49062)
            {
                return "j";
            }
            if (i < 49324)
            {
                return "k";
            }
            if (i < 49896)
            {
                return "l";
            }
            if (i < 50371)
            {
                return "m";
            }
            if (i < 50614)
            {
                return "n";
            }
            if (i < 50622)
            {
                return "o";
            }
            if (i < 50906)
            {
                return "p";
            }
            if (i < 51387)
            {
                return "q";
            }
            if (i < 51446)
            {
                return "r";
            }
            if (i < 52218)
            {
                return "s";
            }
            if (i < 52698)
            {
                return "t";
            }
            if (i < 52980)
            {
                return "w";
            }
            if (i < 53689)
            {
                return "x";
            }
            if (i < 54481)
            {
                return "y";
            }
            if (i < 55290)
            {
                return "z";
            }
            return "*";
        }

        #endregion

        /// <summary>
        /// 新的GUID: a new GUID as 32 hex digits without dashes, used as the user code of a
        /// department the sync creates in the ERP (the CRM has no code for departments).
        /// </summary>
        public static string GetGuid()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
