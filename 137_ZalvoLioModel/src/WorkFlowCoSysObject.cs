/*
 * Models the three collaboration object kinds, employee, department and duty, as fixed shared
 * instances rather than an enum, each wrapping its string code. Explicit conversions go from a
 * code to the matching instance and back, and ToString returns the same code, so a kind can be
 * written and read as text.
 */
using System;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作流引擎协作对象类型
    /// </summary>
    public class WorkFlowCoSysObject
    {
        #region public 属性
        /// <summary>
        /// 人员
        /// </summary>
        public readonly static WorkFlowCoSysObject Employee = new WorkFlowCoSysObject(m_Employee);
        /// <summary>
        /// 部门
        /// </summary>
        public readonly static WorkFlowCoSysObject Department = new WorkFlowCoSysObject(m_Department);
        /// <summary>
        /// 职务
        /// </summary>
        public readonly static WorkFlowCoSysObject Duty = new WorkFlowCoSysObject(m_Duty);
        #endregion
        
        #region private 字段
        /// <summary>
        /// These are compile-time constants, so the static instances declared above can use them
        /// whatever their textual order.
        /// </summary>
        private const String m_Employee = "Employee";
        private const String m_Department = "Department";
        private const String m_Duty = "Duty";
        #endregion
        private String m_Value;
        /// <summary>
        /// Private, so the three static fields are the only instances, and comparing two kinds by
        /// reference is enough.
        /// </summary>
        private WorkFlowCoSysObject(String value)
        {
            m_Value = value;
        }

        #region 类型转换
        public static explicit operator WorkFlowCoSysObject(String value)
        {
            // The match is exact and case-sensitive: "employee" or any unknown code throws
            // InvalidCastException instead of returning null.
            switch (value)
            {
                case m_Employee:
                {
                    return Employee;
                }
                case m_Department:
                {
                    return Department;
                }
                case m_Duty:
                {
                    return Duty;
                }
                default:
                {
                    throw new InvalidCastException();
                }
            }
        }

        public static explicit operator String(WorkFlowCoSysObject value)
        {
            return value.m_Value;
        }
        #endregion
        public override String ToString()
        {
            return m_Value;
        }
    }
}
