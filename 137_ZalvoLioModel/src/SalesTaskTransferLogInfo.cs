/*
 * Records one transfer of a record between owners: the record's type, when and by whom it was
 * moved, a comment, and the owner, executor and department before and after. The DataRow
 * constructor reads each column as a string or date through a field reader. CoObject is not filled
 * from the row and stays null until assigned.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class SalesTaskTransferLogInfo
    {
        #region Constructor
        public SalesTaskTransferLogInfo()
        {
        }

        public SalesTaskTransferLogInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.CoObjectTypeID = reader.ReadString("CoObjectTypeID");
                // MoveDateTime is the only date column; every other column, including the operator
                // and all identifiers, is read as a string.
                this.MoveDateTime = reader.ReadDateTime("MoveDateTime");
                // Each Old/New pair describes the same role before and after the transfer; the
                // constructor reads both sides separately and never compares them.
                this.OldMasterTypeID = reader.ReadString("OldMasterTypeID");
                this.NewMasterTypeID = reader.ReadString("NewMasterTypeID");
                this.MoveOperator = reader.ReadString("MoveOperator");
                this.Comment = reader.ReadString("Comment");
                this.OldExcutorTypeID = reader.ReadString("OldExcutorTypeID");
                this.NewExcutorTypeID = reader.ReadString("NewExcutorTypeID");
                this.OldDepartmentTypeID = reader.ReadString("OldDepartmentTypeID");
                this.NewDepartmentTypeID = reader.ReadString("NewDepartmentTypeID");
            }
        }
        #endregion
        #region Properties

        /// <summary>
        /// 被转入、转出的记录信息
        /// </summary>
        public CrmBizObjectType CoObject { get; set; }

        /// <summary>
        /// 被转入、转出的记录类型
        /// </summary>
        public string CoObjectTypeID { get; set; }

        /// <summary>
        /// 执行转移操作的日期
        /// </summary>
        public DateTime? MoveDateTime { get; set; }

        /// <summary>
        /// 转移前的源主体
        /// </summary>
        public string OldMasterTypeID { get; set; }

        /// <summary>
        /// 转移后的目标主体
        /// </summary>
        public string NewMasterTypeID { get; set; }

        /// <summary>
        /// 执行转移的操作人
        /// </summary>
        public string MoveOperator { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        #region return

        /// <summary>
        /// 转移执行的执行负责人编号
        /// </summary>
        public string OldExcutorTypeID { get; set; }

        /// <summary>
        /// 转移执行操作完后的负责人编号
        /// </summary>
        public string NewExcutorTypeID { get; set; }

        /// <summary>
        /// 转移执行操作前的部门编号
        /// </summary>
        public string OldDepartmentTypeID { get; set; }

        /// <summary>
        /// 转移执行操作完后的部门编号
        /// </summary>
        public string NewDepartmentTypeID { get; set; }

        #endregion
        #endregion
    }
}
