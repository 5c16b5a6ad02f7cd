using System;
using System.Collections.Generic;
using System.Reflection;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（EmployeeSearchFilter）
    /// </summary>
    [Serializable]
    public class EmployeeSearchFilter
    {
        public bool? CanViewSelf { get; set; }

        public string DefaultVals { get; set; }

        public string DepartmentTypeId { get; set; }

        public DateTime? DtmDateLowerLimit { get; set; }

        public DateTime? DtmDateUpperLimit { get; set; }

        public bool? IncludeChildDepartment { get; set; }

        public string IsActive { get; set; }

        public int? IsOperator { get; set; }

        public string Keywords { get; set; }

        public string Object { get; set; }

        public int? PersonalGroup { get; set; }

        public string Style { get; set; }

        /// <summary>
        /// 只显示内部职员(为空时按是处理)
        /// </summary>
        public bool? OnlyShowInnerEmpoyee { get; set; }

        /// <summary>
        /// Cleans the text conditions before the query: null strings become empty, the others are
        /// trimmed and passed through ReplaceSqlInjectChar; other properties are left as they are.
        /// </summary>
        public void Init()
        {
            foreach (PropertyInfo pi in this.GetType().GetProperties())
            {
                if (pi.PropertyType != typeof(string) || !pi.CanWrite)
                {
                    continue;
                }
                object value = pi.GetValue(this, null);
                pi.SetValue(this, value == null ? "" : value.ToString().Trim().ReplaceSqlInjectChar(), null);
            }
        }
    }
}
