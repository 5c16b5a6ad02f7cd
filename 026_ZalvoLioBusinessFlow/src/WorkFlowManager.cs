/*
 * Business layer for workflows: it reads and changes workflow definitions, running instances,
 * delegations, visibility settings, form field limits and circulation receivers through the
 * WorkFlowManageDAL held in Dal, acting as the user in CurrentUserInfo. Most read methods turn
 * each DataRow of a DAL result into a model object. Most methods share one error pattern that lets
 * CrmCustomException through and logs and rewraps everything else as ProgramException.
 * SaveWorkFlowIndex writes the instance index, co-object links and form values and, on submit,
 * moves on through GotoNext; WorkFlowProcessNode moves an instance through one DAL call. After a
 * move, workFlowSendMsg dispatches to the sign, AMD, end and form-write message builders, which
 * send in-app messages through MessageManager and, when a CRMWeiXinNewsInfo is given, app messages
 * through CRMWeixinAppManager, and ExcuteOtherBusinessEvent runs last and may hand an order-bound
 * instance to the ordering plugin.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.PubBusiness.CommonBusiness;
using System.Linq;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.RightManage;
using System.Threading;
using System.Security;
using ZalvoLio.Common.Resources;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.OutSidePlugInterface;


namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// 工作流管理
    /// </summary>
    public class WorkFlowManager : CrmBllBase, IComment
    {
        /// <summary>
        /// The one workflow data-access object used throughout; it is created in the constructor
        /// and lives as long as the manager. Methods that take a WorkFlowManageDAL argument
        /// (IsAuditMode, GetExcutor, GetEmployeeID, ExcuteOtherBusinessEvent) get this same
        /// instance from their callers here, while employee and co-object queries create their own
        /// EmployeeManagerDAL or BasicObjectManagerDAL on each call.
        /// </summary>
        WorkFlowManageDAL Dal;
        
        /// <summary>
        /// The user goes to CrmBllBase and comes back as CurrentUserInfo; its TypeID scopes most
        /// queries and writes, its IsAdmin flag widens list scope and delete rights, and its Name
        /// is the sender shown on workflow messages.
        /// </summary>
        public WorkFlowManager(LoginUserInfo user)
            : base(user)
        {
            Dal = new WorkFlowManageDAL();
        }

        /// <summary>
        /// 获取工作流列表
        /// </summary>
        public ListAndTotalCount<WorkFlowInfo> GetCommonWorkFlow(FilterBaseWithPager filter)
        {
            try
            {
                ListAndTotalCount<WorkFlowInfo> list = new ListAndTotalCount<WorkFlowInfo>();
                List<WorkFlowInfo> listWorkFlow = new List<WorkFlowInfo>();

                // The total is taken from filter.TotalCount after the query rather than counted
                // from the rows, so it must be read only once the DAL call that received the
                // filter has run; reading it earlier would give the value the filter came in with.
                DataTable dt = Dal.SelectCommonWorkFlow(CurrentUserInfo.TypeID, filter);
                list.TotalCount = filter.TotalCount;

                // A null or empty table yields an empty list rather than null, so callers can bind
                // the result directly; each remaining row becomes one WorkFlowInfo in the order
                // the DAL returned it.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        listWorkFlow.Add(new WorkFlowInfo(dr));
                    }
                }

                list.List = listWorkFlow;

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                // Error pattern shared by most methods in this class: a CrmCustomException is
                // rethrown unchanged so its message reaches the caller, while any other exception
                // is written to the log with the generic unknown-error text and its full details,
                // then replaced by a ProgramException carrying only the original message. The
                // stack trace survives only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除常用工作流
        /// </summary>
        public void RemoveCommonWorkFlow(int flowID)
        {
            try
            {
                // The common-workflow entry is keyed by the flow id together with the current
                // user's TypeID, so a user removes entries only from their own common list;
                // AddCommonWorkFlow writes the same pair.
                Dal.DeleteCommonWorkFlow(flowID, CurrentUserInfo.TypeID);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 添加常用工作流
        /// </summary>
        public void AddCommonWorkFlow(int flowID)
        {
            try
            {
                // Adds the (flowID, current TypeID) pair that GetCommonWorkFlow later reads back
                // for this user; it is the counterpart of RemoveCommonWorkFlow.
                Dal.InsertCommonWorkFlow(flowID, CurrentUserInfo.TypeID);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取工作流类别列表
        /// </summary>
        public List<WorkFlowType> WFTypeList()
        {
            try
            {
                List<WorkFlowType> listType = new List<WorkFlowType>();

                DataTable dt = Dal.SelectTypeList();

                // The type query takes no user, so every user gets the same type list; each row
                // becomes one WorkFlowType in table order.
                foreach (DataRow dr in dt.Rows)
                {
                    listType.Add(new WorkFlowType(dr));
                }

                return listType;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取项目列表
        /// </summary>
        public ListAndTotalCount<WorkFlowInstanceInfo> GetSignOrWriteList(FlowFilter filter)
        {
            try
            {
                List<WorkFlowInstanceInfo> list = new List<WorkFlowInstanceInfo>();
                DataTable dt = Dal.SelectWorkFlowSignWrite(filter);

                if (dt != null && dt.Rows.Count > 0)
                {
                    WorkFlowInstanceInfo item;

                    int isSign = 0;
                    int isEdit = 0;
                    int isDelete = 0;
                    int isWrite = 0;

                    foreach (DataRow dr in dt.Rows)
                    {
                        item = new WorkFlowInstanceInfo(dr);

                        // flag chooses which permission check runs per row: 0 asks the DAL whether
                        // the current user may sign the row's node, any other value asks for edit,
                        // delete and write rights instead. The flag locals are declared outside
                        // the loop, but each out call must assign them, so no value carries over
                        // from the previous row.
                        if (filter.flag == 0)
                        {
                            Dal.CheckSign(CurrentUserInfo.TypeID, int.Parse(dr["NodeId"].ToString()), dr["TypeID"].ToString(), out isSign);
                            item.IsSign = isSign;
                        }
                        else
                        {
                            Dal.CheckModify(CurrentUserInfo.TypeID, Convert.ToInt32(dr["NodeId"].ToString()), dr["typeId"].ToString(), out isEdit, out isDelete, out isWrite);
                            // The delete right is normalised to 0 or 1 and forced on for
                            // administrators: a DAL value of 1 gives 1, and any other value gives
                            // 1 only when IsAdmin is true, 0 otherwise. For example a DAL value of
                            // 0 stays 0 for a normal user but becomes 1 for an admin.
                            if (isDelete == 1 || CurrentUserInfo.IsAdmin) { isDelete = 1; }
                            else { isDelete = 0; }

                            item.IsDelete = isDelete;
                            item.IsEdit = isEdit;
                            item.IsWrite = isWrite;
                        }

                        // Each row costs one more co-object query: GetCoInterunit packs the
                        // instance's linked contacts into a "TypeID,Name|TypeID,Name" string
                        // stored on the item.
                        item.CoInteruint = this.GetCoInterunit(dr["TypeID"].ToString());
                        list.Add(item);
                    }
                }

                // Only the first row's RecordCount is read for the paging total; a page with no
                // rows reports a total of 0.
                return new ListAndTotalCount<WorkFlowInstanceInfo>()
                {
                    TotalCount = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取工作流实例列表
        /// flag:筛选条件类别
        /// </summary>
        public ListAndTotalCount<WorkFlowInstanceInfo> GetWorkFlowList(FlowFilter filter, string FiledName, string showType, int IsDetail, string Value1, string Value2, string WFAuditor)
        {
            try
            {
                List<WorkFlowInstanceInfo> list = new List<WorkFlowInstanceInfo>();//列表返回集合

                // All seven arguments reach SelectWorkFlow unchanged; this DAL overload is chosen
                // by its parameter list and is distinct from the (user, type, keyword) search and
                // the CoWorkFlowFilter paging overload used elsewhere in this class.
                DataTable dt = this.Dal.SelectWorkFlow(filter, FiledName, showType, IsDetail, Value1, Value2, WFAuditor);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        WorkFlowInstanceInfo item = new WorkFlowInstanceInfo(dr);
                        // Per row, the node's executors and their opinions are packed into one
                        // string by GetExcutor, using the row's TypeID and NodeId columns; a
                        // non-numeric NodeId makes Convert.ToInt32 throw, and the whole list call
                        // then fails as a ProgramException.
                        item.Exctor = GetExcutor(this.Dal, dr["TypeID"].ToString(), Convert.ToInt32(dr["NodeId"].ToString()));
                        // employeeTypeID is filled only when IsAuditMode's query returns "0" in
                        // its first cell; otherwise it is set to an empty string, never left null.
                        // Together with GetExcutor this is up to three extra queries per row.
                        if (IsAuditMode(this.Dal, dr["TypeID"].ToString(), Convert.ToInt32(dr["NodeId"].ToString())))
                        {
                            item.employeeTypeID = GetEmployeeID(this.Dal, dr["TypeID"].ToString(), Convert.ToInt32(dr["NodeId"].ToString()));
                        }
                        else {
                            item.employeeTypeID = "";
                        }
                        list.Add(item);
                    }
                }

                return new ListAndTotalCount<WorkFlowInstanceInfo>()
                {
                    TotalCount = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 获取流转中的工作流列表
        /// </summary>
        public List<WorkFlowInfo> GetWorkFlow()
        {
            try
            {
                List<WorkFlowInfo> list = new List<WorkFlowInfo>();//列表返回结束
                // Both the user's TypeID and IsAdmin go to the DAL, so which in-progress flows
                // appear is decided by that query; this method only maps rows to WorkFlowInfo.
                DataTable dt = this.Dal.SelectCurUserWorkFlow(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new WorkFlowInfo(dr));
                    }
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 搜索工作流
        /// </summary>
        /// <param name="mainId">工作流类型ID</param>
        /// <param name="keyword">关键字</param>
        public List<WorkFlowInfo> GetWorkFlowList(int mainId, string keyword)
        {
            List<WorkFlowInfo> list = new List<WorkFlowInfo>();
            try
            {
                // The search is scoped to the current user and filtered by the main type id and
                // keyword passed in; no rows gives an empty list.
                DataTable dt = this.Dal.SelectWorkFlow(CurrentUserInfo.TypeID, mainId, keyword);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new WorkFlowInfo(dr));
                    }
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 工作流信息
        /// </summary>
        public WorkFlowInfo GetWorkFlowItem(int id)
        {
            try
            {
                DataTable dt = this.Dal.SelectWorkFlowInfo(id);

                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row is used; a missing flow returns null here, unlike GetItem
                    // and GetWorkFlowInstanceByTypeId, which throw a BusinessException when
                    // nothing is found.
                    return new WorkFlowInfo(dt.Rows[0]);
                }
                else
                {
                    return null;
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 通过FlowId获取FORM列表
        /// </summary>
        public List<FormInfo> GetFormlist(int id)
        {
            List<FormInfo> list = new List<FormInfo>();
            try
            {
                DataTable dt = this.Dal.SelectFromByFlowID(id);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each form is reduced to its FormID and FormName; FormID goes through
                        // ToString and Convert.ToInt32, so a DBNull id (which becomes an empty
                        // string) or a non-numeric id throws and surfaces as a ProgramException.
                        list.Add(new FormInfo()
                            {
                                ID = Convert.ToInt32(dr["FormID"].ToString()),
                                Name = dr["FormName"].ToString()
                            });
                    }
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 工作流主体修改
        /// </summary>
        public void Edit(WorkFlowInfo item)
        {
            // GetID runs before the try block, so anything it throws does not pass through this
            // method's catch. An Id of 0 means no flow matched the typeID; the update and its log
            // entry are then skipped without any error.
            int Id = this.GetID(item.typeID);//根据typeID获取FlowID,接受后续参数传入

            try
            {
                if (Id != 0)
                {
                    // The caller's WorkFlowInfo is changed in place: after this call its typeID
                    // holds the numeric flow id as text, for example "42", not the original type
                    // key.
                    item.typeID = Id.ToString(); //重新赋值,方便WorkFlowMainUpdate方法使用
                    this.Dal.UpdateWorkFlowMain(item, CurrentUserInfo.TypeID);
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Edit, CrmBizObjectType.WorkFlow, "工作流修改");//日志记录
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取flowId根据typeId
        /// </summary>
        public int GetID(string typeId)
        {

            // The lookup runs before the try, so a DAL failure reaches the caller as raised; only
            // the conversion below is covered by the catch.
            DataTable dt = this.Dal.SelectWorkFlowTypeID(typeId);

            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The flow id is the first column of the first row read through ToString: a
                    // cell holding 42 returns 42, and no row returns 0, which Edit treats as not
                    // found.
                    return Convert.ToInt32(dt.Rows[0][0].ToString());
                }
                else
                {
                    return 0;
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 加载委托列表
        /// </summary>
        public List<WorkFlowDeletegateInfo> GetDeletegateList(int flowId)
        {
            try
            {
                // Delegations are filtered by flowId and by the current user, with IsAdmin passed
                // along to the same query.
                DataTable dt = this.Dal.SelectWorkFlowEntrust(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin, flowId);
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
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 获取有权限访问的工作流列表
        /// </summary>
        public List<WorkFlowInfo> GetWorkFlowList(bool isManagePage = false)
        {
            // isManagePage and the admin flag go to the DAL together; the query runs before the
            // try, so only the row mapping is covered by the catch.
            DataTable dt = this.Dal.selectRightWorkFlow(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin, isManagePage);
            List<WorkFlowInfo> list = new List<WorkFlowInfo>();
            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new WorkFlowInfo(dr));
                    }
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 编辑工作流委托
        /// </summary>
        public void EditWorkFlowDeletegate(string data)
        {
            // The data string goes to the DAL as given together with the current user's TypeID;
            // there is no try/catch here, so DAL exceptions reach the caller without logging or
            // rewrapping.
            this.Dal.UpdateWorkFlowDeletegate(CurrentUserInfo.TypeID, data);
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        public WorkFlowDeletegateInfo GetItem(int id)
        {
            try
            {
                DataTable dt = this.Dal.SelectDeletegateItem(id);

                if (dt != null && dt.Rows.Count > 0)
                {
                    return new WorkFlowDeletegateInfo(dt.Rows[0]);
                }
                else
                {
                    // A missing delegation ends in a BusinessException with the localized
                    // not-found text rather than a null return, so callers get either a filled
                    // object or an exception.
                    throw new Common.Exception.BusinessException(UILang.FlowManage.WORKFLOWD_ELETEGATENO_FIND);
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除工作流委托
        /// </summary>
        /// <param name="lst">ID集合</param>
        public void Remove(List<int> lst)
        {
            // A null or empty list does nothing. Each id is deleted by its own DAL call under the
            // current user's TypeID with no surrounding try, so an exception on one id stops the
            // loop and leaves the ids before it already deleted.
            if (lst != null && lst.Count > 0)
            {
                foreach (int item in lst)
                {
                    this.Dal.DeleteGate(CurrentUserInfo.TypeID, item);
                }
            }
        }

        /// <summary>
        /// 查询操作日志
        /// </summary>
        public ListAndTotalCount<WorkFlowLog> GetLogList(string OldName, string NewName, DateTime? LowerDate, DateTime? UpperDate, string CreatorName, int pageNo)
        {
            // All filter arguments, including the nullable date bounds, go to SelectWorkFlowLog
            // with the page number; the total comes from RecordCount on the first row, and an
            // empty page reports 0.
            DataTable dt = this.Dal.SelectWorkFlowLog(OldName, NewName, LowerDate, UpperDate, CreatorName, pageNo);
            List<WorkFlowLog> list = new List<WorkFlowLog>();
            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new WorkFlowLog(dr));
                    }
                }

                return new ListAndTotalCount<WorkFlowLog>()
                {
                    TotalCount = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }


        /// <summary>
        ///  查询工作流可见范围
        /// </summary>
        public List<WorkFlowRightInfo> GeWorkFlowRight(string groupName, int IsTemplet, int topFlowID, string department)
        {
            // The four filter arguments pass straight to SelectWorkFlowRight; each row becomes a
            // WorkFlowRightInfo and an empty result gives an empty list.
            DataTable dt = this.Dal.SelectWorkFlowRight(groupName, IsTemplet, topFlowID, department );
            List<WorkFlowRightInfo> list = new List<WorkFlowRightInfo>();
            try
            {
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new WorkFlowRightInfo(dr));
                    }
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 编辑工作流范围
        /// </summary>
        public void EditWorkFlowRight(int topFlowID,int IsUserGroup,int ViewRange,int OperLimit,int ViewForm,int userId, List<string> moreDepartment)
        {
            // Departments are sent as XML. For example, ["R&D"] gives
            // <Root><WorkFlowMoreDepSetting><Setting
            // Department="R&amp;D"/></WorkFlowMoreDepSetting></Root>. An empty list sends an empty
            // wrapper and a null list throws.
            StringBuilder sb = new StringBuilder(512);
            sb.Append("<Root>");
            sb.Append("<WorkFlowMoreDepSetting>");
            foreach (string dep in moreDepartment)
            {
                sb.AppendFormat("<Setting Department=\"{0}\"/>", SecurityElement.Escape(dep));
            }
                sb.Append("</WorkFlowMoreDepSetting>");
            sb.Append("</Root>");
            // userId is passed as given rather than taken from CurrentUserInfo, together with the
            // department XML built above; no try/catch wraps this, so a DAL error reaches the
            // caller unlogged.
            this.Dal.UpdateWorkFlowRight(topFlowID, IsUserGroup, ViewRange, OperLimit, ViewForm, userId, sb.ToString());
        }

        /// <summary>
        /// 获取主页工作流
        /// </summary>
        public ListAndTotalCount<WorkFlowMySelfInfo> GetWorkFlowMySelf(FlowFilter filter, string FiledName, string showType, int IsDetail, string Value1, string Value2)
        {
            DataTable dt = null;
            List<WorkFlowMySelfInfo> list = new List<WorkFlowMySelfInfo>();//列表返回集合

            int isSign = 0;
            int isDelete = 0;
            int isEdit = 0;
            int isWrite = 0;
            try
            {

                // Unlike GetWorkFlowList, the current user's TypeID is sent along with the filter
                // and field arguments, so the query is scoped by this user.
                dt = this.Dal.SelectMySelfWorkFlow(CurrentUserInfo.TypeID, filter, FiledName, showType, IsDetail, Value1, Value2);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        WorkFlowMySelfInfo item = new WorkFlowMySelfInfo(dr);
                        // Both permission checks run for every row here, whereas
                        // GetSignOrWriteList runs only one of them depending on filter.flag, so
                        // each item carries IsSign as well as edit, delete and write rights.
                        this.Dal.CheckSign(CurrentUserInfo.TypeID, int.Parse(dr["NodeId"].ToString()), dr["TypeID"].ToString(), out isSign);
                        this.Dal.CheckModify(CurrentUserInfo.TypeID, Convert.ToInt32(dr["NodeId"].ToString()), dr["typeId"].ToString(), out isEdit, out isDelete, out isWrite);
                        item.IsSign = isSign;
                        // Same rule as GetSignOrWriteList: a DAL delete flag of 1 or an
                        // administrator gives 1, everything else 0.
                        if (isDelete == 1 || CurrentUserInfo.IsAdmin)
                        {
                            isDelete = 1;
                        }
                        else
                        {
                            isDelete = 0;
                        }
                        // Executors, the audit-mode employee id and the co-object string are then
                        // loaded per row; with the two permission checks that is up to six DAL
                        // queries for each row.
                        item.Exctor = GetExcutor(this.Dal, dr["TypeID"].ToString(), Convert.ToInt32(dr["NodeId"].ToString()));

                        if (IsAuditMode(this.Dal, dr["TypeID"].ToString(), Convert.ToInt32(dr["NodeId"].ToString())))
                        {
                            item.employeeTypeID = GetEmployeeID(this.Dal, dr["TypeID"].ToString(), Convert.ToInt32(dr["NodeId"].ToString()));
                        }
                        else {
                            item.employeeTypeID = "";
                        }
                        item.CoInteruint = this.GetCoInterunit(dr["TypeID"].ToString());
                        item.IsDelete = isDelete;
                        item.IsEdit = isEdit;
                        item.IsWrite = isWrite;
                        list.Add(item);
                    }
                }

                return new ListAndTotalCount<WorkFlowMySelfInfo>()
                {
                    TotalCount = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
            
        }


        /// <summary>
        /// 判断是否是补充模式
        /// </summary>
        public bool IsAuditMode(WorkFlowManageDAL dal, string typeId,int nodeId)
        {
            // Only the first cell of the first row matters: "0" returns true, any other value
            // returns false, and a null or empty table also returns false. The list methods here
            // always pass this.Dal as dal.
            DataTable dt = dal.SelectUsedFormsByInstance(typeId,nodeId);
            if (dt != null && dt.Rows.Count > 0)
            {
                if (dt.Rows[0][0].ToString() == "0")
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 获取协同对象
        /// </summary>
        private string GetCoInterunit(string wfTypeId)
        {
            // Builds "TypeID,Name" pairs joined by '|' from the instance's linked contacts: two
            // contacts t1/N1 and t2/N2 give "t1,N1|t2,N2", and no contacts give an empty string.
            List<InterunitInfo> list = GetWorkFlowCoInterunitList(wfTypeId);

            StringBuilder sb = new StringBuilder();
            foreach (var item in list)
            {
                sb.Append(item.TypeID + "," + item.Name + "|");
            }
            return sb.ToString().TrimEnd('|');
        }

        /// <summary>
        /// 获取节点执行人及其意见
        /// </summary>
        public string GetExcutor(WorkFlowManageDAL dal, string typeId, int nodeId)
        {
            // Every executor row adds "EmployeeTypeID,Name,Opinion|", and the final Trim('|')
            // strips pipes at both ends. Rows (e1, A, ok) and (e2, B, empty) give "e1,A,ok|e2,B,",
            // and no rows give an empty string.
            DataTable dt = dal.SelectFlowExecutor(typeId, nodeId);
            StringBuilder sb = new StringBuilder();

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    sb.Append(dr["EmployeeTypeID"] + ","
                        + dr["Name"].ToString() + ","
                        + dr["Opinion"].ToString() + "|");
                }
            }

            return sb.ToString().Trim('|');
        }

        /// <summary>
        /// 获取执行人EmployeeTypeID
        /// </summary>
        public string GetEmployeeID(WorkFlowManageDAL dal, string typeId, int nodeId)
        {
            // Returns the first cell of the first row, or an empty string when the query yields
            // nothing, so callers never get null.
            DataTable dt = dal.SelectFlowEmployeeTypeID(typeId, nodeId);
            string employeeTypeID = "";

            if (dt != null && dt.Rows.Count > 0)
            {
                employeeTypeID=dt.Rows[0][0].ToString();
            }

            return employeeTypeID;
        }

        /// <summary>
        /// 获取工作流输入项
        /// </summary>
        public DataTable GetFiledList(int flowId)
        {
            // The raw DataTable is returned without mapping or the usual catch, so its column
            // layout and any DAL error reach the caller directly.
            return this.Dal.SelectFiled(flowId);
        }

        /// <summary>
        /// 获取输入项对应的值
        /// </summary>
        public string GetFiledValue(int FormID, string FieldName)
        {
            try
            {
                // A missing value comes back as string.Empty, so callers cannot tell an empty
                // stored value from a field that has no row.
                DataTable dt = this.Dal.SelectFiledValue(FormID, FieldName);

                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0][0].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取工作流节点信息
        /// </summary>
        public List<WorkFlowNodeStatusInfo> GetWorkFlowNodeStatus(string TypeID)
        {
            try
            {
                List<WorkFlowNodeStatusInfo> list = new List<WorkFlowNodeStatusInfo>();
                DataTable dt = this.Dal.SelectWorkFlowNode(TypeID);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        WorkFlowNodeStatusInfo item = new WorkFlowNodeStatusInfo(dr);
                        // Every node gets its writer list (style "Writor"), but the signer list
                        // (style "Signatary") is loaded only when NodeType is non-zero; for
                        // NodeType 0 NodeDetailSign keeps whatever the WorkFlowNodeStatusInfo
                        // constructor gave it. NodeID, StepsID and NodeType are read through
                        // .Value, so a row with any of them null throws and the whole call fails
                        // as a ProgramException.
                        if (item.NodeType != 0)
                        {
                            item.NodeDetailSign = this.GetWorkFlowNodeDetail(TypeID, item.NodeID.Value, "Signatary", item.StepsID.Value, item.NodeType.Value);
                        }
                        item.NodeDetailWrite = this.GetWorkFlowNodeDetail(TypeID, item.NodeID.Value, "Writor", item.StepsID.Value, item.NodeType.Value);
                        list.Add(item);
                    }
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取工作流节点人员
        /// </summary>
        public List<WorkFlowNodeDetailInfo> GetWorkFlowNodeDetail(string TypeID, int NodeID, string Style, int stepsId, int nodeType)
        {
            try
            {
                List<WorkFlowNodeDetailInfo> listNodeDetail = new List<WorkFlowNodeDetailInfo>();
                // Style is passed through as text to choose the kind of node person;
                // GetWorkFlowNodeStatus calls this with "Signatary" and "Writor". Each row becomes
                // a WorkFlowNodeDetailInfo.
                DataTable dt = this.Dal.SelectWorkFlowNodeDetail(TypeID, NodeID, Style, stepsId, nodeType);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        listNodeDetail.Add(new WorkFlowNodeDetailInfo(dr));
                    }
                }

                return listNodeDetail;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 获取主体负责人员列表
        /// </summary>
        public List<EmployeeInfo> GetEmployee(string TypeID)
        {
            List<EmployeeInfo> list = new List<EmployeeInfo>();
            // Employee queries use a separate EmployeeManagerDAL created for this call, not the
            // shared Dal.
            EmployeeManagerDAL employeeManagerDAL = new EmployeeManagerDAL();
            try
            {
                DataTable dt = employeeManagerDAL.SelectEmployee(TypeID);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new EmployeeInfo(dr));
                    }
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 更新部门负责人
        /// </summary>
        public void EditLeader(string marsterTypeID, List<string> employeeTypeIDlist)
        {
            EmployeeManagerDAL employeeManagerDAL = new EmployeeManagerDAL();
            try
            {
                // The whole employee list for marsterTypeID goes to UpdateLeader in a single DAL
                // call.
                employeeManagerDAL.UpdateLeader(marsterTypeID, employeeTypeIDlist);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }
        /// <summary>
        /// 获取员工列表以及员工下属
        /// </summary>
        public ListAndTotalCount<EmployeeInfo> GetEmployeeListAndSubordinate(EmployeeSearchFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                EmployeeManagerDAL employeeManagerDAL = new EmployeeManagerDAL();
                ListAndTotalCount<EmployeeInfo> list = new ListAndTotalCount<EmployeeInfo>();
                int rowCount;
                // rowCount is filled by the DAL through the out parameter and becomes TotalCount;
                // each row of the page becomes one EmployeeInfo.
                DataTable dt = employeeManagerDAL.SelectCoEmployeeList(this.CurrentUserInfo.TypeID, filter, pageIndex, pageSize, sortStr, out rowCount);

                list.List = new List<EmployeeInfo>();

                foreach (DataRow dr in dt.Rows)
                {
                    EmployeeInfo info = new EmployeeInfo(dr);
                    // The subordinate count is fetched per row as a string: "3" sets EmployeeCount
                    // to 3, null or empty sets 0, and a non-numeric value makes Convert.ToInt32
                    // throw, failing the whole list as a ProgramException.
                    string employeeCount = employeeManagerDAL.SelectEmployeeCount(dr["TypeID"].ToString());
                    if (!string.IsNullOrEmpty(employeeCount))
                    {
                        info.EmployeeCount = Convert.ToInt32(employeeCount);
                    }
                    else
                    {
                        info.EmployeeCount = 0;
                    }

                    list.List.Add(info);
                }

                list.TotalCount = rowCount;

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 获取工作流当前节点表单，当前节点，当前步骤
        /// </summary>
        public void GetFormIdByCurFlow(string typeId, int flowId, out int curFormId, out int curNodeId,out string curNodeName, out int curNodeType)
        {
            try
            {
                // All four outputs come from one DAL call scoped by the current user; if that call
                // throws, this method throws too, so callers never read the out values of a failed
                // call.
                this.Dal.SelectFormIdByCurFlow(this.CurrentUserInfo.TypeID, typeId, flowId, out curFormId, out curNodeId, out curNodeName, out curNodeType);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取工作流实例状态(流程是否被处理，当前属于申报还是撰写阶段，流程是否结束)
        /// </summary>
        public void GetStatusOfInstance(string typeId, int flowId, out int isNodeHandled, out int curNodeStatus, out int isEnd)
        {
            try
            {
                // The three status flags are read for the instance without any user TypeID, unlike
                // GetFormIdByCurFlow and GetWorkFlowProcessInfo, so the result is the same for
                // every user.
                this.Dal.SelectStatusOfInstance(typeId, flowId, out isNodeHandled, out curNodeStatus, out isEnd);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取工作流属性（处理模式，流程是否被处理，当前节点状态）
        /// </summary>
        public void GetWorkFlowProcessInfo(string typeId, int nodeId, out int canAudit, out int canReceive, out int action, out int signId, out int receiveId)
        {
            try
            {
                // The five outputs are computed for the current user on the given node;
                // WorkFlowProcessNodeBatch takes signId from here as the signer it passes to
                // WorkFlowProcessNode.
                this.Dal.SelectWorkFlowProcessInfo(CurrentUserInfo.TypeID, typeId, nodeId, out canAudit, out canReceive, out action, out signId, out receiveId);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取工作流节点流转记录
        /// </summary>
        public List<WorkFlowInstanceSteps> GetWorkFlowProcessNode(int flowId, string typeId, int nodeId, int includeCurNode, out int curNodeStepId)
        {
            try
            {
                // includeCurNode is forwarded to the DAL, which also supplies curNodeStepId
                // through the out parameter; each step row becomes a WorkFlowInstanceSteps in the
                // order returned.
                DataTable steps = this.Dal.SelectWorkFlowProcessNode(CurrentUserInfo.TypeID, flowId, typeId, nodeId, includeCurNode, out curNodeStepId);
                List<WorkFlowInstanceSteps> list = new List<WorkFlowInstanceSteps>();

                foreach (DataRow dr in steps.Rows)
                {
                    list.Add(new WorkFlowInstanceSteps(dr));
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据typeId取得流程实例
        /// </summary>
        public WorkFlowInstanceInfo GetWorkFlowInstanceByTypeId(string typeId)
        {
            try
            {
                DataTable dt = this.Dal.SelectWorkFlowInstanceByTypeId(typeId);

                if (dt != null && dt.Rows.Count > 0)
                {
                    return new WorkFlowInstanceInfo(dt.Rows[0]);
                }
                else
                {
                    // A missing instance throws a BusinessException with a fixed message instead
                    // of returning null. The message builders, SendRevocationMsg,
                    // RemoveInstanceByTypeId and AfterAddComnentSendMsg call this first, so an
                    // unknown id stops them before anything is sent or deleted.
                    throw new Common.Exception.BusinessException("工作流实例不存在。");
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取流程协同对象
        /// </summary>
        public List<InterunitInfo> GetWorkFlowCoInterunitList(string typeId)
        {
            try
            {
                List<InterunitInfo> list = new List<InterunitInfo>();
                BasicObjectManagerDAL boDal = new BasicObjectManagerDAL();
                // Reads the instance's co-objects of type Contacter for the current user;
                // GetWorkFlowCoSalesTask and GetWorkFlowCoWorkFlow run the same query with
                // SalesTask or WF_WorkFlowInstance as the target type. These are the same three
                // kinds of link that SaveWorkFlowIndex rewrites.
                DataTable dt = boDal.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.WF_WorkFlowInstance, typeId, CrmBizObjectType.Contacter);

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new InterunitInfo(dr));
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 获取流程协同商机
        /// </summary>
        public List<SalesTaskInfo> GetWorkFlowCoSalesTask(string typeId)
        {
            try
            {
                List<SalesTaskInfo> list = new List<SalesTaskInfo>();
                BasicObjectManagerDAL boDal = new BasicObjectManagerDAL();
                DataTable dt = boDal.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.WF_WorkFlowInstance, typeId, CrmBizObjectType.SalesTask);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new SalesTaskInfo(dr));
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取流程协同工作流
        /// </summary>
        public List<WorkFlowInstanceInfo> GetWorkFlowCoWorkFlow(string typeId)
        {
            try
            {
                List<WorkFlowInstanceInfo> list = new List<WorkFlowInstanceInfo>();
                BasicObjectManagerDAL boDal = new BasicObjectManagerDAL();
                DataTable dt = boDal.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.WF_WorkFlowInstance, typeId, CrmBizObjectType.WF_WorkFlowInstance);

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new WorkFlowInstanceInfo(dr));
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取撰写信息
        /// </summary>
        public WorkFlowInstanceStepInfo GetWriteInfoByPassNode(string typeId, int? nodeId, WorkFlowNodeType nodeType, int stepsId)
        {
            try
            {
                DataTable dt = this.Dal.SelectWriteInfoByPassNode(typeId, nodeId, nodeType, stepsId);
                // With no matching row an empty WorkFlowInstanceStepInfo is returned rather than
                // null, so callers can read its properties directly.
                if (dt.Rows.Count > 0)
                {
                    return new WorkFlowInstanceStepInfo(dt.Rows[0]);
                }
                else
                {
                    return new WorkFlowInstanceStepInfo();
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
            
        }

        /// <summary>
        /// 获取所有批注信息
        /// </summary>
        public List<WorkFlowInstanceStepInfo> GetAuditInfoByTypeId(string typeId, int curNodeStepId)
        {
            try
            {
                // curNodeStepId, as produced by GetWorkFlowProcessNode's out parameter, is passed
                // to the query together with the instance id; each row becomes a
                // WorkFlowInstanceStepInfo.
                DataTable dt = this.Dal.SelectAuditInfoByTypeId(typeId, curNodeStepId);
                List<WorkFlowInstanceStepInfo> list = new List<WorkFlowInstanceStepInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new WorkFlowInstanceStepInfo(dr));
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取“添加向下流转流程”列表
        /// </summary>
        public ListAndTotalCount<WorkFlowInstanceInfo> GetWorkFlowSelect(CoWorkFlowFilter filter, int pageIndex, int PageSize = 30)
        {
            // The query runs with no try/catch, so errors reach the caller unwrapped; PageSize
            // defaults to 30 and the total comes from the first row's RecordCount, 0 for an empty
            // page.
            DataTable dt = this.Dal.SelectWorkFlow(CurrentUserInfo.TypeID, filter, pageIndex, PageSize);
            List<WorkFlowInstanceInfo> list = new List<WorkFlowInstanceInfo>();

            foreach (DataRow dr in dt.Rows)
            {
                list.Add(new WorkFlowInstanceInfo(dr));
            }

            return new ListAndTotalCount<WorkFlowInstanceInfo>()
            {
                TotalCount = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                List = list
            };
        }

        /// <summary>
        /// 保存撰写或者批注信息
        /// </summary>
        /// <param name="isGoToNext">1表示提交，0表示暂存</param>
        public CrmMsgSendResult SaveWorkFlowIndex(int isGoToNext, WorkFlowInstanceInfo model, List<string> interunits, List<string> wfInstances, int formId,
                Dictionary<string, object> formValue, List<string> subtbs, CrmBizObjectType? objectA, string objectATypeId, string OP, out int isHandNext, out string style,
                out int nextNodeId, List<string> sales, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The out values are preset so every return carries defaults: isHandNext 0, an empty
            // style and nextNodeId 0 tell the caller no handler choice is needed for the next
            // node.
            CrmMsgSendResult MsgResult = new CrmMsgSendResult();
            isHandNext = 0;
            style = "";
            nextNodeId = 0;
            try
            {
                // A null or empty form dictionary is rejected before anything is written.
                if (formValue == null || formValue.Keys.Count <= 0)
                {
                    throw new Common.Exception.BusinessException(UILang.ActionManage.TASK_FORMFIELD_ISEMPTY);
                }

                // Trial or expired installs are capped: when either flag is set and SelectWFTotal
                // already returns 100 or more, saving throws a BusinessException, while at 99 the
                // save still goes through. When neither flag is set, short-circuit evaluation
                // skips the count query.
                if ((Configuration.Instance.isTrialVer || Configuration.Instance.Expired)
                    && Dal.SelectWFTotal() >= 100)
                {
                    throw new Common.Exception.BusinessException(String.Format(UILang.Base.TrialVer_MAXData_INFO, "工作流", 100));
                }

                // An empty TypeID marks a new instance: the creator is set to the current user,
                // the index is inserted and an Add log entry is written, and every later write in
                // this method keys on model.TypeID. An existing instance is written again only
                // while its IsEnd is Handling.
                if (string.IsNullOrWhiteSpace(model.TypeID))
                {
                    model.CreatorTypeID = CurrentUserInfo.TypeID;
                    Dal.InsertWorkFlowIndex(CurrentUserInfo.TypeID, model);
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Add, CrmBizObjectType.WorkFlow, "主题：" + model.Subject + LogInfoManager.Singleton.Seg + "创建时间：" + DateTime.Now.ToString());
                }
                else if (model.IsEnd == FlowStatusType.Handling)
                {
                    Dal.InsertWorkFlowIndex(CurrentUserInfo.TypeID, model);
                }

                BasicObjectManagerDAL boDal = new BasicObjectManagerDAL();
                // While the instance is Handling, each of the three link kinds (contacts, other
                // instances, sales tasks) is first deleted in both directions and then saved from
                // the passed list, so the lists replace the old links. The delete must come first;
                // swapping the two calls would wipe the links just saved. For other statuses the
                // links stay as they were.
                if (model.IsEnd == FlowStatusType.Handling)
                {
                boDal.DeleteBatchCoObjectRelation(CrmBizObjectType.WF_WorkFlowInstance,
                    model.TypeID, CrmBizObjectType.Contacter, CoObjectDirection.BothBetween);
                boDal.BatchSaveCoObject(CurrentUserInfo.TypeID, CrmBizObjectType.WF_WorkFlowInstance, model.TypeID, CrmBizObjectType.Contacter, interunits);

                boDal.DeleteBatchCoObjectRelation(CrmBizObjectType.WF_WorkFlowInstance,
                    model.TypeID, CrmBizObjectType.WF_WorkFlowInstance, CoObjectDirection.BothBetween);
                boDal.BatchSaveCoObject(CurrentUserInfo.TypeID, CrmBizObjectType.WF_WorkFlowInstance, model.TypeID, CrmBizObjectType.WF_WorkFlowInstance, wfInstances);

                boDal.DeleteBatchCoObjectRelation(CrmBizObjectType.WF_WorkFlowInstance,
                    model.TypeID, CrmBizObjectType.SalesTask, CoObjectDirection.BothBetween);
                boDal.BatchSaveCoObject(CurrentUserInfo.TypeID, CrmBizObjectType.WF_WorkFlowInstance, model.TypeID, CrmBizObjectType.SalesTask, sales);
                }

                //保存表单
                FormValueManager fvManager = new FormValueManager(this.CurrentUserInfo);
                // Form values are saved whatever the instance status; the integer SetValue returns
                // is passed on to SetDetailValues with the sub-table strings, which are written
                // only when subtbs is non-empty.
                int res = fvManager.SetValue(formId, model.TypeID, FormDataType.LumpSumData, formValue, true);

                if (subtbs != null && subtbs.Count > 0)
                {
                    fvManager.SetDetailValues(formId, res, model.TypeID, FormDataType.LumpSumData, subtbs.ToArray());
                }

                //关联关系
                if (!string.IsNullOrWhiteSpace(model.TypeID) && objectA != null && !string.IsNullOrWhiteSpace(objectATypeId))
                {
                    // A link from the calling business object to this instance is added only when
                    // the instance has a TypeID and both objectA and objectATypeId are given; OP
                    // is forwarded unchanged.
                    boDal.InsertCoObjectRelation(CurrentUserInfo.TypeID, CoObjectDirection.BothBetween, objectA.Value, objectATypeId, CrmBizObjectType.WF_WorkFlowInstance, model.TypeID, 0, "", OP);
                }

                // The write time is stamped on the instance's current node before any move; NodeID
                // is read through .Value, so a model without a node id throws here.
                Dal.UpdateWriteFormTime(CurrentUserInfo.TypeID, model.TypeID, model.NodeID.Value);

                // Only isGoToNext 1 tries to move the flow, and any other value ends after saving.
                // Even on submit nothing moves unless CheckModify reports isModify 1 for the
                // current user at this node.
                if (isGoToNext == 1)
                {
                    int isModify = 0;
                    int isDelete = 0;
                    int isWrite = 0;
                    Dal.CheckModify(CurrentUserInfo.TypeID, model.NodeID.Value, model.TypeID, out isModify, out isDelete, out isWrite);
                    if (isModify == 1)
                    {
                        // When the next node's WritorMode is ManuallySetForCurrentUser, the method
                        // stops here with isHandNext 1 plus that node's Style and NodeID, the
                        // values HandUsersAndGotoNext takes as style and nextNodeId along with the
                        // chosen executors. This early return also skips the background task
                        // queued at the end.
                        DataTable dtNext = Dal.SelectNextNodeForWrite(model);

                        if (dtNext.Rows.Count > 0 && Convert.ToInt32(dtNext.Rows[0]["WritorMode"]) == (int)WriterHandleMode.ManuallySetForCurrentUser)
                        {
                            isHandNext = 1;//需要后台设置处理人
                            style = dtNext.Rows[0]["Style"].ToString();
                            nextNodeId = Convert.ToInt32(dtNext.Rows[0]["NodeID"]);
                            return MsgResult;
                        }
                        
                        //执行流转，提交流程
                        AppMessageInit(model.TypeID, ref wxmessageinfo);
                        // GotoNext runs with its default throwException true, so a failed move
                        // throws a plain Exception that the catch below logs and rewraps as
                        // ProgramException; the form data saved above stays written.
                        MsgResult = GotoNext(model, CrmBizObjectType.WF_WorkFlowInstance, WorkFlowNodeStylesType.Writor._Value, wxmessageinfo);
                    }
                }
                //自动撰写任务挂起机制为任务添加执行记录
                new BehindTaskManager(CurrentUserInfo).Add(
                    new BehindTaskInfo
                    {
                        CreatorTypeID = CurrentUserInfo.TypeID,
                        TaskType = BehindTaskType.AutoWorkFlowWrite,
                        TaskState = BehindTaskStateType.Wait,
                        CobjectTypeId = model.TypeID,
                        ErrorCount = 0
                    }
                    );

                // Reached on draft saves and on submits that did not stop for handler selection;
                // in both cases an AutoWorkFlowWrite background task in Wait state with zero
                // errors has just been queued for this instance.
                return MsgResult;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 流程流转
        /// </summary>
        /// <param name="signId">处理人</param>
        public int WorkFlowProcessNode(int flowId, string typeId, int signId, int auditAction, int curNodeId, string remark, int disMissNodeId, int isWap, CrmBizObjectType coSysObject,
            ref CrmMsgSendResult msgResult, string nextOutTime="", WorkFlowTimeoutType nextOutType=WorkFlowTimeoutType.NoTimeout, List<string> handUsers = null, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // The remark has its line breaks converted by StringExt.LineToBR before it is
                // stored by the DAL and put into messages.
                remark = StringExt.LineToBR(remark);
                // AppMessageInit runs only for plain workflow instances; for instances bound to
                // another business object, wxmessageinfo stays as the caller passed it.
                if (coSysObject == CrmBizObjectType.WF_WorkFlowInstance)
                {
                    AppMessageInit(typeId, ref wxmessageinfo);
                }

                int isEnd;
                int isNodeAuditByFirstUser;
                int isNodeHandled;
                int retNextNodeId;
                string errorMsg;

                // One DAL call performs the whole transfer. A negative rowCount means it failed;
                // in that case errorMsg holds the error text, and
                // that text becomes the exception message below.
                int rowCount = Dal.ExecuteProcessNode(flowId, typeId, signId, auditAction, curNodeId, remark, disMissNodeId, isWap,
                    out isNodeAuditByFirstUser, out isEnd, out isNodeHandled, out retNextNodeId, out errorMsg, nextOutTime, nextOutType);

                if (rowCount < 0)
                {
                    // The result is marked CantGotoNexErr before throwing, and because msgResult
                    // is passed by ref the caller can read that state even though the call ends in
                    // a BusinessException.
                    msgResult.WorkFlowExecuteResult = WorkFlowExecuteResult.CantGotoNexErr;
                    throw new Common.Exception.BusinessException(errorMsg);
                }

                // Example: moving from node 5 to node 6 sets the flag, so the builders also send
                // the creator a node-result message; if the DAL returns 5 again because the node
                // stays, the flag is false and only the regular recipients are told.
                bool sendNotifyMsgToMaker = retNextNodeId != curNodeId;//true表示处理完成时需要给提交人发送通知。

                msgResult.WorkFlowExecuteResult = (isEnd == 1 ? WorkFlowExecuteResult.End : WorkFlowExecuteResult.Handling);//表示流转成功，并且在流程实例上执行完毕其他操作

                // When the DAL reports isNodeAuditByFirstUser 1, messages go out without remark or
                // signer: a handled node triggers form-write notices, an ended flow the end
                // notice, and otherwise the next signers get an Add request. Receivers of the next
                // node are always told, and auditAction 1 additionally sends the notice from
                // SendRevocationMsg.
                if (isNodeAuditByFirstUser == 1)
                {
                    if (isNodeHandled == 1)
                    {
                        msgResult.Errors.AddRange(this.workFlowSendMsg(sendNotifyMsgToMaker, curNodeId, "WriteForm", "", retNextNodeId
                        , typeId, "", WorkFlowNodeStylesType.Writor._Value, 0, coSysObject, handUsers, wxmessageinfo).Errors);
                    }
                    else if (isEnd == 1)
                    {
                        msgResult.Errors.AddRange(this.workFlowSendMsg(sendNotifyMsgToMaker, curNodeId, "WorkFlowEnd", "", retNextNodeId
                        , typeId, "", WorkFlowNodeStylesType.Signatary._Value, 0, coSysObject, handUsers, wxmessageinfo).Errors);
                    }
                    else
                    {
                        msgResult.Errors.AddRange(this.workFlowSendMsg(sendNotifyMsgToMaker, curNodeId, "AMD", "Add", retNextNodeId
                        , typeId, "", WorkFlowNodeStylesType.Signatary._Value, 0, coSysObject, handUsers, wxmessageinfo).Errors);
                    }

                    msgResult.Errors.AddRange(this.workFlowSendMsg(sendNotifyMsgToMaker, curNodeId, "AMD", "Add", retNextNodeId, typeId, ""
                        , WorkFlowNodeStylesType.Receiver._Value, 0, coSysObject, handUsers, wxmessageinfo).Errors);

                    if (auditAction == 1)
                    {
                        msgResult.Errors.AddRange(this.SendRevocationMsg(typeId, retNextNodeId, handUsers, wxmessageinfo).Errors);
                    }
                }
                else
                {
                    // Here auditAction becomes the opinion text and the remark and signId are
                    // passed on. Example: auditAction 4 on a flow that is neither handled nor
                    // ended goes to WorkFlowSignSendMsg with Sign "4", which notifies the next
                    // signers and sends the creator a result message.
                    if (isNodeHandled == 1)
                    {//MQ     写
                        msgResult.Errors.AddRange(this.workFlowSendMsg(sendNotifyMsgToMaker, curNodeId, "Sign", auditAction.ToString(), retNextNodeId
                            , typeId, remark, WorkFlowNodeStylesType.Writor._Value, signId, coSysObject, handUsers, wxmessageinfo).Errors);
                    }
                    else if (isEnd == 1)
                    {//MQ     流程结束
                        msgResult.Errors.AddRange(this.workFlowSendMsg(sendNotifyMsgToMaker, curNodeId, "WorkFlowEnd", auditAction.ToString(), retNextNodeId
                            , typeId, remark, WorkFlowNodeStylesType.Signatary._Value, signId, coSysObject, handUsers, wxmessageinfo).Errors);
                    }
                    else
                    {//MQ     签
                        msgResult.Errors.AddRange(this.workFlowSendMsg(sendNotifyMsgToMaker, curNodeId, "Sign", auditAction.ToString(), retNextNodeId
                            , typeId, remark, WorkFlowNodeStylesType.Signatary._Value, signId, coSysObject, handUsers, wxmessageinfo).Errors);
                    }
                }

                string errorMesg;
                // The extra business event runs after all messages; an error text from it marks
                // the result ExcuteOtherBusinessEventErr and throws, even though the DAL move and
                // the messages have already happened.
                ExcuteOtherBusinessEvent(typeId, curNodeId, Dal, coSysObject, out errorMesg);
                if (!string.IsNullOrEmpty(errorMesg))
                {
                    msgResult.WorkFlowExecuteResult = WorkFlowExecuteResult.ExcuteOtherBusinessEventErr;
                    throw new Common.Exception.BusinessException("流程流转成功，但执行指定业务操作时出错，请手动执行：" + errorMesg);
                }

                // The DAL's non-negative row count is what callers get back on success.
                return rowCount;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Builds and sends one revocation notice for nodeId of the instance typeId; the instance
        /// lookup throws when typeId is unknown. Message errors are collected in the returned
        /// result instead of being thrown.
        /// </summary>
        public CrmMsgSendResult SendRevocationMsg(string typeId, int nodeId, List<string> handUsers, CRMWeiXinNewsInfo wxmessageinfo)
        {
            if (wxmessageinfo != null)
            {
                wxmessageinfo.AppKey = "WeiXinApp_DoWork";
            }

            CrmMsgSendResult msg = new CrmMsgSendResult();

            WorkFlowInstanceInfo info = this.GetWorkFlowInstanceByTypeId(typeId);
            List<string> userTypeIds = new List<string>();
            string msgContent = "";

            CrmImMessageInfo crmMessage = new CrmImMessageInfo
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkFlow,
                SourceTypeID = typeId,//到向下流转的实例上去接收通知
                Subject = info.Subject
            };
            string hasHandledNodeName = this.getNodeName(nodeId);

            // A non-null handUsers list is copied as is, so the current user is not filtered out
            // on that path; only the DAL lookup branch skips the sender.
            if (handUsers != null)
            {
                foreach (string userTypeId in handUsers)
                {
                    userTypeIds.Add(userTypeId);
                }
            }
            else
            {
                DataTable dt = Dal.SelectEmployeeByNode(typeId, nodeId);
                foreach (DataRow dr in dt.Rows)
                {
                    if (CurrentUserInfo.TypeID != dr["EmployeeTypeID"].ToString())
                    {
                        userTypeIds.Add(dr["EmployeeTypeID"].ToString());
                    }
                }
            }
            // The creation date is printed with the "yyyy年MM月dd日" pattern, and the node name comes
            // from getNodeName for nodeId.
            msgContent = string.Format("{0}于{1}发起的流程【{2}】已被审核人{3}撤销到您处理的{4}，请您尽快处理。"
                , info.CreatorName, Convert.ToDateTime(info.CreateDate).ToString("yyyy年MM月dd日"), info.Subject, CurrentUserInfo.Name, hasHandledNodeName);
            // The RESLINK token appended to Content carries the instance id and the numeric
            // WF_WorkFlowInstance type; the plain msgContent without it is passed separately and
            // also becomes the app message text.
            crmMessage.Content = msgContent + " 『[RESLINK:查看详情|" + typeId + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";//到向下流转的实例上去接收通知

            msg.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, crmMessage, msgContent, userTypeIds).Errors);

            if (wxmessageinfo != null)
            {
                wxmessageinfo.messagecontent = msgContent;
                wxmessageinfo.Title = "工作流撤消";
                wxmessageinfo.toUser = userTypeIds;
                msg.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
            }

            return msg;
        }

        /// <summary>
        /// 批量执行工作流
        /// </summary>
        public void WorkFlowProcessNodeBatch(List<string> typeIdLst, int auditAction, string remark, CrmBizObjectType bizObj, out List<string> errDataLst)
        {
            // The shared result is passed by ref to every WorkFlowProcessNode call, so its state
            // and error list accumulate across the whole batch. Each typeId is handled on its own:
            // any exception, including an unknown instance, adds that id to errDataLst and the
            // loop goes on, while ids already processed stay processed.
            CrmMsgSendResult result = new CrmMsgSendResult();
            errDataLst = new List<string>();
            foreach (string typeId in typeIdLst)
            {
                try
                {
                    WorkFlowInstanceInfo info = this.GetWorkFlowInstanceByTypeId(typeId);

                    int canAudit;
                    int canReceive;
                    int action;
                    int signId;
                    int receiveId;

                    // The signer is looked up for the current user on the instance's current node,
                    // then the move runs with disMissNodeId 0, isWap 0 and the shared remark and
                    // auditAction.
                    this.GetWorkFlowProcessInfo(typeId, info.NodeID.Value, out canAudit, out canReceive, out action, out signId, out receiveId);
                    WorkFlowProcessNode(info.FlowID.Value, typeId, signId, auditAction
                        , info.NodeID.Value, remark, 0, 0, bizObj, ref result);
                }
                catch
                {
                    errDataLst.Add(typeId);
                }
            }
        }

        /// <summary>
        /// 流转到下一节点
        /// </summary>
        public CrmMsgSendResult GotoNext(WorkFlowInstanceInfo model,CrmBizObjectType coSysObject,string style, CRMWeiXinNewsInfo wxmessageinfo = null, bool throwException = true)
        {
            // Moves model to its next node through ExecuteGotoNextNode and sends the matching
            // messages. throwException true turns any failure into an exception; false records
            // failures in the returned result instead and returns normally.
            int isEnd;
            int isNodeHandled;
            int retNextNodeId;
            string errorMsg;

            CrmMsgSendResult MsgResult = new CrmMsgSendResult();

            // The node is moved without allowing a manual dismissal in it. A negative return is a
            // failure, and its text comes back in errorMsg.
            int returnValue = Dal.ExecuteGotoNextNode(model, (int)DismissEventHandleMode.NotAllowUserManualDissmissedInThisNode,
                out isEnd, out isNodeHandled, out retNextNodeId, out errorMsg);
            if (returnValue < 0)
            {
                // With throwException true a failed move raises a plain Exception, not a
                // BusinessException, so callers that wrap it, such as SaveWorkFlowIndex and
                // HandUsersAndGotoNext, log it and turn it into a ProgramException.
                if (throwException)
                {
                    throw new Exception(errorMsg);
                }
                else
                {
                    MsgResult.Errors.Add(errorMsg);
                    MsgResult.WorkFlowExecuteResult = WorkFlowExecuteResult.CantGotoNexErr;
                    return MsgResult;
                }
            }

            MsgResult.WorkFlowExecuteResult = (isEnd == 1 ? WorkFlowExecuteResult.End : WorkFlowExecuteResult.Handling);//表示流转成功，并且在流程实例上执行完毕其他操作

            // The creator is told only when the flow left the current node and the creator is not
            // the current user: a move from 5 to 6 by someone else notifies, the same move by the
            // creator does not. WorkFlowProcessNode checks only the node change.
            bool notifyMaker = (model.NodeID.Value != retNextNodeId && model.CreatorTypeID != CurrentUserInfo.TypeID);

            // Same message choice as WorkFlowProcessNode's first-user branch, except that the end
            // notice uses the caller's style and no handUsers list is passed; receivers of the
            // next node are notified in every case.
            if (isNodeHandled == 1)
            {
                MsgResult.Errors.AddRange(this.workFlowSendMsg(notifyMaker, model.NodeID.Value, "WriteForm", "", retNextNodeId
                    , model.TypeID, "", WorkFlowNodeStylesType.Writor._Value, 0, coSysObject, null, wxmessageinfo).Errors);
            }
            else if (isEnd == 1)
            {
                MsgResult.Errors.AddRange(this.workFlowSendMsg(notifyMaker, model.NodeID.Value, "WorkFlowEnd", "", retNextNodeId
                    , model.TypeID, "", style, 0, coSysObject, null, wxmessageinfo).Errors);
            }
            else
            {
                MsgResult.Errors.AddRange(this.workFlowSendMsg(notifyMaker, model.NodeID.Value, "AMD", "Add", retNextNodeId
                    , model.TypeID, "", WorkFlowNodeStylesType.Signatary._Value, 0, coSysObject, null, wxmessageinfo).Errors);
            }

            MsgResult.Errors.AddRange(this.workFlowSendMsg(notifyMaker, model.NodeID.Value, "AMD", "Add", retNextNodeId, model.TypeID, ""
                    , WorkFlowNodeStylesType.Receiver._Value, 0, coSysObject, null, wxmessageinfo).Errors);

            //添加向下流转流程
            string errorMesg;
            // The business event is checked against the node the flow just left, model.NodeID;
            // with throwException false its error is appended to the result and the state becomes
            // ExcuteOtherBusinessEventErr.
            ExcuteOtherBusinessEvent(model.TypeID, model.NodeID.Value, Dal, coSysObject, out errorMesg);
            if (!string.IsNullOrEmpty(errorMesg))
            {
                if (throwException)
                {
                    throw new Common.Exception.BusinessException("流程流转成功，但执行指定业务操作时出错，请手动执行：" + errorMesg);
                }
                else
                {
                    MsgResult.Errors.Add("流程流转成功，但执行指定业务操作时出错，请手动执行：" + errorMesg);
                    MsgResult.WorkFlowExecuteResult = WorkFlowExecuteResult.ExcuteOtherBusinessEventErr;
                }
            }

            return MsgResult;
        }

        /// <summary>
        /// 人工设置流转下一步时，设置处理人，并自动提交到下一节点
        /// </summary>
        public CrmMsgSendResult HandUsersAndGotoNext(int flowId, string typeId, int curNodeId, int nextNodeId, List<string> executors, string style, CrmBizObjectType coSysObject, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The chosen handlers are stored for nextNodeId before GotoNext runs. The instance is
            // then reloaded and its FlowID, TypeID and NodeID overwritten with the arguments, and
            // CoSysObject is replaced only for objects other than WF_WorkFlowInstance. If the move
            // then fails, the inserted handlers remain.
            try
            {
                //流程实例处理人
                AddProcessUser(flowId, typeId, nextNodeId, executors, style);

                //执行转办步骤
                WorkFlowInstanceInfo model = GetWorkFlowInstanceByTypeId(typeId);
                model.FlowID = flowId;
                model.TypeID = typeId;
                model.NodeID = curNodeId;
                if (coSysObject != CrmBizObjectType.WF_WorkFlowInstance)
                {
                    model.CoSysObject = coSysObject;
                }

                return GotoNext(model, coSysObject, style, wxmessageinfo);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加工作流流程人员
        /// </summary>
        public void AddProcessUser(int flowId, string typeId, int nextNodeId, List<string> executors,string style)
        {
            try 
            {
                // An empty executor list is rejected before any insert; a null list fails on Count
                // and becomes a ProgramException.
                if (executors.Count == 0)
                {
                    throw new Common.Exception.BusinessException("处理人不能为空。");
                }

                //流程结束，但没有人工选择流程继续向下执行时，系统会将处理人设置成无效TypeId，从而使流程结束。
                Dal.InsertProcessUser(-1, flowId, typeId, nextNodeId, "", style);

                foreach (string item in executors)
                {
                    // The -1 row with an empty user goes in first, then one row flagged 0 for each
                    // executor, all for nextNodeId and style; an id repeated in executors is sent
                    // to the DAL each time it appears.
                    Dal.InsertProcessUser(0, flowId, typeId, nextNodeId, item, style);
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 新增工作流流程人员
        /// </summary>
        public CrmMsgSendResult AddNewProcessUser(string typeId, int nodeId, string style, List<string> userList, CrmBizObjectType coSysObject, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                CrmMsgSendResult result = new CrmMsgSendResult();

                // The users go to the DAL as one XML document. For example, ["u1","a&b"] becomes
                // <Root><Excutor UserTypeID="u1"/><Excutor UserTypeID="a&amp;b"/></Root>. Escaping
                // keeps quotes and ampersands from breaking the attributes.
                StringBuilder sb = new StringBuilder(512);
                sb.Append("<Root>");
                foreach (string user in userList)
                {
                    sb.AppendFormat("<Excutor UserTypeID=\"{0}\"/>", SecurityElement.Escape(user));
                }
                sb.Append("</Root>");

                // The XML of new users is stored for nodeId under the current user's TypeID, and
                // messages are sent only after this insert succeeds.
                Dal.InsertNewProcessUser(CurrentUserInfo.TypeID, typeId, nodeId, sb.ToString());

                //发送消息
                if (style == WorkFlowNodeStylesType.Writor._Value)
                {
                    // The "AddNewProcessUser" opinion makes the message builders use userList
                    // directly instead of querying the node's process users, so only the newly
                    // added people are notified; writer nodes get the form-write notice and every
                    // other style the Signatary request. NotityMaker is false, so the creator gets
                    // nothing.
                    WorkFlowFormWriteMsg(false, nodeId, "AddNewProcessUser", nodeId, typeId, "", WorkFlowNodeStylesType.Writor._Value, 0, coSysObject, userList, ref result, wxmessageinfo);
                }
                else
                {
                    WorkFlowAMDMsg(false, nodeId, "AddNewProcessUser", nodeId, typeId, "", WorkFlowNodeStylesType.Signatary._Value, 0, coSysObject, userList, ref result, wxmessageinfo);
                }

                return result;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 编辑工作流流程人员
        /// </summary>
        public CrmMsgSendResult EditProcessUser(string typeId, int nodeId, string newUser, string style, CrmBizObjectType coSysObject, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // The DAL puts newUser in as handler at nodeId; afterwards only newUser is
                // notified, with the same writer-or-signer choice as AddNewProcessUser.
                Dal.UpdateProcessUser(CurrentUserInfo.TypeID, typeId, nodeId, newUser);

                CrmMsgSendResult result = new CrmMsgSendResult();
                List<string> userTypeIdList = new List<string> { newUser };
                //发送消息
                if (style == WorkFlowNodeStylesType.Writor._Value)
                {
                    WorkFlowFormWriteMsg(false, nodeId, "AddNewProcessUser", nodeId, typeId, "", WorkFlowNodeStylesType.Writor._Value, 0, coSysObject, userTypeIdList, ref result, wxmessageinfo);
                }
                else
                {
                    WorkFlowAMDMsg(false, nodeId, "AddNewProcessUser", nodeId, typeId, "", WorkFlowNodeStylesType.Signatary._Value, 0, coSysObject, userTypeIdList, ref result, wxmessageinfo);
                }
                return result;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取下一节点信息
        /// </summary>
        public WorkFlowNodeDetailInfo GetNextNode(int nodeId, string typeId, int opinion)
        {
            try
            {
                // opinion is passed to the next-node query; no row yields null rather than an
                // exception.
                DataTable dt = Dal.SelectNextNodeForAudit(nodeId, typeId, opinion);
                if (dt.Rows.Count == 0)
                {
                    return null;
                }
                else
                {
                    return new WorkFlowNodeDetailInfo(dt.Rows[0]);
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取工作流所的节点
        /// </summary>
        public List<NodeInfo> GetAllUseNode(string typeId)
        {
            try
            {
                DataTable dt = Dal.SelectAllUseNode(typeId);

                List<NodeInfo> list = new List<NodeInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new NodeInfo(dr));
                }
                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据typeid删除流程实例
        /// </summary>
        public void RemoveInstanceByTypeId(int FlowID, string TypeID)
        {
            try
            {
                // The log entry is written first and needs the instance's subject, so an unknown
                // TypeID throws before any attachment or data is removed. After that come
                // attachments, the instance row, and last the AMD "Delete" step, which only clears
                // the instance's workflow messages and works without the instance because
                // WorkFlowAMDMsg returns on "Delete" before looking it up.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.DelData, CrmBizObjectType.WorkFlow, "主题：" + this.GetWorkFlowInstanceByTypeId(TypeID).Subject + LogInfoManager.Singleton.Seg + "创建时间：" + DateTime.Now.ToString());//日志记录
                //删除附件
                AnnexManager annexManager = new AnnexManager(CurrentUserInfo);
                annexManager.DelAll(CrmBizObjectType.WF_WorkFlowInstance, TypeID);

                Dal.DeleteInstanceByTypeId(FlowID, TypeID);
                workFlowSendMsg(false, 0, "AMD", "Delete", 0, TypeID, "", "", 0, CrmBizObjectType.WF_WorkFlowInstance);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 终止工作流
        /// </summary>
        public void StopWorkFlow(string instanceTypeId)
        {
            try
            {
                // The status is set to Stop before the log and the message; the "Stop" message
                // step looks the instance up after this update, so it reads the row that still
                // exists.
                Dal.UpdateIsEnd(instanceTypeId, (int)FlowStatusType.Stop);

                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.STOP, CrmBizObjectType.WorkFlow, "工作流终止");//日志记录

                //记录到消息
                workFlowSendMsg(false, 0, "AMD", "Stop", 0, instanceTypeId, "", "", 0, CrmBizObjectType.WF_WorkFlowInstance);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除工作流
        /// </summary>
        public void RemoveWorkFlowById(int FlowID)
        {
            try
            {
                // The deletion is scoped by the current user's TypeID, and the log entry is
                // written only after the DAL call returns.
                Dal.DeleteWorkFlow(CurrentUserInfo.TypeID, FlowID);

                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.DelData, CrmBizObjectType.WorkFlow, "工作流删除");//日志记录
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 构造批注消息的内容
        /// </summary>
        private string getMsgHandled(string style, string opionion, string msgTitleName, string strRemark, string subject, string creatorName, string createDate)
        {
            // Writer style always gets the fill-in label; for other styles the opinion code picks
            // the label, with "4" and "8" sharing one. Any other code leaves the label empty, so
            // the sentence goes straight on to the title.
            string state = "";
            if (style == WorkFlowNodeStylesType.Writor._Value)
            {
                state = "填写";
            }
            else
            {
                switch (opionion)
                {
                    case "1": state = "撤销"; break;//撤回
                    case "2": state = "否决"; break;//否决
                    case "4": state = "同意"; break;//批准
                    case "8": state = "同意"; break;//直接批准
                }
            }
            return String.Format("已{0}{1}申报，批注如下：{2}－－该申报的基本信息如下－－【主题】{3}【申报人】{4}【申报日期】{5}",
                state, msgTitleName, strRemark, subject, creatorName, createDate
                );
        }

        /// <summary>
        /// 构造申报消息
        /// </summary>
        private string getMsgRequest(string style, string msgTitleName, string subject, string creatorName, string createDate, MessageManager messageMgr, out bool sendsms)
        {
            // The action word starts as the instruct label and becomes the fill-in label for
            // writer style; sendsms asks MessageManager whether offline SMS is on for receivers
            // (writer style) or for auditors (every other style).
            sendsms = false;
            string action = "批示";
            if (style == WorkFlowNodeStylesType.Writor._Value)
            {
                action = "填写";
                sendsms = messageMgr.IsSMSSendOfflineForReceiver(CrmBizObjectType.WF_WorkFlowInstance);
            }
            else
            {
                sendsms = messageMgr.IsSMSSendOfflineForAuditor(CrmBizObjectType.WF_WorkFlowInstance);
            }

            return String.Format("请{0}{1}申报：【主题】{2}【申报人】{3}【申报日期】{4}", action, msgTitleName, subject, creatorName, createDate);
        }

        /// <summary>
        /// Overload for the creator's node-result text: createDate, subject, node name and a
        /// trailing status phrase are placed in that order.
        /// </summary>
        private string getMsgRequest(string subject, string NodeName, string createDate,string Msg)
        {
            return String.Format("你{0}发起的流程{1}节点{2}{3}", createDate, subject, NodeName, Msg);
        }

        /// <summary>
        /// 获取节点名称
        /// </summary>
        private string getNodeName(int NodeID)
        {
            return Dal.GetNodeName(NodeID);
        }

        /// <summary>
        /// 流程批注消息生成
        /// </summary>
        public void WorkFlowSignSendMsg(bool NotityMaker,int CurNodeID, string Sign
            , int NodeId, string CoTypeID
            , string strRemark, string style, int employeeId
            , CrmBizObjectType coSysObject, List<string> handUsers, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo)
        {
            if (wxmessageinfo != null)
            {
                wxmessageinfo.AppKey = "WeiXinApp_DoWork";
            }

            // The display name of coSysObject is the title used in every text below, and the
            // instance lookup throws when CoTypeID is unknown.
            string bizObjType = CrmBizObjectTypeDBMap.ToDisplayName(coSysObject);
            WorkFlowInstanceInfo info = this.GetWorkFlowInstanceByTypeId(CoTypeID);

            List<string> userTypeIds = new List<string>();
            string msgContent = ""; ;

            //构造instance消息对象
            CrmImMessageInfo instance = new CrmImMessageInfo
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkFlow,
                SourceTypeID = CoTypeID,
                Subject = info.Subject
            };

            //发送处理消息消息
            if (Sign == "4" || Sign == "8")//同意
            {
                // Only Sign "4", "8" and "1" lead to messages; any other code, such as "2", sends
                // nothing from this method. On approval the next recipients are the process users
                // of NodeId for this style, minus the current user.
                DataTable dt = Dal.SelectWFProcessUser(CoTypeID, style, NodeId);

                foreach (DataRow dr in dt.Rows)
                {
                    if (CurrentUserInfo.TypeID != dr["EmployeeTypeID"].ToString()) userTypeIds.Add(dr["EmployeeTypeID"].ToString());//发送通知消息时，不发送消息给自己
                }

                // A direct approval ("8") on a non-writer node clears the instance's earlier
                // workflow messages through MessageManager.Remove before the new ones are sent.
                if (style != WorkFlowNodeStylesType.Writor._Value && Sign == "8")//直接批准
                {
                    //清楚审批人消息
                    MessageManager.Instance.Remove(MessageSourceType.WorkFlow, CoTypeID, 0);
                }

                // The request goes out only when someone is left after filtering; its SMS flag
                // comes from getMsgRequest and the trailing false goes to SendWithoutException
                // unchanged.
                if (userTypeIds.Count > 0)
                {
                    bool sendsms = false;
                    msgContent = getMsgRequest(style, bizObjType, info.Subject
                        , info.CreatorName, Convert.ToDateTime(info.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"), MessageManager.Instance, out sendsms);
                    instance.Content = msgContent + String.Format("『[RESLINK:查看详情|{0}|{1}]』", CoTypeID, (int)CrmBizObjectType.WF_WorkFlowInstance);

                    msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, instance, msgContent, userTypeIds, sendsms,false).Errors);

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = msgContent;
                        wxmessageinfo.Title = bizObjType + "申报";
                        wxmessageinfo.toUser = userTypeIds;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }

                //发送工作流审批结果消息
                msgContent = getMsgHandled(style, Sign, bizObjType, strRemark, info.Subject
                    , info.CreatorName, Convert.ToDateTime(info.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"));
                // The result message always goes to the creator, reusing the same CrmImMessageInfo
                // with new Content and a recipient list cleared down to the creator's TypeID.
                instance.Content = msgContent + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                userTypeIds.Clear();
                userTypeIds.Add(info.CreatorTypeID);
                msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, instance, msgContent, userTypeIds).Errors);

                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = msgContent;
                    wxmessageinfo.Title = bizObjType + "审批结果";
                    wxmessageinfo.toUser = userTypeIds;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }

                // With NotityMaker set, the creator also gets a separate node-result message from
                // the four-argument getMsgRequest, so one approval that changes node can send the
                // creator two messages.
                if (NotityMaker)
                {
                    string CurNodeName = this.getNodeName(CurNodeID);
                    msgContent = this.getMsgRequest(
                        info.Subject, CurNodeName, Convert.ToDateTime(info.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"), "已审批通过");
                    instance.Content = msgContent + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                    userTypeIds.Clear();
                    userTypeIds.Add(info.CreatorTypeID);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, instance, msgContent, userTypeIds).Errors);

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = msgContent;
                        wxmessageinfo.Title = bizObjType + "节点处理结果";
                        wxmessageinfo.toUser = userTypeIds;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }
            }
            else if (Sign == "1")//撤回
            {
                // Withdrawal names the node the flow was sent back to. A still-Handling instance
                // notifies only its creator, dated by CRMBusinessUtil.ToCRMDateTime; otherwise
                // handUsers, when given, or else the node's process users minus the current user
                // are notified, with the date in the "yyyy年MM月dd日" pattern. A non-blank remark is
                // appended after a separator phrase.
                string nodeName = this.getNodeName(NodeId);
                userTypeIds.Clear();

                if (info.IsEnd == FlowStatusType.Handling)
                {
                    userTypeIds.Add(info.CreatorTypeID);

                    msgContent = string.Format("您于{0}发起的流程【{1}】已被审核人{2}撤销至{3}{4}"
                        , CRMBusinessUtil.ToCRMDateTime(info.CreateDate), info.Subject, CurrentUserInfo.Name, nodeName
                        , string.IsNullOrWhiteSpace(strRemark) ? "" : "，批注如下：" + strRemark);
                }
                else
                {
                    if (handUsers != null)//分配回退到某步骤时取当前处理人
                    {
                        userTypeIds = handUsers;
                    }
                    else
                    {
                        DataTable dt = Dal.SelectWFProcessUser(CoTypeID, style, NodeId);

                        foreach (DataRow dr in dt.Rows)
                        {
                            if (CurrentUserInfo.TypeID != dr["EmployeeTypeID"].ToString()) userTypeIds.Add(dr["EmployeeTypeID"].ToString());
                        }
                    }

                    msgContent = string.Format("{0}于{1}发起的流程【{2}】已被审核人{3}撤销至{4}{5}"
                        , info.CreatorName, Convert.ToDateTime(info.CreateDate).ToString("yyyy年MM月dd日"), info.Subject, CurrentUserInfo.Name, nodeName
                        , string.IsNullOrWhiteSpace(strRemark) ? "" : "，批注如下：" + strRemark);
                }

                instance.Content = msgContent + " 『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";

                msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, instance, msgContent, userTypeIds).Errors);

                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = msgContent;
                    wxmessageinfo.Title = bizObjType + "撤消";
                    wxmessageinfo.toUser = userTypeIds;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }

                // As on approval, NotityMaker adds a separate creator message, here ending in the
                // withdrawn phrase.
                if (NotityMaker)
                {
                    string CurNodeName = this.getNodeName(CurNodeID);
                    msgContent = this.getMsgRequest(
                        info.Subject, CurNodeName, Convert.ToDateTime(info.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"), "被撤销");
                    instance.Content = msgContent + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                    userTypeIds.Clear();
                    userTypeIds.Add(info.CreatorTypeID);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, instance, msgContent, userTypeIds).Errors);

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = msgContent;
                        wxmessageinfo.Title = bizObjType + "节点处理结果";
                        wxmessageinfo.toUser = userTypeIds;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }
            }
        }

        /// <summary>
        /// 发送补充后的消息
        /// </summary>
        public void WorkFlowAMDMsg(bool NotityMaker,int CurNodeID, string opionion
            , int NodeId, string CoTypeID
            , string strRemark, string style, int employeeId, CrmBizObjectType coSysObject, List<string> newProcessUserLst, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo)
        {
            if (wxmessageinfo != null)
            {
                wxmessageinfo.AppKey = "WeiXinApp_DoWork";
            }
            // "Delete" removes all workflow messages of the instance and returns before the
            // instance lookup, which is why RemoveInstanceByTypeId can call it after the instance
            // row is gone.
            if (opionion == "Delete")
            {
                //删除当前表单相关人员的消息
                MessageManager.Instance.Remove(MessageSourceType.WorkFlow, CoTypeID);
                return;
            }
            string bizObjType = CrmBizObjectTypeDBMap.ToDisplayName(coSysObject);
            WorkFlowInstanceInfo info = this.GetWorkFlowInstanceByTypeId(CoTypeID);

            List<string> userTypeIds = new List<string>();
            string msgContent = "";
            CrmImMessageInfo instance = new CrmImMessageInfo
            {
                MsgType = MessageType.MSG_WORKFLOW,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkFlow,
                SourceTypeID = CoTypeID,
                Subject = info.Subject
            };

            // "Add" notifies every process user of NodeId for this style, including the current
            // user, unlike the sign path, which skips the sender; "AddNewProcessUser" uses the
            // given list, and a null list leaves the recipients empty. Both send the request text
            // with the SMS flag from getMsgRequest.
            if (opionion == "Add" || opionion == "AddNewProcessUser")
            {
                bool sendsms;
                if (opionion == "Add")
                {
                    DataTable dt = Dal.SelectWFProcessUser(CoTypeID, style, NodeId);

                    foreach (DataRow dr in dt.Rows)
                    {
                        userTypeIds.Add(dr["EmployeeTypeID"].ToString());
                    }
                }
                else if (newProcessUserLst != null)
                {
                    userTypeIds = newProcessUserLst;
                }

                sendsms = false;
                msgContent = getMsgRequest(style, bizObjType, info.Subject
                    , info.CreatorName, Convert.ToDateTime(info.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"), MessageManager.Instance, out sendsms);
                instance.Content = msgContent + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, instance, msgContent, userTypeIds, sendsms, false).Errors);

                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = msgContent;
                    wxmessageinfo.Title = bizObjType + "申报";
                    wxmessageinfo.toUser = userTypeIds;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }

                // NotityMaker sends the creator the node-result text ending in the approved
                // phrase, the same wording the sign path uses.
                if (NotityMaker)
                {
                    string CurNodeName = this.getNodeName(CurNodeID);
                    msgContent = this.getMsgRequest(
                        info.Subject, CurNodeName, Convert.ToDateTime(info.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"), "已审批通过");
                    instance.Content = msgContent + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                    userTypeIds.Clear();
                    userTypeIds.Add(info.CreatorTypeID);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, instance, msgContent, userTypeIds).Errors);

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = msgContent;
                        wxmessageinfo.Title = bizObjType + "节点处理结果";
                        wxmessageinfo.toUser = userTypeIds;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }
            }
            else if (opionion == "Stop")
            {
                //终止消息
                msgContent = CurrentUserInfo.Name + "已终止" + bizObjType + "申报－－该申报的基本信息如下－－【主题】"
                    + info.Subject + "【申报人】" + info.CreatorName + "【申报日期】"
                    + Convert.ToDateTime(info.CreateDate).ToString("yyyy-MM-dd HH:mm:ss");
                // "Stop" sends one termination notice to the creator naming the current user and
                // the instance's subject, creator and date; any other opinion value sends nothing
                // after the message object is built.
                instance.Content = msgContent + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";

                userTypeIds.Add(info.CreatorTypeID);
                msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, instance, msgContent, userTypeIds).Errors);

                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = msgContent;
                    wxmessageinfo.Title = bizObjType + "申报通知";
                    wxmessageinfo.toUser = userTypeIds;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }

        /// <summary>
        /// 流程运到终点消息生成
        /// </summary>
        public void WorkFlowEndMsg(string opionion
            , int NodeId, string CoTypeID
            , string strRemark, string style, int employeeId, CrmBizObjectType coSysObject, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo)
        {
            if (wxmessageinfo != null)
            {
                wxmessageinfo.AppKey = "WeiXinApp_DoWork";
            }

            string bizObjType = CrmBizObjectTypeDBMap.ToDisplayName(coSysObject);
            WorkFlowInstanceInfo info = this.GetWorkFlowInstanceByTypeId(CoTypeID);

            List<string> userTypeIds = new List<string>();
            string msgContent = "";
            CrmImMessageInfo instance = new CrmImMessageInfo
            {
                MsgType = MessageType.MSG_WORKFLOW,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkFlow,
                SourceTypeID = CoTypeID,
                Subject = info.Subject
            };


            // Both branches send the creator alone one result message and differ only in the label
            // getMsgHandled picks: with writer style the fill-in label wins, otherwise opinion "2"
            // and the other codes map to their own labels.
            if (opionion == "2")
            {//否决
                msgContent = getMsgHandled(style, opionion, bizObjType, strRemark, info.Subject
                    , info.CreatorName, Convert.ToDateTime(info.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"));
                instance.Content = msgContent + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                userTypeIds.Add(info.CreatorTypeID);
                msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, instance, msgContent, userTypeIds).Errors);

                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = msgContent;
                    wxmessageinfo.Title = bizObjType + "申报审批通知";
                    wxmessageinfo.toUser = userTypeIds;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
            else
            {//批准
                msgContent = getMsgHandled(style, opionion, bizObjType, strRemark, info.Subject
                    , info.CreatorName, Convert.ToDateTime(info.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"));
                instance.Content = msgContent + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                userTypeIds.Add(info.CreatorTypeID);
                msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, instance, msgContent, userTypeIds).Errors);

                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = msgContent;
                    wxmessageinfo.Title = bizObjType + "申报审批通知";
                    wxmessageinfo.toUser = userTypeIds;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }


        /// <summary>
        /// 表单撰写后发送消息
        /// </summary>
        public void WorkFlowFormWriteMsg(bool NotityMaker,int CurNodeID, string opionion
            , int NodeId, string CoTypeID
            , string strRemark, string style, int employeeId, CrmBizObjectType coSysObject, List<string> newProcessUserLst, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo)
        {
            if (wxmessageinfo != null)
            {
                wxmessageinfo.AppKey = "WeiXinApp_DoWork";
            }

            string bizObjType = CrmBizObjectTypeDBMap.ToDisplayName(coSysObject);
            WorkFlowInstanceInfo info = this.GetWorkFlowInstanceByTypeId(CoTypeID);

            List<string> userTypeIds = new List<string>();
            string msgContent = "";
            CrmImMessageInfo instance = new CrmImMessageInfo
            {
                MsgType = MessageType.MSG_WORKFLOW,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.WorkFlow,
                SourceTypeID = CoTypeID,
                Subject = info.Subject
            };

            // The given list is used only for the "AddNewProcessUser" opinion with a non-null
            // list; every other call reads the process users of NodeId for this style, without
            // removing the current user.
            if (opionion == "AddNewProcessUser" && newProcessUserLst != null)
            {
                userTypeIds = newProcessUserLst;
            }
            else
            {
                DataTable dt = Dal.SelectWFProcessUser(CoTypeID, style, NodeId);

                foreach (DataRow dr in dt.Rows)
                {
                    userTypeIds.Add(dr["EmployeeTypeID"].ToString());
                }
            }

            // The fill-in request is sent only when there is at least one recipient, with the SMS
            // flag taken from getMsgRequest.
            if (userTypeIds.Count > 0)
            {
                bool sendsms = false;
                msgContent = getMsgRequest(style, bizObjType, info.Subject
                    , info.CreatorName, Convert.ToDateTime(info.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"), MessageManager.Instance, out sendsms);
                instance.Content = msgContent + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, instance, msgContent, userTypeIds, sendsms, false).Errors);

                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = msgContent;
                    wxmessageinfo.Title = bizObjType + "申报填写通知";
                    wxmessageinfo.toUser = userTypeIds;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }

            // With NotityMaker set, the creator gets a node-result message ending in the processed
            // phrase, whether or not the request above was sent.
            if (NotityMaker)
            {
                string CurNodeName = this.getNodeName(CurNodeID);
                msgContent = this.getMsgRequest(
                    info.Subject, CurNodeName, Convert.ToDateTime(info.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"), "已处理完成");
                instance.Content = msgContent + "『[RESLINK:查看详情|" + CoTypeID + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』";
                userTypeIds.Clear();
                userTypeIds.Add(info.CreatorTypeID);
                msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, instance, msgContent, userTypeIds).Errors);

                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = msgContent;
                    wxmessageinfo.Title = bizObjType + "节点处理结果";
                    wxmessageinfo.toUser = userTypeIds;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
            }
        }

        /// <summary>
        /// 流程消息生成
        /// </summary>
        public CrmMsgSendResult workFlowSendMsg(bool NotityMaker, int CurNodeID, string strType, string opionion, int NodeId, string CoTypeID
           , string strRemark, string style, int employeeId, CrmBizObjectType coSysObject = CrmBizObjectType.WF_WorkFlowInstance, List<string> handUsers = null, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            CrmMsgSendResult result = new CrmMsgSendResult();
            // strType is compared with the WorkFlowOpType values; callers in this class pass
            // "Sign", "AMD", "WorkFlowEnd" and "WriteForm", and an unmatched value sends nothing
            // and returns an empty result. handUsers reaches only the sign builder; the AMD and
            // form-write builders get null and, on their query paths, look recipients up
            // themselves.
            if (strType == WorkFlowOpType.Sign._Value)
            {
                WorkFlowSignSendMsg(NotityMaker,CurNodeID, opionion, NodeId, CoTypeID, strRemark, style, employeeId, coSysObject, handUsers, ref result, wxmessageinfo);
            }
            else if (strType == WorkFlowOpType.AMD._Value)
            {
                WorkFlowAMDMsg(NotityMaker,CurNodeID, opionion, NodeId, CoTypeID, strRemark, style, employeeId, coSysObject, null, ref result, wxmessageinfo);
            }
            else if (strType == WorkFlowOpType.WorkFlowEnd._Value)
            {
                WorkFlowEndMsg(opionion, NodeId, CoTypeID, strRemark, style, employeeId, coSysObject, ref result, wxmessageinfo);
            }
            else if (strType == WorkFlowOpType.WriteForm._Value)
            {
                WorkFlowFormWriteMsg(NotityMaker, CurNodeID, opionion, NodeId, CoTypeID, strRemark, style, employeeId, coSysObject, null, ref result, wxmessageinfo);
            }

            return result;
        }

        /// <summary>
        /// 获取工作流含有的所有字段
        /// </summary>
        public List<WorkFlowNewField> GetNewFiledsByWF(int FlowId)
        {
            try
            {
                List<WorkFlowNewField> list = new List<WorkFlowNewField>();
                // Each row becomes one WorkFlowNewField for the flow definition; no rows give an
                // empty list.
                DataTable dt = this.Dal.SelectNewFiledsByWF(FlowId);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new WorkFlowNewField(dr));
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取工作流实例包含的所有表单中的数据
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> GetFormsDataByInstance(string instanceId)
        {
            try
            {
                Dictionary<string, Dictionary<string, object>> formDatas = new Dictionary<string, Dictionary<string, object>>();
                // Every form the instance uses is read through FormValueManager; forms with no
                // saved values are left out and the rest are keyed by FormID as text, for example
                // "12". Two rows with the same FormID would make Dictionary.Add throw, ending as a
                // ProgramException.
                DataTable dt = this.Dal.SelectUsedFormsByInstance(instanceId);
                FormValueManager fvm = new FormValueManager(this.CurrentUserInfo);
                foreach (DataRow dr in dt.Rows)
                {
                    Dictionary<string, object> data = fvm.GetCustomerValue(Convert.ToInt32(dr["FormID"]), instanceId, FormDataType.LumpSumData);
                    if (data.Count > 0)
                    {
                        formDatas.Add(dr["FormID"].ToString(), data);
                    }
                }

                return formDatas;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取节点中不可见字段、不可编辑字段、可编辑字段
        /// </summary>
        public void GetLimitFieldsByNodeForm(int? nodeId, int? formId, out List<string> hideFields, out List<string> readonlyFields, out List<string> inputFields,CrmBizObjectType objType = CrmBizObjectType.WF_WorkFlowInstance, int sysObjTempId = 0)
        {
            try
            {
                hideFields = new List<string>();
                readonlyFields = new List<string>();
                inputFields = new List<string>();
                // A null nodeId or formId gives three empty lists. Per row the hidden check and
                // the input check are independent, so a field with IsShow "0" also lands in
                // inputFields or readonlyFields: IsShow "0" with IsInput "0" is hidden and
                // read-only, while IsShow "1" with IsInput "1" is input only.
                if (nodeId != null && formId != null)
                {
                    // sysObjTempId is sent as text, so the default 0 goes to the DAL as "0".
                    DataTable dtFieldLimit = Dal.SelectFieldLimitByNode(nodeId.Value, formId.Value, objType, sysObjTempId.ToString());
                    foreach (DataRow dr in dtFieldLimit.Rows)
                    {
                        if (dr["IsShow"].ToString() == "0")
                        {
                            hideFields.Add(dr["FieldName"].ToString());
                        }

                        if (dr["IsInput"].ToString() == "1")
                        {
                            inputFields.Add(dr["FieldName"].ToString());
                        }
                        else
                        {
                            readonlyFields.Add(dr["FieldName"].ToString());
                        }
                    }
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取可编辑字段
        /// </summary>
        public List<string> GetAllowEditFields(string wfTypeId, int formId)
        {
            try
            {
                List<string> fields = new List<string>();
                DataTable dt = Dal.SelectAllowEditFields(wfTypeId, formId);
                foreach (DataRow dr in dt.Rows)
                {
                    // Only fields whose IsAllowEdit reads "1" are returned; any other value,
                    // including an empty cell, leaves the field out.
                    if (dr["IsAllowEdit"] != null && dr["IsAllowEdit"].ToString() == "1")
                    {
                        fields.Add(dr["FieldName"].ToString());
                    }
                }
                return fields;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 工作流详情中可编辑表单
        /// </summary>
        public Dictionary<int, bool> GetFormIsAllowEditFields(string wfTypeId)
        {
            try
            {
                Dictionary<int, bool> result = new Dictionary<int, bool>();
                DataTable dt = Dal.SelectFormIsAllowEditFields(wfTypeId);
                foreach (DataRow dr in dt.Rows)
                {
                    // One entry per FormID, true only when IsAllowEdit reads "1"; a repeated
                    // FormID makes Dictionary.Add throw and ends as a ProgramException.
                    result.Add(Convert.ToInt32(dr["FormID"]), dr["IsAllowEdit"].ToString() == "1");
                }
                return result;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取当前节点中不可见、不可编辑、可编辑字段
        /// </summary>
        public void GetLimitFieldsByNodeForm(string instanceTypeId, int? nodeId, out List<string> hideFields, out List<string> readonlyFields, out List<string> inputFields)
        {
            try
            {
                hideFields = new List<string>();
                readonlyFields = new List<string>();
                inputFields = new List<string>();
                // This overload looks limits up by instance and current user instead of by form; a
                // null nodeId gives three empty lists, and rows are sorted by the same IsShow and
                // IsInput rules.
                if (nodeId != null)
                {
                    DataTable dtFieldLimit = Dal.SelectFieldLimitByNode(CurrentUserInfo.TypeID, instanceTypeId, nodeId.Value);
                    foreach (DataRow dr in dtFieldLimit.Rows)
                    {
                        if (dr["IsShow"].ToString() == "0")
                        {
                            hideFields.Add(dr["FieldName"].ToString());
                        }

                        if (dr["IsInput"].ToString() == "1")
                        {
                            inputFields.Add(dr["FieldName"].ToString());
                        }
                        else
                        {
                            readonlyFields.Add(dr["FieldName"].ToString());
                        }
                    }
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取业务对象关联工作流中哪些字段不可见、不可编辑、可编辑
        /// </summary>
        public void GetFieldLimitBySysObject(CrmBizObjectType objType, string wfInstanceTypeId, string sysObjTempId
            ,out List<string> hideFields, out List<string> readonlyFields, out List<string> inputFields)
        {
            try
            {
                hideFields = new List<string>();
                readonlyFields = new List<string>();
                inputFields = new List<string>();
                // The query always runs here, scoped by the current user, object type, instance
                // and template id; rows are sorted into the three lists by the same IsShow and
                // IsInput rules.
                DataTable dtFieldLimit = Dal.SelectFieldLimitBySysObject(CurrentUserInfo.TypeID, objType, wfInstanceTypeId, sysObjTempId);
                foreach (DataRow dr in dtFieldLimit.Rows)
                {
                    if (dr["IsShow"].ToString() == "0")
                    {
                        hideFields.Add(dr["FieldName"].ToString());
                    }

                    if (dr["IsInput"].ToString() == "1")
                    {
                        inputFields.Add(dr["FieldName"].ToString());
                    }
                    else
                    {
                        readonlyFields.Add(dr["FieldName"].ToString());
                    }
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        #region IComment 成员

        /// <summary>
        /// 添加批注后发送消息
        /// </summary>
        public void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                WorkFlowInstanceInfo wfInfo = GetWorkFlowInstanceByTypeId(model.CoObjectTypeId);

                List<string> receiverIds = new List<string>();
                if (wfInfo != null)
                {
                    // Recipients are the creator, when known and not the commenter, plus the
                    // node's employees (NodeID, or 0 when the comment has none), each added once
                    // and never the commenter. Example: creator c, node employees c and u1,
                    // commenter u1 gives [c].
                    if (CurrentUserInfo.TypeID != wfInfo.CreatorTypeID && !string.IsNullOrEmpty(wfInfo.CreatorTypeID))
                    {
                        receiverIds.Add(wfInfo.CreatorTypeID);
                    }

                    DataTable dt = Dal.SelectEmployeeByNode(model.CoObjectTypeId, model.NodeID.HasValue ? model.NodeID.Value : 0);
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            if (dr["EmployeeTypeID"].ToString() != CurrentUserInfo.TypeID && !receiverIds.Contains(dr["EmployeeTypeID"].ToString()))
                            {
                                receiverIds.Add(dr["EmployeeTypeID"].ToString());
                            }
                        }
                    }

                    // The notice goes out under the admin sender name and ConstDefined.AdminTypeID
                    // with source WorkFlowComment; the results of SendWithoutException and
                    // SendAppGraphicMessage are not collected, so send failures do not reach the
                    // caller.
                    if (receiverIds != null && receiverIds.Count > 0)
                    {
                        //给工作流相关人发消息
                        MessageManager.Instance.SendWithoutException(CurrentUserInfo, new CrmImMessageInfo
                        {
                            MsgType = MessageType.MSG_WORKFLOW,
                            Content = CurrentUserInfo.Name + " 对工作流【" + wfInfo.Subject + "】有了新的批注：" + model.Content + "『[RESLINK:查看详情|" + model.CoObjectTypeId + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』",
                            SenderName = "管理员",
                            SenderTypeID = ConstDefined.AdminTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.WorkFlowComment,
                            SourceTypeID = model.CoObjectTypeId,
                            Subject = wfInfo.Subject
                        }
                            , null, receiverIds);

                        // AppMessageInit runs first, and the AppKey, text, title and recipients
                        // set below are assigned after it, so they take effect over whatever it
                        // set.
                        AppMessageInit(model.CoObjectTypeId, ref wxmessageinfo);

                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.AppKey = "WeiXinApp_AllCanReport";
                            wxmessageinfo.messagecontent = CurrentUserInfo.Name + " 对工作流：【 " + wfInfo.Subject + " 】有了新的批注：" + model.Content;
                            wxmessageinfo.Title = "工作流批注";
                            wxmessageinfo.toUser = receiverIds;
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }
                    }
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// 启用、禁用工作流
        /// </summary>
        public void SetEnableStutas(int flowId, int isEnabled)
        {
            try
            {
                Dal.UpdateEnableStutas(flowId, isEnabled);

                // isEnabled 0 writes a disable log entry and any other value an enable entry; the
                // DAL receives the raw value.
                if (isEnabled == 0)
                {
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Disable, CrmBizObjectType.WorkFlow, "工作流停用");//日志记录
                }
                else
                {
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Enable, CrmBizObjectType.WorkFlow, "工作流启用");//日志记录
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存工作流流程
        /// </summary>
        public int InsertWFDesign(int flowId, string mainName, int mainType, int isDraft, string mainDescrip, int flowType,
            string detailXml, string coSysObject, string coSysObjectTemp, int creatorDismiss, out string errMsg)
        {
            // The design is written with the current user as creator, and the add log entry
            // follows whatever count and errMsg the DAL returns; there is no try/catch here.
            int count = Dal.InsertWFDesign(flowId, mainName, mainType, isDraft, mainDescrip, flowType, detailXml, coSysObject, coSysObjectTemp, this.CurrentUserInfo.TypeID, creatorDismiss, out errMsg);
            LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Add, CrmBizObjectType.WorkFlow, "工作流添加");//日志记录
            return count;
        }

        /// <summary>
        /// 修改工作流流程
        /// </summary>
        public int UpadateWFDesign(int flowId, string mainName, int mainType, int isDraft, string mainDescrip,
            string deleteNodeids, string detailXml, int creatorDismiss, out string errMsg)
        {
            // As with InsertWFDesign, the edit log entry is written after the DAL call regardless
            // of its count or errMsg, and DAL exceptions reach the caller unwrapped.
            int count = Dal.UpadateWFDesign(flowId, mainName, mainType, isDraft, mainDescrip, deleteNodeids, detailXml, this.CurrentUserInfo.TypeID, creatorDismiss, out errMsg);
            LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Edit, CrmBizObjectType.WorkFlow, "工作流修改");//日志记录
            return count;
        }

        /// <summary>
        /// 执行其他业务对象业务事件
        /// </summary>
        public void ExcuteOtherBusinessEvent(string wfInstanceId, int nodeId, WorkFlowManageDAL wfDal, CrmBizObjectType coSysObject, out string errMsg)
        {
            try
            {
                // errMsg starts empty, which callers treat as success. Work happens only for
                // instances bound to another object type, only when the DAL says the node has an
                // event, only for Order, and only when the ordering plugin service exists and
                // OrderingPlug is non-null; the plugin then receives the bound object's
                // CoSysObjectTypeID and may set errMsg.
                errMsg = "";

                if (coSysObject != CrmBizObjectType.WF_WorkFlowInstance)
                {
                    WorkFlowInstanceInfo wfInfo = GetWorkFlowInstanceByTypeId(wfInstanceId);

                    //添加向下流转流程
                    if (wfDal.IsExecEventOfNode(wfInstanceId, nodeId) && coSysObject == CrmBizObjectType.Order
                        && OutSidePlugInterfaceManager.Manager.Instance.CheckServiceExists(typeof(Iplugin_Ordering)))
                    {
                        Iplugin_Ordering ordPlug = OutSidePlugInterfaceManager.Manager.Instance.OrderingPlug;
                        if (ordPlug != null)
                        {
                            ordPlug.ToBeOrdering(this.CurrentUserInfo, wfInfo.CoSysObjectTypeID, out errMsg);
                        }
                    }
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置业务对象是否绑定工作流
        /// </summary>
        public void SetBizObjBindFlow(CrmBizObjectType obj, int enabledFLow)
        {
            try
            {
                // The object type and flag go to the DAL as given.
                Dal.UpdateBizObjBindFlow(obj, enabledFLow);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 获取流程所有的处理人
        /// </summary>
        public List<string> GetFlowAllExecutor(string typeId)
        {
            try
            {
                List<string> executors = new List<string>();
                // Each row contributes its EmployeeTypeID in the order returned; repeated ids are
                // kept as the DAL gives them.
                DataTable dt = Dal.SelectFlowAllExecutor(typeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        executors.Add(dr["EmployeeTypeID"].ToString());
                    }
                }
                return executors;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        #region "工作流传阅"

        /// <summary>
        /// 添加工作流邀请阅读
        /// </summary>
        public void ReceiversAdd(string instanceTypeId, string subject, string remark, WorkFlowReceiverType uType, string users, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // The DAL receives remark, uType and the users string unchanged; for messaging the
                // same string is split on commas, so "a,b" gives recipients a and b.
                Dal.ReceiversInsert(instanceTypeId, CurrentUserInfo, remark, uType, users);

                List<string> receiverIds = users.Split(',').ToList();

                //给工作流相关人发消息
                if (receiverIds != null && receiverIds.Count > 0)
                {
                    // The forward notice uses the admin sender and WorkFlowComment source like
                    // comment notices, and the send results are not collected.
                    MessageManager.Instance.SendWithoutException(CurrentUserInfo, new CrmImMessageInfo
                    {
                        MsgType = MessageType.MSG_WORKFLOW,
                        Content = CurrentUserInfo.Name + " 转发了一条工作流【" + subject + "】给您，批注如下：" + remark + "『[RESLINK:查看详情|" + instanceTypeId + "|" + (int)CrmBizObjectType.WF_WorkFlowInstance + "]』",
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.WorkFlowComment,
                        SourceTypeID = instanceTypeId,
                        Subject = subject
                    }
                        , null, receiverIds);

                    AppMessageInit(instanceTypeId, ref wxmessageinfo);

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.AppKey = "WeiXinApp_AllCanReport";
                        wxmessageinfo.messagecontent = string.Format("{0}转发了一条工作流【{1}】给你，批注如下：{2}", CurrentUserInfo.Name, subject, remark);
                        wxmessageinfo.Title = "邀请阅读";
                        wxmessageinfo.toUser = receiverIds;

                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 读取工作流
        /// </summary>
        public void ReceiverReadUpdate(string instanceTypeId, string curUserTypeId)
        {
            try
            {
                // The read mark is set for the curUserTypeId argument, not taken from
                // CurrentUserInfo.
                Dal.ReceiverReadUpdate(instanceTypeId, curUserTypeId);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 给批注设置批注
        /// </summary>
        public void ReceiverRemarkSet(int id, string remark)
        {
            try
            {
                // The remark is stored on the receiver record with this id.
                Dal.ReceiverRemarkUpdate(id, remark);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        public List<WorkFlowReceiverMain> GetReceivers(string instanceTypeId)
        {
            try
            {
                List<WorkFlowReceiverMain> list = new List<WorkFlowReceiverMain>();
                // Table 0 holds the main rows and table 1 the detail rows, matched when a detail's
                // IndexID text equals a main row's ID text. Every main row scans all detail rows,
                // and one with no details gets an empty list; main IDs 1 and 2 with details
                // IndexID 1, 1, 2 give two and one.
                DataSet ds = Dal.ReceiversSelect(instanceTypeId);

                foreach (DataRow drMain in ds.Tables[0].Rows)
                {
                    WorkFlowReceiverMain model = new WorkFlowReceiverMain(drMain);
                    List<WorkFlowReceiverDetail> listDetail = new List<WorkFlowReceiverDetail>();
                    foreach (DataRow dr in ds.Tables[1].Rows)
                    {
                        if (dr["IndexID"].ToString() == drMain["ID"].ToString())
                        {
                            listDetail.Add(new WorkFlowReceiverDetail(dr));
                        }
                    }
                    model.ReceiverInfos = listDetail;
                    list.Add(model);
                }

                return list;
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检测节点是否存在
        /// </summary>
        public bool CheckNodeExists(string instanceTypeId, int NodeID)
        {
            try
            {
                // The existence check is answered by the DAL for the instance and node.
                return Dal.CheckNodeExists(instanceTypeId, NodeID);
            }
            catch (Common.Exception.CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
