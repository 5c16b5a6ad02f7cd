/*
 * Groups the shifts of a fixed schedule with the employees, duties and departments that take part
 * in it, each kept as a list of ListItem entries.
 */
using System.Collections.Generic;
using System.Data;

using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Model;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 固定班次人员对应信息
    /// </summary>
    public class FixWorkShiftCoUserList
    {

        public FixWorkShiftCoUserList()
        {

        }

        /// <summary>
        /// Nothing is read from the row. With either constructor all four lists stay null until a
        /// caller assigns them.
        /// </summary>
        public FixWorkShiftCoUserList(DataRow row)
        {
        }

        /// <summary>
        /// 班次人员对应详情集合
        /// </summary>
        public List<WorkShiftInfo> FixWorkShiftList { get; set; }


        /// <summary>
        /// 参与排班人员
        /// </summary>
        public List<ListItem> employeeLst { get; set; }


        /// <summary>
        /// 参与排班职位
        /// </summary>
        public List<ListItem> dutyLst { get; set; }

        /// <summary>
        /// 参与排班部门
        /// </summary>
        public List<ListItem> departmentLst { get; set; }        
    }
}
