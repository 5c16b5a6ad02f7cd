/*
 * Makes a TreeColumn expandable in a property grid while exposing only the members tagged with
 * TreeColumnAttribute.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;

namespace ZalvoLio.Component.Tree.Design
{
	/// <summary>
	/// TreeColumnConverter 的摘要说明。
	/// </summary>
	public class TreeColumnConverter : TypeConverter
	{
		public TreeColumnConverter()
		{

		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{ 
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Filters the edited instance's properties by the attribute, so inherited WebControl
			// properties such as Width are left out.
			return TypeDescriptor.GetProperties(context.Instance, (new Attribute[]{new TreeColumnAttribute()}));
		}
	}
}
