/*
 * Builds a SELECT * that fetches one row by the first key field. Returns null when the mapping has
 * no key or no IsUpdate field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using System.Reflection;

namespace ZalvoLio.Mobile.Map
{
    class CmdSelectSelf : ICreateCommand
    {
        public DbCommand Get(Type type, Database db, DbTemplate templateDef)
        {
            DbCommand result = null;
            List<FieldInfo> plist = MapConverter.GetPropertyData(type, templateDef);
            FieldInfo fkey = plist.FirstOrDefault(p => p.IsKey);
            if (fkey != null)
            {
                StringBuilder sbFields = new StringBuilder();
                // The joined field list only checks that some IsUpdate field exists; the query
                // itself still selects all columns.
                foreach (FieldInfo p in plist)
                {
                    if (p.IsUpdate)
                    {
                        if (sbFields.Length > 0)
                        {
                            sbFields.Append(",");
                        }
                        sbFields.Append(p.Field);
                    }
                }
                if (sbFields.Length > 0)
                {
                    result = db.GetSqlStringCommand(string.Format("SELECT * FROM {0} WHERE {1}=@{1}", fkey.Table, fkey.Field));
                    // Unlike the other builders, this parameter has no source column, so the
                    // caller has to set its value.
                    db.AddInParameter(result, "@" + fkey.Field, fkey.Type.ToEnum<DbType>());
                }
            }
            return result;
        } 
    }
}
