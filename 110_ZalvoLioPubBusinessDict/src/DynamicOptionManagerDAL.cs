/*
 * Reads and overwrites the DefaultValueArray text that holds a field's option list. Both methods
 * choose among three parameterised queries by object type. 客户扩展 rows live in
 * CRM_CustomFieldConfig, keyed by ConfigType and ID. 产品 rows live in CRM_ConstDefineCusSetting,
 * keyed by object name, template ID and field name, and any other type uses the same table keyed
 * by object name and field name alone. Database errors and other failures are logged with
 * different messages, and both are rethrown as ProgramException with code -1.
 */
using System;
using System.Linq;

using System.Data.Common;
using System.Data;

using ZalvoLio.Common;

using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;

namespace ZalvoLio.PubBusiness.Dict
{
    public class DynamicOptionManagerDAL : CrmDalBase
    {
        public string SelectList(CrmBizObjectType _coObject,int BizObjectID, int rowID,string _fieldName)
        {
            if (!string.IsNullOrEmpty(_fieldName))
            {
                // The field name is passed through ReplaceSqlInjectChar before binding; a null or
                // empty name skips this step and is bound unchanged.
                _fieldName = _fieldName.ReplaceSqlInjectChar();
            }

            try
            {
                string sql = "";
                if (_coObject == CrmBizObjectType.客户扩展)
                {
                    // In this branch BizObjectID is matched against ConfigType and rowID against
                    // ID, and the field name is not used. Selecting into a varchar(2000) variable
                    // always yields exactly one row: with no match the variable stays NULL,
                    // ExecuteScalar returns DBNull and the method returns an empty string. Longer
                    // stored text is cut to 2000 characters.
                    sql = @"
                    declare @DefaultValueArray varchar(2000);
                    select @DefaultValueArray=[DefaultValueArray] from [CRM_CustomFieldConfig] where [ConfigType]=@FormID and [ID]=@RowID
                    select @DefaultValueArray
                    ";
                    using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(dbCommand, "FormID", DbType.Int32, BizObjectID);
                        DbInstance.AddInParameter(dbCommand, "RowID", DbType.Int32, rowID);
                        object o = DbInstance.ExecuteScalar(dbCommand);
                        return o == null ? string.Empty : o.ToString();
                    }
                }
                else if (_coObject == CrmBizObjectType.产品)
                {
                    // Here BizObjectID is the cotempletid filter, rowID is ignored, and CoObject
                    // is compared with the enum member name from ToString. The same variable
                    // pattern gives an empty string when nothing matches.
                    sql = @"
                    declare @DefaultValueArray varchar(2000);
                    select @DefaultValueArray=[DefaultValueArray] from [CRM_ConstDefineCusSetting] where [CoObject]=@CoObject and cotempletid=@cotempletid and [TagObjectName]=@FieldName
                    select @DefaultValueArray;
                    ";
                    using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(dbCommand, "CoObject", DbType.String, _coObject.ToString());
                        DbInstance.AddInParameter(dbCommand, "cotempletid", DbType.Int32,BizObjectID);
                        DbInstance.AddInParameter(dbCommand, "FieldName", DbType.String, _fieldName);
                        object o = DbInstance.ExecuteScalar(dbCommand);
                        return o == null ? string.Empty : o.ToString();
                    }
                }
                else
                {
                    // Without the variable, a missing row makes ExecuteScalar return null and a
                    // NULL column returns DBNull; both paths end as an empty string. BizObjectID
                    // and rowID are ignored here, and if several rows match, only the first one's
                    // value is returned.
                    sql = @"select [DefaultValueArray] from [CRM_ConstDefineCusSetting] where [CoObject]=@CoObject and [TagObjectName]=@FieldName
                    ";
                    using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(dbCommand, "CoObject", DbType.String, _coObject.ToString());
                        DbInstance.AddInParameter(dbCommand, "FieldName", DbType.String, _fieldName);
                        object o = DbInstance.ExecuteScalar(dbCommand);
                        return o == null ? string.Empty : o.ToString();
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public void UpdateOptionList(CrmBizObjectType _coObject, int BizObjectID,int rowID,string _fieldName, string p)
        {
            if (!string.IsNullOrEmpty(_fieldName))
            {
                _fieldName = _fieldName.ReplaceSqlInjectChar();
            }
            // The new list text goes through the same ReplaceSqlInjectChar step as the field name
            // before it is bound as @Lst.
            if (!string.IsNullOrEmpty(p))
            {
                p = p.ReplaceSqlInjectChar();
            }

            try
            {
                string sql = "";
                if (_coObject == CrmBizObjectType.客户扩展)
                {
                    // The keys match SelectList's 客户扩展 branch. An update that matches no row
                    // raises no error, because the affected count from ExecuteNonQuery is
                    // discarded.
                    sql = @"
	                    update [CRM_CustomFieldConfig] set [DefaultValueArray]=@Lst where [ConfigType]=@FormID and [ID]=@RowID 
                    ";
                    using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(dbCommand, "FormID", DbType.Int32, BizObjectID);
                        DbInstance.AddInParameter(dbCommand, "RowID", DbType.Int32, rowID);
                        DbInstance.AddInParameter(dbCommand, "Lst", DbType.String, p);
                        DbInstance.ExecuteNonQuery(dbCommand);
                    }
                }
                else if (_coObject == CrmBizObjectType.产品)
                {
                    // The filters mirror the 产品 read, so the same object name, field name and
                    // template ID must be supplied for a write to reach the row that GetList
                    // reads.
                    sql = @"
	                    update [CRM_ConstDefineCusSetting] set [DefaultValueArray]=@Lst where [CoObject]=@CoObject and [TagObjectName]=@FieldName AND cotempletid=@cotempletid
                ";
                    using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(dbCommand, "CoObject", DbType.String, _coObject.ToString());
                        DbInstance.AddInParameter(dbCommand, "FieldName", DbType.String, _fieldName);
                        DbInstance.AddInParameter(dbCommand, "Lst", DbType.String, p);
                        DbInstance.AddInParameter(dbCommand, "cotempletid", DbType.Int32, BizObjectID);
                        DbInstance.ExecuteNonQuery(dbCommand);
                    }
                }
                else
                {
                    // Without a template filter, this updates every row that shares the object
                    // name and field name, not a single record.
                    sql = @"
	                    update [CRM_ConstDefineCusSetting] set [DefaultValueArray]=@Lst where [CoObject]=@CoObject and [TagObjectName]=@FieldName
                    ";
                    using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(dbCommand, "CoObject", DbType.String, _coObject.ToString());
                        DbInstance.AddInParameter(dbCommand, "FieldName", DbType.String, _fieldName);
                        DbInstance.AddInParameter(dbCommand, "Lst", DbType.String, p);
                        DbInstance.ExecuteNonQuery(dbCommand);
                    }
                }

            }
            catch (CrmCustomException)
            {
                // Custom exceptions propagate unchanged; other failures get the same logging and
                // wrapping as in SelectList.
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
