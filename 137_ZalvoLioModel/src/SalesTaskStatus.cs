namespace ZalvoLio.Model
{
    /// <summary>
    /// 销售跟单状态（CRM_SalesTask.StatusID）. The failed state is 12: the web and mobile pages
    /// apply the IfCan...SaleTaskAt9 settings to a sales task with StatusID 12.
    /// </summary>
    public enum SalesTaskStatus
    {
        /// <summary>
        /// 失败
        /// </summary>
        FailFinished = 12,
    }
}
