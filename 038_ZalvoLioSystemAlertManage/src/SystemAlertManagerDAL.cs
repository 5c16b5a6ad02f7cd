/*
 * Data access for the CRM_SystemAlert table and the alert stored procedures, all run through
 * DbInstance. Insert, Update, Delete and Select run inline parameterized SQL against the table.
 * The list, count, check and alerted queries call stored procedures and pass the caller's user
 * TypeID as @chvcurOp. Results come back either as the first table of a DataSet or as output
 * parameters, and SelectAlertList also stores its total row count in the filter passed in. Every
 * method uses the same handler chain: custom exceptions pass through, while database errors and
 * other errors are logged under different labels and rethrown as ProgramException.
 */
using System;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Data.Common;

namespace ZalvoLio.SystemAlertManage
{
    /// <summary>
    /// 预警设置数据访问层
    /// </summary>
    public class SystemAlertManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 添加预警设置
        /// </summary>
        /// <param name="model">实体对象</param>
        public int Insert(SystemAlertSet model)
        {
            // The existence check and the insert run as one batch keyed on the trio CoObject,
            // SubCoObject and CoObjectTypeID. @Error tells the caller which branch ran: 0 means
            // the row was inserted, 1 means a matching row was already present.
            string sqlQuery = @"
                IF NOT EXISTS(SELECT 1 FROM dbo.CRM_SystemAlert WHERE CoObject=@CoObject AND SubCoObject=@SubCoObject AND CoObjectTypeID=@CoObjectTypeID)
                BEGIN
	                INSERT INTO dbo.CRM_SystemAlert ( Subject,CoObject,SubCoObJect,CoObjectTypeID,AlertType,AlertCondition )
	                VALUES  ( @Subject,@CoObject,@SubCoObJect,@CoObjectTypeID,@AlertType,@AlertCondition)
	
	                SET @Error = 0
                END
                ELSE
                BEGIN
	                SET @Error = 1
                END
            ";
            try
            {
                // The command is disposed when the block ends, which happens after the return
                // value has been read from it.
                using (DbCommand dbCommandWrapper = DbInstance.GetSqlStringCommand(sqlQuery))
                {
                    DbInstance.AddInParameter(dbCommandWrapper, "@Subject", DbType.String, model.Subject);
                    // The enum is stored as the string produced by CrmBizObjectTypeDBMap, so
                    // Select and the stored procedures map it the same way to find these rows.
                    DbInstance.AddInParameter(dbCommandWrapper, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(model.CoObjectType));
                    DbInstance.AddInParameter(dbCommandWrapper, "@SubCoObject", DbType.String, model.SubCoObjectType);
                    DbInstance.AddInParameter(dbCommandWrapper, "@CoObjectTypeID", DbType.String, model.CoObjectTypeID);
                    DbInstance.AddInParameter(dbCommandWrapper, "@AlertType", DbType.Int32, model.AlertType);
                    DbInstance.AddInParameter(dbCommandWrapper, "@AlertCondition", DbType.String, model.AlertCondition);
                    // Receives the branch flag set by the batch; 4 is the byte size of an Int32.
                    DbInstance.AddOutParameter(dbCommandWrapper, "@Error", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommandWrapper);
                    // Read after ExecuteNonQuery so the value set by the batch is present;
                    // Convert.ToInt32 unboxes the parameter's object value.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommandWrapper, "@Error"));
                }
            }
            catch (CrmCustomException e)
            {
                // Custom exceptions pass through unchanged so their meaning reaches the business
                // layer.
                throw;
            }
            catch (DbException e)
            {
                // Database errors are logged under the data-access label with the full exception
                // text, then replaced by a ProgramException that carries only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                // Any other failure, such as a conversion error on an output value, gets the
                // unknown-error label instead.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 编辑预警设置
        /// </summary>
        /// <param name="model">实体对象</param>
        public void Update(SystemAlertSet model)
        {
            // Only Subject, AlertType and AlertCondition change, and the key columns stay as
            // inserted, so an edit cannot create a second setting for the same keys. When no row
            // matches @ID nothing changes and no error is raised.
            string sqlQuery = "UPDATE CRM_SystemAlert SET Subject=@Subject,AlertType=@AlertType,AlertCondition=@AlertCondition WHERE ID = @ID";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlQuery))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, model.Id);
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(dbCommand, "@AlertType", DbType.Int32, model.AlertType);
                    DbInstance.AddInParameter(dbCommand, "@AlertCondition", DbType.String, model.AlertCondition);
                    DbInstance.AddOutParameter(dbCommand, "@Error", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除预警设置
        /// </summary>
        /// <param name="setId">预警设置ID</param>
        public void Delete(int setId)
        {
            // Removes the setting row by ID; a missing ID affects no rows and is not reported.
            string sqlQuery = "DELETE FROM CRM_SystemAlert WHERE ID = @ID";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sqlQuery))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, setId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        public DataTable Select(CrmBizObjectType coObjectType, string subCoObjectType, string coObjectTypeId)
        {
            try
            {
                // Matches on the same three keys as Insert's duplicate check, so Insert never adds
                // a second row for them; SELECT * hands every column to the SystemAlertSet row
                // constructor.
                string sqlQuery = "SELECT * FROM dbo.CRM_SystemAlert WHERE CoObject=@CoObject AND SubCoObject=@SubCoObject AND CoObjectTypeID=@CoObjectTypeID";
                using (DbCommand dbCommandWrapper = DbInstance.GetSqlStringCommand(sqlQuery))
                {
                    DbInstance.AddInParameter(dbCommandWrapper, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObjectType));
                    DbInstance.AddInParameter(dbCommandWrapper, "@SubCoObject", DbType.String, subCoObjectType);
                    DbInstance.AddInParameter(dbCommandWrapper, "@CoObjectTypeID", DbType.String, coObjectTypeId);
                    // Only the first table of the DataSet is returned, and with no match it has
                    // zero rows rather than being null.
                    return DbInstance.ExecuteDataSet(dbCommandWrapper).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        public DataTable SelectAlertList(string curUserTypeId, SystemAlertFilter filter)
        {
            try
            {
                // The filter fields, including order type and page settings, are mapped one to one
                // onto the parameters of spCRM_SystemAlertList, and the rules that apply them live
                // in the procedure.
                using (DbCommand dbCommandWrapper = DbInstance.GetStoredProcCommand("spCRM_SystemAlertList"))
                {
                    // The current user's TypeID goes in as @chvcurOp, separate from the employee
                    // filter on the next parameter.
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvcurOp", DbType.String, curUserTypeId);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvEmployeeTypeID", DbType.String, filter.employeeTypeId);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvCoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.coObjectType));
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvSubCoObject", DbType.String, filter.subCoObjectType);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvCoObjectTypeID", DbType.String, filter.coObjectTypeId);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvStartDate", DbType.DateTime, filter.startDate);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvEndDate", DbType.DateTime, filter.endDate);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvOrderType", DbType.String, filter.orderType);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvStyleTypeID", DbType.String, filter.styleTypeID);
                    DbInstance.AddInParameter(dbCommandWrapper, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommandWrapper, "@PageSize", DbType.Int32, filter.PageSize);
                    // The procedure reports its total match count through this output.
                    DbInstance.AddOutParameter(dbCommandWrapper, "@TotalCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommandWrapper).Tables[0];
                    // Output values are read after ExecuteDataSet has consumed the results;
                    // writing the value into filter is how GetAlertList learns the total.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommandWrapper, "@TotalCount"));
                    return dt;
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        public DataTable SelectAlertCountList(string curUserTypeId, SystemAlertFilter filter)
        {
            try
            {
                // Takes the same filters as the list query minus order type and paging, and has no
                // total count output, so only the summary rows come back.
                using (DbCommand dbCommandWrapper = DbInstance.GetStoredProcCommand("spCRM_SystemAlertTotal"))
                {
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvcurOp", DbType.String, curUserTypeId);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvEmployeeTypeID", DbType.String, filter.employeeTypeId);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvCoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.coObjectType));
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvSubCoObject", DbType.String, filter.subCoObjectType);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvCoObjectTypeID", DbType.String, filter.coObjectTypeId);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvStartDate", DbType.DateTime, filter.startDate);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvEndDate", DbType.DateTime, filter.endDate);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommandWrapper).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        public bool CheckHasSetAlert(string curUserTypeId, CrmBizObjectType coObjectType, string subCoObjectType, string coObjectTypeId)
        {
            try
            {
                // The procedure's answer arrives in the @HasAlert output rather than as a result
                // set.
                using (DbCommand dbCommandWrapper = DbInstance.GetStoredProcCommand("spCRM_CheckObjectHasSetAlert"))
                {
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvcurOp", DbType.String, curUserTypeId);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvCoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObjectType));
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvSubCoObject", DbType.String, subCoObjectType);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvCoObjectTypeId", DbType.String, coObjectTypeId);
                    DbInstance.AddOutParameter(dbCommandWrapper, "@HasAlert", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dbCommandWrapper);
                    // Only a value of 1 counts as set; 0 or any other number gives false.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommandWrapper, "@HasAlert")) == 1;
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        public DataTable GetAlertedList(string curUserTypeId, CrmBizObjectType coObjectType, string subCoObjectType, string coObjectTypeIds)
        {
            try
            {
                // All ids go in as one string in @chvTypeIDS, and the business layer turns each
                // returned row into a SystemAlertInfo.
                using (DbCommand dbCommandWrapper = DbInstance.GetStoredProcCommand("spCRM_GetObjectIsAlerted"))
                {
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvcurOp", DbType.String, curUserTypeId);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvCoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObjectType));
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvSubCoObject", DbType.String, subCoObjectType);
                    DbInstance.AddInParameter(dbCommandWrapper, "@chvTypeIDS", DbType.String, coObjectTypeIds);
                    // The first result table is returned as is, without any conversion here.
                    return DbInstance.ExecuteDataSet(dbCommandWrapper).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
    }
}
