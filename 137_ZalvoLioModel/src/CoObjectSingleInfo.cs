namespace ZalvoLio.Model
{
    /// <summary>
    /// 执行CRM核心服务中关系建立与删除专用的单条数据对象
    /// </summary>
    public class CoObjectSingleInfo
    {
        /// <summary>
        /// 关系的来源业务类型（业务类型枚举对象）
        /// </summary>
        public CrmBizObjectType ObjectType { get; set; }

        /// <summary>
        /// 来源关系的TypeId
        /// </summary>
        public string ObjectTypeId { get; set; }

        /// <summary>
        /// 删除或建立关系
        /// </summary>
        public string Operation { get; set; }
    }
}
