/*
 * Holds the main record of a workflow copy-to list: the workflow instance, the drafter and the
 * drafting date, a remark and the receivers. The row constructor fills only the scalar columns, so
 * ReceiverInfos stays null until a caller assigns the WorkFlowReceiverDetail entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作流抄送人员实体
    /// </summary>
    public class WorkFlowReceiverMain
    {
        /// <summary>
        /// ID
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 工作流实例类型ID
        /// </summary>
        public string InstanceTypeId { get; set; }

        /// <summary>
        /// 拟稿人类型ID
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 拟稿人姓名
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 拟稿日期
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 抄送人信息集合
        /// </summary>
        public List<WorkFlowReceiverDetail> ReceiverInfos { get; set; }

        public WorkFlowReceiverMain()
        {
        }

        public WorkFlowReceiverMain(DataRow row)
        {
            // A null row returns at once, leaving every property null.
            if (row == null) return;

            ISqlDbFieldReader db = DbFieldReaderFactory.CreateReader(row);

            // ID and CreateDate are nullable, so when the reader returns no value they hold null
            // rather than a default.
            ID = db.ReadInt("ID");
            InstanceTypeId = db.ReadString("InstanceTypeId");
            CreatorTypeID = db.ReadString("CreatorTypeID");
            CreatorName = db.ReadString("CreatorName");
            CreateDate = db.ReadDateTime("CreateDate");
            Remark = db.ReadString("Remark");
        }
    }
}
