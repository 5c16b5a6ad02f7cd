/*
 * Finds the field named by the enum value's ToString and returns its DescriptionAttribute text.
 * With no attribute it returns the name itself, so a value Red without a description gives "Red".
 */
using System.ComponentModel;
using System;

namespace ZalvoLio.Model
{
    public class ServiceFeildTool
    {
        public static string GetEnumDescription(Enum enumValue)
        {
            string enumName = enumValue.ToString();
            var objFieldInfo = enumValue.GetType().GetField(enumName);
            var objDesc = objFieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (objDesc == null || objDesc.Length == 0)
            {
                return enumName;
            }

            return ((DescriptionAttribute)objDesc[0]).Description;
        }
    }
}
