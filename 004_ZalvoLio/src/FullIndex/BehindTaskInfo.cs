/*
 * Maps one row of the background-task result set onto a BehindTaskInfo, reading each column
 * through a reader built by DbFieldReaderFactory. BehindTaskManager builds one per row returned by
 * SelectLastTask and later passes it to ProcessTask or ProcessIniFullTexTask.
 */
using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Frame;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Frame.BehindTask;

namespace ZalvoLio.Frame.BehindTask
{
    /// <summary>
    /// 后台任务信息
    /// </summary>
    public class BehindTaskInfo
    {
        public BehindTaskInfo()
        { }

        /// <summary>
        /// A null row leaves every property at its default, so ID stays null and TaskType and
        /// TaskState keep the enum value 0.
        /// </summary>
        public BehindTaskInfo(DataRow dr)
        {
            if (dr == null)
            {
                return;
            }

            var reader = DbFieldReaderFactory.CreateReader(dr);

            ID = reader.ReadInt("TaskId");
            CreatorTypeID = reader.ReadString("Tasker");
            CreatorName = reader.ReadString("TaskName");
            // A null ErrCount becomes 0, because the nullable result is boxed and Convert.ToInt32
            // turns a null object into 0.
            ErrorCount = Convert.ToInt32(reader.ReadInt("ErrCount"));
            CreateTime = reader.ReadDateTime("CreateDate");
            FixedSendTime = reader.ReadDateTime("MailSendTime");

            // Unlike ErrCount, a null status or ExecuteAction makes .Value throw
            // InvalidOperationException, so both columns must be filled in every row.
            TaskState = (BehindTaskStateType)reader.ReadInt("status").Value;
            TaskType = (BehindTaskType)reader.ReadInt("ExecuteAction").Value;

            CobjectTypeId = reader.ReadString("CobjectTypeId");

        }



        /// <summary>
        /// 标识
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 创建人类型Id
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string CreatorName { get; set; }
        /// <summary>
        /// 任务类型
        /// </summary>
        public BehindTaskType TaskType { get; set; }
        /// <summary>
        /// 任务状态
        /// </summary>
        public BehindTaskStateType TaskState { get; set; }
        /// <summary>
        /// 执行失败次数
        /// </summary>
        public int ErrorCount { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }

        public DateTime? FixedSendTime { get; set; }

        /// <summary>
        /// 任务类型为crm业务对象修改时,crm业务对象的类型
        /// </summary>
        public String CobjectTypeId { get; set; }
    }
}
