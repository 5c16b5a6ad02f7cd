/*
 * Holds one summary row for a business object (its kind, ID, subject, status, creator and creation
 * time), built either empty or from a DataRow.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class ObjectNodeInfo
    {
        /// <summary>
        /// ObjectType
        /// </summary>
        public string objectType { get; set; }
        /// <summary>
        /// ObjectId
        /// </summary>
        public string objectId { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// 创建人Id
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }

        public ObjectNodeInfo() 
        { 
        }
        /// <summary>
        /// Reads each property from the column of the same name through the shared field reader,
        /// and CreateDate stays null when the reader reports no date. It expects a non-null row,
        /// unlike the constructors in this namespace that test for null first.
        /// </summary>
        public ObjectNodeInfo(DataRow row) 
        {
            ISqlDbFieldReader dr = DbFieldReaderFactory.CreateReader(row);
            objectId = dr.ReadString("objectId");
            objectType = dr.ReadString("objectType");
            Subject = dr.ReadString("Subject");
            Status = dr.ReadString("Status");
            CreateDate = dr.ReadDateTime("CreateDate");
            Name = dr.ReadString("Name");
            CreatorTypeID = dr.ReadString("CreatorTypeID");
            

        }
    }
}
