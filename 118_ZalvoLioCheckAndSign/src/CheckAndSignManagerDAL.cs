/*
 * Runs the SQL statements behind the checker and signer rows of CRM_CheckAndSignInfo. In that
 * table IsCheckor marks a row as checker (1) or signer (0), and CoObjectType plus CoObjectTypeID
 * tie the row to one business object. Every method writes the object type through
 * CrmBizObjectTypeDBMap.ToDBString and passes all values as parameters. The update methods change
 * one row and then, in the same batch, count the rows of that kind still short of the passing
 * state, so the caller learns in one round trip whether the whole set is done. Every method lets
 * CrmCustomException through, and logs DbException and any other exception under separate messages
 * before wrapping them in ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;

using ZalvoLio.DAL;
using ZalvoLio.Model;
using UILang = ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;


namespace ZalvoLio.CheckAndSign
{
    /// <summary> 
    /// 审核人员列表,DAL层SQL服务器相关操作
    /// 备注:
    /// 1,在签收人员是否都已经签收了的过程中,需要考虑到IsCheckor=0一些表达式的存在
    /// 2,在审核人员是否全部已经审核过程中,需要考虑到IsCheckor=1一些表达式的存在
    /// </summary>
    class CheckAndSignManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 查询某对象的审核人员及签收关系
        /// </summary>
        /// <param name="_cobjectType"></param>
        /// <param name="_cobjectTypeID"></param>
        /// <returns></returns>
        internal DataTable SelectEmployeeList(
            CrmBizObjectType _cobjectType,
            String _cobjectTypeID
            )
        {
            try
            {
                // Returns every column of each row for the object plus the matching employee's
                // Name as EmplyeeName. The left join keeps rows with no matching employee, giving
                // them a null name, and yields one result row per employee that shares the type
                // id.
                string sql = @"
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

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The object type is stored as a string, so the enum is converted with the
                    // same map used by every other statement here.
                    this.DbInstance.AddInParameter(cmd, "CoObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    this.DbInstance.AddInParameter(cmd, "CoObjectTypeID", DbType.String, _cobjectTypeID);

                    // Only the first table of the returned DataSet holds the select's rows.
                    return (this.DbInstance.ExecuteDataSet(cmd).Tables[0]);
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace of custom exceptions.
                throw;
            }
            catch (DbException e)
            {
                // Database errors are logged under the data-access message, while the caller sees
                // only a ProgramException carrying the message.
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取没有通过审核的次数（状态为Pass将被排除，其他状态将会被统计）
        /// </summary>
        /// <param name="_cobjectType"></param>
        /// <param name="_cobjectTypeID"></param>
        /// <returns></returns>
        internal int SelectCheckNotPassCount(
            CrmBizObjectType _cobjectType,
            String _cobjectTypeID
            )
        {
            try
            {
                // Counts checker rows in any state other than CheckPass, so CheckBefore, Checking
                // and CheckFailure all count as outstanding.
                string sql = @"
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

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    this.DbInstance.AddInParameter(cmd, "CobjectTypeID", DbType.String, _cobjectTypeID);
                    // Rows are counted when their state differs from CheckPass, so an object with
                    // no checker rows gives 0.
                    this.DbInstance.AddInParameter(cmd, "State", DbType.Int32, (Int32)(CheckStateType.CheckPass));

                    // ExecuteScalar returns the single count value, which is converted to int.
                    return (Convert.ToInt32(this.DbInstance.ExecuteScalar(cmd)));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取没有通过签收的次数（状态为Ok将被排除.）
        /// </summary>
        /// <param name="_cobjectType"></param>
        /// <param name="_cobjectTypeID"></param>
        /// <returns></returns>
        internal int SelectSignNotPassCount(
            CrmBizObjectType _cobjectType,
            String _cobjectTypeID
            )
        {
            try
            {
                // Counts signer rows whose state is not Signed, so NotSigned rows count as
                // outstanding.
                string sql = @"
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

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "CoObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    this.DbInstance.AddInParameter(cmd, "CoObjectTypeID", DbType.String, _cobjectTypeID);
                    // Signed is the only state excluded from the count.
                    this.DbInstance.AddInParameter(cmd, "State", DbType.Int32, (Int32)(SignActionType.Signed));

                    return (Convert.ToInt32(this.DbInstance.ExecuteScalar(cmd)));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取【签收】或【审核】状态已发生变化的项数
        /// </summary>
        /// <param name="_cobjectType"></param>
        /// <param name="_cobjectTypeID"></param>
        /// <returns></returns>
        internal int SelectSignOrCheckStateChangedCount(
            CrmBizObjectType _cobjectType,
            String _cobjectTypeID
            )
        {
            try
            {
                // Two selects run in one batch and return two result sets: first the checker rows
                // that have left CheckBefore, then the signer rows that have left NotSigned.
                string sql = @"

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

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    this.DbInstance.AddInParameter(cmd, "CobjectTypeID", DbType.String, _cobjectTypeID);
                    // Each half compares against its own starting state, so the two parameters
                    // carry values from different enums.
                    this.DbInstance.AddInParameter(cmd, "State1", DbType.Int32, (Int32)CheckStateType.CheckBefore);
                    this.DbInstance.AddInParameter(cmd, "State2", DbType.Int32, (Int32)SignActionType.NotSigned);

                    // ExecuteDataSet is used because a scalar read would return only the first
                    // result set and lose the signer count.
                    DataSet dstemp= this.DbInstance.ExecuteDataSet(cmd);
                    // Example: one checker in CheckPass and all signers in NotSigned give 1 + 0 = 1,
                    // meaning the flow has started.
                    return (Convert.ToInt32(dstemp.Tables[0].Rows[0][0]) + Convert.ToInt32(dstemp.Tables[1].Rows[0][0]));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 修改审核记录项
        /// </summary>
        /// <param name="_cobjectType"></param>
        /// <param name="_cobjectTypeID"></param>
        /// <param name="employeeTypeID"></param>
        /// <param name="checkStateType"></param>
        /// <param name="remark"></param>
        internal bool UpdateItemCheckState(
            CrmBizObjectType _cobjectType,
            String _cobjectTypeID,
            String employeeTypeID,
            CheckStateType checkStateType,
            string remark)
        {
            try
            {
                // The Remark assignment is spliced in only when a remark is given, and its
                // trailing comma fits before the OperateTime assignment. A null remark leaves the
                // column as it was, while an empty string overwrites it with an empty value.
                string remarkSet = "";
                if (remark != null)
                {
                    remarkSet = "[Remark]=@Remark,";
                }
                // The update touches only checker rows of the given employee type for this object,
                // while the count that follows covers all checker rows of the object, including
                // the one just updated. OperateTime takes the database server's clock through
                // getdate(). Example: with three checker rows, two of them already in CheckPass,
                // passing the third leaves 0 counted and gives true, while rejecting it leaves 1
                // and gives false.
                string sql = @"
                    update 
	                    CRM_CheckAndSignInfo 
                    set 
	                    [State]=@State,
	                    " + remarkSet + @"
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

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // ExecuteScalar reads the first result set. The update returns no rows, so the
                    // value read is the count from the select.
                    this.DbInstance.AddInParameter(cmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    this.DbInstance.AddInParameter(cmd, "CobjectTypeID", DbType.String, _cobjectTypeID);
                    this.DbInstance.AddInParameter(cmd, "EmplyeeTypeID", DbType.String, employeeTypeID);
                    // State and State2 are separate parameters because the new state may differ
                    // from CheckPass, the state being counted against.
                    this.DbInstance.AddInParameter(cmd, "State", DbType.Int32, (Int32)checkStateType);
                    this.DbInstance.AddInParameter(cmd, "State2", DbType.Int32, (Int32)(CheckStateType.CheckPass));

                    // The Remark parameter is added only when the SQL text refers to it, which
                    // keeps parameters and placeholders in step.
                    if (remark != null)
                    {
                        this.DbInstance.AddInParameter(cmd, "Remark", DbType.String, remark);
                    }

                    // Zero remaining non-CheckPass checker rows maps to true.
                    return (Convert.ToInt32(this.DbInstance.ExecuteScalar(cmd)) == 0);

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 修改签收记录项
        /// </summary>
        /// <param name="_cobjectType"></param>
        /// <param name="_cobjectTypeID"></param>
        /// <param name="employeeTypeID"></param>
        /// <param name="signActionType"></param>
        /// <param name="remark"></param>
        internal bool UpdateItemSignState(
            CrmBizObjectType _cobjectType,
            String _cobjectTypeID,
            String employeeTypeID,
            SignActionType signActionType,
            string remark)
        {
            try
            {
                // Same optional Remark clause as the checker update, included only for a non-null
                // remark.
                string remarkSet = "";
                if (remark != null)
                {
                    remarkSet = "[Remark]=@Remark,";
                }
                // Same layout as the checker update, restricted to IsCheckor=0 and counting rows
                // not Signed.
                string sql = @"
                    update 
	                    CRM_CheckAndSignInfo 
                    set 
	                    [State]=@State,
	                    " + remarkSet + @"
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

                // Same parameter set as the checker update, with Signed as the state the count is
                // taken against.
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    this.DbInstance.AddInParameter(cmd, "CobjectTypeID", DbType.String,_cobjectTypeID);
                    this.DbInstance.AddInParameter(cmd, "EmplyeeTypeID", DbType.String, employeeTypeID);
                    this.DbInstance.AddInParameter(cmd, "State", DbType.Int32, (Int32)signActionType);
                    this.DbInstance.AddInParameter(cmd, "State2", DbType.Int32, (Int32)(SignActionType.Signed));

                    if (remark != null)
                    {
                        this.DbInstance.AddInParameter(cmd, "Remark", DbType.String, remark);
                    }

                    // Example: with two signer rows and one already Signed, signing the other
                    // gives a count of 0 and true, while setting it to NotSigned gives 1 and
                    // false.
                    return (Convert.ToInt32(this.DbInstance.ExecuteScalar(cmd)) == 0);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 新增评审人，签收人
        /// </summary>
        /// <param name="_cobjectType"></param>
        /// <param name="_cobjectTypeID"></param>
        /// <param name="coCheckLst_add">CoCheckEmployeeLst需要新增的员工类型列表,以,分隔</param>
        /// <param name="coCheckLst_remove">CoCheckEmployeeLst需要删除的员工类型列表,以,分隔</param>
        /// <param name="coSignLst_add">CoSignEmployeeLst需要新增的员工类型列表,以,分隔</param>
        /// <param name="coSignLst_remove">CoSignEmployeeLst需要删除的员工类型列表,以,分隔</param>
        internal bool InsertOrUpdate(
            CrmBizObjectType _cobjectType,
            String _cobjectTypeID,
            String coCheckLst_add,
            String coCheckLst_remove,
            String coSignLst_add,
            String coSignLst_remove)
        {
            try
            {
                // The stored procedure receives comma-joined id lists plus the initial states for
                // new rows, CheckBefore for checkers and NotSigned for signers.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_CheckAndSignInfoSave"))
                {
                    // The add and remove lists arrive already comma-joined, and a category with no
                    // ids is passed as an empty string.
                    this.DbInstance.AddInParameter(cmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    this.DbInstance.AddInParameter(cmd, "CobjectTypeID", DbType.String,_cobjectTypeID);
                    this.DbInstance.AddInParameter(cmd, "CoCheckEmployeeLst_add", DbType.String, coCheckLst_add);
                    this.DbInstance.AddInParameter(cmd, "CoCheckEmployeeLst_remove", DbType.String, coCheckLst_remove);
                    this.DbInstance.AddInParameter(cmd, "CoSignEmployeeLst_add", DbType.String, coSignLst_add);
                    this.DbInstance.AddInParameter(cmd, "CoSignEmployeeLst_remove", DbType.String, coSignLst_remove);
                    this.DbInstance.AddInParameter(cmd, "CheckStateInitValue", DbType.Int32, (Int32)CheckStateType.CheckBefore);
                    this.DbInstance.AddInParameter(cmd, "SignStateInitValue", DbType.Int32, (Int32)SignActionType.NotSigned);

                    // The affected-row count from ExecuteNonQuery is not read.
                    this.DbInstance.ExecuteNonQuery(cmd);
                    
                }

                // Reaching this line means the procedure ran without an exception, so the method
                // never returns false.
                return true;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 开启链接
        /// </summary>
        /// <returns></returns>
        internal DbConnection GetConn()
        {
            // Creates a connection from the configured database instance and leaves opening and
            // disposing it to the caller.
            return this.DbInstance.CreateConnection();
        }

        /// <summary>
        /// 删除指定关联对象的所有审核与签收记录
        /// </summary>
        /// <param name="_cobjectType">关联对象类型</param>
        /// <param name="cobjectIdList">关联对象的ID列表</param>
        internal void DeleteAll(CrmBizObjectType _cobjectType,IEnumerable<String> cobjectIdList)
        {
            
            try
            {
                // The sequence is copied once so it can be counted and indexed. A null sequence
                // throws here and is logged and wrapped like any other failure.
                List<String> idList = cobjectIdList.ToList();
                // With no ids the IN list would be empty and the statement would not be valid, so
                // the method returns before building it.
                if (idList.Count == 0)
                {
                    return;
                }

                // One numbered placeholder per id. Example: ids x and y give @CobjectTypeID0 and
                // @CobjectTypeID1, so the clause reads IN (@CobjectTypeID0,@CobjectTypeID1).
                List<String> idParams = new List<String>();
                for (int i = 0; i < idList.Count; i++)
                {
                    idParams.Add("@CobjectTypeID" + i);
                }

                // Only the generated placeholder names are concatenated into the SQL text, and the
                // id values travel as parameters.
                string sql = @"delete CRM_CheckAndSignInfo where CoObjectType=@CobjectType and CoObjectTypeID IN (" + String.Join(",", idParams) + ")";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(_cobjectType));
                    for (int i = 0; i < idList.Count; i++)
                    {
                        // Index i ties each value to the placeholder built with the same i in the
                        // loop above.
                        this.DbInstance.AddInParameter(cmd, "CobjectTypeID" + i, DbType.String, idList[i]);
                    }

                    // The delete produces no result set, and the return value of ExecuteScalar is
                    // discarded.
                    this.DbInstance.ExecuteScalar(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }


    }

}
