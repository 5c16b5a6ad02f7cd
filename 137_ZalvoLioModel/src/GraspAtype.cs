/*
 * Holds one accounting subject row with its id, full name and user code, all strings. The DataRow
 * constructor wraps the row in a reader from DbFieldReaderFactory and copies the ATypeId,
 * AFullName and AUserCode columns into the properties of the same names. A null row skips every
 * read, leaving all three null, as the empty constructor does.
 */
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    public class GraspAtype
    {
        /// <summary>
        /// 会计科目code
        /// </summary>
        public string ATypeId { get; set; }

        /// <summary>
        /// 会计科目名
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// 会计科目编码
        /// </summary>
        public string AUserCode { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public GraspAtype()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public GraspAtype(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ATypeId = reader.ReadString("ATypeId");
                this.AFullName = reader.ReadString("AFullName");
                this.AUserCode = reader.ReadString("AUserCode");
            }
        }
    }
}
