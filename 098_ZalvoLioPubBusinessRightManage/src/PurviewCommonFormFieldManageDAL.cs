/*
 * Data access for field-level form permissions kept in CRM_PurviewCommon_FormField. One stored
 * procedure resolves the field settings that apply to a user type on one form and business object.
 * A plain query returns every stored row for a form, and a second stored procedure saves a whole
 * form's settings from an XML document. Reads return the first table of the DataSet. Errors are
 * logged and rethrown as ProgramException, with database errors under the data-access caption.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.PubBusiness.RightManage
{
    /// <summary>
    /// 表单字段权限管理DAL。
    /// </summary>
    public class PurviewCommonFormFieldManageDAL : CrmDalBase
    {
        /// <summary>
        /// 按用户得到表单权限
        /// </summary>
        public DataTable SelectPurviewFormFieldByUser(CrmBizObjectType mainObj
            , int FormId, string userTypeId)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_PurviewCommonFormFieldByUser"))
                {

                    //@UserTypeId,@CoObject,@FormId
                    DbInstance.AddInParameter(dbCommand, "UserTypeId", DbType.String, userTypeId);
                    // CrmBizObjectTypeDBMap.ToDBString converts the business object enum into the
                    // text value that the procedure's CoObject parameter takes.
                    DbInstance.AddInParameter(dbCommand, "CoObject", DbType.String
                        , CrmBizObjectTypeDBMap.ToDBString(mainObj));
                    DbInstance.AddInParameter(dbCommand, "FormId", DbType.Int32, FormId);

                    // Only the first result table is returned; the caller reads its IsShow,
                    // IsInput and FieldName columns.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 按权限得到表单权限
        /// </summary>
        public DataTable SelectPurviewFormFieldByForm(int FormId)
        {
            try
            {
                // Returns all columns, which PurviewCommonFormField's row constructor reads in the
                // manager.
                string selectSQLString = @"select * from CRM_PurviewCommon_FormField where FormId=@FormId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(selectSQLString))
                {
                    DbInstance.AddInParameter(dbCommand, "FormId", DbType.Int32, FormId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 自定义字段设置更改
        /// </summary>
        public void UpdatePurviewFormField(string dataXml, int formId)
        {
            try
            {
                // The procedure receives the form id together with the full settings XML built by
                // PurviewFormFieldSave; the server decides which rows it replaces.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_PurviewCommonFormFieldSave"))
                {
                    DbInstance.AddInParameter(dbCommand, "@FormId", DbType.Int32, formId);
                    DbInstance.AddInParameter(dbCommand, "@SettingXML", DbType.String, dataXml);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
 
       
    }
}
