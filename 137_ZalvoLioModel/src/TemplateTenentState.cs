namespace ZalvoLio.Model
{
    /// <summary>
    /// 腾讯云短信模板审核状态（SmsTemplateInfo.TenentTempState 的值：0审核通过 1审核失败 2审核中）
    /// </summary>
    public enum TemplateTenentState
    {
        /// <summary>
        /// 审核通过
        /// </summary>
        Pass = 0,
        /// <summary>
        /// 审核失败
        /// </summary>
        Fail = 1,
        /// <summary>
        /// 审核中
        /// </summary>
        WaitForOperate = 2,
    }
}
