/*
 * Keeps the reviewer list and the signer list for one business record, named by the object type
 * and ID given to the constructor, and moves each person through their states. Save loads the
 * stored rows through GetEmployeeList and compares them with the requested IDs. It then sends the
 * added and removed IDs to the data layer as comma-joined strings in one stored-procedure call.
 * The state methods update one person's row and can report whether every row in that role is now
 * finished. IsCheckPassed, IsSignPassed and FlowIsStart turn row counts into booleans. Each public
 * method that calls the data layer logs any failure that is not a CrmCustomException and rethrows
 * it as a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Common;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;


using ZalvoLio.Model;
namespace ZalvoLio.PubBusiness.CheckAndSign
{
    /// <summary>
    /// 会签管理类
    /// </summary>
    public class CheckAndSignManager : CrmBllBase
    {
        #region 成员变量

        /// <summary>
        /// Set once in the constructor. Together with _cobjectTypeID it keys every query and
        /// update, so one manager instance only ever works on one record.
        /// </summary>
        private CrmBizObjectType _cobjectType;
        private string _cobjectTypeID;

        /// <summary>
        /// Each manager creates its own data-access object. All database work in this class goes
        /// through it.
        /// </summary>
        private CheckAndSignManagerDAL _dal=new CheckAndSignManagerDAL();
        #endregion
      
        /// <summary>
        /// The login user is only passed on to the base class; none of the methods here read it.
        /// </summary>
        public CheckAndSignManager(CrmBizObjectType cobjectType, string cobjectTypeID, LoginUserInfo m_LoginUserInfo) : base(m_LoginUserInfo)
        {
            _cobjectType = cobjectType;
            _cobjectTypeID = cobjectTypeID;
            
        }
       
        #region 公共方法

        /// <summary>
        /// 保存会签人信息列表(覆盖人员)
        /// 说明：在计划保存的时候
        /// </summary>
        public bool Save(IEnumerable<string> coCheckEmployeeLst, IEnumerable<string> coSignEmployeeLst)
        {
            //取得已存在的人员信息
            CoCheckAndSignList cList = this.GetEmployeeList();

            // Four diff lists, one per role and direction. Only these are sent to the database, so
            // people who appear in both the stored and the requested list are not passed on at
            // all.
            List<string> coCheckLst_add = new List<string>();
            List<string> coCheckLst_remove = new List<string>();

            List<string> coSignLst_add = new List<string>();
            List<string> coSignLst_remove = new List<string>();

            //取得待新增的审核人集合
            bool isFound = false;
            // Worked example: stored reviewers {A, B} and requested {B, C} give add {C} and remove
            // {A}, and B is left out of both. The match uses string Equals, so it is
            // case-sensitive. A requested ID that is not yet stored and appears twice in the input
            // is added to coCheckLst_add twice.
            foreach (string employeeTypeID in coCheckEmployeeLst)
            {
                isFound = false;
                foreach(CoCheckInfo item in cList.CoCheckList)
                {
                    if (item.EmplyeeTypeID.Equals(employeeTypeID))
                    {
                        isFound = true;
                        break;
                    }
                }

                if (!isFound)
                {
                    coCheckLst_add.Add(employeeTypeID);
                }
            }
            //取得待移除的审核人集合
            foreach(CoCheckInfo item in cList.CoCheckList)
            {
               
                // Reverse pass: any stored reviewer missing from the request is marked for
                // removal. If the request is empty, every stored reviewer is removed.
                isFound = false;
                foreach (string employeeTypeID in coCheckEmployeeLst)
                {
                    if (item.EmplyeeTypeID.Equals(employeeTypeID))
                    {
                        isFound = true;
                        break;
                    }
                }

                if (!isFound)
                {
                    coCheckLst_remove.Add(item.EmplyeeTypeID);
                }
            }

            //取得待新增签收人集合
            foreach (string employeeTypeID in coSignEmployeeLst)
            {
                // Same add check for signers, matched only against stored signer rows. The same ID
                // can therefore be both a reviewer and a signer.
                isFound = false;
                foreach (CoSignInfo item in cList.CoSignList)
                {
                    if (item.EmplyeeTypeID.Equals(employeeTypeID))
                    {
                        isFound = true;
                        break;
                    }
                }

                if (!isFound)
                {
                    coSignLst_add.Add(employeeTypeID);
                }
            }

            //取得待移除签收人集合
            foreach (CoSignInfo item in cList.CoSignList)
            {
                // Reverse pass for signers; stored signers missing from coSignEmployeeLst are
                // marked for removal.
                isFound = false;
                foreach (string employeeTypeID in coSignEmployeeLst)
                {
                    if (item.EmplyeeTypeID.Equals(employeeTypeID))
                    {
                        isFound = true;
                        break;
                    }
                }

                if (!isFound)
                {
                    coSignLst_remove.Add(item.EmplyeeTypeID);
                }
            }

            // Only the database call sits inside this try. A failure while the diffs are built
            // above propagates as thrown, without being logged here.
            try
            {
                // Each list is joined with commas; for example {C, D} becomes "C,D".
                // InsertOrUpdate either returns true or throws, so Save returns true whenever it
                // returns at all.
                return _dal.InsertOrUpdate(_cobjectType, _cobjectTypeID, string.Join(",",  coCheckLst_add),
                    string.Join(",",  coCheckLst_remove), string.Join(",", coSignLst_add), string.Join(",", coSignLst_remove));
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (System.Exception ex)
            {
                // Logs the full exception with its stack, then rethrows a ProgramException that
                // carries only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询会签签收人列表
        /// </summary>
        public CoCheckAndSignList GetEmployeeList()
        {
            // Both lists are created before the query, so a record with no rows returns two empty
            // lists rather than nulls. Save iterates them without a null check.
            CoCheckAndSignList ret = new CoCheckAndSignList();
            ret.CoCheckList = new List<CoCheckInfo>();
            ret.CoSignList = new List<CoSignInfo>();
            try
            {
                DataTable dtRet = _dal.SelectEmployeeList(_cobjectType, _cobjectTypeID);
                // DataTable.Select splits the rows by the IsCheckor flag: 1 goes into the reviewer
                // list and 0 into the signer list. A row with any other value lands in neither
                // list.
                foreach (DataRow row in dtRet.Select("IsCheckor=1"))
                {
                    ret.CoCheckList.Add(new CoCheckInfo(row));
                }
                foreach (DataRow row in dtRet.Select("IsCheckor=0"))
                {
                    ret.CoSignList.Add(new CoSignInfo(row));
                }

            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
           
            return ret;
        }

        /// <summary>
        /// 移除所有的数据
        /// </summary>
        /// <param name="cobjectIdList">对象ID列表，该方法主要针对于批量删除</param>
        public void RemoveAll(IEnumerable<string> cobjectIdList)
        {
            // A null or empty list returns without touching the database. DeleteAll would
            // otherwise build an empty IN () list, which is not valid SQL. Only _cobjectType is
            // taken from this instance; the IDs come from the argument, so one manager can clear
            // many records.
            if (cobjectIdList == null || cobjectIdList.Count() == 0)
            {
                return;
            }
            try
            {
                _dal.DeleteAll(_cobjectType, cobjectIdList);
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
       
      
        /// <summary>
        /// 判断审核流程是否结束,如果该方法返回true，说明已确认了审核流程
        /// </summary>
        public bool IsCheckPassed()
        {
            try
            {
                // True when no reviewer row is in any state but CheckPass, so a record with no
                // reviewers at all counts as passed.
                return _dal.SelectCheckNotPassCount(_cobjectType, _cobjectTypeID) == 0;
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断签收流程是否结束,如果该方法返回true，说明已确认了签收流程
        /// </summary>
        public bool IsSignPassed()
        {
            try
            {
                // True when no signer row is in a state other than Signed. A record with no
                // signers therefore counts as signed.
                return _dal.SelectSignNotPassCount(_cobjectType, _cobjectTypeID) == 0;
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断是否已开始审核签收流程
        /// </summary>
        public bool FlowIsStart()
        {
            try
            {
                // The flow counts as started as soon as any reviewer or signer row has left its
                // initial CheckBefore or NotSigned state.
                return _dal.SelectSignOrCheckStateChangedCount(_cobjectType, _cobjectTypeID) != 0;
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取数据库连接对象以供进行事务处理
        /// </summary>
        public DbConnection GetConnObjectForTran()
        {
            // Returns a new connection object from the data layer. None of this class's other
            // methods run on it, so work done through them is not part of a transaction opened on
            // that connection.
            return _dal.GetConn();
        }
        #endregion

        #region 会签人
        /// <summary>
        /// 会签人:同意
        /// </summary>
        public bool CheckPass(string employeeTypeID, string remark=null)
        {
            try
            {
                // Returns true when, after this update, no reviewer row for the record is left in
                // a state other than CheckPass. Example: with three reviewers of whom two have
                // already passed, the third passing brings the count to 0, so the result is true.
                return _dal.UpdateItemCheckState(_cobjectType, _cobjectTypeID, employeeTypeID, CheckStateType.CheckPass, remark);
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 会签人:不同意
        /// </summary>
        public void CheckReject(string employeeTypeID, string remark=null)
        {
            try
            {
                // The "all passed" result from the data layer is discarded here. A null remark
                // leaves the stored Remark unchanged rather than clearing it.
                _dal.UpdateItemCheckState(_cobjectType, _cobjectTypeID, employeeTypeID, CheckStateType.CheckFailure, remark);
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 会签人确认知晓
        /// </summary>
        public void CheckContinue(string employeeTypeID, string remark=null)
        {
            try
            {
                // Resets this reviewer to CheckBefore, the same value a newly added reviewer starts
                // with.
                _dal.UpdateItemCheckState(_cobjectType, _cobjectTypeID, employeeTypeID, CheckStateType.CheckBefore, remark);
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 签收人

        /// <summary>
        /// 签收人:签收操作
        /// 说明：如果返回true说明已全部签收
        /// </summary>
        public bool SignPass(string employeeTypeID, string remark=null)
        {
            try
            {
                // Returns true when, after this update, every signer row is Signed. An employee ID
                // that matches no signer row updates nothing, but the method still reports the
                // count for the other rows.
                return _dal.UpdateItemSignState(_cobjectType, _cobjectTypeID, employeeTypeID, SignActionType.Signed, remark);
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 签收人:确认知情
        /// </summary>
        public void SignContinue(string employeeTypeID, string remark=null)
        {
            try
            {
                // Puts this signer back to NotSigned, the initial state written by Save.
                _dal.UpdateItemSignState(_cobjectType, _cobjectTypeID, employeeTypeID, SignActionType.NotSigned, remark);
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

     

        #endregion
    }
}
