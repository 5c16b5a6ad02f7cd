/*
 * Maps one employee row of the accounting set into five values through a field reader. It has only
 * the row constructor, so every instance needs a DataRow argument, although null is allowed.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 财务/进销存账套的经办人（职员）：一行 employee 表记录。给空行时各属性保持 null。
    /// </summary>
    public class ERPOperatorInfo
    {
        public string TypeId { get; set; }

        public string ParId { get; set; }

        public string FullName { get; set; }

        public string UserCode { get; set; }

        /// <summary>
        /// A nullable int, so DBNull gives null, not 0.
        /// </summary>
        public int? SonNum { get; set; }

        public ERPOperatorInfo(DataRow dr)
        {
            if (dr != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(dr);
                TypeId = reader.ReadString("TypeId");
                ParId = reader.ReadString("ParId");
                FullName = reader.ReadString("FullName");
                UserCode = reader.ReadString("UserCode");
                SonNum = reader.ReadInt("SonNum");
            }
        }
    }
}
