/*
 * Reads the field change log table CRM_AllowModifyField_Log for FieldDataLogManager using
 * parameterised SQL. Every query filters on the business object, stored by its enum name, on its
 * type id and on the form id. The narrower queries also filter on detail id, tab index and, for
 * the log itself, field name. SelectFieldDataLog can replace the stored raw value with a display
 * name from a lookup table; the other two methods list distinct field names or test for any row.
 * Database errors are logged as DATA_ACCESS_ERROR and other errors as UNKNOWN_ERROR; both are
 * rethrown as ProgramException, while CrmCustomException passes through.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Common;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// 字段数据日志
    /// CRM.FieldDataLog
    /// </summary>
    public class FieldDataLogManagerDAL : CrmDalBase
    {

        /// <summary>
        /// 获取字段数据日志
        /// </summary>
        /// <param name="bizObject"></param>
        /// <param name="bizTypeId"></param>
        /// <param name="formId"></param>
        /// <param name="detailId"></param>
        /// <param name="fieldName"></param>
        /// <param name="detailTabIndex"></param>
        /// <returns></returns>
        public DataTable SelectFieldDataLog(FormDataType bizObject, string bizTypeId, int formId, int detailId, string fieldName,int detailTabIndex)
        {
            try
            {
                // By default the stored value is returned unchanged. The table column is spelled
                // FiledValue, and the lookup branches alias their result to the same name, so the
                // result keeps one column name either way.
                string fieldValue = "a.FiledValue";
                // Stays empty unless a lookup applies; otherwise it fills slot {1} of the query
                // with a LEFT JOIN aliased c.
                string joinTable = "";
                // Lookups apply only when formId is 0; for any other form the raw value comes back
                // even for these field names.
                if (formId == 0)
                {
                    if (bizObject == FormDataType.Activity)
                    {
                        // Activity matches names with the Name suffix, while the Fee branch below
                        // matches Classification1 and Classification2 without it.
                        if (fieldName == "Classification1Name")
                        {
                            // The LEFT JOIN keeps log rows whose value matches no lookup row, and
                            // isnull turns their missing name into an empty string. For example,
                            // Activity with formId 0, field Classification1Name and stored value 5
                            // returns the Name of row 5 in CRM_ActivityClassification1.
                            fieldValue = "isnull(c.Name,'') as FiledValue";
                            joinTable = "LEFT JOIN CRM_ActivityClassification1 c on a.FiledValue=c.ID";
                        }
                        else if (fieldName == "Classification2Name")
                        {
                            fieldValue = "isnull(c.Name,'') as FiledValue";
                            joinTable = "LEFT JOIN CRM_ActivityClassification2 c on a.FiledValue=c.ID";
                        }
                        else if (fieldName == "DepartmentName")
                        {
                            fieldValue = "isnull(c.Name,'') as FiledValue";
                            // Departments match on TypeID, not on ID as the classification tables
                            // do.
                            joinTable = "LEFT JOIN CRM_Department c on a.FiledValue=c.TypeID";
                        }
                    }
                    else if (bizObject == FormDataType.Fee)
                    {
                        // Same lookup scheme for Fee, using the fee classification tables and
                        // CRM_Department.
                        if (fieldName == "Classification1")
                        {
                            fieldValue = "isnull(c.Name,'') as FiledValue";
                            joinTable = "LEFT JOIN CRM_FeeClassification1 c on a.FiledValue=c.ID";
                        }
                        else if (fieldName == "Classification2")
                        {
                            fieldValue = "isnull(c.Name,'') as FiledValue";
                            joinTable = "LEFT JOIN CRM_FeeClassification2 c on a.FiledValue=c.ID";
                        }
                        else if (fieldName == "DepartmentName")
                        {
                            fieldValue = "isnull(c.Name,'') as FiledValue";
                            joinTable= "LEFT JOIN CRM_Department c on a.FiledValue=c.TypeID";
                        }
                    }
                }

                // Slot {0} takes the select expression and slot {1} the optional join; both come
                // only from the fixed strings above, while every caller value is bound as a
                // parameter. Modifier names come from CRM_Employee through a LEFT JOIN, so a log
                // row with an unknown modifier is still returned.
                string sql = @"SELECT a.ID,a.CoObject,a.CoObjectTypeID,a.FormID,a.DetailID,a.FieldName,{0},a.ModifyDate,a.Modifier,a.DetailTabIndex,b.Name AS ModifierName 
                                FROM CRM_AllowModifyField_Log a LEFT JOIN dbo.CRM_Employee b ON a.Modifier=b.TypeID 
                               {1} WHERE CoObject=@CoObject AND CoObjectTypeID=@CoObjectTypeID AND FormID=@FormID AND DetailID=@DetailID AND FieldName=@FieldName AND DetailTabIndex=@DetailTabIndex Order By a.ModifyDate Desc";
                sql = string.Format(sql, fieldValue, joinTable);
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The enum is matched by its member name, so a renamed FormDataType member no
                    // longer matches rows logged under the old name.
                    DbInstance.AddInParameter(dbCommand, "CoObject", DbType.String, bizObject.ToString());
                    // A null bizTypeId throws on ToString here; the generic catch then turns it
                    // into a ProgramException.
                    DbInstance.AddInParameter(dbCommand, "CoObjectTypeID", DbType.String, bizTypeId.ToString());
                    DbInstance.AddInParameter(dbCommand, "FormID", DbType.Int32, formId);
                    DbInstance.AddInParameter(dbCommand, "DetailID", DbType.Int32, detailId);
                    DbInstance.AddInParameter(dbCommand, "FieldName", DbType.String, fieldName);
                    DbInstance.AddInParameter(dbCommand, "DetailTabIndex", DbType.Int32, detailTabIndex);
                    // The batch yields one result set, so Tables[0] is the log, possibly with zero
                    // rows.
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                // The full exception goes only to the log; the thrown ProgramException carries
                // just its message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得存在数据日志的列名
        /// </summary>
        /// <param name="bizObject"></param>
        /// <param name="bizTypeId"></param>
        /// <param name="formId"></param>
        /// <param name="detailId"></param>
        /// <param name="detailTabIndex"></param>
        public DataTable SelectFieldsOfExistsLog(FormDataType bizObject,string bizTypeId,int formId,int detailId,int detailTabIndex)
        {
            try
            {
                // DISTINCT collapses repeated changes to the same field, so each field name comes
                // back once.
                string sql = @"SELECT DISTINCT FieldName FROM CRM_AllowModifyField_Log WHERE CoObject=@CoObject AND CoObjectTypeID=@CoObjectTypeID AND FormID=@FormID AND DetailID=@DetailID AND DetailTabIndex=@DetailTabIndex";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "CoObject", DbType.String, bizObject.ToString());
                    DbInstance.AddInParameter(dbCommand, "CoObjectTypeID", DbType.String, bizTypeId.ToString());
                    DbInstance.AddInParameter(dbCommand, "FormID", DbType.Int32, formId);
                    DbInstance.AddInParameter(dbCommand, "DetailID", DbType.Int32, detailId);
                    DbInstance.AddInParameter(dbCommand, "DetailTabIndex", DbType.Int32, detailTabIndex);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断指定的菜单下是否存在数据日志
        /// </summary>
        /// <param name="bizObject"></param>
        /// <param name="bizTypeId"></param>
        /// <param name="formId"></param>
        /// <returns></returns>
        public bool SelectExistsFormFieldLog(FormDataType bizObject, string bizTypeId, int formId)
        {
            try
            {
                // Filters on object, type and form only, so a log row under any detail or tab of
                // the form counts.
                string sql = @"SELECT ID FROM CRM_AllowModifyField_Log WHERE CoObject=@CoObject AND CoObjectTypeID=@CoObjectTypeID AND FormID=@FormID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "CoObject", DbType.String, bizObject.ToString());
                    DbInstance.AddInParameter(dbCommand, "CoObjectTypeID", DbType.String, bizTypeId.ToString());
                    DbInstance.AddInParameter(dbCommand, "FormID", DbType.Int32, formId);
                    DataTable dtData = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // True when at least one row matches; no matching rows give false.
                    return dtData.Rows.Count > 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
