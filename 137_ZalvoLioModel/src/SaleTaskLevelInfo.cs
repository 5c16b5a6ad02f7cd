/*
 * Describes one sales-task level: its bonus, coefficient, description and deletion flag, its alert
 * and report settings, and the form's audit and sign-off switches. The DataRow constructor reads
 * each column through one field reader. The Auditor and Signer lists are not filled from the row,
 * so they stay null until other code assigns them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class SaleTaskLevelInfo
    {
        #region 构造函数

        public SaleTaskLevelInfo()
        {
        }

        public SaleTaskLevelInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.FormID = reader.ReadInt("FormID");
                // The five check and sign switches are bool? and keep whatever nullable value the
                // reader yields, unlike IsAlert and IsShowInReport below, which are plain bools.
                this.CheckAndSign = reader.ReadBool("CheckAndSign");
                this.SuperiorCheck = reader.ReadBool("SuperiorCheck");
                this.PrincipalCheck = reader.ReadBool("PrincipalCheck");
                this.SuperiorSign = reader.ReadBool("SuperiorSign");
                this.PrincipalSign = reader.ReadBool("PrincipalSign");

                this.ID = reader.ReadInt("ID");
                this.Bonus = reader.ReadDecimal("Bonus");
                // The same Bonus column is read twice, once as a decimal into Bonus and once as
                // text into BonusString, so both forms of one value are kept.
                this.BonusString = reader.ReadString("Bonus");
                this.Description = reader.ReadString("Description");
                this.Coef = reader.ReadDecimal("Coef");
                this.IsDeleted = reader.ReadBool("IsDeleted");
                this.CoSalesTaskStyleTypeID = reader.ReadString("CoSalesTaskStyleTypeID");

                // AlertDate is kept as the raw string and is not parsed into a DateTime.
                this.AlertDate = reader.ReadString("AlertDate");
                // IsAlert and IsShowInReport are stored as integers and become plain bools: only 1
                // gives true, while 0, any other number or null gives false; for example, an
                // IsAlert value of 2 yields false.
                int? isalert = reader.ReadInt("IsAlert");
                this.IsAlert = isalert == 1;
                int? isshow = reader.ReadInt("IsShowInReport");
                this.IsShowInReport = isshow == 1;
            }
        }
        #endregion
        #region 业绩状态属性
        /// <summary>
        /// 状态编号
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 理论奖金
        /// </summary>
        public decimal? Bonus { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 系数
        /// </summary>
        public decimal? Coef { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public bool? IsDeleted { get; set; }

        /// <summary>
        /// 多媒体类型编号
        /// </summary>
        public string CoSalesTaskStyleTypeID { get; set; }
        #endregion

        #region 模块状态
        /// <summary>
        /// 告警日期
        /// </summary>
        public string AlertDate { get; set; }

        /// <summary>
        /// 是否告警
        /// </summary>
        public bool IsAlert { get; set; }

        /// <summary>
        /// 是否在“业绩确认 => 相关报表”中展示
        /// </summary>
        public bool IsShowInReport { get; set; }
        #endregion

        #region 业绩等级状态及条目
        public string BonusString { get; set; }

        public int? FormID { get; set; }

        /// <summary>
        /// 是否由上级经理或负责人进行审核和确认
        /// </summary>
        public bool? CheckAndSign { get; set; }

        /// <summary>
        /// 上级审核
        /// </summary>
        public bool? SuperiorCheck { get; set; }

        /// <summary>
        /// 负责人审核
        /// </summary>
        public bool? PrincipalCheck { get; set; }

        /// <summary>
        /// 上级签收
        /// </summary>
        public bool? SuperiorSign { get; set; }

        /// <summary>
        /// 负责人签收
        /// </summary>
        public bool? PrincipalSign { get; set; }

        /// <summary>
        /// Auditor and Signer hold pairs of strings; the row constructor never sets them, so they
        /// stay null.
        /// </summary>
        public List<KeyValuePair<string, string>> Auditor { get; set; }

        public List<KeyValuePair<string, string>> Signer { get; set; }

        #endregion
    }
}
