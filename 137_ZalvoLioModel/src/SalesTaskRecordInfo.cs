/*
 * Extends ProgressRecordInfo with the fields of a sales-task progress record: subject, type,
 * level, amounts, description length, timestamps and the audit and signing states. The DataRow
 * constructor fills both its own properties and the inherited ID, CreateDate, CreatorTypeID,
 * Description and CreatorName through one field reader. The audit and signing states are turned
 * from stored strings into enum values by the DB map classes, and a display name is derived from
 * each.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;


namespace ZalvoLio.Model
{
    public class SalesTaskRecordInfo:ProgressRecordInfo
    {
        #region Contructor

        public SalesTaskRecordInfo()
        { }

        /// <summary>
        /// Only this constructor fills the properties; with a null row, this class's own properties
        /// keep their defaults, as with the parameterless constructor.
        /// </summary>
        public SalesTaskRecordInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.SalesTaskSubject = reader.ReadString("SalesTaskSubject");
                this.ID = reader.ReadInt("ID");
                this.CoSaleTaskTypeID = reader.ReadString("CoSaleTaskTypeID");
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Description = reader.ReadString("Description");
                this.CoSaleTaskStatusID = reader.ReadInt("CoSaleTaskStatusID");
                this.insertdate = reader.ReadDateTime("insertdate");
                this.DescriptionLen = reader.ReadInt("DescriptionLen");
                this.LastModifyDate = reader.ReadDateTime("LastModifyDate");

                this.FormID = reader.ReadInt("FormID");
                this.LastMoney = reader.ReadDecimal("LastMoney");
                this.CreatorName = reader.ReadString("CreatorName");
                this.Bonus = reader.ReadDecimal("Bonus");
                this.StatusDescription = reader.ReadString("StatusDescription");

                #region 审核
                // The map yields a nullable CheckStatus, and the display name is computed only
                // when it has a value, otherwise it is an empty string, so this line must run
                // before the next.
                CheckStatus = CheckStateTypeDBMap.FromDBString2(reader.ReadString("CheckStatus"));
                CheckStatusName = CheckStatus.HasValue ? EnumNameConvert.GetNamedEnumItemDisplayName(CheckStatus.Value) : string.Empty;
                #endregion

                #region 签约
                // The column and property are spelled SingStatus while the name property is
                // SignStatusName; the same rule applies, so a status with no value gives an empty
                // name.
                SingStatus = SignStateTypeDBMap.FromDBString2(reader.ReadString("SingStatus"));
                SignStatusName = SingStatus.HasValue ? EnumNameConvert.GetNamedEnumItemDisplayName(SingStatus.Value) : string.Empty;
                #endregion
            }
        }

        #endregion

        #region Properties

        #region 主业务类型类型
        public string SalesTaskSubject { get; set; }
        #endregion

        #region 业绩类型
        public string CoSaleTaskTypeID { get; set; }
        #endregion

        #region 最后修改时间

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? LastModifyDate { get; set; }

        #endregion

        #region 描述

        /// <summary>
        /// 描述长度
        /// </summary>
        public int? DescriptionLen { get; set; }

        #endregion

        #region 业绩等级

        public int? CoSaleTaskStatusID { get; set; }
        #endregion

        public DateTime? insertdate { get; set; }

        #region 理论奖金额

        /// <summary>
        /// 理论奖金额
        /// </summary>
        public decimal? Bonus { get; set; }
        #endregion

        #region 状态及描述
        public string StatusDescription { get; set; }
        #endregion

        #region 审核
        public string CheckStatusName { get; set; }
        public string SignStatusName { get; set; }

        #endregion

        #region 审核状态
        public CheckStateType? CheckStatus { get; set; }
        /// <summary>
        /// CheckString and SignString are not set by the row constructor and stay null unless
        /// assigned elsewhere.
        /// </summary>
        public string  CheckString { get; set; }

        #endregion

        #region 签约状态
        public string SignString { get; set; }
        public SignStateType? SingStatus { get; set; }
        #endregion

        public int? FormID { get; set; }
        
        public decimal?  LastMoney { get; set; }

        #endregion
    }
}
