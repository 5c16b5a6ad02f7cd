/*
 * Maps one row of a data table to the details of an import flow step: which table it pulls from
 * and which data type it brings out. A row is read either through the DataRow constructor or by
 * setting the properties after the parameterless constructor.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 引导流程具体信息表(如:那一个表中具体的数据)
    /// </summary>
    public class CRM_ImportProjectDetailInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 流程类型ID，参考CRM_ImportProjectType
        /// </summary>
        public int ImportProjectTypeId { get; set; }
        /// <summary>
        /// 要引入哪一个表数据
        /// </summary>
        public string TagObjectName { get; set; }
        /// <summary>
        /// 要引出哪一个数据类型show linkman,show interunit
        /// </summary>
        public string DataName { get; set; }

        public CRM_ImportProjectDetailInfo() { }
        /// <summary>
        /// Builds the object from a row by column name, through a SqlDbFieldReader over that row;
        /// the two ints must have values, the two strings may come back as whatever the reader
        /// returns for an empty column.
        /// </summary>
        public CRM_ImportProjectDetailInfo(DataRow row)
        {
            SqlDbFieldReader reader = new SqlDbFieldReader(row);
            // Id and ImportProjectTypeId take .Value from a nullable int, so a row where either is
            // missing throws InvalidOperationException and no object is built.
            this.Id = reader.ReadInt("Id").Value;
            this.ImportProjectTypeId = reader.ReadInt("ImportProjectTypeId").Value;
            this.TagObjectName = reader.ReadString("TagObjectName");
            this.DataName = reader.ReadString("DataName");

        }
    }
}
