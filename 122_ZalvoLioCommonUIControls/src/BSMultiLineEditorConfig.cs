/*
 * Holds the settings for a multi-line editor control. A new instance starts with Rows at 5 and
 * MaxLen at -1, and every other property keeps its type default.
 */
namespace ZalvoLio.Common.UIControls
{
	/// <summary>
	/// 多行编辑控件初始化选项
	/// </summary>
	public class BSMultiLineEditorConfig
	{
		//是否显示添加图片按钮
		public bool ShowAddImage { get; set; }

		//是否显示地址簿
		public bool ShowAddressInfo { get; set; }

		//是否显示字数统计
		public bool ShowWordCountInfo { get; set; }

		//占位提示字符串
		public string Placeholder { get; set; }

		//编辑器识别ID，方便后台获取对应编辑器的值
		public string FieldName { get; set; }

		//默认文本值
		public string FieldValue { get; set; }

		//可填写的最大字符数
		public int MaxLen { get; set; }

		//控件行数
		public int Rows { get; set; }

		public BSMultiLineEditorConfig()
		{
			Rows = 5;
			MaxLen = -1;
		}
	}
}
