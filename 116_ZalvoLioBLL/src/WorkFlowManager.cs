/*
 * Business layer for workflow types, workflow definitions, running workflow instances,
 * delegations, view rights and workflow notifications, built on WorkFlowManageDAL,
 * EmployeeManagerDAL and BasicObjectManagerDAL. Read methods turn DataTable rows into model
 * objects, and paged results take their total from a RecordCount column in the first row. The
 * instance lists also ask the DAL, row by row, for sign, edit, delete and write permissions and
 * for related units. SaveWorkFlowIndex, WorkFlowProcessNode, GotoNext and HandUsersAndGotoNext
 * store instance data and move an instance to its next node, then call workFlowSendMsg, which
 * hands off to one of four message builders that look up recipients and send IM messages through
 * MessageManager. Most public methods share one error pattern: CrmCustomException passes through,
 * and anything else is logged and rethrown as a ProgramException.
 */
using Resources = ZalvoLio.Common.Resources;
namespace ZalvoLio.BLL
{
    #region  引用命名空间

    using System;
    using System.Collections.Generic;
    using System.Data;
    using ZalvoLio.DAL;
    using ZalvoLio.Frame.Configuration;
    using ZalvoLio.Model;
    using static ZalvoLio.Common.Resources.UILang;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using ZalvoLio.Frame.Const;

    #endregion  引用命名空间

    /// <summary>
    /// Declares no fields of its own. Every method creates its DAL objects locally, so nothing
    /// carries over between calls on this class. CurrentUserInfo and Logger are used but not
    /// declared here; they serve the admin check, the sender fields of messages, excluding the
    /// current user from some recipient lists, and error logging.
    /// </summary>
    public class WorkFlowManager : CrmBllBase
    {
        /// <summary>
        /// 获取所有工作流类型
        /// </summary>
        public List<WorkFlowType> WFTypeList()
        {
            // Error pattern repeated throughout the class: a CrmCustomException is rethrown
            // unchanged, while any other exception is logged with the localized UNKNOWN_ERROR text
            // and then replaced by a ProgramException built from its message.
            try
            {
                WorkFlowManageDAL db = new WorkFlowManageDAL();
                List<WorkFlowType> lstTypeList = new List<WorkFlowType>();

                // The table is iterated without a null check. Each row becomes one WorkFlowType
                // through its DataRow constructor, in the order the query returns, and an empty
                // table gives an empty list.
                DataTable dtypelist = db.SelectTypeList();
                foreach (DataRow rowItem in dtypelist.Rows)
                {
                    lstTypeList.Add(new WorkFlowType(rowItem));
                }
                return lstTypeList;
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace, so custom exceptions reach the
                // caller exactly as they were raised.
                throw;
            }
            catch (System.Exception ex)
            {
                // The log line is the UNKNOWN_ERROR text, a CRLF, then the exception formatted by
                // string.Format, which calls ToString and so includes its type, message and stack
                // trace.
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // The new exception receives only ex.Message, null and -1, so the stack trace and
                // inner details of the failure survive only in the log line written above.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 根据登陆者获取待办任务或下属申报的流程实例
        /// </summary>
        /// <param name="filter">筛选条件，flag 标识[0-待办任务，1-下属申请]</param>
        public ListAndTotalCount<WorkFlowInstanceInfo> GetSignOrWriteList(FlowFilter filter)
        {
            try
            {
                List<WorkFlowInstanceInfo> lstWfiModel = new List<WorkFlowInstanceInfo>();
                // filter.flag selects what is computed per row: 0 fills IsSign only, and any other
                // value fills IsDelete, IsEdit and IsWrite. The same filter object is passed to
                // the query unchanged.
                DataTable dtWfResult = new WorkFlowManageDAL().SelectWorkFlowSignWrite(filter);
                if (dtWfResult != null && dtWfResult.Rows.Count > 0)
                {
                    // A second DAL instance serves the per-row permission checks, one CheckSign or
                    // CheckModify call for each returned row.
                    WorkFlowManageDAL signDal = new WorkFlowManageDAL();
                    // These are declared once, outside the loop. Because they are passed as out
                    // arguments, every call must assign them, so no value from the previous row
                    // can carry over into the next one.
                    int isSign = 0;
                    int isEdit = 0;
                    int isDelete = 0;
                    int isWrite = 0;
                    foreach (DataRow dr in dtWfResult.Rows)
                    {
                        WorkFlowInstanceInfo model = new WorkFlowInstanceInfo(dr);
                        if (filter.flag == 0)
                        {
                            // NodeId goes through ToString and int.Parse. A DBNull NodeId becomes
                            // an empty string and throws FormatException, which the outer catch
                            // logs and turns into a ProgramException, so one bad row fails the
                            // whole list.
                            signDal.CheckSign(int.Parse(dr["NodeId"].ToString()), dr["TypeID"].ToString(), out isSign);
                            model.IsSign = isSign;
                        }
                        else
                        {
                            signDal.CheckModify(Convert.ToInt32(dr["NodeId"].ToString()), dr["typeId"].ToString(), out isEdit, out isDelete, out isWrite);
                            // Delete permission is reduced to 0 or 1: it is 1 when CheckModify
                            // returned exactly 1 or the current user is an admin. Any other
                            // returned value, for example 2, becomes 0 for a non-admin user.
                            if (isDelete == 1 || this.CurrentUserInfo.IsAdmin)
                            {
                                isDelete = 1;
                            }
                            else
                            {
                                isDelete = 0;
                            }
                            model.IsDelete = isDelete;
                            model.IsEdit = isEdit;
                            model.IsWrite = isWrite;
                        }
                        // Filled for both flag modes. GetCoInterunit runs one more query per row
                        // and produces a "TypeID,Name|TypeID,Name" string.
                        model.CoInteruint = this.GetCoInterunit(dr["TypeID"].ToString());
                        lstWfiModel.Add(model);
                    }
                }

                // The total comes from the RecordCount column of the first row, not from the list
                // length. This allows a page of 20 rows to report a total of, for example, 135,
                // and zero rows report 0.
                return new ListAndTotalCount<WorkFlowInstanceInfo>
                {
                    TotalCount = dtWfResult.Rows.Count > 0 ? Convert.ToInt32(dtWfResult.Rows[0]["RecordCount"]) : 0,
                    List = lstWfiModel
                };

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Works like GetSignOrWriteList but ignores filter.flag. Every row gets both CheckModify
        /// and CheckSign, so all four flags are set on each instance, and one DAL object serves the
        /// query and all the checks.
        /// </summary>
        public ListAndTotalCount<WorkFlowInstanceInfo> GetWorkFlowList(FlowFilter filter)
        {
            try
            {
                WorkFlowManageDAL dal = new WorkFlowManageDAL();
                List<WorkFlowInstanceInfo> workFlowList = new List<WorkFlowInstanceInfo>();
                DataTable dtWorkFlow = dal.SelectWorkFlow(filter);

                // Shared out targets for the loop. Each CheckModify and CheckSign call overwrites
                // them before they are read.
                int deleteAuth = 0;
                int editAuth = 0;
                int writeAuth = 0;
                int isSign = 0;
                if (dtWorkFlow != null && dtWorkFlow.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtWorkFlow.Rows)
                    {
                        WorkFlowInstanceInfo workflowinstance = new WorkFlowInstanceInfo(dr);
                        // Convert.ToInt32 of an empty string throws FormatException, so a DBNull
                        // NodeId in any row ends in a ProgramException for the whole call.
                        dal.CheckModify(Convert.ToInt32(dr["NodeId"].ToString()), dr["typeId"].ToString(), out editAuth, out deleteAuth, out writeAuth);
                        dal.CheckSign(Convert.ToInt32(dr["NodeId"].ToString()), dr["typeId"].ToString(), out isSign);
                        // Same 0/1 reduction as in GetSignOrWriteList: being an admin always
                        // grants delete, otherwise only a returned 1 grants it.
                        if (deleteAuth == 1 || this.CurrentUserInfo.IsAdmin)
                        {
                            deleteAuth = 1;
                        }
                        else
                        {
                            deleteAuth = 0;
                        }

                        workflowinstance.IsDelete = deleteAuth;
                        workflowinstance.IsEdit = editAuth;
                        workflowinstance.IsWrite = writeAuth;
                        workflowinstance.IsSign = isSign;
                        workflowinstance.CoInteruint = this.GetCoInterunit(dr["TypeID"].ToString());
                        workFlowList.Add(workflowinstance);
                    }
                }

                // The paged total is taken from RecordCount on the first row. An empty result
                // yields 0 rather than an error.
                return new ListAndTotalCount<WorkFlowInstanceInfo>
                {
                    TotalCount = dtWorkFlow.Rows.Count > 0 ? Convert.ToInt32(dtWorkFlow.Rows[0]["RecordCount"]) : 0,
                    List = workFlowList
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取当前用户工作流列表
        /// </summary>
        public List<WorkFlowInfo> GetWorkFlow()
        {
            try
            {
                List<WorkFlowInfo> wfInfoList = new List<WorkFlowInfo>();
                // SelectCurUserWorkFlow takes no arguments, so any narrowing to the current user
                // happens inside that call. A null or empty table gives an empty list.
                DataTable dtWorkFlow = new WorkFlowManageDAL().SelectCurUserWorkFlow();
                if (dtWorkFlow != null && dtWorkFlow.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtWorkFlow.Rows)
                    {
                        wfInfoList.Add(new WorkFlowInfo(dr));
                    }
                }
                return wfInfoList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取流程列表
        /// </summary>
        /// <param name="mainId"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public List<WorkFlowInfo> GetWorkFlowList(int mainId, string keyword)
        {
            // mainId and keyword are forwarded as they are to this SelectWorkFlow overload. Each
            // row maps through the WorkFlowInfo row constructor, and a null or empty table returns
            // an empty list.
            List<WorkFlowInfo> lstWorkFlow = new List<WorkFlowInfo>();
            try
            {
                DataTable dtWorkFlow = new WorkFlowManageDAL().SelectWorkFlow(mainId, keyword);
                if (dtWorkFlow != null && dtWorkFlow.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtWorkFlow.Rows)
                    {
                        lstWorkFlow.Add(new WorkFlowInfo(dr));
                    }
                }
                return lstWorkFlow;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取一条流程信息
        /// </summary>
        /// <param name="id">流程ID</param>
        /// <returns></returns>
        public WorkFlowInfo GetWorkFlowItem(int id)
        {
            try
            {
                DataTable dt = new WorkFlowManageDAL().SelectWorkFlowInfo(id);

                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row is used and any further rows are ignored. When no row is
                    // found this method returns null, unlike GetItem and
                    // GetWorkFlowInstanceByTypeId, which throw.
                    return new WorkFlowInfo(dt.Rows[0]);
                }

                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取表单列表
        /// </summary>
        /// <param name="id">工作流类型ID</param>
        /// <returns></returns>
        public List<FormInfo> GetFormlist(int id)
        {
            List<FormInfo> lstFormlist = new List<FormInfo>();
            try
            {
                DataTable dtForm = new WorkFlowManageDAL().SelectFromByFlowID(id);

                if (dtForm != null && dtForm.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtForm.Rows)
                    {
                        // FormID is read through ToString and Convert.ToInt32, so a DBNull FormID
                        // gives an empty string and throws FormatException, which is wrapped as a
                        // ProgramException. FormName is copied as text.
                        lstFormlist.Add(new FormInfo { ID = Convert.ToInt32(dr["FormID"].ToString()), Name = dr["FormName"].ToString() });
                    }
                }
                return lstFormlist;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #region  工作流类别

        /// <summary>
        /// 编辑工作流基本信息
        /// </summary>
        /// <param name="item">工作流信息</param>
        public void Edit(WorkFlowInfo item)
        {
            //增加获取ID的操作20150922
            int id = this.GetID(item.typeID);
            // GetID runs above this try, so its own exceptions reach the caller through GetID's
            // handling, not this method's.
            try
            {
                // A result of 0 means no matching id, and the method then returns without updating
                // or raising an error. Otherwise the caller's item is changed: its typeID is
                // replaced by the numeric id as text before UpdateWorkFlowMain receives it.
                if (id != 0)
                {
                    item.typeID = id.ToString();
                    new WorkFlowManageDAL().UpdateWorkFlowMain(item);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取对应的ID
        /// </summary>
        /// <param name="typeId">typeId</param>
        /// <returns>Id</returns>
        public int GetID(string typeId)
        {
            // This query sits outside the try, so an exception it throws reaches the caller as it
            // is, without logging or wrapping.
            DataTable dt = new WorkFlowManageDAL().SelectWorkFlowTypeID(typeId);

            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Reads the first column of the first row through its text form. A DBNull
                    // value becomes "" and fails conversion, while no rows at all yields 0, which
                    // Edit treats as "nothing to update".
                    return Convert.ToInt32(dt.Rows[0][0].ToString());
                }
                else
                {
                    return 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion  工作流类别

        #region  流程设置

        /// <summary>
        /// 根据工作流程ID获取该流程下的委托信息
        /// </summary>
        /// <param name="flowId">工作流程ID</param>
        public List<WorkFlowDeletegateInfo> GetDeletegateList(int flowId)
        {
            try
            {
                // Looks up the entries under flowId and maps each row to a WorkFlowDeletegateInfo.
                // A null or empty table gives an empty list.
                DataTable dt = new WorkFlowManageDAL().SelectWorkFlowEntrust(flowId);

                List<WorkFlowDeletegateInfo> lst = new List<WorkFlowDeletegateInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lst.Add(new WorkFlowDeletegateInfo(dr));
                    }
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取根工作流列表
        /// </summary>
        /// <returns></returns>
        public List<WorkFlowInfo> GetWorkFlowList()
        {
            // The query runs before the try, so a failure inside selectRightWorkFlow is neither
            // logged nor wrapped. Only the row mapping below is covered.
            DataTable dt = new WorkFlowManageDAL().selectRightWorkFlow();

            List<WorkFlowInfo> lst = new List<WorkFlowInfo>();
            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lst.Add(new WorkFlowInfo(dr));
                    }
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 编辑委托状态
        /// </summary>
        /// <param name="data"></param>
        public void Edit(string data)
        {
            // Forwards the raw string to the DAL with no try/catch and no checks, so its format is
            // whatever Update expects and any exception reaches the caller unlogged.
            new WorkFlowManageDAL().Update(data);
        }

        /// <summary>
        /// 根据ID获取委托信息
        /// </summary>
        /// <param name="id">委托ID</param>
        public WorkFlowDeletegateInfo GetItem(int id)
        {
            try
            {
                // Fetches one delegation row by id. Only the first row, if any, is mapped.
                DataTable dt = new WorkFlowManageDAL().SelectDeletegateItem(id);

                if (dt != null && dt.Rows.Count > 0)
                {
                    return new WorkFlowDeletegateInfo(dt.Rows[0]);
                }

                // When no row is found the method raises a BusinessException with the localized
                // not-found resource text instead of returning null.
                throw new BusinessException(Resources.UILang.FlowManage.WORKFLOWD_ELETEGATENO_FIND, null, -1);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据ID批量删除
        /// </summary>
        /// <param name="lst">List</param>
        public void Remove(List<int> lst)
        {
            // A null or empty list is a no-op.
            if (lst != null && lst.Count > 0)
            {
                WorkFlowManageDAL dal = new WorkFlowManageDAL();
                foreach (var item in lst)
                {
                    // Ids are deleted one call at a time in list order, and a duplicate id is
                    // passed to DeleteGate twice. Nothing here groups the calls, so an exception
                    // part way through stops the loop with the earlier ids already deleted.
                    dal.DeleteGate(item);
                }
            }
        }

        #endregion  流程设置

        /// <summary>
        /// 根据筛选条件获取工作流日志列表
        /// </summary>
        public ListAndTotalCount<WorkFlowLog> GetLogList(string OldName, string NewName, DateTime? LowerDate, DateTime? UpperDate, string CreatorName, int pageNo)
        {
            // All filters are forwarded as they are. Null dates stay null, and pageNo selects the
            // page inside the DAL. The query sits outside the try.
            DataTable dt = new WorkFlowManageDAL().SelectWorkFlowLog(OldName, NewName, LowerDate, UpperDate, CreatorName, pageNo);
            List<WorkFlowLog> lst = new List<WorkFlowLog>();
            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lst.Add(new WorkFlowLog(dr));
                    }
                }
                // As in the other paged lists, TotalCount is RecordCount from the first row, or 0
                // when nothing matched.
                return new ListAndTotalCount<WorkFlowLog>
                {
                    TotalCount = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = lst
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #region  工作流查看权限

        /// <summary>
        /// 获取工作流查看权限
        /// </summary>
        /// <param name="groupName">组名</param>
        /// <returns></returns>
        public List<WorkFlowRightInfo> GeWorkFlowRight(string groupName, int IsTemplet, int topFlowID, string department)
        {
            // groupName, IsTemplet, topFlowID and department are passed straight to the DAL
            // outside the try. Each row becomes a WorkFlowRightInfo.
            DataTable dt = new WorkFlowManageDAL().SelectWorkFlowRight(groupName, IsTemplet, topFlowID, department);
            List<WorkFlowRightInfo> lst = new List<WorkFlowRightInfo>();
            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lst.Add(new WorkFlowRightInfo(dr));
                    }
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 编辑工作流查看权限
        /// </summary>
        /// <param name="topFlowID">顶级流程ID</param>
        /// <param name="IsUserGroup">是否是用户组</param>
        /// <param name="ViewRange">查看范围</param>
        /// <param name="OperLimit">操作范围</param>
        public void EditWorkFlowRight(int topFlowID, int IsUserGroup, int ViewRange, int OperLimit, int ViewForm, int userId)
        {
            // Thin pass-through with no try/catch. The integer flags are not range-checked here,
            // and userId is forwarded even though the summary above does not list it.
            new WorkFlowManageDAL().UpdateWorkFlowRight(topFlowID, IsUserGroup, ViewRange, OperLimit, ViewForm, userId);
        }

        #endregion  工作流查看权限

        /// <summary>
        /// 工作流跟踪
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="FiledName"></param>
        /// <param name="showType"></param>
        /// <param name="IsDetail"></param>
        /// <param name="Value1"></param>
        /// <param name="Value2"></param>
        /// <returns></returns>
        public ListAndTotalCount<WorkFlowMySelfInfo> GetWorkFlowMySelf(FlowFilter filter, string FiledName, string showType, int IsDetail, string Value1, string Value2)
        {
            // For each row this runs CheckSign, CheckModify, GetExcutor, IsAuditMode, possibly
            // GetEmployeeID, and GetCoInterunit, so one page costs several queries per row. The
            // shared dal handles those per-row calls, while the main query uses a separate
            // instance.
            List<WorkFlowMySelfInfo> lstWfsResult = new List<WorkFlowMySelfInfo>();
            WorkFlowManageDAL dal = new WorkFlowManageDAL();
            // Out targets reused for every row. Each call assigns them afresh.
            int isSign = 0;
            int deleteAuth = 0;
            int isWrite = 0;
            int isEdit = 0;

            try
            {
                // Passes the filter plus the field name, display type, detail flag and two values
                // on to SelectMySelfWorkFlow without change.
                DataTable dtWfsResult = new WorkFlowManageDAL().SelectMySelfWorkFlow(filter, FiledName, showType, IsDetail, Value1, Value2);
                if (dtWfsResult != null && dtWfsResult.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtWfsResult.Rows)
                    {
                        WorkFlowMySelfInfo wfsModel = new WorkFlowMySelfInfo(dr);
                        // NodeId is parsed here with int.Parse and on the next line with
                        // Convert.ToInt32. Both throw FormatException for a DBNull value.
                        dal.CheckSign(int.Parse(dr["NodeId"].ToString()), dr["TypeID"].ToString(), out isSign);
                        dal.CheckModify(Convert.ToInt32(dr["NodeId"].ToString()), dr["typeId"].ToString(), out isEdit, out deleteAuth, out isWrite);
                        // IsSign is assigned from CheckSign directly. The delete flag is then
                        // reduced to 0 or 1 by the same admin-or-exactly-1 rule used in the other
                        // lists.
                        wfsModel.IsSign = isSign;

                        //1.流程设置 删除权限
                        if (deleteAuth == 1 || this.CurrentUserInfo.IsAdmin)
                        {
                            // Being an admin grants delete regardless of what CheckModify
                            // returned.
                            deleteAuth = 1;
                        }
                        else
                        {
                            deleteAuth = 0;
                        }
                        //2.根据工作流提交记录获取处理人
                        wfsModel.Exctor = this.GetExcutor(dal, dr["TypeID"].ToString(), Convert.ToInt32(dr["NodeId"].ToString()));

                        // employeeTypeID is filled only when IsAuditMode is true for this instance
                        // and node, that is, when the first cell of the used-forms query equals
                        // "0". Otherwise it is set to an empty string, never left null.
                        if (IsAuditMode(dal, dr["TypeID"].ToString(), Convert.ToInt32(dr["NodeId"].ToString())))
                        {
                            wfsModel.employeeTypeID = GetEmployeeID(dal, dr["TypeID"].ToString(), Convert.ToInt32(dr["NodeId"].ToString()));
                        }
                        else
                        {
                            wfsModel.employeeTypeID = "";
                        }
                        // IsEdit and IsWrite are copied as returned by CheckModify, without the
                        // reduction applied to IsDelete.
                        wfsModel.CoInteruint = this.GetCoInterunit(dr["TypeID"].ToString());
                        wfsModel.IsDelete = deleteAuth;
                        wfsModel.IsEdit = isEdit;
                        wfsModel.IsWrite = isWrite;
                        lstWfsResult.Add(wfsModel);
                    }
                }
                // Total from RecordCount of the first row, or 0 for an empty result.
                return new ListAndTotalCount<WorkFlowMySelfInfo>
                {
                    TotalCount = dtWfsResult.Rows.Count > 0 ? Convert.ToInt32(dtWfsResult.Rows[0]["RecordCount"]) : 0,
                    List = lstWfsResult
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns true only when SelectUsedFormsByInstance returns at least one row and the first
        /// column of the first row has the exact text "0". A null table, no rows, DBNull (which
        /// reads as "") or any other value returns false. It reuses the caller's DAL object.
        /// </summary>
        public bool IsAuditMode(WorkFlowManageDAL dal, string typeId, int nodeId)
        {
            DataTable dt = dal.SelectUsedFormsByInstance(typeId, nodeId);
            if (dt != null && dt.Rows.Count > 0)
            {
                if (dt.Rows[0][0].ToString() == "0")//如果是录入模式
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Joins the related units as "TypeID,Name|TypeID,Name". For units (A1, "North") and (B2,
        /// "South") the result is "A1,North|B2,South"; with no units it is "". Names are appended
        /// as they are, so a comma or pipe inside a name looks the same as a separator.
        /// </summary>
        private string GetCoInterunit(string wfTypeId)
        {
            //1.查询出该流程实例下的关联单位
            List<InterunitInfo> intInfoList = this.GetWorkFlowCoInterunitList(wfTypeId);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (var intInfo in intInfoList)
            {
                sb.Append(intInfo.TypeID + "," + intInfo.Name + "|");
            }
            // TrimEnd removes the trailing separator left by the loop. It would also strip any
            // pipe characters at the end of the last name.
            return sb.ToString().TrimEnd('|');
        }

        /// <summary>
        /// Lists executors as "EmployeeTypeID,Name,Opinion" joined by "|". Rows (E1, N1, 1) and
        /// (E2, N2, 2) give "E1,N1,1|E2,N2,2". A null or empty table gives "".
        /// </summary>
        public string GetExcutor(WorkFlowManageDAL dal, string typeId, int nodeId)
        {
            DataTable dtres = dal.SelectFlowExecutor(typeId, nodeId);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (dtres != null && dtres.Rows.Count > 0)
            {
                foreach (DataRow dr in dtres.Rows)
                {
                    // Concatenation calls ToString on each column, so a DBNull column becomes an
                    // empty segment rather than an error.
                    sb.Append(dr["EmployeeTypeID"] + "," + dr["Name"].ToString() + "," + dr["Opinion"].ToString() + "|");
                }
            }
            // Trim removes pipes at both ends. Only the trailing one comes from the loop.
            return sb.ToString().Trim('|');
        }

        public string GetEmployeeID(WorkFlowManageDAL dal, string typeId, int nodeId)
        {
            // Returns the first cell of the first row as text. It returns "" when there is no row,
            // and "" also results from a DBNull cell.
            DataTable dtres = dal.SelectFlowEmployeeTypeID(typeId, nodeId);
            string retStr = "";
            if (dtres != null && dtres.Rows.Count > 0)
            {
                retStr = dtres.Rows[0][0].ToString();
            }
            return retStr;
        }

        /// <summary>
        /// 获取所有需要被统计的字段
        /// </summary>
        /// <returns></returns>  
        public DataTable GetFiledList(int flowId)
        {
            // Returns the DAL table unmapped and without the error wrapper, so column names and
            // exceptions come straight from SelectFiled.
            return new WorkFlowManageDAL().SelectFiled(flowId);
        }

        /// <summary>
        /// 获取使用该流程的表单的某一个字段的Sum值
        /// </summary>
        /// <param name="FormID">表单ID</param>
        /// <param name="FieldName">字段名</param>
        /// <returns>sum值</returns>
        public string GetFiledValue(int FormID, string FieldName)
        {
            try
            {
                // Returns the first cell as text. Both an empty result and a DBNull sum come back
                // as an empty string, so callers cannot tell them apart.
                DataTable dt = new WorkFlowManageDAL().SelectFiledValue(FormID, FieldName);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0][0].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #region  工作流节点状态

        /// <summary>
        /// 根据实例typeId获取工作流流程
        /// </summary>
        /// <param name="TypeID">流程实例TypeID</param>
        /// <returns></returns>
        public List<WorkFlowNodeStatusInfo> GetWorkFlowNodeStatus(string TypeID)
        {
            try
            {
                // Each node row starts a further pair of queries for its signer and writer
                // details, so N nodes cost 2N+1 queries.
                DataTable dt = new WorkFlowManageDAL().SelectWorkFlowNode(TypeID);
                List<WorkFlowNodeStatusInfo> lstNodStatusItem = new List<WorkFlowNodeStatusInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        WorkFlowNodeStatusInfo item = new WorkFlowNodeStatusInfo(dr);
                        // NodeID is parsed once per call with int.Parse. The literals "Signatary"
                        // and "Writor" are the same style names that the message methods pass to
                        // SelectWFProcessUser.
                        item.NodeDetailSign = GetWorkFlowNodeDetail(TypeID, int.Parse(dr["NodeID"].ToString()), "Signatary");
                        item.NodeDetailWrite = GetWorkFlowNodeDetail(TypeID, int.Parse(dr["NodeID"].ToString()), "Writor");
                        lstNodStatusItem.Add(item);
                    }
                }
                return lstNodStatusItem;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public List<WorkFlowNodeDetailInfo> GetWorkFlowNodeDetail(string TypeID, int NodeID, string Style)
        {
            try
            {
                List<WorkFlowNodeDetailInfo> lstNodDetailItems = new List<WorkFlowNodeDetailInfo>();
                // Style is forwarded as given and any string is accepted. Rows map one-to-one to
                // WorkFlowNodeDetailInfo, and a null or empty table gives an empty list.
                DataTable dt = new WorkFlowManageDAL().SelectWorkFlowNodeDetail(TypeID, NodeID, Style);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lstNodDetailItems.Add(new WorkFlowNodeDetailInfo(dr));
                    }
                }
                return lstNodDetailItems;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region  转办给或抄送给(邮件管理)

        /// <summary>
        /// 选择转办给或抄送给(邮件管理)
        /// </summary>
        /// <param name="TypeID">TypeID</param>
        public List<EmployeeInfo> GetEmployee(string TypeID)
        {
            List<EmployeeInfo> lst = new List<EmployeeInfo>();
            EmployeeManagerDAL dal = new EmployeeManagerDAL();
            try
            {
                // Uses EmployeeManagerDAL, not the workflow DAL, and maps every row to an
                // EmployeeInfo for the choice of forward or copy recipients.
                DataTable dt = dal.SelectEmployee(TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lst.Add(new EmployeeInfo(dr));
                    }
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region  领导设置

        /// <summary>
        /// 领导设置
        /// </summary>
        /// <param name="marsterTypeID">marsterTypeID</param>
        /// <param name="employeeTypeIDlist">employeeTypeIDlist</param>
        public void EditLeader(string marsterTypeID, List<string> employeeTypeIDlist)
        {
            try
            {
                // The master id and the employee id list go to UpdateLeader as they are. A null or
                // empty list is not checked here.
                new EmployeeManagerDAL().UpdateLeader(marsterTypeID, employeeTypeIDlist);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public ListAndTotalCount<EmployeeInfo> GetEmployeeListAndSubordinate(EmployeeSearchFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                EmployeeManagerDAL dal = new EmployeeManagerDAL();
                ListAndTotalCount<EmployeeInfo> result = new ListAndTotalCount<EmployeeInfo>();
                int count;
                // Unlike the other paged lists, the total comes back through the out count from
                // the DAL, not from a RecordCount column.
                DataTable dtEmployee = dal.SelectCoEmployeeList(filter, pageIndex, pageSize, sortStr, out count);
                result.List = new List<EmployeeInfo>();
                foreach (DataRow dr in dtEmployee.Rows)
                {
                    EmployeeInfo item = new EmployeeInfo(dr);
                    // One extra query per employee. A null or empty string means 0, otherwise the
                    // text is converted with Convert.ToInt32, and non-numeric text throws
                    // FormatException, which is wrapped as ProgramException.
                    string strCount = dal.SelectEmployeeCount(dr["TypeID"].ToString());
                    if (!string.IsNullOrEmpty(strCount))
                    {
                        item.EmployeeCount = Convert.ToInt32(strCount);
                    }
                    else
                    {
                        item.EmployeeCount = 0;
                    }
                    result.List.Add(item);
                }
                // The count was assigned by the paged query above, so it is already set by the
                // time any row is processed.
                result.TotalCount = count;
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        /// <summary>
        /// 根据工作流类型实例typeId，流程Id 获取curFormId,CurNodeID curFormHasData
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="flowId"></param>
        /// <param name="curFormId"></param>
        /// <param name="curNodeId"></param>
        public void GetFormIdByCurFlow(string typeId, int flowId, out int curFormId, out int curNodeId, out string curNodeName, out int curNodeType)
        {
            try
            {
                // Wrapper whose four out values are set by SelectFormIdByCurFlow. When an
                // exception is thrown the caller never sees them.
                new WorkFlowManageDAL().SelectFormIdByCurFlow(typeId, flowId, out curFormId, out curNodeId, out curNodeName, out curNodeType);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据工作流typeId，Flowid 获取工作流实例的当前结点处理状态
        /// </summary>
        /// <param name="typeId">typeId</param>
        /// <param name="flowId">流程ID</param>
        /// <param name="isNodeHandled">节点是否录入人已处理</param>
        /// <param name="curNodeStatus">当前节点状态</param>
        /// <param name="isEnd">是否结束</param>
        public void GetStatusOfInstance(string typeId, int flowId, out int isNodeHandled, out int curNodeStatus, out int isEnd)
        {
            try
            {
                // Wrapper around SelectStatusOfInstance. The node-handled, status and end flags
                // are integers whose meaning is set by the DAL.
                new WorkFlowManageDAL().SelectStatusOfInstance(typeId, flowId, out isNodeHandled, out curNodeStatus, out isEnd);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        ///  当前用户是否为流程实例处理人
        /// </summary>
        /// <param name="typeId">typeId</param>
        /// <param name="nodeId">nodeId</param>
        /// <param name="canAudit">canAudit</param>
        /// <param name="canReceive">canReceive</param>
        public void GetWorkFlowProcessInfo(string typeId, int nodeId, out int canAudit, out int canReceive, out int action, out int signId, out int receiveId)
        {
            try
            {
                // Wrapper that returns the audit and receive abilities, the action and the sign
                // and receive ids for the current node through out parameters. Exceptions go
                // through the usual wrapper.
                new WorkFlowManageDAL().SelectWorkFlowProcessInfo(typeId, nodeId, out canAudit, out canReceive, out action, out signId, out receiveId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据流程ID，工作流typeId获取所处分支之后是否包括当前节点的后续节点
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="typeId"></param>
        public List<WorkFlowInstanceSteps> GetWorkFlowProcessNode(int flowId, string typeId, int nodeId, int includeCurNode)
        {
            try
            {
                // includeCurNode is forwarded as an integer flag. The table is iterated without a
                // null check, and each row becomes one WorkFlowInstanceSteps in query order.
                DataTable dt = new WorkFlowManageDAL().SelectWorkFlowProcessNode(flowId, typeId, nodeId, includeCurNode);
                List<WorkFlowInstanceSteps> lst = new List<WorkFlowInstanceSteps>();
                foreach (DataRow dr in dt.Rows)
                {
                    lst.Add(new WorkFlowInstanceSteps(dr));
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据工作流实例id获取工作流信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public WorkFlowInstanceInfo GetWorkFlowInstanceByTypeId(string typeId)
        {
            try
            {
                DataTable dt = new DataTable();
                // The table assigned on the line above is replaced by the query result here.
                dt = new WorkFlowManageDAL().SelectWorkFlowInstanceByTypeId(typeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new WorkFlowInstanceInfo(dt.Rows[0]);
                }
                else
                {
                    // A missing instance raises a BusinessException with fixed text. The message
                    // builders and RemoveInstanceByTypeId call this method first, so for them a
                    // missing instance stops the work before any message or deletion.
                    throw new BusinessException("工作流实例不存在。", null, -1);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取工作流关联单位
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public List<InterunitInfo> GetWorkFlowCoInterunitList(string typeId)
        {
            try
            {
                List<InterunitInfo> lst = new List<InterunitInfo>();
                // Asks BasicObjectManagerDAL for Interunit objects related to the workflow
                // instance typeId. GetCoInterunit formats this list into its pipe-separated
                // string.
                DataTable dt = new BasicObjectManagerDAL().SelectCoObjectListByObject(CrmBizObjectType.WF_WorkFlowInstance, typeId, CrmBizObjectType.Interunit);
                foreach (DataRow dr in dt.Rows)
                {
                    lst.Add(new InterunitInfo(dr));
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取关联工作流
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public List<WorkFlowInstanceInfo> GetWorkFlowCoWorkFlow(string typeId)
        {
            try
            {
                List<WorkFlowInstanceInfo> lst = new List<WorkFlowInstanceInfo>();
                // Same relation query with WF_WorkFlowInstance on both sides, which returns other
                // instances linked to this one. Each row becomes a WorkFlowInstanceInfo.
                DataTable dt = new BasicObjectManagerDAL().SelectCoObjectListByObject(CrmBizObjectType.WF_WorkFlowInstance, typeId, CrmBizObjectType.WF_WorkFlowInstance);
                foreach (DataRow dr in dt.Rows)
                {
                    lst.Add(new WorkFlowInstanceInfo(dr));
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取录入模式节点的处理意见
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="nodeId"></param>
        /// <param name="nodeType"></param>
        public WorkFlowInstanceStepInfo GetWriteInfoByPassNode(string typeId, int? nodeId, WorkFlowNodeType nodeType)
        {
            try
            {
                // nodeId may be null and is forwarded as it is together with nodeType. The table
                // is read without a null check.
                DataTable dtWriteInfo = new WorkFlowManageDAL().SelectWriteInfoByPassNode(typeId, nodeId, nodeType);
                if (dtWriteInfo.Rows.Count > 0)
                {
                    return new WorkFlowInstanceStepInfo(dtWriteInfo.Rows[0]);
                }
                else
                {
                    // When no row is found, an empty WorkFlowInstanceStepInfo is returned instead
                    // of null, so callers can read its members without a null check.
                    return new WorkFlowInstanceStepInfo();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取审批节点的处理意见
        /// </summary>
        /// <param name="typeId"></param>
        public List<WorkFlowInstanceStepInfo> GetAuditInfoByTypeId(string typeId)
        {
            try
            {
                List<WorkFlowInstanceStepInfo> lstAuditInfo = new List<WorkFlowInstanceStepInfo>();
                // Every audit row for the instance is returned in query order. WorkFlowEndMsg runs
                // the same query.
                DataTable dtAuditInfo = new WorkFlowManageDAL().SelectAuditInfoByTypeId(typeId);
                foreach (DataRow dr in dtAuditInfo.Rows)
                {
                    lstAuditInfo.Add(new WorkFlowInstanceStepInfo(dr));
                }
                return lstAuditInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取工作流实例列表
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="objectA"></param>
        /// <param name="objectATypeID"></param>
        /// <param name="Keywords"></param>
        /// <param name="DepartmentTypeId"></param>
        /// <param name="CoInterunitID"></param>
        /// <param name="FlowId"></param>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <returns></returns>
        public ListAndTotalCount<WorkFlowInstanceInfo> GetWorkFlowSelect(int pageIndex, string objectA, string objectATypeID, string Keywords, string DepartmentTypeId, string CoInterunitID, int? FlowId, DateTime? BeginDate, DateTime? EndDate, string excelueds)
        {
            // No try/catch here: exceptions from this SelectWorkFlow overload reach the caller
            // unlogged. The excelueds text is forwarded without being parsed.
            DataTable dt = new WorkFlowManageDAL().SelectWorkFlow(pageIndex, objectA, objectATypeID, Keywords, DepartmentTypeId, CoInterunitID, FlowId, BeginDate, EndDate, excelueds);
            List<WorkFlowInstanceInfo> lst = new List<WorkFlowInstanceInfo>();
            foreach (DataRow dr in dt.Rows)
            {
                lst.Add(new WorkFlowInstanceInfo(dr));
            }
            // Total from RecordCount of the first row, or 0 when the page is empty.
            return new ListAndTotalCount<WorkFlowInstanceInfo>
            {
                TotalCount = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                List = lst
            };
        }

        /// <summary>
        /// 保存工作流
        /// </summary>
        public void SaveWorkFlowIndex(int gotoNext, WorkFlowInstanceInfo model, List<string> interunits, List<string> wfInstances,
            int formId, Dictionary<string, object> formValue, string[] detailFields, string detailValueXML,
            CrmBizObjectType? objectA, string objectATypeId, string OP, out int isHandNext, out string style, out int nextNodeId)
        {
            // The out values start as 0, "" and 0 and change only on the branch that returns
            // early, so every other path, including a save without advancing, reports isHandNext
            // 0.
            isHandNext = 0;
            style = "";
            nextNodeId = 0;
            try
            {
                WorkFlowManageDAL wfDal = new WorkFlowManageDAL();
                // The trial check runs before the new-or-existing test, so it blocks updates too:
                // with 99 instances stored a save goes through, while at 100 even editing an
                // existing instance is refused. The limit 100 is also passed into the message
                // text.
                if (Configuration.Instance.isTrialVer && wfDal.SelectWFTotal() >= 100)
                {
                    throw new BusinessException(string.Format(Resources.UILang.Base.TrialVer_MAXData_INFO, "工作流", 100), null, -1);
                }
                BasicObjectManagerDAL objDal = new BasicObjectManagerDAL();
                //1.表单的基本信息
                if (string.IsNullOrWhiteSpace(model.TypeID))
                {
                    // A blank TypeID marks a new instance. Every later step, including the form
                    // values and relations, uses model.TypeID after this point.
                    wfDal.InsertWorkFlowIndex(model);
                    // The log entry joins the subject and the current time with the Seg separator.
                    // It is written only for new instances.
                    LogInfoManager.Singleton.AddLog(LogAction.Add, CrmBizObjectType.WF_WorkFlowInstance, "主题：" + model.Subject + LogInfoManager.Singleton.Seg +
                        "创建时间：" + DateTime.Now.ToString());
                    if (objectA.HasValue && !string.IsNullOrWhiteSpace(objectATypeId))
                    {
                        // The link to objectA is created only for a new instance, and only when
                        // both the object type and its id are given.
                        objDal.InsertCoObjectRelation(CoObjectDirection.BothBetween, objectA.Value, objectATypeId, CrmBizObjectType.WF_WorkFlowInstance, model.TypeID, 0, "", OP);
                    }
                }

                //2.表单字段值
                if (formValue != null && formValue.Keys.Count > 0)
                {
                    FormValueManager formValueManager = new FormValueManager();
                    // SetValue must run before SetDetailValues because it returns the record id
                    // the details attach to. A null or empty formValue instead raises a
                    // BusinessException, which for a new instance happens after it has already
                    // been inserted above.
                    int recordId = formValueManager.SetValue(formId, model.TypeID, FormDataType.LumpSumData, formValue, true);
                    formValueManager.SetDetailValues(formId, recordId, model.TypeID, FormDataType.LumpSumData, detailValueXML);
                }
                else
                {
                    throw new BusinessException(Resources.UILang.ActionManage.TASK_FORMFIELD_ISEMPTY, null, -1);
                }

                //3.保存关联单位
                if (model.IsEnd == FlowStatusType.Handling)
                {
                    // When the instance is in the Handling state, the existing unit and
                    // linked-instance relations are deleted and then rebuilt from the given lists.
                    // The lists therefore replace the stored links rather than add to them.
                    objDal.DeleteBatchCoObjectRelation(CrmBizObjectType.WF_WorkFlowInstance, model.TypeID, CrmBizObjectType.Interunit, CoObjectDirection.BothBetween);
                    objDal.BatchSaveCoObject(CrmBizObjectType.WF_WorkFlowInstance, model.TypeID, CrmBizObjectType.Interunit, interunits);
                    objDal.DeleteBatchCoObjectRelation(CrmBizObjectType.WF_WorkFlowInstance, model.TypeID, CrmBizObjectType.WF_WorkFlowInstance, CoObjectDirection.BothBetween);
                    objDal.BatchSaveCoObject(CrmBizObjectType.WF_WorkFlowInstance, model.TypeID, CrmBizObjectType.WF_WorkFlowInstance, wfInstances);
                }

                // 更新 录入表单的最后编辑时间
                wfDal.UpdateWriteFormTime(model.TypeID, model.NodeID.Value);

                // 判断是否流转到下一个节点
                if (gotoNext == 1)
                {
                    // The instance moves on only when gotoNext is 1 and CheckModify reports isEdit
                    // 1. Otherwise the data is saved and the instance stays at its node.
                    // model.NodeID.Value, used here and for the write time above, throws if NodeID
                    // is null.
                    int isEdit, isDelete, isWrite;
                    wfDal.CheckModify(model.NodeID.Value, model.TypeID, out isEdit, out isDelete, out isWrite);
                    if (isEdit == 1)
                    {
                        // 查询下一个节点的执行人分配模式
                        DataTable dt = wfDal.SelectNextNodeForWrite(model.NodeID.Value, model.TypeID);
                        // 如果 下一个节点的执行人分配模式为 手动选择
                        // 则返回下一个节点的节点ID，类型ID（TypeID）
                        if (dt.Rows.Count > 0 && Convert.ToInt32(dt.Rows[0]["WritorMode"]) == -1)
                        {
                            // The early return skips GotoNext. The returned style and nextNodeId
                            // match the parameters of HandUsersAndGotoNext, which records the
                            // chosen executors and then advances. An empty table or any other
                            // WritorMode falls through to GotoNext.
                            isHandNext = 1;
                            style = dt.Rows[0]["Style"].ToString();
                            nextNodeId = Convert.ToInt32(dt.Rows[0]["NodeID"]);
                            return;
                        }
                        // 滚到下一个节点
                        GotoNext(model);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 工作流的AMD操作
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="typeId"></param>
        /// <param name="signId"></param>
        /// <param name="auditAction"></param>
        /// <param name="curNodeId"></param>
        /// <param name="remark"></param>
        public int WorkFlowProcessNode(int flowId, string typeId, int signId, int auditAction, int curNodeId, string remark, int disMissNodeId, int isWap, string nextOutTime = "", WorkFlowTimeoutType nextOutType = WorkFlowTimeoutType.TimeoutToNext)
        {
            try
            {
                // Out targets filled by ExecuteProcessNode. Their values decide which
                // notifications are sent below.
                int writorMode = 0, signMode = 0;
                int isHandNext = 0;
                int nextNodeId = 0;
                string style = "";
                int executeResult = new WorkFlowManageDAL().ExecuteProcessNode(flowId, typeId, signId, auditAction, curNodeId, remark,
                    disMissNodeId, isWap, out signMode, out isHandNext, out writorMode, out nextNodeId, out style, nextOutTime, nextOutType);

                // A negative result is a failure reported by the DAL. The style out value then
                // carries the message text used for the BusinessException, so no notification is
                // sent.
                if (executeResult < 0)
                {
                    throw new BusinessException(style, null, -1);
                }
                //若节点之间是顺序关系则发送审批即将通知。
                if (signMode == 1)
                {
                    // When signMode is 1 the notices carry no opinion or remark. A writor mode of
                    // 1 asks writers to fill the form, isHandNext 1 sends the end notice with
                    // opinion "", which WorkFlowEndMsg handles as its non-"2" case, and anything
                    // else sends an Add notice to signers.
                    if (writorMode == 1)
                    {
                        this.workFlowSendMsg("WriteForm",
                            "",
                            nextNodeId,
                            typeId, "",
                            "Writor", flowId, 0);
                    }
                    else if (isHandNext == 1)
                    {
                        //结束通知
                        this.workFlowSendMsg("WorkFlowEnd", "", nextNodeId, typeId, "", "Signatary", flowId, 0);
                    }
                    else
                    {
                        this.workFlowSendMsg("AMD", "Add", nextNodeId, typeId, "", "Signatary", flowId, 0);
                    }
                    // Receivers get an Add notice on every signMode 1 path. The other branch sends
                    // none.
                    this.workFlowSendMsg("AMD", "Add", nextNodeId, typeId, "", "Receiver", flowId, 0);
                }
                else
                {
                    // Otherwise auditAction, as text, and the remark are forwarded. For example
                    // auditAction 2 with isHandNext 1 reaches WorkFlowEndMsg as "2" and takes its
                    // first message variant, and auditAction 4 or 8 reaches WorkFlowSignSendMsg's
                    // handler path.
                    if (writorMode == 1)
                    {
                        this.workFlowSendMsg("Sign",
                            auditAction.ToString(),
                            nextNodeId,
                            typeId,
                            remark,
                            "Writor",
                            flowId,
                            signId);
                    }
                    else if (isHandNext == 1)
                    {
                        this.workFlowSendMsg("WorkFlowEnd",
                            auditAction.ToString(),
                            nextNodeId,
                            typeId,
                            remark, "Signatary",
                            flowId,
                            signId);
                    }
                    else
                    {
                        this.workFlowSendMsg("Sign",
                             auditAction.ToString(),
                             nextNodeId,
                             typeId,
                             remark,
                             "Signatary",
                             flowId,
                             signId);
                    }
                }

                // Only a non-negative result reaches this point. It is returned unchanged after
                // the notices have been sent.
                return executeResult;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 直接滚到下一个节点
        /// </summary>
        /// <param name="model"></param>
        public void GotoNext(WorkFlowInstanceInfo model)
        {
            try
            {
                int executeResult = 0;

                int writorMode = 0;
                int isHandNext = 0;
                string style = "";
                int nextNodeId = 0;
                // The constant 1 is passed as given. The out values play the same roles as in
                // WorkFlowProcessNode, and a negative result again carries its message in style.
                executeResult = new WorkFlowManageDAL().ExecuteGotoNextNode(model, 1, out isHandNext, out writorMode, out nextNodeId, out style);

                if (executeResult < 0)
                {
                    throw new BusinessException(style, null, -1);
                }
                // Same three-way choice as the signMode 1 branch of WorkFlowProcessNode: a
                // writor-mode notice to writers, an end notice, or an Add notice to signers.
                // model.FlowID.Value throws if FlowID is null.
                if (writorMode == 1)
                {
                    this.workFlowSendMsg("WriteForm", "", nextNodeId, model.TypeID, "", "Writor", model.FlowID.Value, 0);
                }
                else if (isHandNext == 1)
                {
                    this.workFlowSendMsg("WorkFlowEnd", "", nextNodeId, model.TypeID, "", "Signatary", model.FlowID.Value, 0);
                }
                else
                {
                    this.workFlowSendMsg("AMD", "Add", nextNodeId, model.TypeID, "", "Signatary", model.FlowID.Value, 0);
                }
                // The Receiver notice passes "Add", as WorkFlowProcessNode does in the same spot.
                this.workFlowSendMsg("AMD", "Add", nextNodeId, model.TypeID, "", "Receiver", model.FlowID.Value, 0);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 分配节点处理人并切换到下一个节点
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="typeId"></param>
        /// <param name="nextNodeId"></param>
        /// <param name="executors"></param>
        public void HandUsersAndGotoNext(int flowId, string typeId, int curNodeId, int nextNodeId, List<string> executors, string style)
        {
            try
            {
                // Executors are recorded before GotoNext runs. Reversing the order would move the
                // instance and send its notices before any executor rows exist for nextNodeId.
                AddProcessUser(flowId, typeId, nextNodeId, executors, style);

                // A minimal model with FlowID, TypeID and the current NodeID is enough for
                // GotoNext, which reads only these three members in the shown code.
                WorkFlowInstanceInfo model = new WorkFlowInstanceInfo
                {
                    FlowID = flowId,
                    TypeID = typeId,
                    NodeID = curNodeId
                };
                GotoNext(model);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 增加工作流处理人
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="typeId"></param>
        /// <param name="nextNodeId"></param>
        /// <param name="executors"></param>
        public void AddProcessUser(int flowId, string typeId, int nextNodeId, List<string> executors, string style)
        {
            try
            {
                // An empty list raises a BusinessException. A null list throws on .Count instead,
                // which ends up as a ProgramException.
                if (executors.Count == 0)
                {
                    throw new BusinessException("处理人不能为空。", null, -1);
                }
                WorkFlowManageDAL dal = new WorkFlowManageDAL();
                dal.InsertProcessUser(-1, flowId, typeId, nextNodeId, "", style);//签署字段，需要用到该类型判断，需要插入一个-1的记录
                foreach (string employeeTypeId in executors)
                {
                    // One row is inserted per employee, each with the flag 0, after the -1 marker
                    // row. Duplicate ids are inserted twice, because nothing removes repeats.
                    dal.InsertProcessUser(0, flowId, typeId, nextNodeId, employeeTypeId, style);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取下一个节点
        /// </summary>
        /// <returns></returns>
        public WorkFlowNodeDetailInfo GetNextNode(int nodeId, string typeId, int opinion)
        {
            try
            {
                // The opinion is forwarded to choose the branch. No row gives null, and otherwise
                // only the first row is mapped.
                DataTable dt = new WorkFlowManageDAL().SelectNextNodeForAudit(nodeId, typeId, opinion);
                if (dt.Rows.Count == 0)
                {
                    return null;
                }
                return new WorkFlowNodeDetailInfo(dt.Rows[0]);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 删除工作流实例
        /// </summary>
        /// <param name="FlowID"></param>
        /// <param name="TypeID"></param>
        public void RemoveInstanceByTypeId(int FlowID, string TypeID)
        {
            try
            {
                // The log entry is written first because it needs the subject, which cannot be
                // read once the instance is deleted. A missing instance throws here, so nothing is
                // logged or deleted.
                LogInfoManager.Singleton.AddLog(LogAction.DelData, CrmBizObjectType.WF_WorkFlowInstance, "主题：" + this.GetWorkFlowInstanceByTypeId(TypeID).Subject + LogInfoManager.Singleton.Seg +
                     "创建时间：" + DateTime.Now.ToString());
                new WorkFlowManageDAL().DeleteInstanceByTypeId(FlowID, TypeID);
                // The Delete notice runs after the row is gone. It works because WorkFlowAMDMsg's
                // Delete branch only removes stored messages and never loads the instance.
                this.workFlowSendMsg("AMD", "Delete", 0, TypeID, "", "", FlowID, 0);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除工作流
        /// </summary>
        /// <param name="FlowID"></param>
        public void RemoveWorkFlowById(int FlowID)
        {
            try
            {
                // Thin wrapper that deletes the workflow definition by id, with the usual error
                // handling.
                new WorkFlowManageDAL().DeleteWorkFlow(FlowID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #region  工作流即时消息的实现
        /// <summary>
        /// 工作流签批消息
        /// </summary>
        /// <param name="Sign">工作流操作类型</param>
        /// <param name="employeeId">操作员工ID</param>
        /// <param name="NodeId">工作流节点</param>
        /// <param name="CoTypeID">工作流类型ID</param>
        /// <param name="strRemark">签注内容</param>
        /// <param name="style">Writor|Signatary|Receiver</param>
        /// <param name="FlowID">流程ID</param>
        public void WorkFlowSignSendMsg(string Sign, int NodeId, string CoTypeID, string strRemark, string style, int FlowID, int employeeId)
        {
            // Loading the instance comes first, so a missing instance throws before any message is
            // built. One CIMInfo is reused for every message below, and only its Content changes.
            WorkFlowInstanceInfo wfi = this.GetWorkFlowInstanceByTypeId(CoTypeID);
            List<string> lstIds = new List<string>();
            string strContent = "";
            CrmImMessageInfo CIMInfo = new CrmImMessageInfo
            {
                MsgType = MessageType.MSG_WORKFLOW,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkFlow,
                SourceTypeID = CoTypeID
            };
            // "4" and "8" share the approval path: the next handlers are told first, then the
            // creator. Only "8" also clears earlier messages for non-writer styles when no
            // handler notice was sent.
            if (Sign == "4" || Sign == "8")
            {
                //获取当前节点的下个节点的处理人
                DataTable dt = new WorkFlowManageDAL().SelectWFProcessUser(CoTypeID, style, NodeId);
                // The current user is left out of the handler list, so someone who handles two
                // nodes in a row is not notified by themself.
                foreach (DataRow dr in dt.Rows)
                {
                    if (this.CurrentUserInfo.TypeID != dr["EmployeeTypeID"].ToString())
                    {
                        lstIds.Add(dr["EmployeeTypeID"].ToString());
                    }
                }
                if (lstIds.Count > 0)
                {
                    // Writers get a fill-in request. For every other style, older messages for
                    // this instance are removed first, then an approval request is sent.
                    if (style == "Writor")
                    {
                        strContent = "请填写报表申报：【报表主题】" + wfi.Subject + "【申报人】" + wfi.CreatorName + "【申报日期】" + wfi.CreateDate + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                    }
                    else
                    {
                        new MessageManager().Remove(MessageSourceType.WorkFlow, CoTypeID);
                        strContent = "请批示报表申报:【报表主题】" + wfi.Subject + "【申报人】" + wfi.CreatorName + "【申报日期】" + wfi.CreateDate + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                    }
                    // On both branches above strContent has just been set, so this check passes
                    // whenever handlers were found.
                    if (!string.IsNullOrEmpty(strContent))
                    {
                        CIMInfo.Content = strContent;
                        new MessageManager().SendWithoutException(CIMInfo, lstIds);
                    }
                }
                if (style != "Writor" && Sign == "8" && lstIds.Count == 0)
                {
                    // For "8" with no handler notice sent, older messages are cleared here; when
                    // a handler notice was sent they were already cleared before it.
                    new MessageManager().Remove(MessageSourceType.WorkFlow, CoTypeID);
                }
                // The creator always receives the agreement notice on this path, even when the
                // creator is the current user. The list is cleared so that only the creator
                // receives it.
                strContent = "已同意报表申报，批注如下：" + strRemark + "－－该申报的基本信息如下－－【报表主题】" + wfi.Subject + "【申报人】" + wfi.CreatorName + "【申报日期】" + wfi.CreateDate + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                CIMInfo.Content = strContent;
                lstIds.Clear();
                lstIds.Add(wfi.CreatorTypeID);
                new MessageManager().SendWithoutException(CIMInfo, lstIds);
            }
            else if (Sign == "1")
            {
                // For "1" only the creator is notified. Sign values other than "1", "4" and "8"
                // send nothing.
                strContent = "已撤销本报表申报，批注如下" + strRemark + "－－该申报的基本信息如下－－【报表主题】" + wfi.Subject + "【申报人】" + wfi.CreatorName + "【申报日期】" + wfi.CreateDate + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                CIMInfo.Content = strContent;
                lstIds.Clear();
                lstIds.Add(wfi.CreatorTypeID);
                new MessageManager().SendWithoutException(CIMInfo, lstIds);
            }
        }

        /// <summary>
        /// 工作流加入/删除处理人消息
        /// </summary>
        /// <param name="opionion"></param>
        /// <param name="NodeId"></param>
        /// <param name="CoTypeID"></param>
        /// <param name="strRemark"></param>
        /// <param name="style"></param>
        /// <param name="FlowID"></param>
        /// <param name="employeeId"></param>
        public void WorkFlowAMDMsg(string opionion, int NodeId, string CoTypeID, string strRemark, string style, int FlowID, int employeeId)
        {
            // Matching is exact and case-sensitive: only "Add" and "Delete" do anything. The Add
            // branch does not leave out the current user and sends even when the recipient list is
            // empty.
            if (opionion == "Add")//Add
            {
                WorkFlowInstanceInfo wfi = this.GetWorkFlowInstanceByTypeId(CoTypeID);
                //获取当前节点的下个节点的处理人
                DataTable dt = new WorkFlowManageDAL().SelectWFProcessUser(CoTypeID, style, NodeId);
                List<string> lstIds = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    lstIds.Add(dr["EmployeeTypeID"].ToString());
                }
                CrmImMessageInfo CIMInfo = new CrmImMessageInfo
                {
                    MsgType = MessageType.MSG_WORKFLOW,
                    SenderName = this.CurrentUserInfo.Name,
                    SenderTypeID = this.CurrentUserInfo.TypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.WorkFlow,
                    SourceTypeID = CoTypeID
                };
                // The same approval-request text as the non-writer case of WorkFlowSignSendMsg,
                // sent to every process user found for this style and node.
                string strContent = "请批示报表申报:【报表主题】" + wfi.Subject + "【申报人】" + wfi.CreatorName + "【申报日期】" + wfi.CreateDate + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                CIMInfo.Content = strContent;
                new MessageManager().SendWithoutException(CIMInfo, lstIds);
            }
            else if (opionion == "Delete") //Delete
            {
                //撤销报表申报
                new MessageManager().Remove(MessageSourceType.WorkFlow, CoTypeID);
            }
        }

        /// <summary>
        /// 工作流结束消息
        /// </summary>
        /// <param name="opionion"></param>
        /// <param name="NodeId"></param>
        /// <param name="CoTypeID"></param>
        /// <param name="strRemark"></param>
        /// <param name="style"></param>
        /// <param name="FlowID"></param>
        /// <param name="employeeId"></param>
        public void WorkFlowEndMsg(string opionion, int NodeId, string CoTypeID, string strRemark, string style, int FlowID, int employeeId)
        {
            // Both queries run before any branching, and a missing instance throws in the second.
            // Only the creator is ever notified here.
            DataTable dtAudit = new WorkFlowManageDAL().SelectAuditInfoByTypeId(CoTypeID);
            WorkFlowInstanceInfo wfi = this.GetWorkFlowInstanceByTypeId(CoTypeID);
            List<string> lstIds = new List<string>();
            CrmImMessageInfo CIMInfo = new CrmImMessageInfo
            {
                MsgType = MessageType.MSG_WORKFLOW,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkFlow,
                SourceTypeID = CoTypeID
            };
            string strContent = "";
            // Opinion "2" selects the first message variant, and any other value, including the ""
            // sent from the signMode 1 paths, selects the second.
            if (opionion == "2")
            {
                strContent = "已否决报表申报，批注如下" + strRemark + "－－该申报的基本信息如下－－【报表主题】" + wfi.Subject + "【申报人】" + wfi.CreatorName + "【申报日期】" + wfi.CreateDate + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                CIMInfo.Content = strContent;
                lstIds.Add(wfi.CreatorTypeID);
                new MessageManager().SendWithoutException(CIMInfo, lstIds);
            }
            else
            {
                strContent = "已全部同意报表申报，批注如下" + strRemark + "－－该申报的基本信息如下－－【报表主题】" + wfi.Subject + "【申报人】" + wfi.CreatorName + "【申报日期】" + wfi.CreateDate + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                CIMInfo.Content = strContent;
                lstIds.Add(wfi.CreatorTypeID);
                new MessageManager().SendWithoutException(CIMInfo, lstIds);
            }
        }

        public void WorkFlowFormWriteMsg(string opionion, int NodeId, string CoTypeID, string strRemark, string style, int FlowID, int employeeId)
        {
            // A missing instance throws here before the recipient query runs.
            WorkFlowInstanceInfo wfi = this.GetWorkFlowInstanceByTypeId(CoTypeID);
            List<string> lstIds = new List<string>();
            string strContent = "";
            CrmImMessageInfo CIMInfo = new CrmImMessageInfo
            {
                MsgType = MessageType.MSG_WORKFLOW,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkFlow,
                SourceTypeID = CoTypeID
            };
            //获取当前节点的下个节点的处理人
            DataTable dt = new WorkFlowManageDAL().SelectWFProcessUser(CoTypeID, style, NodeId);
            // Every process user for the style and node is collected, and the current user is not
            // removed.
            foreach (DataRow dr in dt.Rows)
            {
                lstIds.Add(dr["EmployeeTypeID"].ToString());
            }
            // A message is sent only when at least one recipient was found. Otherwise the method
            // does nothing.
            if (lstIds.Count > 0)
            {
                strContent = "工作流自动流转，请填写报表：:【报表主题】" + wfi.Subject + "【申报人】" + wfi.CreatorName + "【申报日期】" + wfi.CreateDate + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                CIMInfo.Content = strContent;
                new MessageManager().SendWithoutException(CIMInfo, lstIds);
            }
        }

        /// <summary>
        /// 工作流统一管理消息
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="NodeId"></param>
        /// <param name="CoTypeID"></param>
        /// <param name="strRemark"></param>
        /// <param name="style"></param>
        /// <param name="FlowID"></param>
        public void workFlowSendMsg(string strType, string opionion, int NodeId, string CoTypeID, string strRemark, string style, int FlowID, int employeeId)
        {
            // Exact, case-sensitive dispatch on strType. The four names used by the callers are
            // "Sign", "AMD", "WorkFlowEnd" and "WriteForm", and any other value is silently
            // ignored.
            if (strType == "Sign")
            {
                WorkFlowSignSendMsg(opionion, NodeId, CoTypeID, strRemark, style, FlowID, employeeId);
            }
            else if (strType == "AMD")
            {
                WorkFlowAMDMsg(opionion, NodeId, CoTypeID, strRemark, style, FlowID, employeeId);
            }
            else if (strType == "WorkFlowEnd")
            {
                WorkFlowEndMsg(opionion, NodeId, CoTypeID, strRemark, style, FlowID, employeeId);
            }
            else if (strType == "WriteForm")
            {
                WorkFlowFormWriteMsg(opionion, NodeId, CoTypeID, strRemark, style, FlowID, employeeId);
            }
        }
        #endregion

        /// <summary>
        /// 根据WorkFlowID 返回新增字段数据
        /// </summary>
        /// <param name="FlowId"></param>
        /// <returns></returns>
        public List<WorkFlowNewField> GetNewFiledsByWF(int FlowId)
        {
            try
            {
                List<WorkFlowNewField> lstFields = new List<WorkFlowNewField>();
                // Each row for the flow becomes a WorkFlowNewField. The table is iterated without
                // a null check.
                DataTable dt = new WorkFlowManageDAL().SelectNewFiledsByWF(FlowId);
                foreach (DataRow dr in dt.Rows)
                {
                    lstFields.Add(new WorkFlowNewField(dr));
                }
                return lstFields;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据instanceID 返回其所使用表单的值
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, object>> GetFormsDataByInstance(string instanceId)
        {
            try
            {
                Dictionary<string, Dictionary<string, object>> lstFormsData = new Dictionary<string, Dictionary<string, object>>();
                // Uses the one-argument SelectUsedFormsByInstance, while IsAuditMode uses the
                // overload that also takes a node. One FormValueManager reads the values of every
                // form.
                DataTable dtForms = new WorkFlowManageDAL().SelectUsedFormsByInstance(instanceId);
                FormValueManager manager = new FormValueManager();
                foreach (DataRow dr in dtForms.Rows)
                {
                    Dictionary<string, object> lstFieldValues = manager.GetCustomerValue(Convert.ToInt32(dr["FormID"]), instanceId, FormDataType.LumpSumData);
                    if (lstFieldValues.Count > 0)
                    {
                        // Forms without stored values are skipped. A FormID repeated in the table
                        // would make Dictionary.Add throw ArgumentException, which is wrapped as
                        // ProgramException.
                        lstFormsData.Add(dr["FormID"].ToString(), lstFieldValues);
                    }
                }
                return lstFormsData;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据nodeId和formId获取字段是否可视可编辑
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="formId"></param>
        /// <param name="hideFields"></param>
        /// <param name="readonlyFields"></param>
        /// <param name="inputFields"></param>
        public void GetLimitFieldsByNodeForm(int? nodeId, int? formId, out List<string> hideFields, out List<string> readonlyFields, out List<string> inputFields)
        {
            try
            {
                // The out lists are created before any check, so callers always get three lists,
                // and all three stay empty when nodeId or formId is null.
                hideFields = new List<string>();
                readonlyFields = new List<string>();
                inputFields = new List<string>();
                if (nodeId.HasValue && formId.HasValue)
                {
                    DataTable dt = new WorkFlowManageDAL().SelectFieldLimitByNode(nodeId.Value, formId.Value);
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Hidden and editable are decided separately, so a hidden field still
                        // lands in the input or read-only list. A row with IsShow 0 and IsInput 0
                        // goes into both the hidden and the read-only lists.
                        if (dr["IsShow"].ToString() == "0")
                        {
                            hideFields.Add(dr["FieldName"].ToString());//隐藏字段
                        }

                        // Only the exact text "1" makes a field editable. Any other value,
                        // including DBNull, makes it read-only.
                        if (dr["IsInput"].ToString() == "1")
                        {
                            inputFields.Add(dr["FieldName"].ToString());//可输入字段
                        }
                        else
                        {
                            readonlyFields.Add(dr["FieldName"].ToString());//只读字段
                        }
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 表单元素的权限联合结点和用户的权限
        /// </summary>
        /// <param name="curUserInfo"></param>
        /// <param name="instanceTypeId"></param>
        /// <param name="nodeId"></param>
        /// <param name="hideFields"></param>
        /// <param name="readonlyFields"></param>
        /// <param name="inputFields"></param>
        public void GetLimitFieldsByNodeForm(LoginUserInfo curUserInfo, string instanceTypeId, int? nodeId, out List<string> hideFields, out List<string> readonlyFields, out List<string> inputFields)
        {
            try
            {
                // Same output shape as the other overload, but only nodeId is required. The DAL
                // receives the user and the instance id, so node limits and user rights are
                // combined there.
                hideFields = new List<string>();
                readonlyFields = new List<string>();
                inputFields = new List<string>();
                if (nodeId.HasValue)
                {
                    DataTable dt = new WorkFlowManageDAL().SelectFieldLimitByNode(curUserInfo, instanceTypeId, nodeId.Value);

                    foreach (DataRow dr in dt.Rows)
                    {
                        // Classification identical to the other overload: hidden is tested
                        // separately, then each field goes into exactly one of the input or
                        // read-only lists.
                        if (dr["IsShow"].ToString() == "0")
                        {
                            hideFields.Add(dr["FieldName"].ToString());//隐藏字段
                        }

                        if (dr["IsInput"].ToString() == "1")
                        {
                            inputFields.Add(dr["FieldName"].ToString());//可输入字段
                        }
                        else
                        {
                            readonlyFields.Add(dr["FieldName"].ToString());//只读字段
                        }
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
