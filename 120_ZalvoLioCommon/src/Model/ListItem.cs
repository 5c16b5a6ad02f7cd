using System;

namespace ZalvoLio.Common.Model
{
    /// <summary>
    /// 基础链表项目
    /// </summary>
    [Serializable]
    public class ListItem
    {
        /// <summary>
        /// Text
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Value
        /// </summary>
        public object Value { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public ListItem() { }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="value">值</param>
        public ListItem(string text, object value)
        {
            // Value is stored as given, with no copy or check. Either argument may be null.
            Text = text;
            Value = value;
        }
    }
}
