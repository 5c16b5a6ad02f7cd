/*
 * Turns enum types into script blocks that define JavaScript objects for client code. The objects
 * map names to numbers, or names or numbers to display names, and the display names come from
 * EnumNameConvert. A dotted alias, or the enum's full name by default, first calls $.ns for the
 * namespace part and then assigns the object to the alias; an alias without a dot becomes a var.
 * ToList builds list items of display name and value instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ZalvoLio.Common.Web;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Common.Web
{
    public static class EnumConvert
    {
        /// <summary>
        /// 转换成可以可以在js中使用的javascript变量（枚举类型）定义方式级别>类型名称　=[名称值,名称值,…]
        /// </summary>
        /// <param name="enumType">枚举类型　</param>
        /// <returns></returns>
        public static string ToJsEnumType(Type enumType)
        {
            return ToJsEnumType(enumType, null);
        }

        /// <summary>
        /// 转换成可以可以在js中使用的javascript变量（枚举类型）定义方式级别>类型名称　=[名称值,名称值,…]
        /// </summary>
        /// <param name="enumType">枚举类型　</param>
        /// <param name="alias">别名哈</param>
        /// <returns></returns>
        public static string ToJsEnumType(Type enumType, string alias)
        {
            // The int[] cast works only for enums whose underlying type is int; names and values
            // come back in the same value order, so index i pairs them.
            int[] vals = ((int[])Enum.GetValues(enumType));
            string[] names = Enum.GetNames(enumType);
            string[] buf = new string[vals.Length];
            for (int i = 0; i < vals.Length; i++)
            {
                // For example, for Red = 1 and Blue = 2 with alias "App.Color", the output holds
                // $.ns('App'); then App.Color={ "Red":1, "Blue":2 }.
                buf[i] = string.Format("\t\"{0}\":{1}", names[i], vals[i]);
            }
            if (string.IsNullOrEmpty(alias))
            {
                alias = enumType.FullName;
            }

            StringBuilder result = new StringBuilder(512);
            result.Append("\n<script type=\"text/javascript\">\n");
            // The namespace is everything before the last dot, so "a.b.C" registers "a.b".
            if (alias.IndexOf(".") != -1)
            {
                string ns = alias.Substring(0, alias.LastIndexOf('.'));
                result.AppendFormat("$.ns('{0}');\n", ns);
                result.AppendFormat("{0}={{\n{1}\n}}", alias, string.Join(",\n", buf));
            }
            else
            {
                result.AppendFormat("var {0}={{\n{1}\n}}", alias, string.Join(",\n", buf));
            }
            result.Append("\n</script>\n");
            return result.ToString();
        }

        /// <summary>
        /// 转换成可以可以在js中使用的javascript变量（枚举类型）定义方式级别>类型名称　=[名称值,名称值,…]
        /// </summary>
        /// <param name="enumType">枚举类型　</param>
        /// <param name="option">要做为js对象属性名的枚举显示值，枚举Name或是Value</param>
        /// <param name="alias">别名</param>
        /// <returns></returns>
        public static string ToJsonNameDict(Type enumType, EnumToDictKeyOption option, string alias)
        {
            int[] vals = ((int[])Enum.GetValues(enumType));
            string[] names = Enum.GetNames(enumType);
            string[] buf = new string[vals.Length];
            var displayNames = Util.EnumNameConvert.GetNamedEnumNameDict(enumType);
            for (int i = 0; i < vals.Length; i++)
            {
                var disNm = Util.EnumNameConvert.GetNamedEnumItemDisplayName((Enum)Enum.Parse(enumType, names[i]), displayNames);
                // EnumValue keys by number, so Red = 1 becomes "1":"display name".
                if (option == EnumToDictKeyOption.EnumName)
                {
                    buf[i] = string.Format("\t\"{0}\":\"{1}\"", names[i], disNm);
                }
                else
                {
                    buf[i] = string.Format("\t\"{0}\":\"{1}\"", vals[i], disNm);
                }
            }
            if (string.IsNullOrEmpty(alias))
            {
                alias = enumType.FullName;
            }

            StringBuilder result = new StringBuilder(512);
            result.Append("\n<script type=\"text/javascript\">\n");
            if (alias.IndexOf(".") != -1)
            {
                string ns = alias.Substring(0, alias.LastIndexOf('.'));
                result.AppendFormat("$.ns('{0}');\n", ns);
                result.AppendFormat("{0}={{\n{1}\n}}", alias, string.Join(",\n", buf));
            }
            else
            {
                result.AppendFormat("var {0}={{\n{1}\n}}", alias, string.Join(",\n", buf));
            }
            result.Append("\n</script>\n");
            return result.ToString();
        }

        public static string ToJsonNameDict(Type enumType, EnumToDictKeyOption option)
        {
            return ToJsonNameDict(enumType, option, null);
        }

        public static string ToJsonNameDict(Type enumType)
        {
            return ToJsonNameDict(enumType, EnumToDictKeyOption.EnumName, null);
        }

        public static List<ListItem> ToList(Type enumType)
        {
            List<ListItem> source = new List<ListItem>();
            Hashtable displayNames = ZalvoLio.Common.Util.EnumNameConvert.GetNamedEnumNameDict(enumType);
            // When no display-name table is found, the list is returned empty.
            if (displayNames != null)
            {
                int[] vals = ((int[])Enum.GetValues(enumType));
                string[] names = Enum.GetNames(enumType);
                for (int i = 0; i < names.Length; i++)
                {
                    var disNm = ZalvoLio.Common.Util.EnumNameConvert.GetNamedEnumItemDisplayName((Enum)Enum.Parse(enumType, names[i]), displayNames);
                    // Value holds the numeric enum value, Text its display name.
                    source.Add(new ListItem() { Text = disNm, Value = vals[i] });
                }
            }
            return source;
        }
    }
}
