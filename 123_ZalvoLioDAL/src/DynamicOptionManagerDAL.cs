/*
 * Reads and writes the stored option list (the DefaultValueArray column) for a field of a business
 * object, choosing the table and the filter by the business-object type. Both methods branch the
 * same three ways. TABLE_DEFINE works on CRM_CustomConfigNew by form ID and row ID. DOC_TEMPLET
 * works on CRM_ConstDefineCusSetting by type name, field name and template ID. Every other type
 * works on CRM_ConstDefineCusSetting by type name and field name alone. Both methods log failures
 * and turn them into ProgramException in the same way.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Config;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 动态选项数据管理
    /// </summary>
    public class DynamicOptionManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 根据业务对象得到对应的选项信息
        /// </summary>
        /// <param name="_coObject">业务对象类型</param>
        /// <param name="BizObjectID">表单或单据模板ID</param>
        /// <param name="rowID">表单行ID</param>
        /// <param name="_fieldName">字段名</param>
        /// <returns></returns>
        public string SelectList(CrmBizObjectType _coObject, int BizObjectID, int rowID, string _fieldName)
        {
            // Only a non-empty name is passed to ReplaceSqlInjectChar; a null or empty name
            // reaches the query unchanged.
            if (!string.IsNullOrEmpty(_fieldName))
            {
                _fieldName = StringExt.ReplaceSqlInjectChar(_fieldName);
            }
            try
            {
                string sqlCmd;

                //表单模版类型
                if (_coObject == CrmBizObjectType.TABLE_DEFINE)
                {

                    // The value is copied into a variable and then selected, so the batch returns
                    // one value even with no match: it is then DBNull, whose ToString gives an
                    // empty string. When several rows match, the variable keeps the last one
                    // assigned. rowID is used only by this branch.
                    sqlCmd = @"
                    declare @DefaultValueArray varchar(2000);
                    select @DefaultValueArray=[DefaultValueArray] from [CRM_CustomConfigNew] where [ConfigType]=@FormID and [ID]=@RowID
                    select @DefaultValueArray
                    ";

                    using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sqlCmd))
                    {
                        DbInstance.AddInParameter(dbCmd, "FormID", DbType.Int32, BizObjectID);
                        DbInstance.AddInParameter(dbCmd, "RowID", DbType.Int32, rowID);

                        object obj = DbInstance.ExecuteScalar(dbCmd);
                        return obj == null ? string.Empty : obj.ToString();
                    }
                }

                if (_coObject == CrmBizObjectType.DOC_TEMPLET)
                {

                    //curl:23253  根据单据模板判断设置
                    sqlCmd = @"
                    declare @DefaultValueArray varchar(2000);
                    select @DefaultValueArray=[DefaultValueArray] from [CRM_ConstDefineCusSetting] where [CoObject]=@CoObject and cotempletid=@cotempletid and [TagObjectName]=@FieldName
                    select @DefaultValueArray;
                    ";
                    using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sqlCmd))
                    {
                        // CoObject holds the enum name itself, so here the bound text is
                        // "DOC_TEMPLET", and BizObjectID is read as the template ID.
                        DbInstance.AddInParameter(dbCmd, "CoObject", DbType.String, _coObject.ToString());
                        DbInstance.AddInParameter(dbCmd, "cotempletid", DbType.Int32, BizObjectID);
                        DbInstance.AddInParameter(dbCmd, "FieldName", DbType.String, _fieldName);
                        object obj = DbInstance.ExecuteScalar(dbCmd);
                        return obj == null ? string.Empty : obj.ToString();
                    }
                }
                else
                {
                    // This plain select uses no variable, so with no match ExecuteScalar returns
                    // null, which the check below turns into an empty string. With several matches
                    // only the first row's value comes back, and BizObjectID and rowID do not
                    // affect the query.
                    sqlCmd = @"select [DefaultValueArray] from [CRM_ConstDefineCusSetting] where [CoObject]=@CoObject and [TagObjectName]=@FieldName
                    ";

                    using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sqlCmd))
                    {
                        DbInstance.AddInParameter(dbCmd, "CoObject", DbType.String, _coObject.ToString());
                        DbInstance.AddInParameter(dbCmd, "FieldName", DbType.String, _fieldName);

                        object obj = DbInstance.ExecuteScalar(dbCmd);
                        return obj == null ? string.Empty : obj.ToString();
                    }
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through unchanged. This catch must stay ahead of the
                // general one, which would otherwise log and wrap them.
                throw;
            }
            catch (DbException e)
            {
                // Database errors are logged with the data-access message and the full exception,
                // then rethrown as a ProgramException built from the original message.
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                // Any other exception is logged under the unknown-error text and wrapped the same
                // way.
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改动态选项列表
        /// </summary>
        /// <param name="_coObject">业务对象类型</param>
        /// <param name="BizObjectID">表单或单据模板ID</param>
        /// <param name="rowID">表单行ID</param>
        /// <param name="_fieldName">字段名</param>
        /// <param name="p">选项列表</param>
        public void UpdateOptionList(CrmBizObjectType _coObject, int BizObjectID, int rowID, string _fieldName, string p)
        {
            if (!string.IsNullOrEmpty(_fieldName))
            {
                _fieldName = StringExt.ReplaceSqlInjectChar(_fieldName);
            }
            // The option list also goes through ReplaceSqlInjectChar when non-empty, so what gets
            // stored is that call's output rather than the caller's raw text, and SelectList later
            // returns it in that form.
            if (!string.IsNullOrEmpty(p))
            {
                p = StringExt.ReplaceSqlInjectChar(p);
            }
            try
            {
                string sqlCmd;


                //表单模版类型
                if (_coObject == CrmBizObjectType.TABLE_DEFINE)
                {
                    sqlCmd = @"
	                    update [CRM_CustomConfigNew] set [DefaultValueArray]=@Lst where [ConfigType]=@FormID and [ID]=@RowID 
                    ";

                    using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sqlCmd))
                    {
                        DbInstance.AddInParameter(dbCmd, "FormID", DbType.Int32, BizObjectID);
                        DbInstance.AddInParameter(dbCmd, "RowID", DbType.Int32, rowID);
                        DbInstance.AddInParameter(dbCmd, "Lst", DbType.String, p);
                        // The affected-row count is ignored, so an update that matches no row
                        // changes nothing and raises no error.
                        DbInstance.ExecuteNonQuery(dbCmd);
                    }
                    // This return is required; without it, control would fall into the else branch
                    // below and also update CRM_ConstDefineCusSetting for this type and field
                    // name.
                    return;
                }

                //单据模板类型 curl:23253 根据单据模板判断设置
                if (_coObject == CrmBizObjectType.DOC_TEMPLET)
                {
                    // Filtering on cotempletid limits the change to one document template's
                    // setting for this field, leaving the same field in other templates untouched.
                    sqlCmd = @"
	                    update [CRM_ConstDefineCusSetting] set [DefaultValueArray]=@Lst where [CoObject]=@CoObject and [TagObjectName]=@FieldName AND cotempletid=@cotempletid
                ";

                    using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sqlCmd))
                    {
                        DbInstance.AddInParameter(dbCmd, "CoObject", DbType.String, _coObject.ToString());
                        DbInstance.AddInParameter(dbCmd, "FieldName", DbType.String, _fieldName);
                        DbInstance.AddInParameter(dbCmd, "Lst", DbType.String, p);
                        DbInstance.AddInParameter(dbCmd, "cotempletid", DbType.Int32, BizObjectID);
                        DbInstance.ExecuteNonQuery(dbCmd);
                    }
                }
                else
                {
                    // There is no template or row filter here, so every CRM_ConstDefineCusSetting
                    // row with this type name and field name is overwritten; BizObjectID and rowID
                    // are ignored.
                    sqlCmd = @"
	                    update [CRM_ConstDefineCusSetting] set [DefaultValueArray]=@Lst where [CoObject]=@CoObject and [TagObjectName]=@FieldName
                    ";

                    using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sqlCmd))
                    {
                        DbInstance.AddInParameter(dbCmd, "CoObject", DbType.String, _coObject.ToString());
                        DbInstance.AddInParameter(dbCmd, "FieldName", DbType.String, _fieldName);
                        DbInstance.AddInParameter(dbCmd, "Lst", DbType.String, p);
                        DbInstance.ExecuteNonQuery(dbCmd);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                // Errors are handled exactly as in SelectList: custom exceptions pass through
                // unchanged, and database or other errors are logged and rethrown as
                // ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
    }
}
