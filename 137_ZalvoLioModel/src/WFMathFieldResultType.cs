namespace ZalvoLio.Model
{
    /// <summary>
    ///  表单类型
    /// </summary>
    public enum WFMathFieldResultType
    {
        /// <summary>
        /// 整数
        /// </summary>
        IntegerField = 0,

        /// <summary>
        /// 字符串
        /// </summary>
        StringField = 1,
        Number,
    }
}
