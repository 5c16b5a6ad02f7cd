/*
 * Holds one participant's record in the check or counter-sign of a business object: the object's
 * type and ID, the employee, times and a remark. One constructor starts a new record in memory and
 * the other rebuilds a stored one from a database row.
 */
using System;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.PubBusiness.CheckAndSign
{
    [Serializable]
    public class CoCheckAndSignInfoBase
    {
        /// <summary>
        /// Starts a record that is not yet stored. ID, EmplyeeName and OperateTime stay null,
        /// CreateTime takes the local clock, and Remark starts empty rather than null.
        /// </summary>
        public CoCheckAndSignInfoBase(CrmBizObjectType coObjectType, string coObjectTypeID, string emplyeeTypeID)
        {
            this.CoObjectType = coObjectType;
            this.CoObjectTypeID = coObjectTypeID;
            this.EmplyeeTypeID = emplyeeTypeID;

            this.CreateTime = DateTime.Now;
            this.Remark = string.Empty;
        }

        /// <summary>
        /// Fills every property from a row whose column names match the property names. The
        /// CoObjectType column is read as text and turned into the enum through
        /// CrmBizObjectTypeDBMap.
        /// </summary>
        public CoCheckAndSignInfoBase(DataRow row)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

            this.ID = reader.ReadLong("ID");
            this.CoObjectType = CrmBizObjectTypeDBMap.FromDBString(reader.ReadString("CoObjectType"));
            this.CoObjectTypeID = reader.ReadString("CoObjectTypeID");
            this.EmplyeeTypeID = reader.ReadString("EmplyeeTypeID");
            this.EmplyeeName = reader.ReadString("EmplyeeName");
            this.OperateTime = reader.ReadDateTime("OperateTime");
            this.CreateTime = reader.ReadDateTime("CreateTime");
            this.Remark = reader.ReadString("Remark");
        }
        /// <summary>
        /// Null on records built by the first constructor, since it assigns no ID.
        /// </summary>
        public long? ID { get; set; }

        public CrmBizObjectType CoObjectType { get; set; }
        
        public string CoObjectTypeID { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public string EmplyeeTypeID { get; set; }

        /// <summary>
        /// 员工姓名        
        /// </summary>
        public string EmplyeeName { get; set; }

        /// <summary>
        /// 最后操作时间
        /// </summary>
        public DateTime? OperateTime { get; set; }

        /// <summary>
        /// 创建时间 
        /// </summary>
        public DateTime? CreateTime { get; set; }

        public string Remark { get; set; }


    }
}
