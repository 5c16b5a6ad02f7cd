/*
 * Turns an enum value into its Description attribute text, or into its member name when it has
 * none.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using ZalvoLio.Model;


namespace ZalvoLio.Plugin.LorleVik
{
	public static class CommunityEntityTool
	{
		/// <summary>
		/// 获取自定义描述特性的描述
		/// </summary>
		/// <param name="enumValue"></param>
		/// <returns></returns>
		public static String GetEnumDescription(this System.Enum enumValue)
		{
			// A null nullable enum boxes to null, so it gives an empty string.
			if (enumValue == null) return string.Empty;
			String value = enumValue.ToString();
			FieldInfo field = enumValue.GetType().GetField(value);
			if (field == null) return value;
			Object[] objs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
			// E.g. 待提交 has no Description, so its own name is returned.
			if (objs == null || objs.Length == 0) return value;
			DescriptionAttribute da = (DescriptionAttribute)objs[0];
			return da.Description;
		}
	}
}
