/*
 * Runs the SQL behind the allowed-field manager against the CRM_AllowModifyField table. Every
 * statement filters on CoObject, the name of the object-type enum value, and then either on
 * SchemeID plus TaskType when the type is SCHEME or on TemplateID otherwise. That branch appears
 * once when building the text and again when adding parameters, so the two must change together.
 * Insert writes a whole list in one batched command, Delete clears a scope, SelectFieldList joins
 * field metadata, and ExistsModifyFields tests for any row. Database exceptions are logged as
 * data-access errors and others as unknown errors, and both are rethrown as ProgramException.
 */
#region NameSpaces
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;
#endregion

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    public class AllowModifyFieldManagerDAL : CrmDalBase
    {
        #region public void Insert(List<AllowModifyFieldInfo> fieldList)
        /// <summary>
        /// 插入允许修改字段集合
        /// </summary>
        public void Insert(List<AllowModifyFieldInfo> fieldList)
        {
            try
            {
                if(fieldList!=null && fieldList.Count>0)
                {
                    // Builds one INSERT per item in a single command text, with parameter names
                    // suffixed by the item index, so the whole list goes in one round trip. For
                    // two items the text uses @SchemeID0 through @CoObject0, then @SchemeID1
                    // through @CoObject1.
                    StringBuilder sbSql=new StringBuilder();
                    for(int i=0;i<fieldList.Count;i++)
                    {
                        sbSql.AppendFormat(@"INSERT INTO dbo.CRM_AllowModifyField(SchemeID ,TaskType ,FieldID ,FormID,TemplateID,CoObject)VALUES(@SchemeID{0} ,@TaskType{0} ,@FieldID{0} ,@FormID{0},@TemplateID{0},@CoObject{0});",i);            
                    }
                    using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sbSql.ToString()))
                    {
                        // Parameters get the same index suffix as the text, and this loop walks
                        // the same list, so every placeholder has a value.
                        for (int i = 0; i < fieldList.Count;i++ )
                        {
                            this.DbInstance.AddInParameter(cmd, string.Format("FieldID{0}",i), DbType.String, fieldList[i].FieldID);
                            this.DbInstance.AddInParameter(cmd, string.Format("SchemeID{0}", i), DbType.Int32, fieldList[i].SchemeID);
                            this.DbInstance.AddInParameter(cmd, string.Format("TaskType{0}", i), DbType.Int32, (int)fieldList[i].TaskType);
                            this.DbInstance.AddInParameter(cmd, string.Format("FormID{0}", i), DbType.Int32, fieldList[i].FormID);
                            this.DbInstance.AddInParameter(cmd, string.Format("TemplateID{0}", i), DbType.Int32, fieldList[i].TemplateID);
                            // CoObject stores the enum member name as text, which is what Delete
                            // and both selects compare against.
                            this.DbInstance.AddInParameter(cmd, string.Format("CoObject{0}", i), DbType.String, fieldList[i].ObjectType.ToString());
                        }
                        // All the inserts run in this one ExecuteNonQuery call; an error in any
                        // statement surfaces as an exception here.
                        this.DbInstance.ExecuteNonQuery(cmd);
                    }
                }
            }
            catch (CrmCustomException)
            {
                // Exceptions already in the application's own type pass through without extra
                // logging.
                throw;
            }
            catch (DbException ex)
            {
                // DbException is caught before the general Exception, so database errors are
                // logged with the data-access message rather than the unknown-error one.
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                //传入自定义异常类型,指定为数据库操作错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                //传入自定义异常类型,指定为未知错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region public void Delete(int schemeID, TaskType taskType, CrmBizObjectType objectType, string tempId)
        /// <summary>
        /// 删除数据库表CRM_AllowModifyField记录
        /// </summary>
        public void Delete(int schemeID, TaskType taskType, CrmBizObjectType objectType, string tempId)
        {
            try
            {
                //只删除对象类型和模板号或者方案主键和类型(系统模板),去除字段和表单相关,一次性整体删除
                string sql = "DELETE FROM dbo.CRM_AllowModifyField WHERE CoObject=@CoObject";
                // SCHEME rows are keyed by scheme and task type, and any other object type by
                // template; the column not chosen plays no part in the filter.
                if (objectType == CrmBizObjectType.SCHEME)
                {
                    //方案用方案号
                    sql += " and SchemeID=@SchemeID and TaskType=@TaskType";
                }
                else
                {
                    //其他用模板文
                    sql += " and TemplateID=@TemplateID";
                }
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // These branches mirror the ones that built the SQL text, so each placeholder
                    // chosen there receives a value here.
                    if (objectType == CrmBizObjectType.SCHEME)
                    {
                        this.DbInstance.AddInParameter(cmd, "SchemeID", DbType.Int32, schemeID);
                        this.DbInstance.AddInParameter(cmd, "TaskType", DbType.Int32, (int)taskType);
                    }
                    else
                    {
                        this.DbInstance.AddInParameter(cmd, "TemplateID", DbType.String, tempId);
                    }
                    this.DbInstance.AddInParameter(cmd, "CoObject", DbType.String, objectType.ToString());
                    // Every row in the scope is removed, whatever its FieldID or FormID.
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                //传入自定义异常类型,指定为数据库操作错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                //传入自定义异常类型,指定为未知错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
        #region public DataTable SelectFieldList(int schemeID, TaskType taskType, CrmBizObjectType objectType, string typeTempId)
        /// <summary>
        /// 得到允许修改字段集合
        /// </summary>
        public DataTable SelectFieldList(int schemeID, TaskType taskType, CrmBizObjectType objectType, string typeTempId)
        {
            try
            {
                // Allowed fields come from two sources combined with UNION ALL. Rows with FormID 0
                // take their display and column names from CRM_ConstDefineCusSetting, matched on
                // ID and CoObject. Rows with FormID above 0 take them from CRM_CustomFieldConfig,
                // matched on ID only. Both halves list the same columns in the same order, as the
                // union requires.
                StringBuilder sbSql = new StringBuilder();
                //默认字段
                sbSql.Append(@"select a.ID,a.SchemeID,a.TaskType,a.FieldID,a.FormID,a.TemplateID,b.TagObjectValue as DisplayName,b.CoTableField as FieldName,a.CoObject
                            from dbo.CRM_AllowModifyField a inner join CRM_ConstDefineCusSetting b on b.ID=a.FieldID and a.CoObject=b.CoObject 
                            WHERE a.CoObject=@CoObject and a.FormID=0");
                // The scope filter is appended to each half separately because each SELECT of the
                // union has its own WHERE clause.
                if (objectType == CrmBizObjectType.SCHEME)
                {
                    //方案用方案号
                    sbSql.Append(" and a.SchemeID=@SchemeID and a.TaskType=@TaskType");
                }
                else
                {
                    //其他用模板文
                    sbSql.Append(" and a.TemplateID=@TemplateID");
                }
                // UNION ALL keeps the rows from both halves without removing duplicates.
                sbSql.Append(" union all ");
                sbSql.Append(@"select a.ID,a.SchemeID,a.TaskType,a.FieldID,a.FormID,a.TemplateID,b.DisplayName as DisplayName,b.Name as FieldName,a.CoObject 
                            from dbo.CRM_AllowModifyField a inner join CRM_CustomFieldConfig b on b.ID=a.FieldID
                            WHERE a.CoObject=@CoObject and a.FormID>0");
                if (objectType == CrmBizObjectType.SCHEME)
                {
                    //方案用方案号
                    sbSql.Append(" and a.SchemeID=@SchemeID and a.TaskType=@TaskType");
                }
                else
                {
                    //其他用模板文
                    sbSql.Append(" and a.TemplateID=@TemplateID");
                }
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sbSql.ToString()))
                {
                    // Each parameter is added once, and the same named placeholders are used in
                    // both halves of the union.
                    this.DbInstance.AddInParameter(cmd, "CoObject", DbType.String, objectType.ToString());
                    if (objectType == CrmBizObjectType.SCHEME)
                    {
                        this.DbInstance.AddInParameter(cmd, "SchemeID", DbType.Int32, schemeID);
                        this.DbInstance.AddInParameter(cmd, "TaskType", DbType.Int32, (int)taskType);
                    }
                    else
                    {
                        this.DbInstance.AddInParameter(cmd, "TemplateID", DbType.String, typeTempId);
                    }
                    // Only the first result table is returned. Because the joins are inner, an
                    // allowed-field row whose FieldID has no match in the joined table is left
                    // out.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                //传入自定义异常类型,指定为数据库操作错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                //传入自定义异常类型,指定为未知错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region public bool ExistsModifyFields(int schemeID, TaskType taskType, CrmBizObjectType objectType, string typeTempId)
        /// <summary>
        /// 判断某对象的某种流程是否存在允许修改的字段
        /// </summary>
        public bool ExistsModifyFields(int schemeID, TaskType taskType, CrmBizObjectType objectType, string typeTempId)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Selects a constant for each matching row, since only the presence of a row
                // matters here.
                sbSql.Append("select 1 from dbo.CRM_AllowModifyField WHERE CoObject=@CoObject");
                if (objectType == CrmBizObjectType.SCHEME)
                {
                    //方案用方案号
                    sbSql.Append(" and SchemeID=@SchemeID and TaskType=@TaskType");
                }
                else
                {
                    //其他用模板文
                    sbSql.Append(" and TemplateID=@TemplateID");
                }

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sbSql.ToString()))
                {
                    this.DbInstance.AddInParameter(cmd, "CoObject", DbType.String, objectType.ToString());
                    if (objectType == CrmBizObjectType.SCHEME)
                    {
                        this.DbInstance.AddInParameter(cmd, "SchemeID", DbType.Int32, schemeID);
                        this.DbInstance.AddInParameter(cmd, "TaskType", DbType.Int32, (int)taskType);
                    }
                    else
                    {
                        this.DbInstance.AddInParameter(cmd, "TemplateID", DbType.String, typeTempId);
                    }
                    // True when at least one row matches; all matching rows are loaded into the
                    // DataSet before they are counted.
                    return (this.DbInstance.ExecuteDataSet(cmd).Tables[0].Rows.Count > 0);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                //传入自定义异常类型,指定为数据库操作错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                //传入自定义异常类型,指定为未知错误,并给一个默认的客户端提示语
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
    }
}
