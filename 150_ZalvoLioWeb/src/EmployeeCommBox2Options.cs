/*
 * Holds the filter switches for an employee address-book picker as plain settable properties,
 * which callers read to decide which employees to list. The constructor fixes the defaults, so a
 * bare instance lists only operators, includes admin, leaves out the current user and applies no
 * exclusion, check-right, task or group filter.
 */
using ZalvoLio.Model;

namespace ZalvoLio.Web
{
    /// <summary>
    /// 员工通信录查看选项控件选项（按钮旁边的检查和个性化设置选项)
    /// </summary>
    public class EmployeeCommBox2Options
    {
        /// <summary>
        /// 不显示的员工ID，例如负责人，被选中的，与模块权限有关，或者通过SQL直接指定的不显示的项目。
        /// </summary>
        public string excludeids { get; set; }

        /// <summary>
        /// 是否显示自己
        /// </summary>
        public bool includeself { get; set; }

        /// <summary>
        /// 是否显示admin管理员
        /// </summary>
        public bool includeadmin { get; set; }

        /// <summary>
        /// 只显示员工
        /// </summary>
        public bool onlyoperator { get; set; }

        /// <summary>
        /// 是否显示公共，私人，领导分组
        /// </summary>
        public CommonPersonalGroupType? commonPersonalGroupType { get; set; }

        /// <summary>
        /// 只显示有审核权的员工
        /// </summary>
        public bool onlyHasCheckRight { get; set; }

        /// <summary>
        /// 只显示具有哪些审核权的员工
        /// </summary>
        public string checkRightTypeStr { get; set; }

        /// <summary>
        /// 只显示有我的任务中可以分配的员工
        /// </summary>
        public bool MyTaskExaminee { get; set; }
        
        /// <summary>
        /// Only onlyoperator and includeadmin start true; checkRightTypeStr starts as an empty
        /// string rather than null, while excludeids and commonPersonalGroupType start null, so
        /// callers set only what they change.
        /// </summary>
        public EmployeeCommBox2Options()
        { 
            commonPersonalGroupType = null;
            onlyHasCheckRight = false;
            checkRightTypeStr = "";
            onlyoperator = true;
            excludeids = null;
            includeself = false;
            includeadmin = true;
            MyTaskExaminee = false;
        }
    }
}
