/*
 * Represents one outer-link forum topic. The row constructor reads all seven properties by column
 * name, and the parameterless constructor gives an empty topic for callers to fill.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 论坛外链主题(CRM_OuterTopic 的一行)
    /// </summary>
    [Serializable]
    public class OuterTopicInfo
    {
        /// <summary>
        /// 为空时新增,保存后由存储过程回填
        /// </summary>
        public int? ID { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// 来源
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// 外链地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// The creator is kept as both a type ID and a display name, each read from its own column.
        /// </summary>
        public string CreatorTypeID { get; set; }

        public string CreatorName { get; set; }

        public DateTime? CreateTime { get; set; }

        public OuterTopicInfo() { }

        /// <summary>
        /// A null row leaves every property null. Otherwise each column name matches its property,
        /// so renaming either side breaks the mapping.
        /// </summary>
        public OuterTopicInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
                this.Title = reader.ReadString("Title");
                this.Source = reader.ReadString("Source");
                this.Url = reader.ReadString("Url");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CreateTime = reader.ReadDateTime("CreateTime");
            }
        }
    }
}
