namespace ZalvoLio.Model
{
    /// <summary>
    /// 腾讯云短信模板审核状态（SmsTemplateInfo.TenentTempState，腾讯云查询模板返回的 status）
    /// </summary>
    public enum TenentTempState
    {
        /// <summary>
        /// 已通过
        /// </summary>
        Pass = 0,

        /// <summary>
        /// 待审核
        /// </summary>
        WaitForOperate = 1,

        /// <summary>
        /// 已拒绝
        /// </summary>
        Fail = 2,
    }
}
