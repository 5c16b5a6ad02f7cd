namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务费短信内容信息
    /// </summary>
    public class ServiceFeeSMSInfo
    {
        /// <summary>
        /// 成员名称
        /// </summary>
        public string LinkManName { get; set; }
        /// <summary>
        /// 成员ID
        /// </summary>
        public string LinkManTypeID { get; set; }
        /// <summary>
        /// 成员手机号码
        /// </summary>
        public string LinkManPhone { get; set; }

        /// <summary>
        /// 服务费收款明细
        /// </summary>
        public ServiceFeeItem serviceFeeItem { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public CrmBizObjectType crmBiz { get; set; }
    }
}
