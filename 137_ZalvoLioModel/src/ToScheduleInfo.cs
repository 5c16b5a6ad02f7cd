using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 相联行程的实体（唯一相联行程的实体信息）
    /// </summary>
    public class ToScheduleInfo : GpsInfo
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? BeginDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 全天标记
        /// </summary>
        public bool AllDay { get; set; }
        /// <summary>
        /// 全天时间
        /// </summary>
        public DateTime? AllDayDate { get; set; }

        /// <summary>
        /// 执行人ID
        /// </summary>
        public string ScheduleZXR { get; set; }

        /// <summary>
        /// 行程类型
        /// </summary>
        public int? ScheudleType { get; set; }
        /// <summary>
        /// 行程主题
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 是否开启相联行程
        /// </summary>
        public bool ToSchedule { get; set; }
        /// <summary>
        /// 开发人ID
        /// </summary>
        public string ScheduleKF { get; set; }
    }
}
