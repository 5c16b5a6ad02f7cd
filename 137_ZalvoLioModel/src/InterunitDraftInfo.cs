/*
 * Pending-customer record holding an ID, name, creator and creation date. The DataRow constructor
 * fills all five properties through an ISqlDbFieldReader, and a null row leaves them all null. ID
 * and CreatorDate are nullable, so a null reading passes through unchanged.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 待定客户信息实体类
    /// </summary>
    public class InterunitDraftInfo
    {
        /// <summary>
        /// 待定客户Id
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 待定客户名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 建立人类型Id
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// 建立人名称
        /// </summary>
        public string CreatorName { get; set; }
        /// <summary>
        /// 建立日期
        /// </summary>
        public DateTime? CreatorDate { get; set; }
        /// <summary>
        /// 初始化
        /// </summary>
        public InterunitDraftInfo() { }

        /// <summary>
        /// Column names match property names, except that the Id column fills ID.
        /// </summary>
        public InterunitDraftInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                ID = reader.ReadInt("Id");
                Name = reader.ReadString("Name");
                CreatorTypeID = reader.ReadString("CreatorTypeID");
                CreatorName = reader.ReadString("CreatorName");
                CreatorDate = reader.ReadDateTime("CreatorDate");
            }
        }
    }
}
