/*
 * Holds one activity progress record, either empty or filled from a database row whose columns are
 * read by name through a field reader. Only the two properties declared here are new; the others
 * it sets come from the progress record base class.
 */
using System;
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    [Serializable]
    public class ActivityProgressRecordInfo : ProgressRecordInfo
    {
        /// <summary>
        /// 附属活动类型,2:打电话,3:发短信,4:发邮件
        /// </summary>
        public string CoActivityTypeID { get; set; }

        /// <summary>
        /// 进展描述长度
        /// </summary>
        public int? DescriptionLen { get; set; }

        public ActivityProgressRecordInfo()
        {
        }

        public ActivityProgressRecordInfo(DataRow row)
        {
            // A null row leaves every property at its default instead of throwing.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.ID = reader.ReadInt("ID");
                this.CoActivityTypeID = reader.ReadString("CoActivityTypeID");
                this.Description = reader.ReadString("Description");
                // The stored length is read from its own column, not computed from Description.
                this.DescriptionLen = reader.ReadInt("DescriptionLen");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                // The creator name comes from the column called Name, not CreatorName.
                this.CreatorName = reader.ReadString("Name");
                this.CreateDate = reader.ReadDateTime("CreateDate");
            }
        }
    }
}
