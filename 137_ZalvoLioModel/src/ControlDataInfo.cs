using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 控件的一项数据：显示文本和值（如选人控件的默认人员）
    /// </summary>
    [Serializable]
    public class ControlDataInfo
    {
        /// <summary>
        /// 显示文本
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 是否选中（复选框、单选框的默认选中项）
        /// </summary>
        public bool Selected { get; set; }
    }
}
