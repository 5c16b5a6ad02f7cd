/*
 * Holds one work history entry for a contact and fills it from a data row through the shared field
 * reader. Each property is read from the column of the same name. Every property is a string or a
 * nullable type, so no fallback values are substituted.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;


namespace ZalvoLio.Model
{
    public class WorkExperienceInfo
    {
        /// <summary>
        /// 对应联系人,所属单位
        /// </summary>
        public string CoLinkManTypeID { get; set; }

        /// <summary>
        /// 公司
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 自动编号
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 职位
        /// </summary>
        public string Job { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? WorkBeginDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? WorkEndDate { get; set; }

        public WorkExperienceInfo() { }

        public WorkExperienceInfo(DataRow row)
        {
            // A null row leaves every property null, since none has a non-null default.
            if (row == null)
            {
                return;
            }
            var reader = DbFieldReaderFactory.CreateReader(row);
            this.CoLinkManTypeID = reader.ReadString("CoLinkManTypeID");
            this.CompanyName = reader.ReadString("CompanyName");
            this.CreateDate = reader.ReadDateTime("CreateDate");
            this.Description = reader.ReadString("Description");
            // Values are stored exactly as the reader returns them, and the reads do not depend on
            // each other, so their order can change freely.
            this.ID = reader.ReadInt("ID");
            this.Job = reader.ReadString("Job");
            this.ModifyDate = reader.ReadDateTime("ModifyDate");
            // No check ties WorkBeginDate to WorkEndDate, so an end before the start is kept as
            // read.
            this.WorkBeginDate = reader.ReadDateTime("WorkBeginDate");
            this.WorkEndDate = reader.ReadDateTime("WorkEndDate");
            
        }
    }
}
