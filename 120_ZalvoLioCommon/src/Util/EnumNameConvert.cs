/*
 * Looks up display names in dictionaries held by CrmCommonWidgets. Named enums are keyed by the
 * enum type's Name, each mapping to a Hashtable from value names to display text. Dynamic enum
 * types have their own table keyed by name. A missing entry gives null, an empty string, or the
 * key wrapped in braces.
 */
using System;
using System.Collections;

using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.Common.Util
{
    public static class EnumNameConvert
    {
        /// <summary>
        /// 获取指定枚举类型的命名枚举显示名称字典
        /// </summary>
        /// <param name="eType"></param>
        /// <returns></returns>
        public static Hashtable GetNamedEnumNameDict(Type eType)
        {
            // Type.Name has no namespace, so same-named enums share one entry. A missing type
            // returns null.
            string eName = eType.Name;
            if (CrmCommonWidgets.NAMED_ENUMNAME_DICT.ContainsKey(eName))
                return (Hashtable)CrmCommonWidgets.NAMED_ENUMNAME_DICT[eName];
            return null;
        }

        /// <summary>
        /// 获取枚举值对应的显示名称
        /// </summary>
        /// <param name="eField"></param>
        /// <returns></returns>
        public static string GetNamedEnumItemDisplayName(this Enum eField)
        {
            // The type's table is looked up again on every call.
            return GetNamedEnumItemDisplayName(eField, GetNamedEnumNameDict(eField.GetType()));
        }

        public static string GetNamedEnumItemDisplayName(Enum eField, Hashtable dict)
        {
            // A null value or a missing table gives an empty string.
            if (eField == null || dict == null)
                return "";
            // The key is the value's name. A value named Open with no entry shows as "{Open}".
            string key = eField.ToString();
            if (dict != null && dict.ContainsKey(key))
                return dict[key].ToString();
            return "{" + key + "}";
        }

        public static string GetDynamicEnumTypeDisplayName(EnumType t)
        {
            // The EnumType value's ToString name is used as the lookup key.
            return GetDynamicEnumTypeDisplayName(t.ToString());
        }

        public static string GetDynamicEnumTypeDisplayName(string key)
        {
            // A key with no entry shows as the key wrapped in braces, e.g. "{Open}".
            if (CrmCommonWidgets.DYNAMIC_ENUMTYPE_NAMES.ContainsKey(key))
                return CrmCommonWidgets.DYNAMIC_ENUMTYPE_NAMES[key].ToString();
            return "{" + key + "}";
        }
    }
}
