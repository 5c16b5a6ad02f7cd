using System;

namespace ZalvoLio.Component.Tree.Design
{
	/// <summary>
	/// TreeColumnAttribute 的摘要说明。
	/// </summary>
	public class TreeColumnAttribute:Attribute
	{
		public TreeColumnAttribute()
		{

		}
	}
}
