/*
 * Builds a parameterized DELETE that matches on the first mapped key field, or returns null when
 * no field is a key.
 */
using System;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;
using System.Data.Common;
using System.Data;

namespace ZalvoLio.Mobile.Map
{
    class CmdDelete : ICreateCommand
    {
        public DbCommand Get(Type type, Database db, DbTemplate templateDef)
        {
            FieldInfo property = MapConverter.GetPropertyData(type, templateDef).FirstOrDefault(p => !string.IsNullOrEmpty(p.Field) && p.IsKey);
            if (property != null)
            {
                DbCommand cmd = db.GetSqlStringCommand(string.Format(" DELETE FROM {0} WHERE {1}=@{1} ",
                    property.Table, property.Field));
                // The parameter is bound to the key column's source name with the Current row
                // version, so a data adapter fills it from each DataRow.
                db.AddInParameter(cmd, "@" + property.Field, property.Type.ToEnum<DbType>(), property.Field, DataRowVersion.Current);
                return cmd;
            }
            return null;
        }
    }
}
