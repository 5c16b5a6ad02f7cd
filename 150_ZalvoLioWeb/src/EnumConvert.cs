/*
 * Turns enum types into page output: inline script blocks that define a JavaScript object of
 * name/value or key/display-name pairs, and lists of text/value items for select controls. Both
 * script builders share one shape: build pair strings from parallel name and value arrays, fall
 * back to the type's full name when no alias is given, then emit either a namespaced assignment or
 * a var. Display names come from EnumNameConvert, and configured enums are read through
 * EnumManager for the current user.
 */
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.Dict;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace ZalvoLio.Web
{
    /// <summary>
    /// Js输出依赖后端逻辑的枚举脚本助手类
    /// </summary>
    public static class EnumConvert
    {
        /// <summary>
        /// 把一个 CLR Enum 类型转换输出 js 版本
        /// </summary>
        /// <returns></returns>
        public static string ToJsEnumType(Type enumType)
        {            
            // Passing null makes the alias fall back to the enum's full type name.
            return ToJsEnumType(enumType, null);           
        }


        public static string ToJsEnumType(Type enumType, string @alias)
        {
            // The cast to int[] only succeeds for enums whose underlying type is int; any other
            // underlying type throws InvalidCastException. GetValues and GetNames return members
            // in the same order, so index i pairs a name with its value.
            var values = (int[])Enum.GetValues(enumType);

            var names = Enum.GetNames(enumType);
            var items = new string[values.Length];
            for (var i = 0; i < values.Length; i++)
            {
                // Each pair is a quoted name and a bare number, so a member Open = 1 becomes
                // \t"Open":1.
                items[i] = String.Format("\t\"{0}\":{1}", names[i], values[i]);
            }

            if (string.IsNullOrEmpty(@alias))
            {
                @alias = enumType.FullName;
            }

            var sb = new StringBuilder(512);


            sb.Append("\n<script type=\"text/javascript\">\n");
            // A dotted alias such as A.B.Status first emits $.ns('A.B'), using everything before
            // the last dot, then assigns A.B.Status={...}; an undotted alias such as Status
            // becomes var Status={...}. Doubled braces in the format strings produce literal
            // braces.
            if (@alias.IndexOf(".") != -1)
            {
                var ns = @alias.Substring(0, @alias.LastIndexOf('.'));
                sb.AppendFormat("$.ns('{0}');\n", ns);
                sb.AppendFormat("{0}={{\n{1}\n}}", @alias, String.Join(",\n", items));
            }
            else
            {
                sb.AppendFormat("var {0}={{\n{1}\n}}", @alias, String.Join(",\n", items));
            }
            sb.Append("\n</script>\n");


            return sb.ToString();
        }

        /// <summary>
        /// 输出 json 化的字典
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="option"></param>
        /// <param name="alias"></param>
        /// <returns></returns>
        public static string ToJsonNameDict(Type enumType, EnumToDictKeyOption option, string @alias)
        {
            // Same int-only cast and parallel name/value arrays as ToJsEnumType.
            var values = (int[])Enum.GetValues(enumType);

            var names = Enum.GetNames(enumType);
            var items = new string[values.Length];

            //获取命名的枚举的显示名称字典
            var namedEnumDisplayNameDict = EnumNameConvert.GetNamedEnumNameDict(enumType);

            for (var i = 0; i < values.Length; i++)
            {
                // Each member is parsed back from its name into an Enum so its display name can be
                // looked up in the dictionary fetched once before the loop.
                var dispName = EnumNameConvert.GetNamedEnumItemDisplayName((Enum)Enum.Parse(enumType, names[i]), namedEnumDisplayNameDict);

                // EnumName keys the object by member name, any other option by the numeric value,
                // both quoted: for Closed = 2 with display name X this gives "Closed":"X" or
                // "2":"X".
                if (option == EnumToDictKeyOption.EnumName)
                {
                    items[i] = String.Format("\t\"{0}\":\"{1}\"", names[i], dispName);
                }
                else
                {
                    items[i] = String.Format("\t\"{0}\":\"{1}\"", values[i], dispName);
                }
            }

            if (string.IsNullOrEmpty(@alias))
            {
                @alias = enumType.FullName;
            }
            var sb = new StringBuilder(512);
            sb.Append("\n<script type=\"text/javascript\">\n");

            if (@alias.IndexOf(".") != -1)
            {
                var ns = @alias.Substring(0, @alias.LastIndexOf('.'));
                sb.AppendFormat("$.ns('{0}');\n", ns);
                sb.AppendFormat("{0}={{\n{1}\n}}", @alias, String.Join(",\n", items));
            }
            else
            {
                sb.AppendFormat("var {0}={{\n{1}\n}}", @alias, String.Join(",\n", items));
            }
            sb.Append("\n</script>\n");

            return sb.ToString();
        }

        /// <summary>
        /// 输出 json 化的字典
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public static string ToJsonNameDict(Type enumType, EnumToDictKeyOption option)
        {
            return ToJsonNameDict(enumType, option, null);
        }

        /// <summary>
        /// 输出json化的Key为名字的字典
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static string ToJsonNameDict(Type enumType)
        {
            return ToJsonNameDict(enumType, EnumToDictKeyOption.EnumName, null);
        }

        /// <summary>
        /// 对命名的枚举类型进行 ListItem 化
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static List<ListItem> ToList(Type enumType)
        {
            List<ListItem> result = new List<ListItem>();
            //获取命名的枚举的显示名称字典
            var namedEnumDisplayNameDict = EnumNameConvert.GetNamedEnumNameDict(enumType);

            // When the type has no display-name dictionary the result is an empty list, not null.
            if (namedEnumDisplayNameDict != null)
            {
                var values = (int[])Enum.GetValues(enumType);
                var names = Enum.GetNames(enumType);
                for (var i = 0; i < names.Length; i++)
                {
                    var dispName = EnumNameConvert.GetNamedEnumItemDisplayName((Enum)Enum.Parse(enumType, names[i]), namedEnumDisplayNameDict);
                    result.Add(new ListItem()
                        {
                            Text = dispName,
                            Value = values[i]
                        });
                }
            }

            return result;
        }

        /// <summary>
        /// 把配置枚举转换为列表项
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static List<ListItem> ToList(EnumType enumType)
        {
            List<ListItem> result = new List<ListItem>();

            // Items come from an EnumManager built for the current user, so the list can differ by
            // who is signed in; each item's Name becomes the text and its ID the value.
            var items = new EnumManager(enumType, UserHelper.CurrentUser).GetList().List;
            foreach (var item in items)
            {
                result.Add(new ListItem()
                {
                    Text = item.Name,
                    Value = item.ID
                });
            }
            return result;
        }
    }
}
