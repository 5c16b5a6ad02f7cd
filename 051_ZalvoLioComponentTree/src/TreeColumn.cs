/*
 * Describes one tree column, declared as inner markup of TreeControl; the converter exposes only
 * its four [TreeColumn]-tagged properties. TreeControl emits ColWidth, Caption, ClickDisabled and
 * DataField for each column. It also uses DataField as the column name to read from the root
 * node's DataRow.
 */
using System.ComponentModel;
using ZalvoLio.Component.Tree.Design;

namespace ZalvoLio.Component.Tree
{
	/// <summary>
	/// TreeColumn 的摘要说明。
	/// </summary>
	[TypeConverter(typeof(TreeColumnConverter)),
	ToolboxItem(false)]
	public class TreeColumn:System.Web.UI.WebControls.WebControl
	{
		private string m_Caption;
		[TreeColumn]
			[Category("自定义列属性"),Description("列标题")
			,RefreshProperties(RefreshProperties.Repaint)]
			public string Caption
		{
			get { return m_Caption; }
			set { m_Caption = value; }
		}

		private string m_DataField;
		[TreeColumn]
			[Category("自定义列属性"),Description("列对应的字段")]
			public string DataField
		{
			get { return m_DataField; }
			set { m_DataField = value; }
		}
		/// <summary>
		/// Written as a plain number into the client column constructor.
		/// </summary>
		private int m_width;
		[TreeColumn]
			[Category("自定义列属性"),Description("列宽")]
			public int ColWidth
		{
			get { return m_width; }
			set { m_width = value; }
		} 

		private bool m_clickdisabled;
		[TreeColumn]
			[Category("自定义列属性"),Description("禁止鼠标单击")]
			public bool ClickDisabled
		{
			get { return m_clickdisabled; }
			set { m_clickdisabled = value; }
		} 
	}
}
