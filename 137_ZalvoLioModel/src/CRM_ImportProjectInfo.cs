/*
 * Maps one row of a data table to an import flow definition: the object type it is for, its name,
 * who created it, when, and its display style. The DataRow constructor copies each column into the
 * property of the same name. The parameterless constructor leaves every property at its default,
 * for callers that fill it by hand.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 导入流程类型信息表
    /// </summary>
    public class CRM_ImportProjectInfo
    {
        /// <summary>
        /// PK
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 为那个表指定实施流程
        /// </summary>
        public string CoObject { get; set; }
        /// <summary>
        /// 为哪一个表的对象指定导入流程，如为interunit,linkman,contact对象指定实施计划
        /// </summary>
        public string CoObjectTypeID { get; set; }
        /// <summary>
        /// 流程名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 创建者ID
        /// </summary>
        public string CreateTypeId { get; set; }
        /// <summary>
        /// 创建着名称
        /// </summary>
        public string CreateName { get; set; }
        /// <summary>
        /// 流程创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 流程描叙
        /// </summary>
        public string Description { get; set; }

        public string StyleName { get; set; }

        public CRM_ImportProjectInfo() { }
        public CRM_ImportProjectInfo(DataRow row)
        {
            // All nine columns are read through one SqlDbFieldReader over the row, each looked up
            // by its name.
            SqlDbFieldReader reader = new SqlDbFieldReader(row);
            // ID is a non-nullable int taken through .Value, so the row must carry an ID or the
            // constructor throws InvalidOperationException.
            this.ID = reader.ReadInt("ID").Value;
            this.CoObject = reader.ReadString("CoObject");
            this.CoObjectTypeID = reader.ReadString("CoObjectTypeID");
            this.Name = reader.ReadString("Name");
            this.CreateTypeId = reader.ReadString("CreateTypeId");
            this.CreateName = reader.ReadString("CreateName");
            // CreateDate is likewise forced through .Value; a row without a creation date cannot
            // be turned into this object.
            this.CreateDate = reader.ReadDateTime("CreateDate").Value;
            this.Description = reader.ReadString("Description");
            // StyleName is read like the other strings, with no check, so it keeps whatever the
            // reader gives for an absent value.
            this.StyleName = reader.ReadString("StyleName");
        }
    }
}
