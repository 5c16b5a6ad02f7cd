/*
 * Holds one employee row with id, short name and full name. The DataRow constructor reads three
 * columns through a reader made by DbFieldReaderFactory and does nothing when the row is null.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class GraspEmployee
    {

        /// <summary>
        /// 职员编码
        /// </summary>
        public string ETypeId { get; set; }

        /// <summary>
        /// 职员
        /// </summary>
        public string EName { get; set; }

        /// <summary>
        /// 职员全称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public GraspEmployee()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public GraspEmployee(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // The column names EtypeId and EFullname differ in case from the property names
                // ETypeId and EFullName.
                this.ETypeId = reader.ReadString("EtypeId");
                this.EFullName = reader.ReadString("EFullname");
                this.EName = reader.ReadString("EName");
            }
        }
    }
}
