/*
 * Adds to the shared activity search conditions a related object, given as a type and an id, the
 * creator's and employee's ids, and an optional second related object B.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（ActivityAllFilter）
    /// </summary>
    [Serializable]
    public class ActivityAllFilter : ActivityBaseFilter
    {
        public CrmBizObjectType CoObjectType { get; set; }

        public string CoObjectTypeId { get; set; }

        public string CreatorTypeID { get; set; }

        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 关联对象B的类型与编号
        /// </summary>
        public CrmBizObjectType? ObjectB { get; set; }

        public string ObjectBTypeID { get; set; }
    }
}

