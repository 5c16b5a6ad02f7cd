/*
 * Holds one warehouse row: id, short name, full name and user code. The DataRow constructor builds
 * a field reader from DbFieldReaderFactory and copies KTypeId, KFullName, KName and KUserCode from
 * columns of the same names. A null row skips the reads, leaving every property null, just as the
 * empty constructor does.
 */
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    public class GraspKtype
    {
        /// <summary>
        /// 仓库代码
        /// </summary>
        public string KTypeId { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KName { get; set; }

        /// <summary>
        /// 仓库全称
        /// </summary>
        public string KFullName { get; set; }


        /// <summary>
        /// 仓库编码
        /// </summary>
        public string KUserCode { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public GraspKtype()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public GraspKtype(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.KTypeId = reader.ReadString("KTypeId");
                this.KFullName = reader.ReadString("KFullName");
                this.KName = reader.ReadString("KName");
                this.KUserCode = reader.ReadString("KUserCode");
            }
        }
    }
}
