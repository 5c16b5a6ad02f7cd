/*
 * Reads and writes CRM_CheckAndSignInfo rows for one record, keyed by the object type string from
 * CrmBizObjectTypeDBMap and the object ID. IsCheckor separates reviewer rows (1) from signer rows
 * (0), and one State column holds a CheckStateType value for reviewers or a SignActionType value
 * for signers. Queries are parameterized text commands. Each update runs the UPDATE and a
 * follow-up COUNT in one batch, so a single round trip both changes a row and reports what is
 * still outstanding. Saving the member lists is handed to a stored procedure. Every method passes
 * CrmCustomException through unchanged and logs other failures before rethrowing them as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;
using ZalvoLio.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CheckAndSign
{
    /// <summary>
    /// Uses DbInstance from CrmDalBase for every command. Its members are internal and are called
    /// from CheckAndSignManager.
    /// </summary>
    internal class CheckAndSignManagerDAL : CrmDalBase
    {
        #region 查询

        /// <summary>
        /// 查询会签签收人列表
        /// </summary>
        internal DataTable SelectEmployeeList(CrmBizObjectType _cobjectType, string _cobjectTypeID)
        {
            try
            {
                // The left join keeps rows whose EmplyeeTypeID has no matching employee;
                // EmplyeeName is null for those rows. The query returns rows of both roles, and
                // the caller splits them by IsCheckor.
                string proc = @"
                    select 
	                    a.*,
	                    b.Name as EmplyeeName
                    from 
	                    CRM_CheckAndSignInfo as a
	                    left join CRM_Employee as b on a.EmplyeeTypeID=b.TypeID
                    where 
	                    CoObjectType=@CoObjectType 
	                    and CoObjectTypeID=@CoObjectTypeID
                ";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(proc))
                {
                    // The enum is stored as a string through CrmBizObjectTypeDBMap, so every
                    // method here has to map it the same way or its WHERE clause will match
                    // nothing.
                    DbInstance.AddInParameter(dbCmd, "CoObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    DbInstance.AddInParameter(dbCmd, "CoObjectTypeID", DbType.String, _cobjectTypeID);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCmd);

                    // The single SELECT yields exactly one table, and it is returned as is.
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询会签阶段还有多少人未审核通过
        /// </summary>
        internal int SelectCheckNotPassCount(CrmBizObjectType _cobjectType, string _cobjectTypeID)
        {
            try
            {
                // Counts the reviewer rows not yet in the passed state; 0 means the review stage
                // is complete, including when there are no reviewers.
                string proc = @"
                    select 
	                    count(0) 
                    from 
	                    CRM_CheckAndSignInfo 
                    where
	                    CoObjectType=@CobjectType 
	                    and CoObjectTypeID=@CobjectTypeID
	                    and [State]<>@State
	                    and IsCheckor=1

                ";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(proc))
                {
                    DbInstance.AddInParameter(dbCmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    DbInstance.AddInParameter(dbCmd, "CobjectTypeID", DbType.String, _cobjectTypeID);
                    // Counts reviewer rows whose State is anything other than CheckPass, so both
                    // CheckFailure and CheckBefore count as outstanding.
                    DbInstance.AddInParameter(dbCmd, "State", DbType.Int32, (int)CheckStateType.CheckPass);

                    // ExecuteScalar returns the single count value, which is converted to int.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询签收阶段还有多少人未签收
        /// </summary>
        internal int SelectSignNotPassCount(CrmBizObjectType _cobjectType, string _cobjectTypeID)
        {
            try
            {
                // Same count as above, but for signer rows (IsCheckor=0) that are not yet Signed.
                string proc = @"
                    select 
	                    count(0) 
                    from 
	                    CRM_CheckAndSignInfo 
                    where
	                    CoObjectType=@CoObjectType 
	                    and CoObjectTypeID=@CoObjectTypeID
	                    and [State]<>@State
	                    and IsCheckor=0

                ";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(proc))
                {
                    DbInstance.AddInParameter(dbCmd, "CoObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    DbInstance.AddInParameter(dbCmd, "CoObjectTypeID", DbType.String, _cobjectTypeID);
                    // The sign state column is compared against the SignActionType.Signed value; the
                    // same State column holds CheckStateType values for reviewer rows.
                    DbInstance.AddInParameter(dbCmd, "State", DbType.Int32, (int)SignActionType.Signed);

                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询是否已有审核或签收动作
        /// </summary>
        internal int SelectSignOrCheckStateChangedCount(CrmBizObjectType _cobjectType, string _cobjectTypeID)
        {
            try
            {
                // Two SELECTs in one batch produce two result tables. The first counts reviewer
                // rows no longer in CheckBefore, and the second counts signer rows no longer in
                // NotSigned.
                string proc = @"

                    --查询不等于审核前的项
                    select 
	                    count(0)
                    from 
	                    CRM_CheckAndSignInfo 
                    where
	                    CoObjectType=@CobjectType 
	                    and CoObjectTypeID=@CobjectTypeID
	                    and [State]<>@State1
	                    and IsCheckor=1

                    --查询不等于未签收的项
                    select 
	                    count(0) 
                    from 
	                    CRM_CheckAndSignInfo 
                    where
	                    CoObjectType=@CobjectType 
	                    and CoObjectTypeID=@CobjectTypeID
	                    and [State]<>@State2
	                    and IsCheckor=0

                ";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(proc))
                {
                    DbInstance.AddInParameter(dbCmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    DbInstance.AddInParameter(dbCmd, "CobjectTypeID", DbType.String, _cobjectTypeID);
                    // These are the same initial values that InsertOrUpdate passes to the save
                    // procedure. Rows that still hold them count as untouched.
                    DbInstance.AddInParameter(dbCmd, "State1", DbType.Int32, (int)CheckStateType.CheckBefore);
                    DbInstance.AddInParameter(dbCmd, "State2", DbType.Int32, (int)SignActionType.NotSigned);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCmd);
                    // Adds the two counts. Example: one reviewer in CheckFailure and no signer
                    // changed gives 1 + 0 = 1, so the flow has started. ContinueCheck and
                    // SignContinue put rows back to these initial values, so they can bring the
                    // sum back to 0.
                    return Convert.ToInt32(ds.Tables[0].Rows[0][0]) + Convert.ToInt32(ds.Tables[1].Rows[0][0]);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 更新
        /// <summary>
        /// 更新一条会签阶段项
        /// </summary>
        internal bool UpdateItemCheckState(CrmBizObjectType _cobjectType, string _cobjectTypeID, string employeeTypeID, CheckStateType checkStateType, string remark)
        {
            try
            {
                // The Remark assignment is added only when a remark is given; with a null remark
                // the stored value is kept. Its trailing comma stays valid because OperateTime is
                // always set after it.
                string remarksql = "";
                if (remark != null)
                {
                    remarksql = "[Remark]=@Remark,";
                }
                // An UPDATE followed by a SELECT in one batch. The UPDATE returns no result set,
                // so ExecuteScalar yields the count from the SELECT, which reflects the row just
                // updated.
                string proc = @"
                    update 
	                    CRM_CheckAndSignInfo 
                    set 
	                    [State]=@State,
	                    " + remarksql + @"
	                    [OperateTime]=getdate()
	
                    where 
	                    CoObjectType=@CobjectType 
	                    and CoObjectTypeID=@CobjectTypeID
	                    and EmplyeeTypeID=@EmplyeeTypeID
	                    and IsCheckor=1;--true

                    --查询还未审核通过的项
                    select 
	                    count(0) 
                    from 
	                    CRM_CheckAndSignInfo 
                    where
	                    CoObjectType=@CobjectType 
	                    and CoObjectTypeID=@CobjectTypeID
	                    and [State]<>@State2
	                    and IsCheckor=1

                ";


                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(proc))
                {
                    DbInstance.AddInParameter(dbCmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    DbInstance.AddInParameter(dbCmd, "CobjectTypeID", DbType.String, _cobjectTypeID);
                    DbInstance.AddInParameter(dbCmd, "EmplyeeTypeID", DbType.String, employeeTypeID);
                    // State is the new value written to this reviewer's row. State2 is the
                    // CheckPass value that the count compares against, whatever state was just
                    // written.
                    DbInstance.AddInParameter(dbCmd, "State", DbType.Int32, (int)checkStateType);
                    DbInstance.AddInParameter(dbCmd, "State2", DbType.Int32, (int)CheckStateType.CheckPass);

                    // Added only when the SQL text contains @Remark, so that the parameter list
                    // matches the command text.
                    if (remark != null)
                    {
                        DbInstance.AddInParameter(dbCmd, "Remark", DbType.String, remark);
                    }
                    // True means no reviewer is left short of CheckPass after this update. An
                    // employee ID that matches no reviewer row changes nothing, but the count is
                    // still taken.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCmd)) == 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新一条签收阶段项
        /// </summary>
        internal bool UpdateItemSignState(CrmBizObjectType _cobjectType, string _cobjectTypeID, string employeeTypeID, SignActionType signActionType, string remark)
        {
            try
            {
                string remarksql = "";
                if (remark != null)
                {
                    remarksql = "[Remark]=@Remark,";
                }
                // Same shape as the reviewer update, but it touches only signer rows (IsCheckor=0)
                // and counts the signer rows not yet Signed.
                string proc = @"
                    update 
	                    CRM_CheckAndSignInfo 
                    set 
	                    [State]=@State,
	                    " + remarksql + @"
	                    [OperateTime]=getdate()
	
                    where 
	                    CoObjectType=@CobjectType 
	                    and CoObjectTypeID=@CobjectTypeID
	                    and EmplyeeTypeID=@EmplyeeTypeID
	                    and IsCheckor=0;--false
                    
                    --查询还未签收的项
                    select 
	                    count(0) 
                    from 
	                    CRM_CheckAndSignInfo 
                    where
	                    CoObjectType=@CobjectType 
	                    and CoObjectTypeID=@CobjectTypeID
	                    and [State]<>@State2
	                    and IsCheckor=0


                ";


                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(proc))
                {
                    DbInstance.AddInParameter(dbCmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    DbInstance.AddInParameter(dbCmd, "CobjectTypeID", DbType.String, _cobjectTypeID);
                    DbInstance.AddInParameter(dbCmd, "EmplyeeTypeID", DbType.String, employeeTypeID);
                    // The new SignActionType value is written into the shared State column; State2
                    // is the Signed value used by the count.
                    DbInstance.AddInParameter(dbCmd, "State", DbType.Int32, (int)signActionType);
                    DbInstance.AddInParameter(dbCmd, "State2", DbType.Int32, (int)SignActionType.Signed);

                    if (remark != null)
                    {
                        DbInstance.AddInParameter(dbCmd, "Remark", DbType.String, remark);
                    }
                    // True when every signer row is Signed after this update. A record with no
                    // signer rows also gives 0 and returns true.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCmd)) == 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
       

        #endregion

        #region 事务设计

        /// <summary>
        /// 插入或更新
        /// </summary>
        internal bool InsertOrUpdate(CrmBizObjectType _cobjectType, string _cobjectTypeID, 
            string coCheckLst_add, string coCheckLst_remove,
            string coSignLst_add, string coSignLst_remove)
        {
            try
            {
                // All adds and removals for both roles go to one stored-procedure call as
                // comma-joined ID strings, for example "C,D". An empty list arrives as an empty
                // string.
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_CheckAndSignInfoSave"))
                {
                    DbInstance.AddInParameter(dbCmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    DbInstance.AddInParameter(dbCmd, "CobjectTypeID", DbType.String, _cobjectTypeID);
                    DbInstance.AddInParameter(dbCmd, "CoCheckEmployeeLst_add", DbType.String, coCheckLst_add);
                    DbInstance.AddInParameter(dbCmd, "CoCheckEmployeeLst_remove", DbType.String, coCheckLst_remove);
                    DbInstance.AddInParameter(dbCmd, "CoSignEmployeeLst_add", DbType.String, coSignLst_add);
                    DbInstance.AddInParameter(dbCmd, "CoSignEmployeeLst_remove", DbType.String, coSignLst_remove);
                    // The initial states are passed from the enums, the same values that
                    // SelectSignOrCheckStateChangedCount treats as not yet started.
                    DbInstance.AddInParameter(dbCmd, "CheckStateInitValue", DbType.Int32, (int)CheckStateType.CheckBefore);
                    DbInstance.AddInParameter(dbCmd, "SignStateInitValue", DbType.Int32, (int)SignActionType.NotSigned);

                    DbInstance.ExecuteNonQuery(dbCmd);

                    // Always true when no exception is thrown; any failure surfaces as an
                    // exception instead of as false.
                    return true;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取连接对象以供事务处理
        /// </summary>
        internal DbConnection GetConn()
        {
           // Creates a new connection object and returns it to the caller. The other methods here
           // do not use it.
           return DbInstance.CreateConnection();
        }

        #endregion


        /// <summary>
        /// Deletes every row of both roles for all the given object IDs of one object type with a
        /// single statement.
        /// </summary>
        internal void DeleteAll(CrmBizObjectType _cobjectType, IEnumerable<string> cobjectIdList)
        {
            try
            {
                // One numbered parameter is made per ID, so no ID value is pasted into the SQL
                // text. Example: three IDs give "IN (@objectID0,@objectID1,@objectID2)".
                List<string> paramNLst = new List<string>();

                // Materialized once, so the placeholder loop and the value loop see the same count
                // and the same order.
                List<string> cobjectlist = cobjectIdList.ToList();
                for (int i = 0; i < cobjectlist.Count; i++)
                {
                    paramNLst.Add(string.Format("@objectID{0}", i));
                }

                string proc = string.Format(@"delete CRM_CheckAndSignInfo where CoObjectType=@CobjectType and CoObjectTypeID IN ({0})", string.Join(",", paramNLst));
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(proc))
                {
                    DbInstance.AddInParameter(dbCmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    for (int i = 0; i < cobjectlist.Count; i++)
                    {
                        // Parameter i holds the value for placeholder i. Its name is written
                        // without the @ that the SQL text uses, like the other parameters in this
                        // class.
                        DbInstance.AddInParameter(dbCmd, string.Format("objectID{0}", i), DbType.String, cobjectlist[i]);
                    }

                    // The DELETE produces no result set; the return value of ExecuteScalar is
                    // ignored.
                    DbInstance.ExecuteScalar(dbCmd);

                    return;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbException)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbException));
                throw new ProgramException(dbException.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
