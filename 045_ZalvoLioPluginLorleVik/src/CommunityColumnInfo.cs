using ZalvoLio.Model;
using System.ComponentModel;

namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 社区板块Info类
    /// </summary>
    public class CommunityColumnInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 板块类型Id
        /// </summary>
        public string ColumnTypeId { get; set; }
        /// <summary>
        /// 板块名称
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// 只读：即不能修改或者禁用 true为只读
        /// </summary>
        public bool ReadOnly { get; set; }
    }

}
