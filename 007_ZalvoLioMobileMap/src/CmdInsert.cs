/*
 * Builds a parameterized INSERT from the mapped fields marked IsUpdate, leaving out identity
 * fields. The table name comes from the first such field. Each parameter is bound to its source
 * column and the Current row version, so an adapter can run the command once per DataRow. Returns
 * null when no field is updatable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using System.Data;

namespace ZalvoLio.Mobile.Map
{
    class CmdInsert : ICreateCommand
    {
        public DbCommand Get(Type type, Database db, DbTemplate templateDef)
        {
            List<FieldInfo> updateProperies =
                MapConverter.GetPropertyData(type,templateDef).Where(p => !string.IsNullOrEmpty(p.Field) && p.IsUpdate).ToList();
            if (updateProperies != null && updateProperies.Count > 0)
            {
                // The command starts with empty text because parameters are attached while the SQL
                // is being built; the finished text is assigned afterwards.
                DbCommand cmd = db.GetSqlStringCommand("");
                StringBuilder fields = new StringBuilder();
                fields.Append(string.Format(" INSERT INTO  {0} (",updateProperies[0].Table ));
                StringBuilder values = new StringBuilder();
                values.Append(" VALUES (");
                SetUpdateFields(updateProperies, db, cmd, fields, values);
                fields.Append(") ");
                values.Append(") ");
                
                cmd.CommandText =fields.ToString() + values.ToString();
                return cmd;
            }
            return null;
        }
        /// <summary>
        /// 设置SQL，和参数化的TextBox
        /// </summary>
        /// <param name="properties">只需要处理被UpdateAttribute.IsUpdate==true的属性</param>
        private static void SetUpdateFields(List<FieldInfo> properties, Database db,DbCommand cmd, StringBuilder fields,StringBuilder values)
        {
            // i counts the columns already appended so that commas go only between them. For
            // example, fields Id (identity), Name and Age give INSERT INTO T (Name,Age) VALUES
            // (@Name,@Age).
            int i = 1;
            foreach (FieldInfo property in properties)
            {
                if (!property.IsIdentity)
                {

                    if (i > 1)
                    {
                        fields.Append(',');
                        values.Append(',');
                    }
                    fields.Append(property.Field);
                    values.Append("@").Append(property.Field);

                    db.AddInParameter(cmd, "@" + property.Field, property.Type.ToEnum<DbType>(), property.Field, DataRowVersion.Current);
                    i++;
                }
            }
        }
    }
}
