/*
 * Maps one Word export template setting row into an object. The row constructor reads all eight
 * properties by column name, and a null row leaves them all null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 打印到Word的导出配置文件：CRM_PrintToWordSetting 的一行（每个对象类型的模版最多5个）。
    /// </summary>
    public class PrintToWordInfo
    {
        public int? ID { get; set; }

        /// <summary>
        /// 对象类型（数据库名称）
        /// </summary>
        public string ObjectType { get; set; }

        /// <summary>
        /// ObjectTypeTempleateId and CreateorName use these spellings in both the property and the
        /// column name, so the two must change together.
        /// </summary>
        public string ObjectTypeTempleateId { get; set; }

        public string FilePath { get; set; }

        public string FileName { get; set; }

        public string CreatorTypeID { get; set; }

        public string CreateorName { get; set; }

        public DateTime? CreateDate { get; set; }

        public PrintToWordInfo()
        {
        }

        public PrintToWordInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
                // ID and CreateDate stay nullable, so a null from the reader passes through
                // unchanged.
                ID = reader.ReadInt("ID");
                ObjectType = reader.ReadString("ObjectType");
                ObjectTypeTempleateId = reader.ReadString("ObjectTypeTempleateId");
                FilePath = reader.ReadString("FilePath");
                FileName = reader.ReadString("FileName");
                CreatorTypeID = reader.ReadString("CreatorTypeID");
                CreateorName = reader.ReadString("CreateorName");
                CreateDate = reader.ReadDateTime("CreateDate");
            }
        }
    }
}
