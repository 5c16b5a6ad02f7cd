/*
 * Loads the field-mapping rows for a form template from TC_AppField through DbContext and returns
 * them as a TC_AppField list. MapDynamic calls it to build FieldInfo entries. A null result means
 * there was no template, the form id was empty or no entities came back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Model.Domain;


namespace ZalvoLio.Mobile.Map
{
    static class DbMap
    {
        public static List<TC_AppField> GetMapInfo(DbTemplate formDef)
        {
            if (formDef != null && !string.IsNullOrEmpty(formDef.FormId))
            {

                //获取模块模板中可变字段信息
                CmdWrapper cmd = new CmdWrapper() { FetchType = FetchType.Fetch };
                cmd.EntityType = typeof(TC_AppField).AssemblyQualifiedName;
                // The subquery picks whose fields are read: the row's SourceId when it is set,
                // otherwise its own Id, so a form that has a source reads the fields of that
                // source form.
                string subsql = @" SELECT Id,FormId,DataFlag,DBTable,MapProperty,DBField,DBType FROM TC_AppField  WHERE FormId=(SELECT CASE WHEN ISNULL(SourceId,'')='' THEN Id ELSE SourceId END  FROM TC_AppField WHERE Id='{0}') ";

                string formId = formDef.FormId.Replace("'", "''");

                if (!string.IsNullOrEmpty(formDef.Table))
                {
                    cmd.Text =string.Format(subsql + " AND DBTable='{1}' AND ISNULL(MapProperty,'')!='' AND FormMode='Edit' ", formId, formDef.Table.Replace("'", "''"));
                }
                else
                {
                    cmd.Text = string.Format(subsql + " AND ISNULL(MapProperty,'')!='' AND parentId!=formId", formId);
                }


                FetchResult fr = DbContext.Execute(cmd);
                if (fr.Entities != null)
                {
                    return Utility.ToList<object, TC_AppField>(fr.Entities);
                }
            }
            return null;
        }
    }
}
