/*
 * Holds one document type row as a type string and a name. The DataRow constructor reads the
 * Vchtype and Vname columns through a DbFieldReaderFactory reader and leaves both null when the
 * row is null.
 */
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    public class GraspVchType
    {
        /// <summary>
        /// 单据类别
        /// </summary>
        public string Vchtype { get; set; }

        /// <summary>
        /// 单据名称
        /// </summary>
        public string Vname { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public GraspVchType()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public GraspVchType(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Vchtype = reader.ReadString("Vchtype");
                this.Vname = reader.ReadString("Vname");
            }
        }
    }
}
