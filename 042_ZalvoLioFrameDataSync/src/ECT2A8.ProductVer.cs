/*
 * Checks that a connected ERP database has a supported version, and builds initial-letter strings
 * for text, such as for pinyin search codes. ProductVerIsOK first looks for one of two version
 * tables, reads the version string from whichever exists, and matches it against supportVer to set
 * Ver, isVer34 and isVer61. GetPYString keeps printable ASCII as it is and sends every other
 * character through GetPYChar.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Linq;
using System.Text;

namespace ZalvoLio.Frame.DataSync
{
    public partial class ECT2A8 : IDataSync
    {
        #region ERPInterface Members



        /// <summary>
        /// Returns true only when a version row is found and starts with an entry of supportVer.
        /// Otherwise it returns false, with ErrMsg set.
        /// </summary>
        public bool ProductVerIsOK(out string ErrMsg)
        {
            ErrMsg = "";
            bool isOk = true;
            string tableName = "SYS_Data";
            // ExecuteScalar returns null when the query yields no row, so a null here means the
            // SYS_Data user table is absent. This check and the one for SYSData run outside the
            // try, so their exceptions reach the caller.
            object o = erpdb.ExecuteScalar(CommandType.Text, @"select 1 from dbo.sysobjects where id = object_id(N'[dbo].[SYS_Data]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (o == null)
            {
                ErrMsg = "连接的数据库错误，请选择正确的A8数据库!";
                isOk = false;
            }
            if (!isOk)
            {
                // Fallback: if SYSData exists instead, tableName becomes "sysData" and the other
                // version query is used.
                o = erpdb.ExecuteScalar(CommandType.Text, @"select 1 from dbo.sysobjects where id = object_id(N'[dbo].[SYSData]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");

                if (o == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }
                else
                    tableName = "sysData";
            }
            try
            {
                // The two table layouts store the version differently: by SubNo=0 in SYS_Data, and
                // by subname='Version' in sysdata.
                if (tableName == "SYS_Data")
                    o = erpdb.ExecuteScalar(CommandType.Text, "SELECT SubValue FROM " + tableName + " WHERE SubNo=0");
                else
                    o = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where subname='Version'");
                if (o == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的A8数据库!";
                    return false;
                }
                else
                {
                    Ver = o.ToString();
                }

                // Prefix match, first hit wins, so the order of supportVer decides which entry
                // sets the flags when several prefixes fit Ver.
                foreach (string v in supportVer)
                {
                    if (Ver.StartsWith(v))
                    {

                        if (v == "3.4")
                            isVer34 = true;

                        // Compares the matched supportVer entry v, not Ver itself, so these
                        // strings must equal supportVer entries exactly.
                        if (v == "6.1-2011.06.18" || v == "8.15-2012.03.10" || v == "9.0-2012.09.01" || v == "9.1-2013.04.15" || v == "9.2-2013.10.15" || v == "9.3-2014.02.15" || v == "9.5-2015.01.31" || v == "9.7-2015.12.15")
                            isVer61 = true;

                        return true;
                    }
                }
                ErrMsg = "不支持的版本。";
                return false;
            }
            catch (Exception err)
            {
                ErrMsg = "发生错误：" + err.Message;
                return false;
            }
        }

        public string GetPYString(string str)
        {
            try
            {
                // Spaces, line breaks and backslashes are dropped before conversion, so they never
                // appear in the result.
                str = str.Replace(" ", "").Replace("\n", "").Replace("\r", "").Replace("\\", "");

                string tempStr = "";
                foreach (char c in str)
                {
                    // Codes 33 to 126 are printable ASCII without the space, and these are copied
                    // unchanged.
                    if (c >= 33 && c <= 126)
                    {//判断是不是A-Z/0-9等等..
                        tempStr += c.ToString();
                    }
                    else
                    {
                        tempStr += GetPYChar(c.ToString());
                    }
                }
                return tempStr;
            }
            catch
            {
                // Any exception, such as a null str failing at Replace, yields an empty string.
                return "";
            }
        }


        //获得单字拼音首字母   
        public string GetPYChar(string c)
        {
            // The bytes come from the GB2312 code page, which the bounds below are based on. A
            // character that encodes to a single byte gets "*".
            byte[] array = System.Text.Encoding.GetEncoding("GB2312").GetBytes(c);
            // A character that encodes to fewer than two bytes, such as ASCII, has no two-byte
            // code to range-check.
            if (array.Length < 2)
            {
                return "*";
            }
            // Joins the two bytes big-endian. For example, bytes 0xB0 and 0xA1 give 176*256+161 =
            // 45217.
            int i = array[0] * 256 + array[1];

            // The bounds rise, so the first bound above i picks the letter. For example, 45217
            // fails this check and passes the next, giving "a". No range yields i, u or v, and
            // codes from 55290 up get "*".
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
    }
}
