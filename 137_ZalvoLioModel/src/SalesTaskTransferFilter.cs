using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// A query filter with no logic of its own. A null property means that criterion is left unset.
    /// </summary>
    [Serializable]
    public class SalesTaskTransferFilter
    {
        /// <summary>
        /// 签约结束时间
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 业绩类型ID
        /// </summary>
        public string StatusChooseType { get; set; }

        /// <summary>
        /// 业绩 -- 部门
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// 签约起始时间
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 业绩 -- 排序字段
        /// </summary>

        public string SortField { get; set; }

        /// <summary>
        /// 状态ID
        /// </summary>
        public string StatusID { get; set; }

        /// <summary>
        /// 金额（预估额）上限
        /// </summary>
        public decimal? UpperSum { get; set; }

        /// <summary>
        /// 关键字
        /// </summary>
        public string Keywords { get; set; }

        /// <summary>
        ///  金额（预估额）下限
        /// </summary>
        public decimal? LowerSum { get; set; }

        /// <summary>
        /// 创建者
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 员工类型
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        ///  业绩 -- 商品类型
        /// </summary>
        public string ChvCommodityTypeID { get; set; }
        
        /// <summary>
        /// 执行人
        /// </summary>
        public string chvExcutorName { get; set; }
        
        /// <summary>
        /// 往来单位类型
        /// </summary>
        public string InterunitStyle { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string SzInterunitTypeID { get; set; }

        /// <summary>
        /// 往来单位分类类型
        /// </summary>
        public string IntClassification1 { get; set; }
        /// <summary>
        /// 经销商类型
        /// </summary>
        public string szStyle { get; set; }       
        /// <summary>
        /// 经销商产品类型
        /// </summary>
        public string ProductStyle { get; set; }
        
    }
}
