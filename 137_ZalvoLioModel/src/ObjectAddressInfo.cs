/*
 * Adds a business object's type, ID, name and description to the address and coordinates inherited
 * from GpsInfo, filled from a database record.
 */
using System;
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 生意对象地址
    /// </summary>
    [Serializable]
    public class ObjectAddressInfo : GpsInfo
    {
        /// <summary>
        /// 商机类别
        /// </summary>
        public CrmBizObjectType ObjectType { get; set; }


        /// <summary>
        /// 商机类别id
        /// </summary>
        public string ObjectTypeID { get; set; }

        /// <summary>
        /// 商机名称
        /// </summary>
        public string Name { get; set; }//商机名称

        /// <summary>
        /// 商机描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Leaves every property at its default, for callers that set the fields themselves.
        /// </summary>
        public ObjectAddressInfo()
        {
        }


        /// <summary>
        /// Reads the columns through the DataRowExt helpers rather than a field reader. ObjectType
        /// goes through CrmBizObjectTypeDBMap to turn the stored text into the enum. Address,
        /// Longitude and Latitude are members inherited from GpsInfo.
        /// </summary>
        public ObjectAddressInfo(DataRow row)
        {
            this.ObjectType = CrmBizObjectTypeDBMap.FromDBString(DataRowExt.ReadString(row, "ObjectType"));
            this.ObjectTypeID = DataRowExt.ReadString(row, "ObjectTypeID");
            this.Name = DataRowExt.ReadString(row, "name");
            this.Description = DataRowExt.ReadString(row, "Description");
            this.Address = DataRowExt.ReadString(row, "address");
            this.Longitude = DataRowExt.ReadDouble(row, "Longitude");
            this.Latitude = DataRowExt.ReadDouble(row, "Latitude");
        }
    }
}
