/*
 * Describes a custom report built from a query row, optionally together with the forms it draws on
 * and the join conditions between them. The single-row constructor copies the report columns
 * through one field reader. The three-argument constructor chains to it and then turns each form
 * row and each join row into a child object. Scalar properties are nullable or strings, so a
 * missing or DBNull column leaves null, and Forms and Joins start as empty lists that callers can
 * add to without a null check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（CustomReportInfo）
    /// </summary>
    [Serializable]
    public class CustomReportInfo
    {
        public CustomReportInfo()
        {
        }

        /// <summary>
        /// A null row leaves every scalar property null and both lists empty.
        /// </summary>
        public CustomReportInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.CoObject = reader.ReadString("CoObject");
                this.Comment = reader.ReadString("Comment");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.FromID = reader.ReadInt("FromID");
                this.ID = reader.ReadInt("ID");
                this.MoudleName = reader.ReadString("MoudleName");
                this.ReportName = reader.ReadString("ReportName");
                this.ValueID = reader.ReadInt("ValueID");
                // Type is read from the ReportType column, not from a column named Type.
                this.Type = reader.ReadInt("ReportType");
                this.TheadHeight = reader.ReadInt("TheadHeight");
                this.TFootHeight = reader.ReadInt("TFootHeight");
                // HasNotCheck stays a nullable bool with no ?? default, so a DBNull column gives
                // null rather than false.
                this.HasNotCheck = reader.ReadBool("HasNotCheck");
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.ModifiedDate = reader.ReadDateTime("ModifiedDate");
                this.CreatorName = reader.ReadString("CreatorName");
                this.FlowName = reader.ReadString("FlowName");
            }
        }

        /// <summary>
        /// 报表行，及其使用的表单（FormID、TablePrefix）和表单间的连接条件
        /// </summary>
        public CustomReportInfo(DataRow dr, DataRowCollection forms, DataRowCollection joins)
            : this(dr)
        {
            // The chained this(dr) call has already run the property initializers, so Forms and
            // Joins exist here even when dr is null; a null collection simply adds nothing.
            if (forms != null)
            {
                foreach (DataRow row in forms)
                {
                    // Rows are added in the collection's order, so Forms keeps the order of the
                    // forms result rows.
                    this.Forms.Add(new CustomReportFormInfo(row));
                }
            }
            if (joins != null)
            {
                foreach (DataRow row in joins)
                {
                    this.Joins.Add(new CustomReportFormJoinInfo(row));
                }
            }
        }

        public string CoObject { get; set; }

        public string Comment { get; set; }

        public string CreatorTypeID { get; set; }

        public int? FromID { get; set; }

        public int? ID { get; set; }

        public string MoudleName { get; set; }

        public string ReportName { get; set; }

        public int? ValueID { get; set; }

        /// <summary>
        /// 报表类型
        /// </summary>
        public int? Type { get; set; }

        /// <summary>
        /// 表头高度
        /// </summary>
        public int? TheadHeight { get; set; }

        /// <summary>
        /// 表尾高度
        /// </summary>
        public int? TFootHeight { get; set; }

        /// <summary>
        /// 是否包含未审核数据
        /// </summary>
        public bool? HasNotCheck { get; set; }

        public DateTime? CreateDate { get; set; }

        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ModifiedTypeid { get; set; }

        public string CreatorName { get; set; }

        /// <summary>
        /// 关联的工作流名称
        /// </summary>
        public string FlowName { get; set; }

        /// <summary>
        /// 报表使用的表单
        /// </summary>
        public List<CustomReportFormInfo> Forms { get; set; } = new List<CustomReportFormInfo>();

        /// <summary>
        /// 表单之间的连接条件
        /// </summary>
        public List<CustomReportFormJoinInfo> Joins { get; set; } = new List<CustomReportFormJoinInfo>();
    }
}
