namespace ZalvoLio.Common.JSON
{
    /// <summary>
    /// 日期按中文习惯格式 "yyyy-MM-dd" 写入JSON (no time part); reading is that of
    /// <see cref="JsonChinaDateTimeConverter"/>, so a time in the text is kept.
    /// </summary>
    public class JsonChinaDateConverter : JsonChinaDateTimeConverter
    {
        protected override string DateFormat
        {
            get { return "yyyy-MM-dd"; }
        }
    }
}
