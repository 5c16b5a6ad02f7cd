using System;

namespace ZalvoLio.Frame.WordReport
{
	/// <summary>
	/// Serializable, so renaming or renumbering members can break previously saved data.
	/// </summary>
	[Serializable]
	public enum ReportFiledDataType
	{
		//
		// 摘要:
		//     简单的文本类型
		ReportFiledType_Text = 0,
		//
		// 摘要:
		//     Html格式的话
		ReportFiledType_Html = 1,
		//
		// 摘要:
		//     一张图片
		ReportFiledType_Image = 2,
		//
		// 摘要:
		//     一Word文档
		ReportFiledType_Word = 3
	}

}
