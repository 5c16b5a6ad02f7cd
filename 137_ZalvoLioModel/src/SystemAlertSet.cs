/*
 * Reads an alert's subject, watched business object, sub-object, object ID, alert type and
 * condition text from one row, turning the stored object text and the alert number into enums.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 预警设置(CRM_SystemAlert 的一行)
    /// </summary>
    public class SystemAlertSet
    {
        public int Id { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// 业务对象类型(库中存 CrmBizObjectTypeDBMap 的字符串)
        /// </summary>
        public CrmBizObjectType CoObjectType { get; set; }

        public string SubCoObjectType { get; set; }

        public string CoObjectTypeID { get; set; }

        public SystemAlertType AlertType { get; set; }

        /// <summary>
        /// 预警条件
        /// </summary>
        public string AlertCondition { get; set; }

        public SystemAlertSet()
        { }

        public SystemAlertSet(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                Id = reader.ReadInt("ID") ?? 0;
                Subject = reader.ReadString("Subject");
                var part = reader.ReadString("CoObject");
                // Blank or whitespace CoObject text maps to CrmBizObjectType.None without calling
                // FromDBString; any other text is left to CrmBizObjectTypeDBMap to convert.
                CoObjectType = string.IsNullOrWhiteSpace(part) ? CrmBizObjectType.None : CrmBizObjectTypeDBMap.FromDBString(part);
                SubCoObjectType = reader.ReadString("SubCoObject");
                CoObjectTypeID = reader.ReadString("CoObjectTypeID");
                // A null AlertType becomes 0 and is then cast without a range check, so any stored
                // number turns into a SystemAlertType value, whether or not a member has it.
                AlertType = (SystemAlertType)(reader.ReadInt("AlertType") ?? 0);
                AlertCondition = reader.ReadString("AlertCondition");
            }
        }
    }
}
