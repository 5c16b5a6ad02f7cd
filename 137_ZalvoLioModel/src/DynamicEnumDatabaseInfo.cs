using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Where a dynamic enum lives in the database: its table, the ID, name and order columns, the kind of ID
    /// column, and the optional filter, order, extra user columns and cleanup statements the enum manager uses.
    /// </summary>
    [Serializable]
    public class DynamicEnumDatabaseInfo
    {
        public string TableName { get; set; }

        public string IDField { get; set; }

        public DynamicEnumIDFieldDataType IDFieldDataType { get; set; }

        public string NameField { get; set; }

        public string OrderIndexField { get; set; }

        public string OrderByString { get; set; }

        public string AnnexQueryFilter { get; set; }

        public string TypeIDSql { get; set; }

        public List<string> UserParamFieldNames { get; set; }

        public List<string> RemoveRelationAction { get; set; }

        public DynamicEnumDatabaseInfo()
        {
        }
    }
}
