/*
 * Gives derived entities shared optional data: annex and linked-object lists, employees grouped by
 * CrmBizEmployeeType as key/value string pairs, and a name-to-value dictionary for extra fields.
 * Nothing here initialises them, so each starts as null.
 */
using ZalvoLio.Common.DataReader;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 基类
    /// </summary>
    public abstract class EntityBase
    {
        public List<Model.AnnexInfo> Annexs { get; set; }

        public List<Model.CoObjectSingleInfo> CoObject { get; set; }

        /// <summary>
        /// 该实体关联的职员类型集合
        /// </summary>
        public Dictionary<CrmBizEmployeeType, List<KeyValuePair<string, string>>> CrmBizEmployee { get; set; }

        #region 允许客户自定义扩展表中的工作流相关字段
        public Dictionary<string, object> DynamicPropertys { get; set; }
        #endregion
    }
}
