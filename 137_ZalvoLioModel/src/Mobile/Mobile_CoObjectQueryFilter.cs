namespace ZalvoLio.Model.Mobile
{
    /// <summary>
    /// 移动端业务关联模块查询条件：关键字与关联的业务对象
    /// </summary>
    public class Mobile_CoObjectQueryFilter
    {
        /// <summary>
        /// 关键字
        /// </summary>
        public string KeyWords { get; set; }

        /// <summary>
        /// 关联业务对象类型
        /// </summary>
        public CrmBizObjectType ObjectA { get; set; }

        /// <summary>
        /// 关联业务对象ID
        /// </summary>
        public string ObjectATypeID { get; set; }
    }
}
