using System;
using System.Collections.Generic;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>

    /// 考勤模式

    /// </summary>

    public class ImportAttendanceScheduleSettingInfo
    {

        /// <summary>
        /// Holds import settings; shiftList is not created here and stays null until set.
        /// </summary>
        public ImportAttendanceScheduleSettingInfo() { }



        /// <summary>
        /// Nullable so an import that has not been saved yet can have no id.
        /// </summary>
        public int? ID { get; set; }



        /// <summary>

        /// 考勤模式名称

        /// </summary>

        public string Name { get; set; }



        /// <summary>

        /// 是否固定班制

        /// </summary>

        public bool IsFixTimeScheme { get; set; }



        /// <summary>

        /// 创建者类型为系统时此字段才有意义

        /// </summary>

        public string CreatorTypeID { get; set; }



        /// <summary>

        /// 创建人

        /// </summary>

        public string CreatorName { get; set; }



        /// <summary>

        /// 创建时间

        /// </summary>

        public DateTime? CreateDate { get; set; }



        /// <summary>

        /// 编辑者类型为系统时此字段才有意义

        /// </summary>

        public string EditorTypeID { get; set; }



        /// <summary>

        /// 编辑者

        /// </summary>

        public string EditorName { get; set; }



        /// <summary>

        /// 修改时间

        /// </summary>

        public DateTime? ModifyDate { get; set; }



        /// <summary>

        /// 基准

        /// </summary>

        public string BasicClass { get; set; }



        /// <summary>

        /// xls文件保存路径

        /// </summary>

        public string XlsFilePath { get; set; }



        /// <summary>
        /// 班次列表
        /// </summary>
        public List<WorkShiftInfo> shiftList { get; set; }

        /// <summary>
        /// 年
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// 月
        /// </summary>
        public int Month { get; set; }

        /// <summary>
        /// 天数
        /// </summary>
        public int DayCount { get; set; }
    }
}
