/*
 * Builds a parameterized UPDATE over the IsUpdate fields: it sets every non-key field and matches
 * the row on the key field. Parameters are bound to source columns with the Current row version so
 * the command can run once per DataRow. Returns null when no field is updatable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;
namespace ZalvoLio.Mobile.Map
{
    class CmdUpdate:ICreateCommand
    {
        public DbCommand Get(Type type, Database db, DbTemplate templateDef)
        {
            List<FieldInfo> fieldList =MapConverter.GetPropertyData(type,templateDef).
                Where(p => !string.IsNullOrEmpty(p.Field) && p.IsUpdate).ToList();
            DbCommand cmd = db.GetSqlStringCommand("");
            if (fieldList != null&& fieldList.Count>0)
            {
                StringBuilder updateSql = new StringBuilder();
                updateSql.Append(string.Format(" UPDATE {0} SET ",fieldList[0].Table ));
                
                SetUpdateFields(fieldList, updateSql, db,cmd);

                // The key has to be among the IsUpdate fields; otherwise First throws
                // InvalidOperationException.
                FieldInfo key = fieldList.First(p => p.IsKey);
                string keyText = string.Format(" WHERE {0}=@{0} ", key.Field);
               
                cmd.CommandText = updateSql.ToString() + keyText;
                return cmd;
            }
            return null;
        }
        /// <summary>
        /// 设置SQL，和参数化的TextBox
        /// </summary>
        /// <param name="fieldList">只需要处理被UpdateAttribute.IsUpdate==true的属性</param>
        private static void SetUpdateFields(List<FieldInfo> fieldList, StringBuilder updateSql, Database db, DbCommand cmd)
        {
            // For example, Id (key), Name and Age give UPDATE T SET Name=@Name,Age=@Age WHERE
            // Id=@Id. The key is left out of SET but still gets its own parameter.
            int i = 1;
            foreach (FieldInfo field in fieldList)
            {
                if (!field.IsKey)
                {
                    if (i > 1)
                    {
                        updateSql.Append(",");
                    }
                    updateSql.Append(field.Field).Append("=@").Append(field.Field);
                    i++;
                }
                db.AddInParameter(cmd, "@" + field.Field, field.Type.ToEnum<DbType>(), field.Field, DataRowVersion.Current);
            }
        }
    }
}
