/*
 * Holds one mapping between an ERP field and a CRM field, tagged with the ERP and CRM document
 * types and whether it belongs to the header table. The row constructor fills it from a database
 * record through the shared field reader.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 数据导出字段设置静态实体
    /// </summary>
    public class ExportFieldSetInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Erp字段
        /// </summary>
        public string ErpField { get; set; }

        /// <summary>
        /// Crm字段
        /// </summary>
        public string CrmField { get; set; }

        /// <summary>
        /// Erp单据类型
        /// </summary>
        public GraspProductType ErpType { get; set; }

        /// <summary>
        /// Crm单据类型
        /// </summary>
        public CrmBizObjectType CrmType { get; set; }

        /// <summary>
        /// 主表标记
        /// </summary>
        public bool IsHead { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ExportFieldSetInfo()
        {
        }

        /// <summary>
        /// 根据数据记录实例化实体
        /// </summary>
        public ExportFieldSetInfo(DataRow row)
        {
            // A null row leaves every property at its default: ID 0, null strings, the zero value
            // of both enums and IsHead false.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // ID, ErpType, CrmType and IsHead are unwrapped with .Value, so a null in any of
                // these columns throws InvalidOperationException.
                this.ID = reader.ReadInt("ID").Value;
                this.ErpField = reader.ReadString("ErpField");
                this.CrmField = reader.ReadString("CrmField");
                // The stored integers are cast straight to the enums with no range check, so 5
                // becomes (GraspProductType)5 whether or not such a member is declared.
                this.ErpType = (GraspProductType)reader.ReadInt("ErpType").Value;
                this.CrmType = (CrmBizObjectType)reader.ReadInt("CrmType").Value;
                this.IsHead = reader.ReadBool("IsHead").Value;
            }
        }
    }
}
