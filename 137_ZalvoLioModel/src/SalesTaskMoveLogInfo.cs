/*
 * Holds one log entry for the handover of a sales task: who performed the move and when, plus the
 * creator, executor and department before and after the move, and a remark. It is filled from a
 * DataRow or left empty by the parameterless constructor.
 */
using System;
using ZalvoLio.Common.DataReader;
using System.Data;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    [Serializable]
    public class SalesTaskMoveLogInfo
    {
        #region 成员属性
        /// <summary>
        /// 操作人
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 移交时间
        /// </summary>
        public DateTime? MoveTime { get; set; }
        /// <summary>
        /// 移交前创建人
        /// </summary>
        public string OldCreatorName { get; set; }
        /// <summary>
        /// 移交后创建人
        /// </summary>
        public string NewCreatorName { get; set; }
        /// <summary>
        /// 移交前执行人
        /// </summary>
        public string OldTrackingName { get; set; }
        /// <summary>
        /// 移交后执行人
        /// </summary>
        public string NewTrackingName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 移交前部门
        /// </summary>
        public string OldDepName { get; set; }
        /// <summary>
        /// 移交后部门
        /// </summary>
        public string NewDepName { get; set; }
        #endregion

        #region 构造函数
        public SalesTaskMoveLogInfo() { }
        /// <summary>
        /// With a null row, every property stays null.
        /// </summary>
        public SalesTaskMoveLogInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // The column names differ from the property names: MoveOperatorName fills Name and
                // MoveDateTime fills MoveTime. Renaming either side means updating this mapping.
                Name = reader.ReadString("MoveOperatorName");
                MoveTime = reader.ReadDateTime("MoveDateTime");
                OldCreatorName = reader.ReadString("OldCreatorName");
                NewCreatorName = reader.ReadString("NewCreatorName");
                // The Excutor columns map to the Tracking properties. Keep that spelling, because
                // it is the column name that gets looked up.
                OldTrackingName = reader.ReadString("OldExcutorName");
                NewTrackingName = reader.ReadString("NewExcutorName");
                // The Comment column is stored in Remark.
                Remark = reader.ReadString("Comment");
                OldDepName = reader.ReadString("OldDepName");
                NewDepName = reader.ReadString("NewDepName");
            }
        }
        #endregion
    }
}
