/*
 * Data-access methods for designing and administering workflows, built on the inherited DbInstance
 * and Logger. Read methods either build SQL text with named parameters or call a stored procedure,
 * and return the first table of the resulting DataSet. Write methods call stored procedures to
 * create, update and delete flows and to save permission rows. Every method handles errors the
 * same way: CrmCustomException is rethrown untouched, and database or other exceptions are logged
 * with a localized prefix, then either rewrapped as ProgramException or, in the insert and update
 * methods, turned into a -1 result plus errMsg. The methods keep no fields of their own and need
 * no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// workflow管理DAL
    /// </summary>
    public partial class WorkFlowManageDAL : CrmDalBase
    {
        /// <summary>
        /// 已经流转的数据
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectNodeOfPass(string typeId)
        {
            try
            {
                // UNION removes duplicates, so each NodeID appears once even when it is present in
                // the current steps, the step history and the instance table. All three SELECTs
                // refer to @TypeID, and one parameter serves all of them.
                string sql = "select NodeID from dbo.WF_Instance_Steps where TypeID=@TypeID union select NodeID from dbo.WF_Instance_StepsHis where TypeID=@TypeID union select NodeID from dbo.WF_Instance where TypeID=@TypeID";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "TypeID", DbType.String, typeId);

                    // Only the first result set is used. When no node matches, the caller gets an
                    // empty table with a NodeID column, not null.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                // A bare throw keeps the original stack trace, and these custom exceptions reach
                // the caller without being logged here.
                throw;
            }
            catch (DbException ex)
            {
                // The full exception, including its stack, goes only to the log. The caller
                // receives a ProgramException built from ex.Message alone, because the original
                // exception object is not handed on.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // This is the catch-all for failures that are not DbException. It wraps them the
                // same way but logs them under the unknown-error text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取所有职位
        /// </summary>
        /// <returns></returns>
        public DataTable SelectDutyList()
        {
            try
            {
                string sql = @"select Name,TypeID from CRM_DutyTable order by TypeID";
                // The query has no parameters, so it runs as plain command text without a
                // DbCommand of its own.
                return this.DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 检索对象集
        /// </summary>
        /// <param name="sysObj"></param>
        /// <returns></returns>
        public DataTable SelectObjectsByIds(WorkFlowCoSysObject sysObj, string typeIds)
        {
            try
            {
                // For example, typeIds "3,7,9" gives three ids and the placeholders @typeId0,
                // @typeId1 and @typeId2, which join into "in (@typeId0,@typeId1,@typeId2)". Parts
                // are not trimmed, so "3, 7" binds " 7". An empty string still yields one empty
                // id. A null typeIds throws here and surfaces as a ProgramException.
                string[] ids = typeIds.Split(',');
                List<string> paramList = new List<string>();
                for (int i = 0; i < ids.Length; i++)
                {
                    paramList.Add(string.Format("@typeId{0}", i));
                }
                string sql = "";
                // Only these three object kinds are looked up. Any other WorkFlowCoSysObject value
                // takes the else branch and gets an empty table.
                if (sysObj == WorkFlowCoSysObject.Employee
                    || sysObj == WorkFlowCoSysObject.Department
                    || sysObj == WorkFlowCoSysObject.Duty)
                {
                    if (sysObj == WorkFlowCoSysObject.Employee)
                    {
                        // For employees the ids are login-user IDs (a.ID), while the returned
                        // TypeID is the employee's. Each login ID therefore maps to an employee
                        // name, with rows ordered by login ID rather than by input order.
                        sql = "select b.Name,b.TypeID from CRM_LoginUser a inner join CRM_Employee b on a.InnerObjectTypeID=b.TypeID where a.ID in (" + string.Join(",", paramList) + ") order by a.ID";
                    }
                    else if (sysObj == WorkFlowCoSysObject.Department)
                    {
                        sql = @"select Name,TypeID from CRM_Department where TypeID in (" + string.Join(",", paramList) + @") order by TypeID";
                    }
                    else if (sysObj == WorkFlowCoSysObject.Duty)
                    {
                        sql = @"select Name,TypeID from CRM_DutyTable where TypeID in (" + string.Join(",", paramList) + @") order by TypeID";
                    }
                    using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                    {
                        // The same index i is used here as when the placeholders were built, so
                        // each placeholder in the SQL text has exactly one bound value.
                        for (int i = 0; i < ids.Length; i++)
                        {
                            this.DbInstance.AddInParameter(cmd, string.Format("@typeId{0}", i), DbType.String, ids[i]);
                        }
                        return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    }
                }
                else
                {
                    // WHERE 1=2 returns no rows but still produces Name and TypeID columns.
                    // Callers therefore get an empty table with the same shape as the other
                    // branches.
                    sql = @"select Name='''',TypeID='''' where 1=2";
                    return this.DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 根据人员组名称查询人员组
        /// </summary>
        /// <param name="tempName"></param>
        /// <returns></returns>
        public DataTable SelectLimitTemplet(string tempName)
        {
            try
            {
                string sql = "select ID,Name as OpName from CRM_LimitTemplet where Name like @tempName and IsTemplet=1";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The wildcards turn the search into a contains match. An empty or null
                    // tempName becomes "%%" and matches every row with IsTemplet=1.
                    this.DbInstance.AddInParameter(cmd, "tempName", DbType.String, "%" + tempName + "%");
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 查询workflow是否使用中(有待办)
        /// </summary>
        /// <param name="flowId"></param>
        public int SelectWorkflowUsing(int flowId)
        {
            try
            {
                // flowId is an int, so only its digits are inserted into the text. The check is
                // against instances of this flow whose isEnd is 0 or 1.
                string sql = "select 1 from WF_Instance where FlowID=" + flowId + " and isEnd in(0,1)";
                // Matching rows are fetched only to be counted. The method reports 1 if at least
                // one exists and 0 otherwise.
                return this.DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0].Rows.Count > 0 ? 1 : 0;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取操作人
        /// </summary>
        public DataTable SelectOperatorList(string keyWords, string departmentTypeId, string groupId, int styleId)
        {
            try
            {
                string sql = "";
                string where = "";
                string inner = "";
                // Each filter is appended only when its argument is not the empty string. A null
                // departmentTypeId is not equal to "", so it still adds the department filter and
                // parameter.
                if (departmentTypeId != "")
                {
                    where += " and b.Department=@departmentTypeId ";
                }
                // The style is inlined as an integer. Zero or a negative styleId means no style
                // filter is applied.
                if (styleId > 0)
                {
                    where += " and b.Style=" + styleId + " ";
                }
                // A group filter needs the user-to-template mapping table, so the WHERE fragment
                // and the join are set together. For example, groupId "5" adds the join and
                // "c.LimitTempletID=@groupId".
                if (groupId != "")
                {
                    where += " and c.LimitTempletID=@groupId ";
                    inner = " inner join CRM_UserLimitTempletMap c on b.TypeID=c.UserTypeID ";
                }
                // The join text is placed before WHERE, and the optional conditions follow the
                // name match. With all filters empty, the SQL ends at "where b.Name like
                // @keyWords".
                sql = @"select a.ID,b.Name as OpName from CRM_LoginUser a 
                        inner join CRM_Employee b on a.InnerObjectTypeID=b.TypeID " + inner + @"where b.Name like @keyWords" + where;
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // Parameters are added under exactly the same conditions as their WHERE
                    // fragments, so every placeholder in the final text has a value and no unused
                    // parameter is bound.
                    if (departmentTypeId != "")
                    {
                        this.DbInstance.AddInParameter(cmd, "departmentTypeId", DbType.String, departmentTypeId);
                    }
                    if (groupId != "")
                    {
                        this.DbInstance.AddInParameter(cmd, "groupId", DbType.String, groupId);
                    }
                    // @keyWords is always present in the SQL, so it is always bound. An empty
                    // keyWords becomes "%%" and matches every name.
                    this.DbInstance.AddInParameter(cmd, "keyWords", DbType.String, "%" + keyWords + "%");
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取操作人类型
        /// </summary>
        public DataTable SelectOperatorStyle()
        {
            try
            {
                // SELECT * means the returned columns follow whatever CRM_EmployeeStyle contains,
                // ordered by SortOrder.
                string sql = "SELECT * FROM [CRM_EmployeeStyle] ORDER BY SortOrder";
                return this.DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 新建
        /// </summary>
        /// <returns></returns>
        public int InsertWFDesign(int flowID, string mainName, int mainType, int isDraft, string mainDescrip, int flowType, string detailXml, string coSysObject, string coSysObjectTemp, string creatorTypeID, int creatorDismiss, out string errMsg)
        {
            // errMsg and result are set before the try so both out and return values are defined
            // on every path. errMsg stays empty on success.
            errMsg = "";
            int result = 0;
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_WorkFlowAdd"))
                {
                    this.DbInstance.AddInParameter(cmd, "@flowID", DbType.Int32, flowID);
                    this.DbInstance.AddInParameter(cmd, "@mainName", DbType.String, mainName);
                    this.DbInstance.AddInParameter(cmd, "@mainType", DbType.Int32, mainType);
                    this.DbInstance.AddInParameter(cmd, "@isDraft", DbType.Int32, isDraft);
                    this.DbInstance.AddInParameter(cmd, "@mainDescrip", DbType.String, mainDescrip);
                    this.DbInstance.AddInParameter(cmd, "@flowType", DbType.Int32, flowType);
                    this.DbInstance.AddInParameter(cmd, "@detailXml", DbType.String, detailXml);
                    this.DbInstance.AddInParameter(cmd, "@CoSysObject", DbType.String, coSysObject);
                    this.DbInstance.AddInParameter(cmd, "@CoSysObjectTemp", DbType.String, coSysObjectTemp);
                    this.DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeID);
                    this.DbInstance.AddInParameter(cmd, "@creatorDismiss", DbType.Int32, creatorDismiss);
                    // @mainID is an output parameter. Its value can only be read after
                    // ExecuteNonQuery has run the procedure.
                    this.DbInstance.AddOutParameter(cmd, "@mainID", DbType.Int32, 0);

                    this.DbInstance.ExecuteNonQuery(cmd);

                    // The new id comes from the procedure's output. If the value cannot be
                    // converted to int, the conversion throws, and the general catch below turns
                    // that into -1.
                    result = Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "@mainID"));
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                // Unlike the read methods, this one does not throw on failure. It returns -1 and
                // puts the message in errMsg, so callers must check the result. CrmCustomException
                // still propagates.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                errMsg = ex.Message;
                result = -1;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                errMsg = ex.Message;
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// 更新流程
        /// </summary>
        /// <returns></returns>
        public int UpadateWFDesign(int flowID, string mainName, int mainType, int isDraft, string mainDescrip, string deleteNodeids, string detailXml, string editorTypeID, int creatorDismiss, out string errMsg)
        {
            errMsg = "";
            // The update procedure has no output parameter, so success returns the flowID that was
            // passed in and failure replaces it with -1.
            int result = flowID;
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_WorkFlowUpdate"))
                {
                    // Here the existing flow id is sent as @mainID, whereas InsertWFDesign sends
                    // @flowID and receives @mainID back.
                    this.DbInstance.AddInParameter(cmd, "@mainID", DbType.Int32, flowID);
                    this.DbInstance.AddInParameter(cmd, "@mainName", DbType.String, mainName);
                    this.DbInstance.AddInParameter(cmd, "@mainType", DbType.Int32, mainType);
                    this.DbInstance.AddInParameter(cmd, "@isDraft", DbType.Int32, isDraft);
                    this.DbInstance.AddInParameter(cmd, "@mainDescrip", DbType.String, mainDescrip);
                    // deleteNodeids is passed through as a single string, so the procedure alone
                    // decides how it is split.
                    this.DbInstance.AddInParameter(cmd, "@deleteNodeids", DbType.String, deleteNodeids);
                    this.DbInstance.AddInParameter(cmd, "@detailXml", DbType.String, detailXml);
                    this.DbInstance.AddInParameter(cmd, "@EditorTypeID", DbType.String, editorTypeID);
                    this.DbInstance.AddInParameter(cmd, "@creatorDismiss", DbType.Int32, creatorDismiss);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Failures follow the same -1 and errMsg convention as InsertWFDesign.
                errMsg = ex.Message;
                result = -1;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                errMsg = ex.Message;
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// 删除工作流
        /// </summary>
        /// <param name="usertypieid"></param>
        /// <param name="flowId"></param>
        public void DeleteWorkFlow(string usertypieid, int flowId)
        {
            try
            {
                // The method returns nothing, so a failed delete shows up only as an exception.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_WF_Del"))
                {
                    this.DbInstance.AddInParameter(cmd, "@EmployeeTypeId", DbType.String, usertypieid);
                    this.DbInstance.AddInParameter(cmd, "@FlowID", DbType.Int32, flowId);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 进入流程权限设置
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="IsTemplet"></param>
        /// <param name="topFlowID"></param>
        /// <param name="department"></param>
        /// <returns></returns>
        public DataTable SelectWorkFlowRight(string groupName, int IsTemplet, int topFlowID, string department)
        {
            string sql = "";
            // Any IsTemplet other than 1 selects the per-user query. It right-joins from login
            // users, so every non-admin user whose name and department match appears even without
            // a rights row. Such users get the ISNULL defaults ViewRange -1, OperLimit 0 and
            // ViewForm 0. Employees mapped in CRM_UserLimitTempletMap are excluded from this list.
            if (IsTemplet != 1)
            {
                // The department match is a prefix match on the value passed in. An empty
                // department makes it LIKE '%', which matches every department.
                sql = @"select b.ID,c.Name,IsTemp=0,ViewRange=isnull(a.ViewRange,-1),OperLimit=isnull(a.OperLimit,0),ViewForm=isnull(a.ViewForm,0) 
                              from WF_FlowRangeRight a 
                              right join CRM_LoginUser b on a.UserID=b.ID and a.IsType=0 and a.WorkFlowID=@topFlowID and a.IsTemp=@istemp 
                              inner join CRM_Employee c on b.InnerObjectTypeID=c.TypeID 
                              where c.Name like'%'+@groupName+'%' and Department like ''+@department+'%' 
                              and c.TypeID not in(select UserTypeID from CRM_UserLimitTempletMap) and b.isAdmin<>1
                              order by b.ID desc";
            }
            else
            {
                // The group query lists templates with IsTemplet=1 and uses the same defaults for
                // groups that have no rights row for this flow.
                sql = @"select b.ID,b.Name,IsTemp=1,ViewRange=isnull(a.ViewRange,-1),OperLimit=isnull(a.OperLimit,0),ViewForm=isnull(a.ViewForm,0) 
                              from WF_FlowRangeRight a 
                              right join CRM_LimitTemplet b on a.UserID=b.ID and a.IsType=0 and a.WorkFlowID=@topFlowID and a.IsTemp=@istemp
                              where b.IsTemplet=1 and b.Name like'%'+@groupName+'%' order by b.ID desc";
            }
            try
            {
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // @department appears only in the per-user SQL, so it is bound only in that
                    // branch.
                    if (IsTemplet != 1)
                    {
                        this.DbInstance.AddInParameter(cmd, "@department", DbType.String, department);
                    }
                    this.DbInstance.AddInParameter(cmd, "@topFlowID", DbType.Int32, topFlowID);
                    this.DbInstance.AddInParameter(cmd, "@groupName", DbType.String, groupName);
                    // @istemp receives the same value that chose the branch. For example, in the
                    // group branch only rights rows with IsTemp=1 are joined.
                    this.DbInstance.AddInParameter(cmd, "@istemp", DbType.Int32, IsTemplet);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 工作流查看报表权限
        /// </summary>
        /// <param name="isGroup">true:按组、false:按人</param>
        /// <returns></returns>
        public DataTable SelectMoreDepartmentOfWF(int topFlowID, bool isGroup)
        {
            string sql = "";
            // With isGroup true, UserID is the template id. Otherwise the template's
            // EmployeeTypeID is joined to a login user, and UserID becomes that login ID. Both
            // queries keep only 'AllCanReportView' rows whose StyleTypeID equals topFlowID.
            if (isGroup)
            {
                sql = @"SELECT a.*,UserID=LimitTempletID FROM CRM_StyleDepartmentRightSetting a
                        INNER JOIN CRM_LimitTemplet b ON a.LimitTempletID=b.ID 
                        WHERE b.IsTemplet=1 AND a.FunName='AllCanReportView' AND a.StyleTypeID=@topFlowID ORDER BY a.LimitTempletID";
            }
            else
            {
                sql = @"SELECT a.*,UserID=c.ID FROM CRM_StyleDepartmentRightSetting a 
                        INNER JOIN CRM_LimitTemplet b ON a.LimitTempletID=b.ID 
                        INNER JOIN dbo.CRM_LoginUser c ON b.EmployeeTypeID=c.InnerObjectTypeID
                        WHERE b.IsTemplet=0 AND a.FunName='AllCanReportView' AND a.StyleTypeID=@topFlowID ORDER BY LimitTempletID";
            }

            try
            {
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The single @topFlowID parameter serves whichever query text was chosen
                    // above.
                    this.DbInstance.AddInParameter(cmd, "@topFlowID", DbType.Int32, topFlowID);

                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 保存流程权限设置
        /// </summary>
        /// <param name="topFlowID"></param>
        /// <param name="userId"></param>
        /// <param name="ViewRange"></param>
        /// <param name="IsUserGroup"></param>
        /// <param name="OperLimit"></param>
        /// <param name="ViewForm"></param>
        public void UpdateWorkFlowRight(int topFlowID, int IsUserGroup, int ViewRange, int OperLimit, int ViewForm, int userId, string moreDepXml)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_WFRangeRightSave"))
                {
                    this.DbInstance.AddInParameter(cmd, "@WorkFlowID", DbType.Int32, topFlowID);
                    // IsType is fixed at 0, matching the a.IsType=0 filter in SelectWorkFlowRight,
                    // so rows saved here are the ones that method reads back. Flag is also fixed
                    // at 0.
                    this.DbInstance.AddInParameter(cmd, "@IsType", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(cmd, "@IsTemp", DbType.Int32, IsUserGroup);
                    this.DbInstance.AddInParameter(cmd, "@UserID", DbType.Int32, userId);
                    this.DbInstance.AddInParameter(cmd, "@ViewRange", DbType.Int32, ViewRange);
                    this.DbInstance.AddInParameter(cmd, "@OperLimit", DbType.Int32, OperLimit);
                    this.DbInstance.AddInParameter(cmd, "@ViewForm", DbType.Int32, ViewForm);
                    // The extra department settings go to the procedure as one string in
                    // @SettingXML.
                    this.DbInstance.AddInParameter(cmd, "@SettingXML", DbType.String, moreDepXml);
                    this.DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, 0);
                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 我申请的流程
        /// </summary>
        /// <param name="usertypieid">操作人编号(sql索引)</param>
        /// <param name="filter">过滤条件</param>
        /// <param name="FiledName">字段名</param>
        /// <param name="showType">显隐字段</param>
        /// <param name="IsDetail">明细</param>
        public DataTable SelectMySelfWorkFlow(string usertypieid, FlowFilter filter, string FiledName, string showType, int IsDetail, string Value1, string Value2)
        {
            try
            {
                // filter is dereferenced for many fields. A null filter throws and reaches the
                // caller as a ProgramException.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_WFAPP_ListMine"))
                {
                    this.DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String, usertypieid);
                    this.DbInstance.AddInParameter(cmd, "FlowID", DbType.Int32, filter.FlowID);
                    this.DbInstance.AddInParameter(cmd, "FormID", DbType.Int32, filter.FormID);
                    this.DbInstance.AddInParameter(cmd, "FieldName", DbType.String, FiledName);
                    this.DbInstance.AddInParameter(cmd, "showType", DbType.String, showType);
                    this.DbInstance.AddInParameter(cmd, "IsDetail", DbType.Int32, IsDetail);
                    this.DbInstance.AddInParameter(cmd, "Value1", DbType.String, Value1);
                    this.DbInstance.AddInParameter(cmd, "Value2", DbType.String, Value2);
                    this.DbInstance.AddInParameter(cmd, "dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    this.DbInstance.AddInParameter(cmd, "dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    this.DbInstance.AddInParameter(cmd, "interunitTypeId", DbType.String, filter.Interunit);
                    // A null, empty or whitespace serial number is sent as an empty string.
                    // Otherwise ReplaceSqlInjectChar is applied first, and this is the only filter
                    // field that gets that treatment.
                    this.DbInstance.AddInParameter(cmd, "serialNumber", DbType.String, string.IsNullOrWhiteSpace(filter.SerialNumber) ? string.Empty : filter.SerialNumber.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(cmd, "chvCreatorName", System.Data.DbType.String, filter.Creator);
                    this.DbInstance.AddInParameter(cmd, "chvDepartment", System.Data.DbType.String, filter.department);
                    this.DbInstance.AddInParameter(cmd, "status", DbType.String, filter.FlowStatus);
                    // Flag and the sort field are constants. The page number comes from
                    // filter.PageIndex.
                    this.DbInstance.AddInParameter(cmd, "Flag", DbType.Int32, 0);
                    this.DbInstance.AddInParameter(cmd, "chvSortField", DbType.String, string.Empty);
                    this.DbInstance.AddInParameter(cmd, "PaegNo", DbType.Int32, filter.PageIndex);

                    // Only the procedure's first result set is returned. Any later result sets are
                    // discarded.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据对象编号查询工作实例
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectWorkFlowInstanceByTypeId(string typeId)
        {
            try
            {
                // The inner join adds CreatorDismiss from WF_Main. Rows of the view whose FlowID
                // has no WF_Main entry are dropped.
                string sql = @"select a.*,w.CreatorDismiss from dbo.vwCRM_WFList a 
                               inner join WF_Main w on a.FlowID=w.FlowID where a.TypeID=@typeId";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取流程的所有字段
        /// </summary>
        /// <returns>字段列表</returns>
        public DataTable SelectFiled(int flowId)
        {
            try
            {
                // The field list comes entirely from the procedure, and its first table is
                // returned as is.
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_WFGetAllFields"))
                {
                    this.DbInstance.AddInParameter(cmd, "FlowID", DbType.Int32, flowId);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Looks up the stored DefaultValueArray of one named custom field in the form
        /// configuration whose ConfigType equals FormID. The result has one column and an empty
        /// table when no field matches.
        /// </summary>
        public DataTable SelectFiledValue(int FormID, string FieldName)
        {
            try
            {
                // [name] is bracketed so the column is read as an identifier. Both values are
                // bound as parameters.
                string sql = @"select DefaultValueArray from CRM_CustomFieldConfig where ConfigType=@FormID and [name]=@FieldName";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@FormID", DbType.Int32, FormID);
                    this.DbInstance.AddInParameter(cmd, "@FieldName", DbType.String, FieldName);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
