using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using ZalvoLio.Frame.DataSync;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Frame.DataSync
{
    enum SoftVer
    {
        RENMETRA88=0,
        RENMETRA95,
        CMSQII95,
        CMSQII98,
        CMSQII1001,
        CMSQII1101001,
        GJPCW1351001,
        GJPCW1401001,
        GJPCW1451001,
        GJPCW1481001,
        GJPCW1581001,
        GMT3_55, //GM-T3 5.5 版 (022's CrmErpDataSync)
        GM_68 //GM 6.8 版 (022's CrmErpDataSync)
    };
}

public partial class CrmErpDataSync2 : IDataSync
{

    /// <summary>
    /// Detects which supported edition the connected ERP database is. It checks that
    /// T_GBL_SysdataCW exists, reads its versionno row, and matches the upper-cased value against
    /// prefixes. On success it stores the edition in hhver and returns true. Otherwise it returns
    /// false, usually with ErrMsg set for the caller to show.
    /// </summary>
    public bool ProductVerIsOK(out string ErrMsg)
    {
        ErrMsg = "";

        // This probe runs before the try block, so a connection or query exception here reaches
        // the caller instead of being turned into ErrMsg.
        object obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[T_GBL_SysdataCW]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
        if (obj == null)
        {
            ErrMsg = "连接的数据库错误，请选择正确的财贸双全版数据库!";
            return false;
        }

        try
        {
            // A database that has the table but no versionno row gets the same message as one
            // missing the table.
            obj = erpdb.ExecuteScalar(CommandType.Text, "select subValue from T_GBL_SysdataCW where subname='versionno'");
            if (obj == null)
            {
                ErrMsg = "连接的数据库错误，请选择正确的财贸双全版数据库!";
                return false;
            }

            // A non-string subValue makes this cast throw, and the catch below turns that into an
            // "error occurred" message.
            var ver = (string)obj;
            // Upper-casing lets a stored value such as "gjpcw98…" match the upper-case prefixes
            // below.
            ver = ver.ToUpper();
            
            // The outer loop only decides whether ver begins with some supportVer entry; the
            // branches inside test their own fixed prefixes regardless of v. If a supported entry
            // matches none of them, the loop moves on to the next entry.
            foreach (var v in supportVer)
            {
                if (ver.StartsWith(v))
                {
                    if (ver.StartsWith("GJPCW88"))
                    {
                        hhver = SoftVer.RENMETRA88;
                        return true;
                    }
                    else if (ver.StartsWith("GJPCW95"))
                    {
                        // A 95 database without an XIWAVersion row counts as plain RENMETRA95; the row
                        // must equal "2.0" exactly to count as CMSQII95, and any other value fails
                        // with ErrMsg left empty.
                        object objVer = erpdb.ExecuteScalar(CommandType.Text, "select subvalue from T_GBL_SysdataCW where subname='XIWAVersion'");
                        if (objVer == null)
                        {
                            hhver = SoftVer.RENMETRA95;
                            return true;
                        }
                        else
                        {
                            // The comparison below is exact and case-sensitive with no trimming,
                            // so a stored " 2.0" or "2.00" does not match.
                            obj = objVer.ToString();
                            if (obj.ToString() == "2.0")
                            {
                                hhver = SoftVer.CMSQII95;
                                return true;
                            }
                            else
                                return false;
                        }
                    }
                    else if (ver.StartsWith("GJPCW98"))
                    {
                        hhver = SoftVer.CMSQII98;
                        return true;
                    }
                    else if (ver.StartsWith("GJPCW1001"))
                    {
                        hhver = SoftVer.CMSQII1001;
                        return true;
                    }
                    else if (ver.StartsWith("GJPCW1101001"))
                    {
                        hhver = SoftVer.CMSQII1101001;
                        return true;
                    }
                    else if (ver.StartsWith("GJPCW1351001"))  //1.3.5.2011.12.05.1.0
                    {
                        hhver = SoftVer.GJPCW1351001;
                        return true;
                    }
                    else if (ver.StartsWith("GJPCW1401001"))  //1.4.0.01.1.0
                    {
                        hhver = SoftVer.GJPCW1401001;
                        return true;
                    }
                    else if (ver.StartsWith("GJPCW1451001"))  //1.4.5.01.1.0
                    {
                        hhver = SoftVer.GJPCW1451001;
                        return true;
                    }
                    else if (ver.StartsWith("GJPCW1201001"))  // 财贸双全II  NET  12.0.1
                    {
                        // This version reuses the CMSQII1101001 enum value and sets IsRENMETRA_NET so
                        // callers can tell the NET edition apart.
                        hhver = SoftVer.CMSQII1101001;
                        IsRENMETRA_NET = true;
                        return true;
                    }
                    else if (ver.StartsWith("GJPCW1481001"))  // 财贸双全II  NET  2014 14.8
                    {
                        hhver = SoftVer.GJPCW1481001;
                        return true;
                    }
                    else if (ver.StartsWith("GJPCW1581001"))  // 财贸双全II  NET  2015 15.8
                    {
                        hhver = SoftVer.GJPCW1581001;
                        return true;
                    }

                }
            }

            // Reached when no supportVer entry is a prefix of ver, or when every matching entry
            // falls through all the fixed prefix checks.
            ErrMsg = "不支持的版本，现在只支持财贸双全Net、财贸双全II(TOP) 15.8";
            return false;
        }
        catch (Exception ex)
        {
            // Failures after the table probe come back as false with the exception message in
            // ErrMsg.
            ErrMsg = "发生错误：" + ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Builds an initials string. Printable ASCII is kept as is, and every other character is
    /// replaced by GetPYChar's single letter or "*". Any exception, such as a null str failing at
    /// Replace, yields "".
    /// </summary>
    public string GetPYString(string str)
    {
        try
        {   
            //去空格、换行和\号
            str = str.Replace(" ", "").Replace("\n","").Replace("\r","").Replace("\\", "");
    
            //提取并合成拼音
            string tempStr = ""; //临时字符串，用来存储字符
            // Removal of whitespace applies only to spaces, line feeds and carriage returns, so a
            // tab survives this step.
            string pystr = str;
            //循环读取被转换字符串中的字符
            foreach (char Char1 in pystr)
            {
                // This keeps characters 33 through 126. Space is already gone, so a tab or other
                // control character goes to GetPYChar, which returns "*" for its single GB2312
                // byte. For example, "a\tb" becomes "a*b".
                if ((Char1 >= '!') && (Char1 <= '~')) //对ACSII码的处理
                    tempStr += Char1.ToString();
                else //对中文字符的处理
                    tempStr += GetPYChar(Char1.ToString());
            }

            return tempStr;
        }
        catch (Exception)
        {
            return "";
        }
    }

    /// <summary>
    /// 取单个字符的拼音声母
    /// </summary>
    /// <param name="c">要转换的单个汉字或符号</param>
    /// <returns>拼音声母或符号</returns>
    public string GetPYChar(string c)
    {
        // Maps a character to a lowercase initial by its GB2312 code. It returns "*" when the code
        // is one byte, below the first threshold, or at or above the last.
        byte[] array;
        array = System.Text.Encoding.GetEncoding("GB2312").GetBytes(c);
        // A character that encodes to a single byte in GB2312 has no letter and gets "*".
        if (array.Length < 2)
        {
            return "*";
        }
        // Only the first two bytes form the code, high byte first. For example, bytes 200 and 10
        // give 200*256+10 = 51210.
        int i = array[0] * 256 + array[1];
        if (i < 45217)
        {
            return "*";
        }
        // The thresholds rise in order and the first one greater than i decides the letter, so
        // each letter covers the range from the previous bound up to its own. For example, 51210
        // fails every test up to 50906 and returns "q" at 51387.
        if (i < 45253)//A
        {
            return "a";
        }
        if (i < 45761)//B
        {
            return "b";
        }
        if (i < 46318)//C
        {
            return "c";
        }
        if (i < 46826)//D
        {
            return "d";
        }
        if (i < 47010)//E
        {
            return "e";
        }
        if (i < 47297)//F
        {
            return "f";
        }
        if (i < 47614)//G
        {
            return "g";
        }
        if (i < 48119)//H
        {
            return "h";
        }
        if (i < 49062)//J
        {
            return "j";
        }
        if (i < 49324)//K
        {
            return "k";
        }
        if (i < 49896)//L
        {
            return "l";
        }
        if (i < 50371)//M
        {
            return "m";
        }
        if (i < 50614)//N
        {
            return "n";
        }
        // This range holds only eight codes, 50614 through 50621.
        if (i < 50622)//O
        {
            return "o";
        }
        if (i < 50906)//P			
        {
            return "p";
        }
        if (i < 51387)//Q
        {
            return "q";
        }
        if (i < 51446)//R
        {
            return "r";
        }
        if (i < 52218)//S
        {
            return "s";
        }
        if (i < 52698)//T
        {
            return "t";
        }
        if (i < 52980)//W
        {
            return "w";
        }
        if (i < 53689)//X
        {
            return "x";
        }
        if (i < 54481)//Y
        {
            return "y";
        }
        if (i < 55290)//Z
        {
            return "z";
        }
        // Codes of 55290 and above get "*" like the other unmapped cases, so callers cannot tell
        // these apart from symbols.
        return "*";
    }

}
