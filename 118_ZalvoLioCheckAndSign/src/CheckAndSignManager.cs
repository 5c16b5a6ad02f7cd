/*
 * Keeps the checker and signer rows of one business object, given by the type and id passed to the
 * constructor, and moves each row through its states. Save first calls GetEmployeeList to load the
 * stored rows. It then works out which employee type ids must be added and which removed, and
 * passes both sets to the DAL as comma-joined strings. The pass, reject and continue methods each
 * update one row's state, and the pass calls also report whether every row of that kind is now
 * passed. Each public method lets CrmCustomException through, and logs any other exception before
 * replacing it with a ProgramException that carries only the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;

using ZalvoLio.DAL;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using UILang = ZalvoLio.Common.Resources.UILang;

using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.CheckAndSign
{
    /// <summary>
    /// 审核与签收的服务类
    /// </summary>
    public class CheckAndSignManager : CrmBllBase
    {
        /// <summary>
        /// Object type sent with every query. RemoveAll uses only this field, taking its ids from
        /// its argument instead of the id below.
        /// </summary>
        private CrmBizObjectType _cobjectType;
        /// <summary>
        /// Key of the one object whose rows the other methods read and update.
        /// </summary>
        private String _cobjectTypeID;
        /// <summary>
        /// Each manager creates its own DAL instance, and all database work goes through it.
        /// </summary>
        private CheckAndSignManagerDAL _dal = new CheckAndSignManagerDAL();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="cobjectType">相关表的类型</param>
        /// <param name="cobjectTypeID">相关表的主键</param>
        public CheckAndSignManager(CrmBizObjectType cobjectType, String cobjectTypeID)
        {
            this._cobjectType = cobjectType;
            this._cobjectTypeID = cobjectTypeID;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="coCheckEmployeeLst">[审核表]需要产生的审核人员类型列表</param>
        /// <param name="coSignEmployeeLst">[签收表]需要产生的员工类型列表</param>
        public bool Save(
            IEnumerable<string> coCheckEmployeeLst,
            IEnumerable<string> coSignEmployeeLst
            )
        {
            // The stored rows are loaded first so that only the difference between them and the
            // requested lists is sent. A null argument makes the foreach loops below throw before
            // the try block, so that error is neither logged nor wrapped.
            CoCheckAndSignList theList = this.GetEmployeeList();

            // Ids to insert and ids to delete, kept separately for checkers and signers. Example:
            // stored checkers A and B with requested checkers B and C give an add list of C and a
            // remove list of A, while B appears in neither list.
            List<string> coCheckLst_add = new List<string>();
            List<string> coCheckLst_remove = new List<string>();
            List<string> coSignLst_add = new List<string>();
            List<string> coSignLst_remove = new List<string>();

            // Flag shared by all four loops and reset at the top of each outer pass.
            bool found = false;
            // Requested checker ids with no stored row go to the add list. The comparison is the
            // case-sensitive string Equals, and an id requested twice is added twice.
            foreach (var item in coCheckEmployeeLst)
            {
                found = false;
                foreach (var obj in theList.CoCheckList)
                {
                    if (obj.EmplyeeTypeID.Equals(item))
                    {
                        found = true;
                        break;
                    }

                }
                if (found == false)
                {//当前列表没有，则新增
                    coCheckLst_add.Add(item);
                    
                }
            }

            // Stored checker rows whose id is not in the request go to the remove list. The
            // request is enumerated again here, once per stored row.
            foreach (var obj in theList.CoCheckList)
            {
                found = false;
                foreach (var item in coCheckEmployeeLst)
                {
                    if (obj.EmplyeeTypeID.Equals(item))
                    {//如果为true，则跳出
                        found = true;
                        break;
                    }

                }
                if (found == false)
                {//当前字符串不存在，则为待删除项
                    coCheckLst_remove.Add(obj.EmplyeeTypeID);

                }
            }

            // Same add pass for signers, matched only against the stored rows that GetEmployeeList
            // classed as signers.
            foreach (var item in coSignEmployeeLst)
            {
                found = false;
                foreach (var obj in theList.CoSignList)
                {
                    if (obj.EmplyeeTypeID.Equals(item))
                    {
                        found = true;
                        break;
                    }

                }
                if (found == false)
                {//当前列表没有，则新增
                    coSignLst_add.Add(item);

                }
            }

            // Same remove pass for signers.
            foreach (var obj in theList.CoSignList)
            {
                found = false;
                foreach (var item in coSignEmployeeLst)
                {
                    if (obj.EmplyeeTypeID.Equals(item))
                    {//如果为true，则跳出
                        found = true;
                        break;
                    }

                }
                if (found == false)
                {//当前字符串不存在，则为待删除项
                    coSignLst_remove.Add(obj.EmplyeeTypeID);

                }
            }


            try
            {
                // Each list is joined with commas, and an empty list becomes an empty string, so a
                // save with no changes still calls the DAL with four empty strings. The result is
                // what InsertOrUpdate returns, which is true whenever it does not throw.
                return this._dal.InsertOrUpdate(
                    this._cobjectType,
                    this._cobjectTypeID,
                    String.Join(",", coCheckLst_add),
                    String.Join(",", coCheckLst_remove),
                    String.Join(",", coSignLst_add),
                    String.Join(",", coSignLst_remove)
                    );

            }
            catch (CrmCustomException ce)
            {
                // Custom exceptions are rethrown without logging, leaving their handling to the
                // caller.
                throw ce;
            }
            catch (Exception e)
            {
                // Any other exception is logged with its full text, then replaced by a
                // ProgramException that keeps only the message.
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 获取当前对象的【审核人员】与【签收人员】
        /// </summary>
        public CoCheckAndSignList GetEmployeeList()
        {
            // Both lists start empty, so an object with no rows yields two empty lists rather than
            // nulls.
            CoCheckAndSignList theResult = new CoCheckAndSignList();
            theResult.CoCheckList = new List<CoCheckInfo>();
            theResult.CoSignList = new List<CoSignInfo>();

            try
            {
                // One query returns checker and signer rows together, and the IsCheckor column
                // tells them apart.
                DataTable theTable = this._dal.SelectEmployeeList(this._cobjectType, this._cobjectTypeID);

                // DataTable.Select filters in memory. Rows with IsCheckor 1 become CoCheckInfo,
                // and a row whose flag is neither 1 nor 0 lands in neither list.
                foreach (DataRow row in theTable.Select("IsCheckor=1"))
                {
                    theResult.CoCheckList.Add(new CoCheckInfo(row));
                }

                // Rows with IsCheckor 0 become CoSignInfo signer entries.
                foreach (DataRow row in theTable.Select("IsCheckor=0"))
                {
                    theResult.CoSignList.Add(new CoSignInfo(row));
                }

            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }

            return theResult;
        }

        /// <summary>
        /// 消除与指定对象的数据
        /// </summary>
        /// <param name="cobjectIdList">所有所属对象的ID</param>
        public void RemoveAll(IEnumerable<String> cobjectIdList)
        {
            // A null or empty list returns at once without touching the database. Count()
            // enumerates the sequence here, and the DAL enumerates it again.
            if ((cobjectIdList == null) || (cobjectIdList.Count() == 0))
            {
                return;
            }

            try
            {
                // Deletes the rows of this manager's object type for every listed id, not just for
                // the id given to the constructor.
                this._dal.DeleteAll(this._cobjectType, cobjectIdList);

            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 是否所有的审核已经通过 
        /// </summary>
        /// <returns></returns>
        public bool IsCheckPassed()
        {
            try
            {
                // True also when no checker rows exist at all, because the count of non-CheckPass rows
                // is then zero.
                return (this._dal.SelectCheckNotPassCount(this._cobjectType, this._cobjectTypeID) == 0);

            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 是否所有的签收都已经通过
        /// </summary>
        /// <returns></returns>
        public bool IsSignPassed()
        {
            try
            {
                // Also true when the object has no signer rows, since the count is then zero.
                return (this._dal.SelectSignNotPassCount(this._cobjectType, this._cobjectTypeID) == 0);

            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 流程是否开始（审核或签收是出现过通过、继续、拒绝等状态）
        /// </summary>
        /// <returns></returns>
        public bool FlowIsStart()
        {
            try
            {
                // Started means any checker has left CheckBefore or any signer has left
                // NotSigned.
                return (this._dal.SelectSignOrCheckStateChangedCount(this._cobjectType, this._cobjectTypeID) != 0);

            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

      
        /// <summary>
        /// 获取一个新的数据库连接
        /// </summary>
        /// <returns></returns>
        public DbConnection GetConnObjectForTran()
        {
            // Returns a connection from the DAL's database instance. The other methods here run
            // their commands without it, so the caller decides how to use it and is responsible
            // for disposing it.
            return this._dal.GetConn();
        }

        /// <summary>
        /// 配置服务函数
        /// 审核通过
        /// 成功返回true:表示除此动作,已完成全部项的状态
        /// 不成功返回false:表示除此动作,还未完成全部项的状态
        /// </summary>
        /// <param name="employeeTypeID">审核人员类型ID</param>
        /// <param name="remark">备注(不用的时候为空,则与原有值保持不变)</param>
        public bool CheckPass(string employeeTypeID, string remark = null)
        {
            try
            {
                // True when, after this update, every checker row for the object is in CheckPass; an
                // unknown employee type id updates nothing and only reports the current count.
                return this._dal.UpdateItemCheckState(
                    this._cobjectType,
                    this._cobjectTypeID,
                    employeeTypeID,
                    CheckStateType.CheckPass,
                    remark
                    );
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 配置服务函数
        /// 审核拒绝
        /// </summary>
        /// <param name="employeeTypeID">审核人员类型ID</param>
        /// <param name="remark">备注(不用的时候为空,则与原有值保持不变)</param>
        public void CheckReject(string employeeTypeID, string remark = null)
        {
            try
            {
                // Sets the row to CheckFailure. The DAL still counts the checker rows not in
                // CheckPass, but that result is dropped here.
                this._dal.UpdateItemCheckState(
                    this._cobjectType,
                    this._cobjectTypeID,
                    employeeTypeID,
                    CheckStateType.CheckFailure,
                    remark
                    );
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 配置服务函数
        /// 审核继续(退回修订)
        /// </summary>
        /// <param name="employeeTypeID">审核人员类型ID</param>
        /// <param name="remark">备注(不用的时候为空,则与原有值保持不变)</param>
        public void CheckContinue(string employeeTypeID, string remark = null)
        {
            try
            {
                // Puts the row back to CheckBefore, the state the DAL gives new checker rows, so
                // FlowIsStart no longer counts this row as changed.
                this._dal.UpdateItemCheckState(
                    this._cobjectType,
                    this._cobjectTypeID,
                    employeeTypeID,
                    CheckStateType.CheckBefore,
                    remark
                    );
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 配置服务函数
        /// 签收通过
        /// 成功返回true:表示除此动作,已完成全部项的状态
        /// 不成功返回false:表示除此动作,还未完成全部项的状态
        /// </summary>
        /// <param name="employeeTypeID">签收人员类型ID</param>
        /// <param name="remark">备注(不用的时候为空,则与原有值保持不变)</param>
        public bool SignPass(string employeeTypeID, string remark = null)
        {
            try
            {
                // True when, after this update, every signer row for the object is Signed.
                return this._dal.UpdateItemSignState(
                    this._cobjectType,
                    this._cobjectTypeID,
                    employeeTypeID,
                    SignActionType.Signed,
                    remark
                    );
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 配置服务函数
        /// 签收继续(退回补录等,客户未签收完成)
        /// </summary>
        /// <param name="employeeTypeID">签收人员类型ID</param>
        /// <param name="remark">备注(不用的时候为空,则与原有值保持不变)</param>
        public void SignContinue(string employeeTypeID, string remark = null)
        {
            try
            {
                // Puts the row back to NotSigned, the initial signer state, and drops the
                // all-signed result returned by the DAL.
                this._dal.UpdateItemSignState(
                    this._cobjectType,
                    this._cobjectTypeID,
                    employeeTypeID,
                    SignActionType.NotSigned,
                    remark
                    );
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e);
                throw new ProgramException(e.Message);
            }
        }

    }

    /// <summary>
    ///  一个实体对象的所有审核人与签收人的结果集
    /// </summary>
    [Serializable]
    public class CoCheckAndSignList
    {
        /// <summary>
        /// 审核列表
        /// </summary>
        public List<CoCheckInfo> CoCheckList
        {
            // Filled by GetEmployeeList with the rows whose IsCheckor is 1.
            get;
            set;
        }

        /// <summary>
        /// 签收列表
        /// </summary>
        public List<CoSignInfo> CoSignList
        {
            // Filled by GetEmployeeList with the rows whose IsCheckor is 0.
            get;
            set;
        }
    }

}
