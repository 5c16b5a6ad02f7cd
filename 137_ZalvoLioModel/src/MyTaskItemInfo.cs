/*
 * Maps query rows into two schedule view models: a single task item, and one employee's schedule
 * count for one schedule type. Each row constructor builds a field reader over the row and copies
 * named columns into properties. A null row leaves the defaults in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class MyTaskItemInfo
    {
        public TaskCompleteStateType? Status { get; set; }
        public int ID { get; set; }
        public string MyTaskTypeID { get; set; }
        //主题
        public string Content { get; set; }
        //开始时间
        public DateTime BeginDate { get; set; }
        //结束时间
        public DateTime EndDate { get; set; }
        //日程类型
        public string ScheduleTypeID { get; set; }
        //各单位
        public string Interunit { get; set; }
        //参加人
        public string Receiver { get; set; }
        public int? WeekDay { get; set; }
        public List<KeyValuePair<string, string>> InterunitList { get; set; }
        public List<KeyValuePair<string, string>> ReceiverList { get; set; }
        public MyTaskItemInfo() { }
        public MyTaskItemInfo(DataRow row)
        {
            if (row != null)
            {
                var sqlReader = DbFieldReaderFactory.CreateReader(row);
                // ID, BeginDate and EndDate call .Value on a nullable result, so an empty value in
                // any of these columns throws InvalidOperationException instead of defaulting; the
                // row must supply all three.
                ID = sqlReader.ReadInt("ID").Value;
                MyTaskTypeID = sqlReader.ReadString("MyTaskTypeID");
                Content = sqlReader.ReadString("Content");
                BeginDate = sqlReader.ReadDateTime("BeginDate").Value;
                EndDate = sqlReader.ReadDateTime("EndDate").Value;
                ScheduleTypeID = sqlReader.ReadString("ScheduleTypeID");
                // Casting the nullable int to the nullable enum keeps a missing status as null,
                // and a number with no matching enum member is stored unchanged.
                Status = (TaskCompleteStateType?)sqlReader.ReadInt("Status");
                // Interunit, Receiver and both KeyValuePair lists are not read from the row and
                // stay null.
                WeekDay = sqlReader.ReadInt("WeekDay");
            }
        }
    }

    /// <summary>
    /// 日程按类型统计实体
    /// </summary>
    public class ScheduleTypeStatistics
    {
        //员工姓名
        public string EmployeeName { get; set; }
        //部门名称
        public string DepartName { get; set; }
        //合计
        public int? Total { get; set; }
        //日程类型
        public int? ScheduleType { get; set; }
        //日程类型名称
        public string ScheduleTypeName { get; set; }
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ScheduleTypeStatistics() { }
        /// <summary>
        /// 指定构造函数
        /// </summary>
        /// <param name="row">数据行</param>
        public ScheduleTypeStatistics(DataRow row)
        {
            if (row != null)
            {
                var sqlReader = DbFieldReaderFactory.CreateReader(row);
                this.EmployeeName = sqlReader.ReadString("employeeName");
                this.Total = sqlReader.ReadInt("total");
                // Column names differ from property names here: partName feeds DepartName and
                // typeName feeds ScheduleTypeName, so the query must alias its columns to match.
                this.DepartName = sqlReader.ReadString("partName");
                this.ScheduleTypeName = sqlReader.ReadString("typeName");
                this.ScheduleType = sqlReader.ReadInt("scheduletype");
            }
        }


    }
}
