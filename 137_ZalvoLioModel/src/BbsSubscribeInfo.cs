/*
 * Describes a forum subscription: who subscribed, to which object of which type, when, and until
 * when. It can be created empty, or filled from one data row where each property is read from the
 * column of the same name through a field reader.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    public class BbsSubscribeInfo
    {
        public int? ID { get; set; }
        /// <summary>
        /// 订阅人的类型
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// 订阅的对象
        /// </summary>
        public string Object{get;set;}
        /// <summary>
        /// 订阅对象的类型
        /// </summary>
        public string ObjectTypeID { get; set; }
        /// <summary>
        /// 订阅到期时间，为空是为不限期限的
        /// </summary>
        public DateTime? ExpiringDate { get; set; }
        /// <summary>
        /// 订阅时间
        /// </summary>
        public DateTime? CreateDate { get; set; }

        public BbsSubscribeInfo()
        {
        }

        /// <summary>
        /// Copies the six columns straight into the matching properties; no value is checked or
        /// converted beyond the reader's typed reads.
        /// </summary>
        public BbsSubscribeInfo(DataRow row)
        {
            // A null row yields an instance whose properties are all null.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Object = reader.ReadString("Object");
                this.ObjectTypeID = reader.ReadString("ObjectTypeID");                
                this.ExpiringDate = reader.ReadDateTime("ExpiringDate");                
                this.CreateDate = reader.ReadDateTime("CreateDate");
            }
        }
    }

    
}
