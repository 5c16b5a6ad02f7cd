/*
 * Replaces the saved field list of a custom form report in one database round trip. A single SQL
 * batch first deletes every CRM_FormReportField row whose MasterID matches the report, then
 * inserts one row per list item. Report-wide values come from the first item and per-field values
 * from each item. Database and other failures are logged and rethrown as ProgramException.
 */
#region 命名空间引用声明
using System;
using System.Collections.Generic;
using System.Text;
using ZalvoLio.Frame.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Db;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.Config;
using System.Data.SqlClient;
using System.Data;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using Resources = ZalvoLio.Common.Resources;
#endregion
namespace ZalvoLio.DAL
{
    /// <summary>
    /// CustomReportTemplateManagerDAL
    /// </summary>
    /// <remarks>
    /// 自订表格报表  数据访问类
    /// </remarks>
    public class CustomReportTemplateManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 插入一条
        /// </summary>
        public void InsertTemplate(List<CustomFormReportFieldInfo> lst)
        {
            try
            {
                StringBuilder SQL = new StringBuilder();

                // An empty list runs nothing at all, so the report's existing rows stay in place
                // rather than being cleared.
                if (lst.Count > 0)
                {
                    // The delete runs ahead of the inserts in the same batch, so saving the same
                    // list twice leaves one copy of each row, not duplicates.
                    SQL.Append("delete CRM_FormReportField where masterid=@ReportID;");
                    for (int i = 0; i < lst.Count; i++)
                    {
                        SQL.Append("insert CRM_FormReportField(MasterID,FieldID,FormID,Attribute,SumFlag,ColName,SortOrder) values(");
                        // Per-item parameters take the loop index as a suffix; for three items the
                        // batch holds the delete plus inserts using FieldID0, FieldID1 and
                        // FieldID2.
                        SQL.Append("@ReportID,@FieldID" + i + ",@FormID,@Attribute" + i + ",@SumFlag,@ColName,@SortOrder" + i + ");");
                    }

                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQL.ToString()))
                    {
                        // MasterID, FormID, sumFlag and ColName are read only from lst[0], so
                        // every inserted row gets the first item's SumFlag and ColName.
                        DbInstance.AddInParameter(cmd, "ReportID", System.Data.DbType.Int32, lst[0].MasterID);
                        DbInstance.AddInParameter(cmd, "FormID", System.Data.DbType.Int32, lst[0].FormID);
                        DbInstance.AddInParameter(cmd, "SumFlag", System.Data.DbType.Int32, lst[0].sumFlag);
                        DbInstance.AddInParameter(cmd, "ColName", System.Data.DbType.String, lst[0].ColName);
                        for (int i = 0; i < lst.Count; i++)
                        {
                            DbInstance.AddInParameter(cmd, "FieldID" + i, System.Data.DbType.Int32, lst[i].FieldID);
                            DbInstance.AddInParameter(cmd, "Attribute" + i, System.Data.DbType.Int32, lst[i].Attribute);
                            DbInstance.AddInParameter(cmd, "SortOrder" + i, System.Data.DbType.Int32, lst[i].SortOrder);
                        }
                        DbInstance.ExecuteNonQuery(cmd);
                    }
                }

            }
            catch (CrmCustomException)
            { throw; }
            catch (DbException ex)
            {
                // Database errors are logged with the full exception and wrapped in a
                // ProgramException that keeps only the message; CrmCustomException passes through
                // unchanged.
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
