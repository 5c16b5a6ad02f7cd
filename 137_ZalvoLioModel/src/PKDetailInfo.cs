/*
 * Holds one participant's progress in a PK challenge: target and completed amounts, progress
 * value, last editor and time, and the challenge end time, read from a database record.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 每场PK挑战的执行人的进度，PK挑战的执行人信息。
    /// </summary>
    public class PKDetailInfo
    {
        /// <summary>
        /// Nullable, so a null ID column is kept as null rather than failing.
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 对应的每场PK挑战的ID（ZalvoLio.CoPKData.PKId）
        /// </summary>
        public string PKTypeId { get; set; }

        /// <summary>
        /// 执行人ID（PK的执行人）
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// Display name of the participant, read from the EmployeeName column.
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// 目标量
        /// </summary>
        public decimal? TargetNum { get; set; }

        /// <summary>
        /// 完成量
        /// </summary>
        public decimal? CompleteNum { get; set; }

        /// <summary>
        /// Filled from the EditUser column, not from a column named EditUserTypeId.
        /// </summary>
        public string EditUserTypeId { get; set; }

        /// <summary>
        /// Display name of the last editor.
        /// </summary>
        public string EditUserName { get; set; }

        /// <summary>
        /// Time of the last progress record, which may be null.
        /// </summary>
        public DateTime? LastRecordTime { get; set; }

        /// <summary>
        /// 进度
        /// </summary>
        public decimal? Per { get; set; }

        /// <summary>
        /// Non-nullable and read with .Value, so every row must carry an EndTime or construction
        /// throws InvalidOperationException.
        /// </summary>
        public DateTime EndTime { get; set; }


        /// <summary>
        /// 不带参数的构造函数
        /// </summary>
        public PKDetailInfo()
        {
        }

        /// <summary>
        /// A null row leaves all properties at their defaults. Otherwise each column is copied as
        /// read, and Per comes from the lower-case column per without being recomputed from
        /// TargetNum and CompleteNum.
        /// </summary>
        public PKDetailInfo(System.Data.DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
                this.PKTypeId = reader.ReadString("PKTypeId");
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
                this.TargetNum = reader.ReadDecimal("TargetNum");
                this.CompleteNum = reader.ReadDecimal("CompleteNum");
                this.EditUserTypeId = reader.ReadString("EditUser");
                this.LastRecordTime = reader.ReadDateTime("LastRecordTime");
                this.EditUserName = reader.ReadString("EditUserName");
                this.EmployeeName = reader.ReadString("EmployeeName");
                this.Per = reader.ReadDecimal("per");
                this.EndTime = reader.ReadDateTime("EndTime").Value;
            }
        }
    }
}
