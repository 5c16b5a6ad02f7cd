/*
 * Holds one scheduled task event read from a DataRow. It carries an id, an object type id,
 * content, start and end times, expected and actual results, a task type, a template flag and a
 * schedule type id. Unlike most row constructors nearby, this one keeps nulls: ID, the two dates
 * and the template flag are nullable and take the reader's values directly.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class TaskEventInfo
    {
        /// <summary>
        /// 获取或设置主键ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 获取或设置系统管理表中该客户类型对象ID
        /// </summary>
        public string CoObjectTypeID { get; set; }
        /// <summary>
        /// 获取或设置计划事件标题
        /// </summary>
        public string EventContent { get; set; }
        /// <summary>
        /// 获取或设置计划事件开始时间
        /// </summary>
        public DateTime? EventStartDate { get; set; }
        /// <summary>
        /// 获取或设置计划事件结束时间
        /// </summary>
        public DateTime? EventEndDate { get; set; }
        /// <summary>
        /// 获取或设置客户预期效果
        /// </summary>
        public string EventViewsSandard { get; set; }
        /// <summary>
        /// 获取或设置客户实际效果
        /// </summary>
        public string EventViewsResult { get; set; }
        /// <summary>
        /// 任务类型
        /// </summary>
        public TaskType CoTaskType { get; set; }
        /// <summary>
        /// 获取或设置是否模板 用于BackNET手机静态化发送
        /// </summary>
        public bool? IsTemplete { get; set; }
        /// <summary>
        /// 日程事件类型ID
        /// </summary>
        public string ScheduleTypeID { get; set; }

        public TaskEventInfo() { }

        public TaskEventInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // A null ID column gives a null ID, so a row without an id can be told apart from
                // one with id zero.
                this.ID = reader.ReadInt("ID");
                this.CoObjectTypeID = reader.ReadString("CoObjectTypeID");
                this.EventContent = reader.ReadString("EventContent");
                // The start and end dates keep null when absent instead of falling back to
                // DateTime.MinValue.
                this.EventStartDate = reader.ReadDateTime("EventStartDate");
                this.EventEndDate = reader.ReadDateTime("EventEndDate");
                this.EventViewsSandard = reader.ReadString("EventViewsSandard");
                this.EventViewsResult = reader.ReadString("EventViewsResult");
                // ReadInt returns int?, and the explicit cast to TaskType unwraps it. A null
                // "CoTaskType" therefore throws InvalidOperationException, and any integer, even
                // one with no matching member, is kept.
                this.CoTaskType = (TaskType)reader.ReadInt("CoTaskType");
                // ReadBool's result is stored in a nullable bool.
                this.IsTemplete = reader.ReadBool("IsTemplete");
                this.ScheduleTypeID = reader.ReadString("ScheduleTypeID");
            }
        }

    }
}
