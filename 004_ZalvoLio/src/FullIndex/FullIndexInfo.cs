/*
 * Carries one full-text index entry between the background task code and the CRM_FullIndexTables
 * statements, and can be filled from a row of that table.
 */
using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Model;

namespace ZalvoLio.FullIndex
{
    /// <summary>
    /// 索引创建记录
    /// </summary>
    public class FullIndexInfo
    {
        /// <summary>
        /// Nullable because entries built by ProcessTask have no id; it is only filled when reading
        /// a row.
        /// </summary>
        public long? ID { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 索引内容
        /// </summary>
        public string IndexContent { get; set; }

        /// <summary>
        /// crm对象类型
        /// </summary>
        public CrmBizObjectType CobjectType { get; set; }

        /// <summary>
        /// CRM对象标识
        /// </summary>
        public string CobjectId { get; set; }

        /// <summary>
        /// CRM对象建立时间
        /// </summary>
        public DateTime? CobjectCreateTime { get; set; }

        /// <summary>
        /// 父对象ID
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        /// 索引数据写入时间
        /// </summary>
        public DateTime? WriteTime { get; set; }

        /// <summary>
        /// 数据修改时间
        /// </summary>
        public DateTime? LastUpdateTime { get; set; }

        /// <summary>
        /// 样式标识，非论坛贴子，版面，主题贴为null
        /// </summary>
        public String StyleTypeID { get; set; }


        /// <summary>
        /// 创建人类Id
        /// </summary>
        public String CreatorTypeId { get; set; }

        public FullIndexInfo()
        {

        }
        public FullIndexInfo(DataRow row)
        {
            // A null row leaves all properties at their defaults instead of throwing.
            if (row == null)
            {
                return;
            }

            var reader = DbFieldReaderFactory.CreateReader(row);

            ID = reader.ReadLong("ID");
            Title = reader.ReadString("Title");
            IndexContent = reader.ReadString("IndexContent");
            CobjectId = reader.ReadString("CobjectId");
            // The stored string is mapped back to the enum by CrmBizObjectTypeDBMap.FromDBString;
            // writes store ToDBString of the enum.
            CobjectType = CrmBizObjectTypeDBMap.FromDBString(reader.ReadString("CobjectType"));
            CobjectCreateTime = reader.ReadDateTime("CobjectCreateTime");
            ParentId = reader.ReadString("ParentId");
            WriteTime = reader.ReadDateTime("WriteTime");
            // StyleTypeID and CreatorTypeId are not read here, so they stay null on entries loaded
            // from a row.
            LastUpdateTime = reader.ReadDateTime("LastUpdateTime");
        }
    }


}
