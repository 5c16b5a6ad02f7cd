using System;
using ZalvoLio.Common.Util;
using System.Xml.XPath;
using ZalvoLio.Common;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Marked serializable so serializers that honor SerializableAttribute can copy the filter. All
    /// its members are strings or nullable values.
    /// </summary>
    [Serializable]
    public class InterunitStructureSearchFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 所属部门
        /// </summary>
        public string Department { get; set; }
        /// <summary>
        /// 创建人的五层结构
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// 创建人的名称
        /// </summary>
        public string CreatorName { get; set; }
        /// <summary>
        /// 当前用户的tyepid
        /// </summary>
        public string CurrUserTypeID { get; set; }
        /// <summary>
        /// 创建开始时间
        /// </summary>
        public Nullable<DateTime> StartCreateDate { get; set; }
        /// <summary>
        /// 创建结束时间
        /// </summary>
        public Nullable<DateTime> EndCreateDate { get; set; }
        /// <summary>
        /// 模板ID
        /// </summary>
        public Nullable<int> TempletId { get; set; }
        /// <summary>
        /// 风格ID
        /// </summary>
        public string StyleTypeId { get; set; }
        /// <summary>
        /// 风格Type
        /// </summary>
        public string StyleType { get; set; }
        /// <summary>
        /// 风格value
        /// </summary>
        public string StyleValue { get; set; }
        /// <summary>
        /// 成员类型
        /// </summary>
        public string ConstituentTypeID { get; set; }
        /// <summary>
        /// 地区1
        /// </summary>
        public Nullable<int> Region1Id { get; set; }
        /// <summary>
        /// 地区2
        /// </summary>
        public Nullable<int> Region2Id { get; set; }
        /// <summary>
        /// 地区3
        /// </summary>
        public Nullable<int> Region3Id { get; set; }
        /// <summary>
        /// 地区4
        /// </summary>
        public Nullable<int> Region4Id { get; set; }
        /// <summary>
        /// 级别
        /// </summary>
        public Nullable<int> Level { get; set; }
        /// <summary>
        /// 页签
        /// </summary>
        public string tabID { get; set; }
        /// <summary>
        /// 页签值
        /// </summary>
        public string tabValue {get;set;}
        /// <summary>
        /// 所有人的5层结构（用於我的下屬數據）
        /// </summary>
        public string ManagerTypeID { get; set; }
        /// <summary>
        /// 所有人的名称（用於我的下屬數據）
        /// </summary>
        public string ManagerName { get; set; }
    }
}
