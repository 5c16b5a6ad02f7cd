/*
 * Holds one CRM customer type, its type ID and name, for the customer-type mapping; built empty
 * for binding or from a data row.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.HelpMeManage
{
    /// <summary>
    /// 客户类型对照 类(帮我吧客户类型与CRM间的类型）
    /// </summary>
    public class HelpMeInterunitStyleInfo
    {
        /// <summary>
        /// CRM客户类型类型值
        /// </summary>
        public string StyleTypeId { get; set; }

        /// <summary>
        /// CRM客户类型名称
        /// </summary>
        public string StyleName { get; set; }

        public HelpMeInterunitStyleInfo(){}

        public HelpMeInterunitStyleInfo(DataRow row)
        {
            // A null row leaves both properties null instead of throwing.
            if (row != null)
            {
                ISqlDbFieldReader r = DbFieldReaderFactory.CreateReader(row);

                StyleTypeId = r.ReadString("StyleTypeId");
                StyleName = r.ReadString("StyleName");
            }
        }
    }
}
