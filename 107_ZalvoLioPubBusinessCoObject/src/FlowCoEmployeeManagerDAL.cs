/*
 * Reads, saves and deletes the co-employee rows attached to business records, such as activities,
 * fees and contracts, with one co-employee table per business type. The three helpers at the end
 * map a CrmBizObjectType to a table name, to the column linking a row to its business record, and
 * to a select list, and most queries are assembled from them. Saving and sign-off go through
 * stored procedures. Reading and deleting use SQL built here, and the deletes return the rows they
 * remove. Every public data method shares one error pattern: CrmCustomException passes through
 * unchanged, while database and other exceptions are logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
//framework
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CoObject
{
    /// <summary>
    /// Data access class built on CrmDalBase, which supplies the DbInstance database wrapper and
    /// the Logger used by every method below. It keeps no state of its own, so each call builds its
    /// own command.
    /// </summary>
    public class FlowCoEmployeeManagerDAL : CrmDalBase
    {
        

        #region 流程协办人

        /// <summary>
        /// Returns the co-employee row with the given primary key, plus the employee's name. The
        /// left join on CRM_Employee keeps the row even when no employee matches, and
        /// CoEmployeeName is then null. If no row has that ID, the returned table is empty.
        /// </summary>
        public DataTable SelectList(CrmBizObjectType cObjectType, int id)
        {
            try
            {
                // For Fee this becomes "select a.[ID],a.[FeeTypeID] AS CoTypeID ,... ,b.Name AS
                // CoEmployeeName from CRM_FeeCoEmployee AS a left join CRM_Employee AS b ... where
                // a.[ID]=@ID". An unsupported type makes the helpers throw BusinessException
                // before any command is created.
                string sql = string.Format( "select {0},b.Name AS CoEmployeeName from {1} AS a left join CRM_Employee AS b on a.EmployeeTypeID=b.TypeID where a.[ID]=@ID", GetSelectListByCobjectType(cObjectType),GetTableNameByCobjectType(cObjectType));
                using (DbCommand dbcommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbcommand, "ID", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                // Exceptions the application raises itself are rethrown as they are, keeping their
                // type and stack trace. This clause must stay ahead of the general Exception
                // clause, or those exceptions would be logged and wrapped as well.
                throw;
            }
            catch (DbException err)
            {
                // The full exception text goes to the log under the data-access message. Callers
                // receive only a ProgramException carrying the message, not the original
                // DbException.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message);
            }
            catch (Exception err)
            {
                // Any other failure is logged under the unknown-error message and wrapped the same
                // way. This includes a BusinessException from the helpers unless it is a
                // CrmCustomException.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err.ToString()));
                throw new ProgramException(err.Message);

            }
 
        }
        
        /// <summary>
        /// cObjectId--业务id   flowCoTYpe--是null就是全部，不null就检索指定类型
        /// </summary>
        public DataTable SelectList(CrmBizObjectType cObjectType, string cObjectId,FlowCoEmployeeType? flowCoTYpe)
        {
            // Lists the co-employees of one business record, optionally narrowed to one
            // co-employee type (Style).
            try
            {
                // The WHERE column comes from GetCoFiledByCobjectType and has no alias prefix, for
                // example "where [ActivityTypeID]=@CObjectId" for Activity. This works because
                // that column exists only in table a.
                string sql = string.Format("select {0},b.Name AS CoEmployeeName from {1} AS a left join CRM_Employee AS b on a.EmployeeTypeID=b.TypeID where {2}=@CObjectId",GetSelectListByCobjectType(cObjectType),GetTableNameByCobjectType(cObjectType),GetCoFiledByCobjectType(cObjectType));
                // The Style clause here and the Style parameter below sit behind the same null
                // test. Change both together, or the command will hold an undeclared variable or
                // an unused parameter.
                if (flowCoTYpe != null)
                {
                    sql += " and a.Style=@Style";
                }

                using (DbCommand dbcommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbcommand, "CObjectId", DbType.String, cObjectId);
                    if (flowCoTYpe != null)
                    {
                        // The enum is stored as text, so it is converted with ToDBString, and the
                        // same conversion is used wherever Style is written or filtered.
                        DbInstance.AddInParameter(dbcommand, "Style", DbType.String, flowCoTYpe.Value.ToDBString());
                    }
                    return DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message);
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err.ToString()));
                throw new ProgramException(err.Message);

            }

        }

        public int CheckAndSign(FlowCoEmployeeInfo coemp)
        {
            try
            {

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_FlowCheckAndSign"))
                {
                    // CoObjectType goes in as the value itself. Style, by contrast, is converted
                    // with ToDBString.
                    DbInstance.AddInParameter(dbCommand, "CoType", DbType.String,coemp.CoObjectType);
                    DbInstance.AddInParameter(dbCommand, "CoTypeID", DbType.String, coemp.CoObjectID);
                    DbInstance.AddInParameter(dbCommand, "Style", DbType.String,coemp.FlowCoEmployeeType.ToDBString());
                    DbInstance.AddInParameter(dbCommand, "Opinion", DbType.String,coemp.Opinion);
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, coemp.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "Remark", DbType.String, coemp.Remark);
                    
                    // LastModifyDate goes to the procedure as a DateTime, unlike the other inputs,
                    // which all go in as strings.
                    DbInstance.AddInParameter(dbCommand, "LastModifyDate", DbType.DateTime, coemp.LastModifyDate);
                    // An Int32 output parameter of size 4. It is read back only after
                    // ExecuteNonQuery has run.
                    DbInstance.AddOutParameter(dbCommand, "@ErrorCode", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(dbCommand);
                    // If the procedure leaves @ErrorCode as NULL, Convert.ToInt32 throws
                    // InvalidCastException. That is caught by the general clause and surfaces as
                    // ProgramException.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ErrorCode"));
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message);
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err.ToString()));
                throw new ProgramException(err.Message);

            }

        }

        /// <summary>
        /// 业务的协办人是company表里的数据，一次性传进来删除添加修改
        /// </summary>
        public void InsertOrUpdate(CrmBizObjectType coobj, string coobjecttypeid, FlowCoEmployeeType emptype, string employees, string Remark = null)
        {
            // Hands the whole set of co-employees of one type for one business record to a stored
            // procedure in a single call. The method itself runs no SQL and returns nothing.
            try
            {

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SaveFlowCoEmployeeInfo"))
                {
                    // The business type enum is passed directly as the CoType string parameter.
                    // This is unlike Style on the next lines, which goes through ToDBString.
                    DbInstance.AddInParameter(dbCommand, "CoType", DbType.String,coobj);
                    DbInstance.AddInParameter(dbCommand, "CoTypeID", DbType.String, coobjecttypeid);
                    DbInstance.AddInParameter(dbCommand, "Style", DbType.String, emptype.ToDBString());

                    // All employee ids travel in this one string. Their format and splitting are
                    // handled by the procedure.
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeIDs", DbType.String, employees);
                    // Remark is optional and defaults to null when the caller omits it.
                    DbInstance.AddInParameter(dbCommand, "Remark", DbType.String ,Remark);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message);
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err.ToString()));
                throw new ProgramException(err.Message);

            }

        }

        /// <summary>
        /// 为已有协办人添加检查人，用于知会流程的协办人是审批人，添加时只能添加检查人
        /// </summary>
        public void AddCheckOrSignCoEmployee(CrmBizObjectType coobj, string coobjecttypeid, FlowCoEmployeeType emptype, string employees)
        {
            // Calls a different procedure from InsertOrUpdate with the same first four parameters
            // and no Remark, to add co-employees to a record's existing ones.
            try
            {

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SaveAddFlowCoEmployeeInfo"))
                {
                    DbInstance.AddInParameter(dbCommand, "CoType", DbType.String, coobj);
                    DbInstance.AddInParameter(dbCommand, "CoTypeID", DbType.String, coobjecttypeid);
                    DbInstance.AddInParameter(dbCommand, "Style", DbType.String, emptype.ToDBString());

                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeIDs", DbType.String, employees);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message);
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err.ToString()));
                throw new ProgramException(err.Message);

            }

        }

        /// <summary>
        /// 方法返回EmployeeTypeId和资源ID，RESID，
        /// </summary>
        public DataTable DeleteById(CrmBizObjectType cObjectType, List<int> ids)
        {
            // Deletes co-employee rows by primary key and returns, for each deleted row, its
            // EmployeeTypeID and its business-record link aliased as RESID.
            try
            {
                // Two statements run in one batch, and the select runs first, so it returns the
                // rows as they were before the delete. For ids [3,7] on Fee, the batch reads
                // "select EmployeeTypeID,[FeeTypeID] AS RESID from CRM_FeeCoEmployee where [ID] IN
                // (3,7);delete CRM_FeeCoEmployee where [ID] IN (3,7)". An empty list produces "IN
                // ()", which the server rejects, and the caller then gets a ProgramException.
                string sql = string.Format("select EmployeeTypeID,{1} AS RESID from {0} where [ID] IN ({2});delete {0} where [ID] IN ({2})", GetTableNameByCobjectType(cObjectType), GetCoFiledByCobjectType(cObjectType), String.Join(",", ids));
                using (DbCommand dbcommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Tables[0] holds the select's result. The delete adds no result set.
                    return DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message);
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err.ToString()));
                throw new ProgramException(err.Message);

            }
        }

        /// <summary>
        /// 根据coobject删除会签人，可以指定某一类会签人，会返回被删除的会签人员（主要用于消息）
        /// </summary>
        public DataTable DeleteByCobject(CrmBizObjectType cObjectType, string cObjectId, FlowCoEmployeeType? flowCoType, string[] employeeIds=null)
        {
            // Deletes the co-employees of one business record, optionally only one Style and only
            // the given employee ids. It returns the deleted rows' EmployeeTypeID and RESID, so
            // callers can see who was removed.
            try
            {

                // The select and the delete are built side by side and get the same filters
                // appended. This keeps the returned rows identical to the rows removed.
                string sql = string.Format("select EmployeeTypeID,{1} AS RESID from {0} where {1}=@CObjectId",GetTableNameByCobjectType(cObjectType),GetCoFiledByCobjectType(cObjectType));
                string deletesql = string.Format("delete {0} where {1}=@CObjectId", GetTableNameByCobjectType(cObjectType), GetCoFiledByCobjectType(cObjectType));

                if (flowCoType != null)
                {
                    sql += " and [Style]=@Style";
                    deletesql += " and [Style]=@Style";
                }
                // A null or empty employeeIds array adds no filter, so every employee matching the
                // other filters is deleted.
                if (employeeIds != null && employeeIds.Length > 0)
                {
                    // One numbered placeholder is made per employee id. For ["E1","E2"] both
                    // statements gain " and [EmployeeTypeID] in (@typeID0,@typeID1)".
                    List<string> placeholders=new List<string>();
                    for (int i = 0; i < employeeIds.Length; i++)
                    {
                        placeholders.Add(string.Format("@typeID{0}",i));
                    }
                    sql += " and [EmployeeTypeID] in (" + String.Join(",", placeholders) + ")";
                    deletesql += " and [EmployeeTypeID] in (" + String.Join(",", placeholders) + ")";
                }
                // The statements are joined with ";", select first, so they run as one batch and
                // the first result set is the pre-delete snapshot.
                sql+=";"+deletesql;
                using (DbCommand dbcommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // cObjectId is passed through StringExt.ReplaceSqlInjectChar before binding,
                    // so the comparison uses the transformed value. The other methods bind their
                    // ids as given.
                    DbInstance.AddInParameter(dbcommand, "CObjectId", DbType.String, StringExt.ReplaceSqlInjectChar(cObjectId));
                    if (flowCoType != null)
                    {
                        DbInstance.AddInParameter(dbcommand, "Style", DbType.String,flowCoType.Value.ToDBString());
                    }
                    if (employeeIds != null && employeeIds.Length > 0)
                    {
                        for (int i = 0; i < employeeIds.Length; i++)
                        {
                            // The parameter index i must match the placeholder index built above.
                            // That way @typeID0 receives employeeIds[0], and so on.
                            DbInstance.AddInParameter(dbcommand, string.Format("typeID{0}", i),DbType.String,employeeIds[i]);
                        }
                    }
                    return DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message);
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err.ToString()));
                throw new ProgramException(err.Message);

            }
        }

        #endregion

        #region 历史原案检索

        /// <summary>
        /// Returns the earlier records linked to one Activity, Fee or Contract. It first finds the
        /// record's numeric ID from its TypeID, then selects linked records of the same type whose
        /// ID is smaller. Any other type throws BusinessException before any query runs.
        /// </summary>
        public DataTable SelectSignHistory(string typeId, CrmBizObjectType objectType)
        {
            try
            {
                // id is filled by the first query and bound as @id in the second.
                int id=0;
                string sql = ""; 
                switch (objectType)
                {
                    case CrmBizObjectType.Activity:
                        sql = "Select [ID] from CRM_Activity where TypeID=@typeId";
                        break;
                    case CrmBizObjectType.Fee:
                        sql = "Select [ID] from CRM_Fee where TypeID=@typeId";
                        break;
                    case CrmBizObjectType.Contract:
                        sql = "Select [ID] from CRM_ContractManage where TypeID=@typeId";
                        break;
                    default:
                        throw new BusinessException("业务类型错误！");
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    // The first matching row is used. If no row matches, Rows[0] throws, which the
                    // general clause turns into a ProgramException. The (int) cast also requires
                    // the ID column to come back as an int.
                    id = (int)DbInstance.ExecuteDataSet(dbCommand).Tables[0].Rows[0]["ID"];
                }
                switch (objectType)
                {
                    case CrmBizObjectType.Fee:
                    case CrmBizObjectType.Activity:
                        // The enum name serves both as the table suffix and as the ObjectA/ObjectB
                        // literal. For Fee this gives "Left Join CRM_Fee" and "a.ObjectA='Fee' and
                        // a.ObjectB='Fee'". No ORDER BY is applied on this branch.
                        sql = string.Format(@"Select b.* From CRM_CoObject as a 
					    Left Join CRM_{0} as b on a.ObjectBTypeID = b.TypeID 
                        Where a.ObjectA='{0}' and a.ObjectB='{0}' and a.ObjectATypeID = @typeId and b.[ID]<@id", objectType.ToString());
                        break;
                    case CrmBizObjectType.Contract:
                        // Contract differs: the joined table is CRM_ContractManage, while the link
                        // rows still use 'Contract'. Its results are ordered by the link's
                        // CreateDate, newest first.
                        sql = string.Format(@"Select b.* From CRM_CoObject as a 
					    Left Join CRM_{1} as b on a.ObjectBTypeID = b.TypeID 
                        Where a.ObjectA='{0}' and a.ObjectB='{0}' and a.ObjectATypeID = @typeId and b.[ID]<@id  ORDER BY a.CreateDate DESC  ", objectType.ToString(),"ContractManage");
                        break;
                    default:
                        throw new BusinessException("业务类型错误！");
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    // The ID found by the first query bounds the result, since b.[ID]<@id keeps
                    // only rows whose ID is below the current record's.
                    DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
                
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message);
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err.ToString()));
                throw new ProgramException(err.Message);

            }
        }

        #endregion

        #region 流程消息（眉批）

        /// <summary>
        /// 检索接口人类型的流程协办人里未审批的数据
        /// </summary>
        public DataTable SelectReceiver(string typeId, CrmBizObjectType objectType)
        {
            // Picks the link column for the four supported types. The filter then keeps only rows
            // whose Style is 'Receiver' and whose Opinion is still empty.
            try
            {
                string typeKey="";
                //这里返回结果，要是修改了协办人表结构必须修改这里
                if (objectType == CrmBizObjectType.Activity)
                {
                   typeKey = "activityTypeID";
                }
                else if (objectType == CrmBizObjectType.Fee)
                {
                    typeKey = "feeTypeID";
                }
                else if (objectType == CrmBizObjectType.MyTask)
                {
                  typeKey = "MyTaskTypeID";
                }
                else if (objectType == CrmBizObjectType.SALETASKRECORD)
                {
                    typeKey = "RecordID";
                }


                // isnull(opinion,'Null')='Null' is true when Opinion is NULL, and also when it
                // holds the literal text 'Null'. For Fee the query reads "select * from
                // CRM_FeeCoEmployee where ... and feeTypeID=@typeId".
                string sql = string.Format("select * from {0} where  isnull(opinion,'Null')='Null' and style='Receiver' and {1}=@typeId", GetTableNameByCobjectType(objectType),typeKey);

                using (DbCommand dbcommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbcommand, "typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbcommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, err.ToString()));
                throw new ProgramException(err.Message);
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, err.ToString()));
                throw new ProgramException(err.Message);

            }
        }

        #endregion

        #region base

        /// <summary>
        /// Maps a business type to its co-employee table. These three helpers must list the same
        /// types: a type added to only one of them makes the methods above throw BusinessException
        /// partway through building their SQL.
        /// </summary>
        public string GetTableNameByCobjectType(CrmBizObjectType t)
        {
            switch (t)
            {
                case CrmBizObjectType.Activity: return "CRM_ActivityCoEmployee";
                case CrmBizObjectType.Fee: return "CRM_FeeCoEmployee";
                case CrmBizObjectType.ProjectPrice: return "CRM_ProPriceCoEmployee";
                case CrmBizObjectType.Contract: return "CRM_ContractCoEmployee";
                case CrmBizObjectType.BBS : return "CRM_BBSCoEmployee";

                // The three plugin types map to their own tables with a different naming prefix.
                // Their link columns below are WLTypeID, WOTypeID and WETypeID.
                case CrmBizObjectType.PluginWorkLeave: return "T_ZalvoLioPliugin_WorkLeaveCoEmployee";
                case CrmBizObjectType.PluginOverWork: return "T_ZalvoLioPliugin_WorkOutCoEmployee";
                case CrmBizObjectType.PluginErrand: return "T_ZalvoLioPliugin_WorkErrandCoEmployee";

                case CrmBizObjectType.MyTask : return "CRM_MyTaskEmployee";

                case CrmBizObjectType.SALETARGET: return "CRM_SaleTargetCoEmployee";
                case CrmBizObjectType.SALETARGETADJUST: return "CRM_SaleTargetAdjustCoEmployee";
                // RETURNVISIT falls through to PAYBACK, so both types share CRM_GatherCoEmployee.
                // Their rows are then told apart only by the record id stored in [GatherTypeID].
                case CrmBizObjectType.RETURNVISIT :
                case CrmBizObjectType.PAYBACK: return "CRM_GatherCoEmployee";
                case CrmBizObjectType.SALETASKRECORD: return "CRM_SaleTaskRecordCoEmployee";
                case CrmBizObjectType.BUDGET: return "CRM_BudgetCoEmployee";
                case CrmBizObjectType.BUDGETADJUST: return "CRM_BudgetAdjustCoEmployee";
                case CrmBizObjectType.SERVICE: return "CRM_ServiceCoEmployee";
                default:
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.FlowManage.FLOWCOEMPLOYEEINFO_UNSUPORTTYPE);
 
            }
        }

        /// <summary>
        /// 协办表表示业务表的值 用于从协办表查询对应业务的值
        /// </summary>
        public string GetCoFiledByCobjectType(CrmBizObjectType t)
        {
            // The link column is returned already bracketed, so callers insert it into SQL
            // unchanged. Both SALETARGET and SALETARGETADJUST use [TargetTypeID], but in different
            // tables.
            switch (t)
            {
                case CrmBizObjectType.Activity: return "[ActivityTypeID]";
                case CrmBizObjectType.Fee: return "[FeeTypeID]";
                case CrmBizObjectType.ProjectPrice: return "[ProPriceTypeID]";
                case CrmBizObjectType.Contract: return "[ContractTypeID]";
                case CrmBizObjectType.BBS: return "[BBSTypeID]";

                case CrmBizObjectType.PluginWorkLeave: return "[WLTypeID]";
                case CrmBizObjectType.PluginOverWork: return "[WOTypeID]";
                case CrmBizObjectType.PluginErrand: return "[WETypeID]";

                case CrmBizObjectType.MyTask : return "[MyTaskTypeID]";

                case CrmBizObjectType.SALETARGET: return "[TargetTypeID]";
                case CrmBizObjectType.SALETARGETADJUST: return "[TargetTypeID]";
                case CrmBizObjectType.RETURNVISIT :
                case CrmBizObjectType.PAYBACK: return "[GatherTypeID]";
                case CrmBizObjectType.SALETASKRECORD: return "[RecordID]";
                case CrmBizObjectType.BUDGET: return "[BudgetTypeID]";
                case CrmBizObjectType.BUDGETADJUST: return "[BudgetAdjustTypeID]";
                case CrmBizObjectType.SERVICE: return "[ServiceTypeID]";
                default:
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.FlowManage.FLOWCOEMPLOYEEINFO_UNSUPORTTYPE);

            }
        }

        /// <summary>
        /// 协办表查询时使用的列
        /// </summary>
        public string GetSelectListByCobjectType(CrmBizObjectType t)
        {
            // Every list aliases its link column as CoTypeID, so callers read one column name
            // whatever the business type. The columns carry the "a." prefix, so the list works
            // only in a query that aliases the co-employee table as a, as both SelectList
            // overloads do.
            switch (t)
            {
                case CrmBizObjectType.Activity: return "a.[ID],a.[ActivityTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.Fee: return "a.[ID],a.[FeeTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.ProjectPrice: return "a.[ID],a.[ProPriceTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.Contract: return "a.[ID],a.[ContractTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.BBS: return "a.[ID],a.[BBSTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";

                case CrmBizObjectType.PluginWorkLeave: return "a.[ID],a.[WLTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.PluginOverWork: return "a.[ID],a.[WOTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.PluginErrand: return "a.[ID],a.[WETypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";

                // MyTask's table, CRM_MyTaskEmployee, lacks the "Co" in its name, but it is read
                // with the same column set as the others.
                case CrmBizObjectType.MyTask: return "a.[ID],a.[MyTaskTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";

                case CrmBizObjectType.SALETARGET: return "a.[ID],a.[TargetTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.SALETARGETADJUST: return "a.[ID],a.[TargetTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.RETURNVISIT :
                case CrmBizObjectType.PAYBACK: return "a.[ID],a.[GatherTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.SALETASKRECORD: return "a.[ID],a.[RecordID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";

                case CrmBizObjectType.BUDGET: return "a.[ID],a.[BudgetTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.BUDGETADJUST: return "a.[ID],a.[BudgetAdjustTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                case CrmBizObjectType.SERVICE: return "a.[ID],a.[ServiceTypeID] AS CoTypeID ,a.[Style] ,a.[Opinion] ,a.[EmployeeTypeID] ,a.[ModifyDate] ,a.[Remark]";
                default:
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.FlowManage.FLOWCOEMPLOYEEINFO_UNSUPORTTYPE);

            }
        }

        #endregion
    }
}
