/*
 * Reads, writes and deletes the rows that link employees to a business object's flow, for four
 * object kinds: Activity, Fee, Order and Contract. The three switch helpers at the end map each
 * kind to its co-employee table, its object-key column and its select list. The SQL-building
 * methods take table and column names from those helpers, so for any other kind the helper throws
 * inside the caller's try block before a command is built. Signing and saving instead pass their
 * values to stored procedures. Every data method wraps errors the same way: CrmCustomException is
 * rethrown unchanged, while DbException and any other exception are logged with a resource message
 * and replaced by a ProgramException that carries only the original message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    public class FlowCoEmployeeManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Returns the co-employee row whose primary key is id, or an empty table when none
        /// matches. The left join to CRM_Employee on EmployeeTypeID = TypeID adds the employee's
        /// name as CoEmployeeName, and it leaves that column null when no employee matches.
        /// </summary>
        public DataTable SelectList(CrmBizObjectType cObjectType, int id)
        {
            try
            {
                // The alias a is required because every list from GetSelectListByCobjectType
                // prefixes its columns with "a.". That list renames the kind's key column to
                // CoTypeID, so callers read the same column name for all four kinds.
                string sql = string.Format("select {0},b.Name AS CoEmployeeName from {1} AS a left join CRM_Employee AS b on a.EmployeeTypeID=b.TypeID where a.[ID]=@ID"
                    , this.GetSelectListByCobjectType(cObjectType)
                    , this.GetTableNameByCobjectType(cObjectType));

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "ID", DbType.Int32, id);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns every co-employee row for one business object, matched by its key in the kind's
        /// key column. When flowCoTYpe has a value, only rows whose Style equals its database
        /// string are returned; a null flowCoTYpe returns all styles.
        /// </summary>
        public DataTable SelectList(CrmBizObjectType cObjectType, string cObjectId, FlowCoEmployeeType? flowCoTYpe)
        {
            try
            {
                // Placeholder {2} is the bracketed key column. For example, Fee produces "where
                // [FeeTypeID]=@CObjectId".
                string sql = string.Format("select {0},b.Name AS CoEmployeeName from {1} AS a left join CRM_Employee AS b on a.EmployeeTypeID=b.TypeID where {2}=@CObjectId"
                    , this.GetSelectListByCobjectType(cObjectType)
                    , this.GetTableNameByCobjectType(cObjectType)
                    , this.GetCoFiledByCobjectType(cObjectType));

                if (flowCoTYpe != null)
                    sql += " and a.Style=@Style";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "CObjectId", DbType.String, cObjectId);
                    if (flowCoTYpe != null)
                        this.DbInstance.AddInParameter(cmd, "Style", DbType.String, FlowCoEmployeeTypeDBMap.ToDBString(flowCoTYpe.Value));

                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}",UILang.Base.DATA_ACCESS_ERROR,dbe));

                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Sends one employee's opinion and remark for a flow object to spCRM_FlowCheckAndSign.
        /// Nothing is read back.
        /// </summary>
        public void CheckAndSign(FlowCoEmployeeInfo coemp)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_FlowCheckAndSign"))
                {
                    this.DbInstance.AddInParameter(cmd, "CoType", DbType.String, coemp.CoObjectType);
                    this.DbInstance.AddInParameter(cmd, "CoTypeID", DbType.String, coemp.CoObjectID);
                    // Style is converted with FlowCoEmployeeTypeDBMap.ToDBString, the same mapping
                    // the queries and deletes use to filter, so the value written here is the
                    // value they compare against.
                    this.DbInstance.AddInParameter(cmd, "Style", DbType.String, FlowCoEmployeeTypeDBMap.ToDBString(coemp.FlowCoEmployeeType));
                    this.DbInstance.AddInParameter(cmd, "Opinion", DbType.String, coemp.Opinion);
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, coemp.EmployeeTypeID);
                    this.DbInstance.AddInParameter(cmd, "Remark", DbType.String, coemp.Remark);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Saves the employee list for one object and one flow style through
        /// spCRM_SaveFlowCoEmployeeInfo. The employee keys arrive as the single string employees
        /// and are passed on as-is; this method does not split or check them.
        /// </summary>
        public void InsertOrUpdate(CrmBizObjectType coobj, string coobjecttypeid, FlowCoEmployeeType emptype, string employees)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SaveFlowCoEmployeeInfo"))
                {
                    this.DbInstance.AddInParameter(cmd, "CoType", DbType.String, coobj);
                    this.DbInstance.AddInParameter(cmd, "CoTypeID", DbType.String, coobjecttypeid);
                    this.DbInstance.AddInParameter(cmd, "Style", DbType.String, FlowCoEmployeeTypeDBMap.ToDBString(emptype));
                    this.DbInstance.AddInParameter(cmd, "@EmployeeTypeIDs", System.Data.DbType.String, employees);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Deletes rows by primary key and returns what was removed. The batch first selects
        /// EmployeeTypeID and the object key (as RESID) for those ids, then deletes them, so the
        /// returned table lists the rows as they were just before deletion.
        /// </summary>
        public DataTable DeleteById(CrmBizObjectType cObjectType, List<int> ids)
        {
            try
            {
                // The ids are ints, so they are joined straight into the text, and placeholder {2}
                // appears in both statements. For example, ids [3, 7] put "[ID] IN (3,7)" in both
                // the select and the delete. An empty list yields "IN ()", which the database does
                // not accept, so callers must pass at least one id.
                string sql = string.Format("select EmployeeTypeID,{1} AS RESID from {0} where [ID] IN ({2});delete {0} where [ID] IN ({2})"
                    , this.GetTableNameByCobjectType(cObjectType)
                    , this.GetCoFiledByCobjectType(cObjectType)
                    , string.Join(",", ids.ToArray()));

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Only the select produces a result set, so Tables[0] holds the rows that were
                    // deleted.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Deletes one object's co-employee rows and returns their EmployeeTypeID and key (as
        /// RESID), as DeleteById does. The rows can be narrowed by Style and by employee keys. A
        /// null or empty employeeIds applies no employee filter, so every row for the object (and
        /// for the Style, if given) is removed.
        /// </summary>
        public DataTable DeleteByCobject(CrmBizObjectType cObjectType, string cObjectId, FlowCoEmployeeType? flowCoType,string[] employeeIds=null)
        {
            try
            {
                string selectsql = string.Format("select EmployeeTypeID,{1} AS RESID from {0} where {1}=@CObjectId"
                    , this.GetTableNameByCobjectType(cObjectType)
                    , this.GetCoFiledByCobjectType(cObjectType));

                string delesql = string.Format("delete {0} where {1}=@CObjectId"
                        , this.GetTableNameByCobjectType(cObjectType)
                        , this.GetCoFiledByCobjectType(cObjectType));

                // Each filter is appended to both statements, so the returned rows are exactly the
                // rows the delete removes.
                if (flowCoType != null)
                {
                    selectsql += " and [Style]=@Style";
                    delesql += " and [Style]=@Style";
                }

                string[] empParams = null;
                if (employeeIds != null && employeeIds.Length > 0)
                {
                    empParams = new string[employeeIds.Length];
                    for (int i = 0; i < employeeIds.Length; i++)
                        empParams[i] = "@EmployeeTypeID" + i;
                    string empids = string.Join(",", empParams);
                    selectsql = selectsql + " and [EmployeeTypeID] in (" + empids + ")";
                    delesql = delesql + " and [EmployeeTypeID] in (" + empids + ")";
                }

                // Both statements run as one command, with the select first. Reversing the order
                // would return an empty table, because the rows would already be gone.
                selectsql = selectsql + ";" + delesql;

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(selectsql))
                {
                    // The value bound is the result of StringExt.ReplaceSqlInjectChar, not
                    // cObjectId as given. Any change that helper makes therefore also changes
                    // which rows match; SelectList binds its key unchanged.
                    this.DbInstance.AddInParameter(cmd, "CObjectId", DbType.String, StringExt.ReplaceSqlInjectChar(cObjectId));
                    if (flowCoType != null)
                        this.DbInstance.AddInParameter(cmd, "Style", DbType.String, FlowCoEmployeeTypeDBMap.ToDBString(flowCoType.Value));
                    if (empParams != null)
                    {
                        for (int i = 0; i < empParams.Length; i++)
                            this.DbInstance.AddInParameter(cmd, empParams[i], DbType.String, employeeIds[i]);
                    }

                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Runs two queries. The first resolves the numeric ID of the Fee or Activity with key
        /// typeId; any other kind throws. The second returns the records of that same kind linked
        /// to it through CRM_CoObject, where the object is side A, both sides are that kind, and
        /// the linked record's ID is lower than the resolved ID.
        /// </summary>
        public DataTable SelectSignHistory(string typeId, CrmBizObjectType objectType)
        {
            try
            {
                int id = 0;
                string sql = "";
                switch (objectType)
                {
                    case CrmBizObjectType.Fee:
                        sql = "Select [ID] from CRM_Fee where TypeID=@typeId";
                        break;
                    case CrmBizObjectType.Activity:
                        sql = "Select [ID] from CRM_Activity where TypeID=@typeId";
                        break;
                    default:
                        throw new BusinessException("业务类型错误！");
                }

                using (DbCommand idCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(idCommand, "@typeId", DbType.String, typeId);
                    // Rows[0] assumes the lookup found a row. If no record has this key, the
                    // indexing throws and the general catch turns it into a ProgramException. The
                    // (int) cast also requires the ID column to come back as an int.
                    id = (int)DbInstance.ExecuteDataSet(idCommand).Tables[0].Rows[0]["ID"];
                }
                // Only Fee and Activity pass the switch above, so objectType.ToString() is "Fee"
                // or "Activity". That single name forms the table CRM_Fee or CRM_Activity and also
                // fills both the ObjectA and ObjectB literals.
                sql = string.Format(@"Select b.* From CRM_CoObject as a 
					    Left Join CRM_{0} as b on a.ObjectBTypeID = b.TypeID 
                        Where a.ObjectA='{0}' and a.ObjectB='{0}' and a.ObjectATypeID = @typeId and b.[ID]<@id"
                        ,objectType.ToString());

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {                  
                    this.DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    this.DbInstance.AddInParameter(cmd, "@id", DbType.Int32, id);
                    
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns one object's Receiver rows that have no opinion yet. The key column is chosen
        /// only for Activity and Fee.
        /// </summary>
        public DataTable SelectReceiver(string typeId, CrmBizObjectType objectType)
        {
            try
            {
                string coField = "";
                if (objectType == CrmBizObjectType.Activity)
                    coField = "activityTypeID";
                else if (objectType == CrmBizObjectType.Fee)
                    coField = "feeTypeID";

                // isnull(opinion,'Null')='Null' matches rows whose opinion is NULL, and also rows
                // whose opinion is the literal text Null. Style is compared with the literal
                // 'Receiver' here instead of going through FlowCoEmployeeTypeDBMap.
                string sql = string.Format("select * from {0} where  isnull(opinion,'Null')='Null' and style='Receiver' and {1}=@typeId", this.GetTableNameByCobjectType(objectType), coField);

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));

                throw new ProgramException(dbe.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Maps a kind to its co-employee table. The three helpers below must cover the same kinds;
        /// a kind added to only one of them still throws when the others are asked for it.
        /// </summary>
        public string GetTableNameByCobjectType(CrmBizObjectType t)
        {
            switch (t)
            {
                case CrmBizObjectType.Activity:
                    return "CRM_ActivityCoEmployee";
                case CrmBizObjectType.Fee:
                    return "CRM_FeeCoEmployee";
                case CrmBizObjectType.Order:
                    return "CRM_ProPriceCoEmployee";
                case CrmBizObjectType.Contract:
                    return "CRM_ContractCoEmployee";
                default:
                    throw new BusinessException(FlowManage.FLOWCOEMPLOYEEINFO_UNSUPORTTYPE);
            }
        }

        /// <summary>
        /// Returns the kind's object-key column, already bracketed and without a table alias, so it
        /// fits both the aliased joins and the unaliased select and delete statements.
        /// </summary>
        public string GetCoFiledByCobjectType(CrmBizObjectType t)
        {
            switch (t)
            {
                case CrmBizObjectType.Activity:
                    return "[ActivityTypeID]";
                case CrmBizObjectType.Fee:
                    return "[FeeTypeID]";
                case CrmBizObjectType.Order:
                    return "[ProPriceTypeID]";
                case CrmBizObjectType.Contract:
                    return "[ContractTypeID]";
                default:
                    throw new BusinessException(FlowManage.FLOWCOEMPLOYEEINFO_UNSUPORTTYPE);
            }
        }

        /// <summary>
        /// Returns the column list for alias a. The four lists differ only in which key column is
        /// renamed CoTypeID, so their result tables have the same column names.
        /// </summary>
        public string GetSelectListByCobjectType(CrmBizObjectType t)
        {
            switch (t)
            {
                case CrmBizObjectType.Activity:
                    return "a.[ID],a.[ActivityTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.Fee:
                    return "a.[ID],a.[FeeTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.Order:
                    return "a.[ID],a.[ProPriceTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.Contract:
                    return "a.[ID],a.[ContractTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                default:
                    throw new BusinessException(FlowManage.FLOWCOEMPLOYEEINFO_UNSUPORTTYPE);
            }
        }
    }
}
