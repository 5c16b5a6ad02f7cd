/*
 * Holds one department row with full name, id and short name. The DataRow constructor creates an
 * ISqlDbFieldReader from DbFieldReaderFactory and copies the DFullName, DTypeId and DName columns
 * into the matching properties. A null row performs no reads and leaves every property null, the
 * same state the parameterless constructor produces.
 */
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    public class GraspDepartment
    {

        /// <summary>
        /// 全称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 部门编码
        /// </summary>
        public string DTypeId { get; set; }

        /// <summary>
        /// 部门简称
        /// </summary>
        public string DName { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public GraspDepartment()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public GraspDepartment(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.DFullName = reader.ReadString("DFullName");
                this.DTypeId = reader.ReadString("DTypeId");
                this.DName = reader.ReadString("DName");
            }
        }
    }
}
