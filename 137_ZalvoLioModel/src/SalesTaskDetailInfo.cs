/*
 * Holds one detail entry of a sales task: its type codes, date, status, description, amounts,
 * creator, creation and modification times, and the price-review item and service order it links
 * to. Built from a DataRow, it copies each named column through a field reader. With a null row or
 * the parameterless constructor, every property stays null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;


namespace ZalvoLio.Model
{
    public class SalesTaskDetailInfo
    {
        #region Constructors

        public SalesTaskDetailInfo()
        {
        }

        public SalesTaskDetailInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.ID = reader.ReadInt("ID");
                // Type is an integer code while SalesTaskTypeID is a string identifier; they come
                // from separate columns and are not checked against each other.
                this.Type = reader.ReadInt("Type");
                this.SalesTaskTypeID = reader.ReadString("SalesTaskTypeID");
                this.Date = reader.ReadDateTime("Date");
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Description = reader.ReadString("Description");
                this.StatusID = reader.ReadInt("StatusID");
                // Sum and StatusBonus are two separate decimal columns; the constructor derives
                // neither from the other, so changing one does not update the other.
                this.Sum = reader.ReadDecimal("Sum");
                this.StatusBonus = reader.ReadDecimal("StatusBonus");
                // Both link identifiers are read as strings rather than integers, so they are kept
                // exactly as the column text.
                this.RelatedPriceReviewItemId = reader.ReadString("RelatedPriceReviewItemId");
                this.RelatedServiceOrderId = reader.ReadString("RelatedServiceOrderId");
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// 编号
        /// </summary>
        public int? ID { get; set; }

        #region 主业务类型和子业务类型
        /// <summary>
        /// 内容类型（类型）
        /// </summary>
        public int? Type { get; set; }
        /// <summary>
        /// 相关主体类型编号
        /// </summary>
        public string SalesTaskTypeID { get; set; }
        #endregion
        #region 日期

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime? Date { get; set; }
        #endregion

        #region 状态

        /// <summary>
        /// StatusID is a nullable integer status code read from the column of the same name.
        /// </summary>
        public int? StatusID { get; set; }

        #endregion

        #region 创建、最后修改时间

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 最后修改日期
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        #endregion

        #region 描述
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
        #endregion

        #region 金额

        /// <summary>
        /// 金额（预估额 信息）
        /// </summary>
        public decimal? Sum { get; set; }
        #endregion
        #region Service

        /// <summary>
        /// 创建者类型
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 状态下的预估金额
        /// </summary>
        public decimal? StatusBonus { get; set; }

        /// <summary>
        /// 提成记录关联的报价评审条目编号
        /// </summary>
        public string RelatedPriceReviewItemId { get; set; }

        /// <summary>
        /// 提成记录关联的服务单编号
        /// </summary>
        public string RelatedServiceOrderId { get; set; }
        #endregion

        #endregion
    }
}
