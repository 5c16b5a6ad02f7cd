/*
 * Describes one service record type in a parent-child hierarchy, built either empty or from a
 * DataRow that may be null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务记要类型
    /// </summary>
    [Serializable]
    public class ServiceStyleInfo
    {
        /// <summary>
        /// 记录自动编号
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 服务类型编号
        /// </summary>
        public String TypeID { get; set; }
        /// <summary>
        /// 父类型ID
        /// </summary>
        public String ParentID { get; set; }
        /// <summary>
        /// 子类型数量
        /// </summary>
        public int? SonNumber { get; set; }
        /// <summary>
        /// 子类型计数器
        /// </summary>
        public int? SonCounter { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public String Name { get; set; }
        /// <summary>
        /// 前缀
        /// </summary>
        public String Prefix { get; set; }
        /// <summary>
        /// 排序序号
        /// </summary>
        public int? SortOrder { get; set; }
        /// <summary>
        /// 所属部门
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// Leaves all properties null for the caller to set.
        /// </summary>
        public ServiceStyleInfo()
        { 
        }

        /// <summary>
        /// A null row leaves every property null, since all of them are nullable types or strings.
        /// Otherwise each of the nine columns is read by the name of its property. No value is
        /// unwrapped, so a null read of ID, SonNumber, SonCounter or SortOrder stays null rather
        /// than throwing as the .Value reads in SalesRegisterCoDateInfo do.
        /// </summary>
        public ServiceStyleInfo(DataRow row) 
        {
            if (row != null)
            {
                ISqlDbFieldReader dr = DbFieldReaderFactory.CreateReader(row);
                ID = dr.ReadInt("ID");
                TypeID = dr.ReadString("TypeID");
                ParentID = dr.ReadString("ParentID");
                SonNumber = dr.ReadInt("SonNumber");
                SonCounter = dr.ReadInt("SonCounter");
                Name = dr.ReadString("Name");
                Prefix = dr.ReadString("Prefix");
                SortOrder = dr.ReadInt("SortOrder");
                Department = dr.ReadString("Department");
            }
        }
    }
}
