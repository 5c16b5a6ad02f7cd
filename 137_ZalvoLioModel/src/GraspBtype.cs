/*
 * Holds one trading partner row: short name, id, full name and bank account text. The DataRow
 * constructor builds a field reader through DbFieldReaderFactory and copies BName, BTypeId and
 * BFullName from columns of the same names. A null row skips the reads, so every property stays
 * null.
 */
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    public class GraspBtype
    {
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BName { get; set; }

        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string BTypeId { get; set; }

        /// <summary>
        /// 往来单位全名
        /// </summary>
        public string BFullName { get; set; }
        /// <summary>
        /// 开户银行和账号
        /// </summary>
        public string BackAccount { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public GraspBtype()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public GraspBtype(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.BName = reader.ReadString("BName");
                this.BTypeId = reader.ReadString("BTypeId");
                this.BFullName = reader.ReadString("BFullName");
                // The source column is bankAndAcount, not BackAccount, so the query must return a
                // column under that exact name.
                this.BackAccount = reader.ReadString("bankAndAcount");
            }
        }
    }
}
