/*
 * Business-layer entry points for custom report permissions. Each method creates a new
 * CustomReportRigthManagerDAL and calls one of its commands. For reads, it turns the returned
 * DataTable rows into model objects or lists of report ids. Grants are keyed by an object id plus
 * an isTemplate flag; the DAL queries use 1 for permission groups and 0 for per-user templates.
 * Every method handles errors the same way: CrmCustomException passes through unchanged, and
 * anything else is written to the log with the unknown-error text and rethrown as ProgramException
 * carrying the original message and code -1.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.OnlineUser;

namespace ZalvoLio.PubBusiness.RightManage
{
    ///<summary>
    ///自定义报表权限操作类。
    ///</summary>
    public class CustomReportRigthManager : CrmBllBase
    {
        #region 构造函数

        /// <summary>
        /// Builds on the logged-in user passed to the base class.
        /// </summary>
        public CustomReportRigthManager(LoginUserInfo user)
            : base(user)
        { 
        }

        #endregion

        #region 操作主体

        ///<summary>
        ///添加自定义报表权限及其他权限。
        ///<param name="item">用于更新自定义报表权限对象</param>
        ///<param name="ReportID">报表ID</param>
        ///</summary>
        public void Add(CustomReportRightInfo item,List<int> ReportID)
        {
            
            // A null ReportID list fails on Count inside the try, so it surfaces as a logged
            // ProgramException rather than a raw NullReferenceException.
            try
            {
                // An empty list skips the DAL entirely, so the object's existing grants stay as
                // they are; only a non-empty list triggers the delete-then-insert replacement.
                if (ReportID.Count > 0)
                {
                    new CustomReportRigthManagerDAL().Insert(item, ReportID);
                }                
            }
            catch (CrmCustomException)
            {
                // Exceptions already in the application's own hierarchy are rethrown with their
                // original stack, so callers see them unchanged.
                throw;
            }
            catch (Exception e)
            {
                // The log gets the full exception text, stack included, after the unknown-error
                // caption; the ProgramException thrown next keeps only the message.
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        ///<summary>
        ///添加自定义报表权限及其他权限。
        ///<param name="isTemplate">类型</param>
        ///<param name="delLst">删除的</param>
        ///<param name="addLst">增加的</param>
        ///<param name="rid">报表ID</param>
        ///</summary>
        public void Add(int isTemplate, List<int> delLst, List<int> addLst, int? rid)
        {
            // Applies an incremental change for one report: both id lists go to a stored procedure
            // in a single DAL call, and an audit log entry follows.
            try
            {
                CustomReportRigthManagerDAL reportRightDAL = new CustomReportRigthManagerDAL();
                // The report id is checked before any database work; a missing value raises
                // BusinessException with the message that the form cannot be empty.
                if (!rid.HasValue)
                {
                    throw new BusinessException("表单不能为空。", null, -1);
                }
                reportRightDAL.Insert(isTemplate, (int)rid, delLst, addLst);

                // The authorization log entry is written only after the stored procedure returns,
                // so a failed update leaves no audit record.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.CRM_CUSTOM_REPORT_AUTHORIZATION, CrmBizObjectType.CUSTOM_REPORT_AUTHORIZATION, "自定义报表授权");

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        ///<summary>
        ///获得已经分类授权组
        ///<param name="reportid">报表ID</param>
        ///</summary>
        public List<UserGroupInfo> GetReportRightGroup(int reportid)
        {
            try
            {
                // The result is never null; a null or empty table yields an empty list.
                List<UserGroupInfo> glst = new List<UserGroupInfo>();               
                DataTable dt = new CustomReportRigthManagerDAL().SelectRightGroup(reportid);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                           // Rows carry the id and name columns from SelectRightGroup, which
                           // covers groups granted this report and groups granted report -1.
                           glst.Add(new UserGroupInfo(dr));
                    }
                }
                return glst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }


        ///<summary>
        ///获得已经分类授权用户
        ///<param name="reportid">报表ID</param>
        ///</summary>
        public List<EmployeeInfo> GetReportRightUser(int reportid)
        {
            try
            {
                // The inner handlers log and convert failures before the outer handlers receive
                // them.
                try
                {
                    List<EmployeeInfo> ulst = new List<EmployeeInfo>();
                    DataTable dt = new CustomReportRigthManagerDAL().SelectRightUser(reportid);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Each row carries a template id and the employee name, as selected by
                            // SelectRightUser.
                            ulst.Add(new EmployeeInfo(dr));
                        }
                    }
                    return ulst;
                }
                catch (CrmCustomException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                    throw new ProgramException(e.Message, null, -1);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        ///<summary>
        ///获得授权报表组ID
        ///<param name="GroupID">组ID</param>
        ///</summary>
        public List<int> GetGoupRight(int GroupID)
        {
            try
            {

                List<int> reportIds = new List<int>();               
                // Only grants stored with the group flag (Istemplate=1) for this object id are
                // returned.
                DataTable dt = new CustomReportRigthManagerDAL().SelectRightGroupByID(GroupID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The first column is the report id. A DBNull value turns into an empty
                        // string through ToString, and Convert.ToInt32 then throws
                        // FormatException, which is logged and wrapped below.
                        reportIds.Add(Convert.ToInt32(dr[0].ToString()));
                    }
                }
                return reportIds;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        ///<summary>
        ///获得授权报表Id
        ///<param name="employeeTypeId">类型ID</param>
        ///</summary>
        public List<int> GetUserRight(string employeeTypeId)
        {
            try
            {

                List<int> reportIds = new List<int>();
                // Report ids for an employee type come from a database function rather than a
                // direct table query; only its ReportId column is read.
                DataTable dt = new CustomReportRigthManagerDAL().SelectUserRightByTypeId(employeeTypeId);
                // An empty table simply yields an empty list.
                foreach (DataRow dr in dt.Rows)
                {
                    reportIds.Add(Convert.ToInt32(dr[0].ToString()));
                }
                return reportIds;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        ///<summary>
        ///获取未授权组
        ///<param name="ReportId">报表ID</param>
        ///<param name="groupName">组名称</param>
        ///</summary>
        public List<UserGroupInfo> GetReportNotRightGroupList(int ReportId, string groupName)
        {
            try
            {
                //获得记录
                DataTable dt = new CustomReportRigthManagerDAL().SelectNotRightGroup(ReportId, groupName);
                // The group name is matched as a prefix in the DAL; a null or empty name matches
                // every group.
                List<UserGroupInfo> glst = new List<UserGroupInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row supplies id, name, IsTemplet and EmployeeTypeID, ordered highest id
                    // first.
                    glst.Add(new UserGroupInfo(dr));
                }
                return glst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        ///<summary>
        ///获取未授权用户
        ///<param name="ReportId">报表ID</param>
        ///<param name="keyWords">关键字</param>
        ///<param name="Department">部门</param>
        ///</summary>
        public List<UserGroupInfo> GetReportNotRightUserList(int ReportId, string keyWords,string Department)
        {
            try
            {
                //获得记录
                DataTable dt = new CustomReportRigthManagerDAL().SelectNotRightUser(ReportId, keyWords, Department);
                // The keyword filters on name or serial number by prefix, and Department filters
                // on department by prefix; null or empty values match all employees.
                List<UserGroupInfo> ulst = new List<UserGroupInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Rows are user template records (id, employee name, IsTemplet,
                    // EmployeeTypeID), mapped into UserGroupInfo, the same type the group lookup
                    // uses.
                    ulst.Add(new UserGroupInfo(dr));
                }
                return ulst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        #endregion

    }
}
