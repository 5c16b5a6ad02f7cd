/*
 * Offers static entry points that set up SQL Server full-text indexing, each through a new
 * FullIndexToolsDAL, and builds short result snippets around keyword hits. FullIndexKeywords
 * strips HTML and "&nbsp;" from the text. When no keyword occurs, it returns at most the first 200
 * characters. Otherwise it passes the whole text, or each '\x1'-separated segment after the first,
 * to FullSearchHandle, which cuts windows of up to 20 characters on each side of a hit, joined
 * with "...", and stops once the output passes 200 characters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.Common.Util;

namespace ZalvoLio.PubBusiness.FullSearch
{
    /// <summary>
    /// 全文索引公共类
    /// </summary>
    public static class FullIndexTools
    {
        /// <summary>
        /// 全文检索临近词汇数
        /// </summary>
        private const int conFullSearchStrLen = 20;

        /// <summary>
        ///  SqlServer是否安装了全文索引
        /// </summary>
        public static bool SqlServerFullTextIsInstalled { get { return new FullIndexToolsDAL().SqlServerFullTextIsInstalled() == 1; } }

        /// <summary>
        /// 启用SqlServer的全文索引功能
        /// </summary>
        public static void EnableSqlServerFullText()
        {
            new FullIndexToolsDAL().EnableSqlFullText();
        }

        /// <summary>
        /// 创建SqlServer全文索引目录
        /// </summary>
        public static void CreateSqlFullTextCatalog(string catalogName)
        {
            new FullIndexToolsDAL().CreateSqlFullTextCatalog(catalogName);
        }

        /// <summary>
        /// 启用表的全文索引功能
        /// </summary>
        public static void EnableTableFullText(string tableName, string catalogName, string keyName)
        {
            new FullIndexToolsDAL().EnableTableFullText(tableName, catalogName, keyName);
        }

        #region 全文检索定位

        /// <summary>
        /// 全文检索解析
        /// </summary>
        private static string FullSearchHandle(string s, List<string> keywords)
        {
            // Returns empty when no keyword occurs in s, so segments without hits add nothing to
            // the joined output.
            if (keywords.Where(item => s.IndexOf(item) > -1).Count() == 0) return string.Empty;

            string temp;
            StringBuilder sb = new StringBuilder();
            List<string> temps = new List<string>();
            int index, subIndex;
            int sLength = s.Length;
            foreach (var item in keywords)
            {
                index = 0;
                int itemLength = item.Length;

                subIndex = s.IndexOf(item, index);
                if (subIndex > -1)
                {
                    do
                    {
                        // There are four cases. If a full 20-character window fits on both sides,
                        // the snippet is the 20 characters before the hit, the keyword and the 20
                        // after, wrapped in "...". Otherwise only the left side fits, only the
                        // right side fits, or neither fits and the whole string is used. Example:
                        // s has 100 characters, a 3-character keyword sits at 50 and index is 0.
                        // Then 50-20-0 >= 0 and 100 >= 73, so Substring(30, 43) is taken.
                        if ((subIndex - conFullSearchStrLen - index >= 0) && (sLength >= (subIndex + conFullSearchStrLen + itemLength)))
                            temp = string.Concat("...", s.Substring(subIndex - conFullSearchStrLen, 40 + itemLength), "...");
                        else if (subIndex - conFullSearchStrLen - index >= 0)
                            temp = string.Concat("...", s.Substring(subIndex - conFullSearchStrLen - index));
                        else if (sLength >= (subIndex + conFullSearchStrLen + itemLength))
                        {
                            if ((40 + itemLength - index) <= sLength)
                                temp = string.Concat(s.Substring(index, conFullSearchStrLen + itemLength + subIndex - index), "...");
                            else
                                temp = string.Concat(s.Substring(index), "...");
                        }
                        else
                            temp = s;

                        // temps records keywords, not snippets. Every snippet built above contains
                        // its own keyword, so once a snippet for a keyword is appended, later hits
                        // of that keyword are skipped. A snippet that also contains a keyword
                        // recorded earlier is dropped as well.
                        if (temps.Where(x => temp.IndexOf(x) > -1).Count() == 0)
                        {
                            sb.Append(temp);
                            temps.Add(item);
                        }
                        // The next search starts after the keyword and its right-hand window, so
                        // windows for the same keyword do not overlap.
                        index = subIndex + itemLength + conFullSearchStrLen;
                        if (index > sLength)
                            subIndex = -1;
                        else
                            subIndex = s.IndexOf(item, index);
                    } while (subIndex > 0);

                    // The 200-character limit is checked only after all hits of one keyword are
                    // done, so the output can run past 200 by a whole snippet before "..." is
                    // added.
                    if (sb.Length > 200)
                    {
                        sb.Append("...");
                        return sb.ToString();
                    }
                }
            }

            return sb.ToString();
        }


        /// <summary>
        /// 全文检索定位
        /// </summary>
        public static string FullIndexKeywords(string s, List<string> keywords)
        {
            // Blank text returns this fixed placeholder instead of an empty string. A null or
            // empty keyword list returns the text unchanged, with the HTML left in.
            if (string.IsNullOrWhiteSpace(s)) return "无内容";
            if (keywords == null || keywords.Count <= 0) return s;

            // Every keyword test below works on this stripped text, not on the original.
            s = s.ClearHtml().Replace("&nbsp;", "");

            if (keywords.Where(item => s.IndexOf(item) > -1).Count() == 0)
            {
                if (s.Length <= 200)
                    return s;
                else
                    return s.Substring(0, 200) + "...";
            }

            StringBuilder sb = new StringBuilder(1024);
            // When '\x1' occurs, the loop starts at index 1, so the part before the first
            // separator is never searched. Without a separator, the whole text is handled in one
            // call.
            string[] ss = s.Split('\x1');

            if (ss.Length == 1)
                return FullSearchHandle(s, keywords);

            for (int i = 1; i < ss.Length; i++)
            {
                sb.Append(FullSearchHandle(ss[i], keywords));

                if (sb.Length > 200)
                {
                    sb.Append("...");
                    return sb.ToString();
                }
            }

            return sb.ToString();
        }

        #endregion

    }


}
