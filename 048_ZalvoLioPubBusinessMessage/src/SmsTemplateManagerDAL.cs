/*
 * Reads and writes SMS template rows in CRM_MobileMsgTemp through the Enterprise Library database
 * object DbInstance. Each method builds one SQL command, fills it from a SmsTemplateInfo, an id or
 * an id list, and runs it. All methods handle errors the same way. CrmCustomException passes up
 * unchanged; DbException is logged with the data-access text and any other exception with the
 * unknown-error text, and both are rethrown as ProgramException built from the message.
 * SmsTemplateManager decides when these writes happen; this class calls no remote service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// Data-access layer on CrmDalBase; it keeps no fields of its own between calls.
    /// </summary>
    public class SmsTemplateManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 新增短信模板
        /// </summary>
        /// <param name="item">短信模板对象</param>
        public void Insert(SmsTemplateInfo item)
        {
            // The insert and the identity read run as one batch, so @@IDENTITY refers to the row
            // just inserted. Its value comes back through the TemplateID output parameter.
            string sql = "insert into CRM_MobileMsgTemp([EmployeeTypeID],[TempName],[TempContent],[TempCoObject],[TenentTempId],[TenentTempContent],[IsTenentMarketSms]) values (@EmployeeTypeID,@TempName,@TempContent,@TempCoObject,@TenentTempId,@TenentTempContent,@IsTenentMarketSms);SET @TemplateID=@@IDENTITY;";
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "EmployeeTypeID", DbType.String, item.EmployeeTypeID);
                    DbInstance.AddInParameter(command, "TempName", DbType.String, item.Name);
                    DbInstance.AddInParameter(command, "TempContent", DbType.String, item.Content);
                    // TemplateCoObject must have a value, and its enum name is stored as text,
                    // e.g. SMS_OTHER becomes 'SMS_OTHER'. Reading Value on null throws
                    // InvalidOperationException, which the last catch wraps as ProgramException.
                    DbInstance.AddInParameter(command, "TempCoObject", DbType.String, item.TemplateCoObject.Value.ToString());
                    // The nullable TenentTempId is passed as it is.
                    DbInstance.AddInParameter(command, "TenentTempId", DbType.Int32, item.TenentTempId);
                    DbInstance.AddInParameter(command, "TenentTempContent", DbType.String, item.TenentTempContent);
                    DbInstance.AddInParameter(command, "IsTenentMarketSms", DbType.Boolean, item.IsTenentMarketSms);
                    DbInstance.AddOutParameter(command, "TemplateID", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(command);
                    // The generated ID is written back onto the passed object, so callers can use
                    // it after Insert returns.
                    item.ID = Convert.ToInt32(DbInstance.GetParameterValue(command, "TemplateID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改短信模板
        /// </summary>
        /// <param name="item">短信模板对象</param>
        public void Update(SmsTemplateInfo item)
        {
            try
            {
                string updateSql;
                if (item.TemplateCoObject.HasValue)
                {
                    
                    // Types other than SMS_OTHER, SMS_TITLE and SMS_API are kept as one template
                    // per type. The row is found by TempCoObject, not by ID, and inserted if none
                    // exists yet.
                    if (item.TemplateCoObject.Value != SmsTemplateCoObject.SMS_OTHER &&
                        item.TemplateCoObject.Value != SmsTemplateCoObject.SMS_TITLE &&
                        item.TemplateCoObject.Value != SmsTemplateCoObject.SMS_API)
                    {
                        // This upsert leaves IsTenentMarketSms unchanged on update and unset on
                        // insert, and sets EmployeeTypeID only when inserting.
                        updateSql = @"IF EXISTS(SELECT 1 FROM CRM_MobileMsgTemp WHERE TempCoObject=@TempCoObject)
	                                UPDATE CRM_MobileMsgTemp 
                                        SET TempName=@TempName,TempContent=@TempContent,TenentTempId=@TenentTempId,TenentTempContent=@TenentTempContent 
                                        WHERE TempCoObject=@TempCoObject
                               ELSE
	                                INSERT CRM_MobileMsgTemp(EmployeeTypeID,TempName,TempContent,TempCoObject,TenentTempId,TenentTempContent)
					                                VALUES(@EmployeeTypeID,@TempName,@TempContent,@TempCoObject,@TenentTempId,@TenentTempContent)";
                        using (DbCommand command = DbInstance.GetSqlStringCommand(updateSql))
                        {
                            DbInstance.AddInParameter(command, "EmployeeTypeID", DbType.String, item.EmployeeTypeID);
                            // A null or empty name is stored as an empty string here, unlike in
                            // the ID-based update below.
                            DbInstance.AddInParameter(command, "TempName", DbType.String, string.IsNullOrEmpty(item.Name) ? "" : item.Name);
                            DbInstance.AddInParameter(command, "TempContent", DbType.String, item.Content);
                            DbInstance.AddInParameter(command, "TempCoObject", DbType.String, item.TemplateCoObject.Value.ToString());
                            DbInstance.AddInParameter(command, "TenentTempId", DbType.Int32, item.TenentTempId);
                            DbInstance.AddInParameter(command, "TenentTempContent", DbType.String, item.TenentTempContent);

                            DbInstance.ExecuteNonQuery(command);
                        }
                        // Returning here keeps the ID-based update below from also running.
                        return;
                    }                   
                }
                
                 // Templates with no type, or of type SMS_OTHER, SMS_TITLE or SMS_API, are updated
                 // by ID; their TempCoObject is left unchanged.
                 updateSql = "Update CRM_MobileMsgTemp set [EmployeeTypeID]=@EmployeeTypeID,[TempName]=@TempName,[TempContent]=@TempContent,[TenentTempId]=@TenentTempId,[TenentTempContent]=@TenentTempContent,[IsTenentMarketSms]=@IsTenentMarketSms where ID=@ID";
                using (DbCommand command = DbInstance.GetSqlStringCommand(updateSql))
                {
                    DbInstance.AddInParameter(command, "ID", DbType.String, item.ID);
                    DbInstance.AddInParameter(command, "EmployeeTypeID", DbType.String, item.EmployeeTypeID);
                    DbInstance.AddInParameter(command, "TempName", DbType.String, item.Name);
                    DbInstance.AddInParameter(command, "TempContent", DbType.String, item.Content);
                    DbInstance.AddInParameter(command, "TenentTempId", DbType.Int32, item.TenentTempId);
                    DbInstance.AddInParameter(command, "TenentTempContent", DbType.String, item.TenentTempContent);
                    DbInstance.AddInParameter(command, "IsTenentMarketSms", DbType.Boolean, item.IsTenentMarketSms);

                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 从数据库中获取短信模板列表
        /// </summary>
        /// <param name="EmployeeTypeID">员工类型ID</param>
        /// <param name="tempObject">模板对象</param>
        /// <returns></returns>
        public DataTable SelectTempInfoList(string EmployeeTypeID,SmsTemplateCoObject tempObject )
        {
            string query = "select * from CRM_MobileMsgTemp";
            // SMS_OTHER templates are also filtered by employee type, while any other type returns
            // all its rows regardless of EmployeeTypeID. The enum name is written into the text,
            // e.g. SMS_TITLE gives "where TempCoObject='SMS_TITLE'".
            if (tempObject == SmsTemplateCoObject.SMS_OTHER)
            {
                query += " where EmployeeTypeID=@EmployeeTypeID and TempCoObject='" + SmsTemplateCoObject.SMS_OTHER + "'";
            }
            else
            {
                query += " where TempCoObject='" + tempObject.ToString() + "'";
            }
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(query))
                {
                    // The parameter is added in both cases, but only the SMS_OTHER query refers to
                    // it.
                    DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, EmployeeTypeID);
                    // Tables[0] is the single result set; no match gives a table with no rows, not
                    // null.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Same type filter as SelectTempInfoList with no employee-type condition, so every row of
        /// the given type is returned.
        /// </summary>
        public DataTable SelectTempInfoList2(SmsTemplateCoObject tempObject)
        {
            string query = "select * from CRM_MobileMsgTemp";
            query += " where TempCoObject='" + tempObject.ToString() + "'";
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(query))
                {
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns a table with zero or one row; SmsTemplateManager.GetTemplateInfo treats zero
        /// rows as not found.
        /// </summary>
        public DataTable SelectTempInfo(int id)
        {
            string query = "select * from CRM_MobileMsgTemp where ID =@id";

            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(query))
                {
                    DbInstance.AddInParameter(command, "id", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Loads the rows for a set of business ids, which GetTencentTempIdList uses to find their
        /// Tencent ids.
        /// </summary>
        public DataTable SelectTempList(List<int> lstId)
        {
            try
            {
                // Builds a comma list from the ids, e.g. [3, 4, 7] gives "3,4,7"; the last id gets
                // no trailing comma.
                string strIDs = "";
                for (int i = 0; i < lstId.Count; i++)
                {
                    if(i == lstId.Count - 1)
                    {
                        strIDs += lstId[i].ToString();
                        continue;
                    }
                    strIDs += lstId[i].ToString() + ",";                    
                }
                // Ids with no matching row are simply absent from the result.
                string query = string.Format("select * from CRM_MobileMsgTemp where ID in ({0})", strIDs);
                using (DbCommand command = DbInstance.GetSqlStringCommand(query))
                {
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }

            catch (CrmCustomException)
            {

                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 删除短信模板(批量)
        /// </summary>
        /// <param name="lstId">ID列表对象</param>
        public void Delete(List<int> lstId)
        {
            try
            {
                // Same comma list as SelectTempList, built with string.Join, so all listed rows
                // are removed in one statement.
                string sql = "Delete from CRM_MobileMsgTemp where id in(" + string.Join(",", lstId) + ")";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
