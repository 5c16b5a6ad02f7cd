/*
 * Business layer for employee records: each public method checks the caller and the input, calls
 * the employee data-access object, and turns the DataTable results into EmployeeInfo,
 * EmployeeExtInfo or list items. Most methods share one error pattern: CrmCustomException passes
 * through unchanged, and any other exception is logged and rethrown as ProgramException. Save is
 * the main write path: it checks the trial limit, a duplicate name and a null style, then inserts
 * or updates the base and extended rows, then replaces the workflow posts. Status changes (enable,
 * disable, active, dimission, transfer of to-dos) run permission or to-do checks before their
 * update, and some write an operation log afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.BaseClass;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.RightManage;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Business.SystemManage
{
    /// <summary>
    /// 职员管理类
    /// </summary>
    public class EmployeeManager : CrmBllBase
    {
        /// <summary>
        /// Data-access object for this manager; each EmployeeManager instance creates its own in
        /// the constructor, and every method below reaches the database through it.
        /// </summary>
        private readonly EmployeeManagerDAL DAL;

        /// <summary>
        /// 构造函数
        /// </summary>
        public EmployeeManager(Model.LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            // The base constructor stores the login user, which later methods read through
            // CurrentUserInfo for TypeID and IsAdmin.
            DAL = new EmployeeManagerDAL();
        }

        /// <summary>
        /// 查询职员列表
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">分页索引</param>
        /// <param name="pageSize">分页中每页显示的记录数</param>
        /// <param name="sortStr">排序字段</param>
        /// <param name="returnAll">是否全记录返回</param>
        /// <returns></returns>
        public ListAndTotalCount<EmployeeInfo> GetList(EmployeeSearchFilter filter, int pageIndex, int pageSize, string sortStr, int returnAll)
        {
            try
            {
                // Init runs on the filter before it reaches the query, so the data layer gets the
                // filter in its prepared form.
                filter.Init();
                int totalCount;
                // The current user's TypeID goes with the filter, so the query can limit rows by
                // that user. totalCount comes back through the out parameter and is the count the
                // query reports, which can differ from the number of rows in this page.
                DataTable dtTable = DAL.SelectEmployees(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, sortStr, returnAll, out totalCount);
                var result = new List<EmployeeInfo>();
                foreach (DataRow dr in dtTable.Rows)
                {
                    // Each row becomes one EmployeeInfo in the order the query returned, so the
                    // page keeps the sort given by sortStr.
                    result.Add(new EmployeeInfo(dr));
                }
                return new ListAndTotalCount<EmployeeInfo>() { TotalCount = totalCount, List = result };
            }
            catch (CrmCustomException)
            {
                // CrmCustomException and its subclasses are rethrown with their original message
                // and stack, so business errors reach the caller as they are.
                throw;
            }
            catch (Exception ex)
            {
                // Other exceptions are logged with the localized unknown-error text followed by
                // the full exception. The ProgramException built next carries only ex.Message, so
                // the stack trace goes to the log and not to the caller.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据职员ID获取职员信息
        /// </summary>
        /// <param name="TypID"></param>
        /// <returns></returns>
        public EmployeeInfo GetEmployeeInfoByTypeId(string TypID)
        {
            try
            {
                DataTable dataTable= DAL.GetEmployeeInfoByTypeId(TypID);
                // An empty result is a business error (EMPLOYEE_NOTFIND), not a null return, so
                // callers such as Save, Enable and Disable can use this method as an existence
                // check.
                if (dataTable.Rows.Count == 0)
                {
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_NOTFIND);
                }
                // Only the first row is used for the fields, but the whole table is also passed to
                // the constructor.
                EmployeeInfo returnModel = new EmployeeInfo(dataTable.Rows[0], dataTable);
                return returnModel;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据职员ID获取职员手机
        /// </summary>
        /// <param name="TypID">职员ID</param>
        /// <returns>职员手机</returns>
        public string GetEmployeeMobilePhone(string TypID)
        {
            try
            {
                // The phone string is returned exactly as the data layer gives it; nothing is
                // checked or formatted here.
                return DAL.SelectEmployeeMobilePhone(TypID); 
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据职员typeIDs批量获取职员信息
        /// </summary>
        /// <param name="typeids"></param>
        /// <returns></returns>
        public List<EmployeeInfo> GetEmployees(params  string[] typeids)
        {
            try
            {
                List<EmployeeInfo> returnModel = new List<EmployeeInfo>();
                // typeids is a params array, so GetEmployees("a","b") and
                // GetEmployees(new[]{"a","b"}) both work, and a call with no arguments passes an
                // empty array to the data layer.
                foreach (DataRow dr in DAL.SelectEmployees(typeids).Rows)
                {
                    returnModel.Add(new EmployeeInfo(dr));
                }
                return returnModel;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }        

        /// <summary>
        /// 根据职员ID获取职员扩展信息
        /// </summary>
        /// <param name="TypID"></param>
        /// <returns></returns>
        public EmployeeExtInfo GetEmployeeExtInfoByTypeId(string TypID)
        {
            try
            {
                // This runs the same query as GetEmployeeInfoByTypeId, but the first row is mapped
                // to the extended model instead.
                DataTable dt = DAL.GetEmployeeInfoByTypeId(TypID);
                if (dt.Rows.Count == 0)
                {
                    // A missing row is reported with the same EMPLOYEE_NOTFIND business error as
                    // GetEmployeeInfoByTypeId.
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_NOTFIND);
                }
                EmployeeExtInfo returnModel = new EmployeeExtInfo(dt.Rows[0]);
                return returnModel;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改职员
        /// </summary>
        /// <param name="epi"></param>
        public void EmployeeEdit(EmployeeInfo epi)
        {
            try
            {
                //工作描述、自我评价ext表
                string flag = DAL.EmployeeEdit(CurrentUserInfo.TypeID, epi);
                // The description write runs only when the base edit returns the string "0". Any
                // other flag leaves the extended fields as they were, and no error is raised.
                if (flag == "0")
                {
                    // Null or whitespace-only values become "", so a value of "   " is saved as an
                    // empty string in the extended table.
                    if (string.IsNullOrWhiteSpace(epi.Improvement))
                        epi.Improvement = "";
                    if (string.IsNullOrWhiteSpace(epi.WorkDescription))
                        epi.WorkDescription = "";
                    DAL.EmployeeDescriptionEdit(epi);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 搜索协作职员
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortStr"></param>
        /// <returns></returns>
        public ListAndTotalCount<EmployeeInfo> GetCoEmployeeList(EmployeeSearchFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                var returnModel = new ListAndTotalCount<EmployeeInfo>();
                int totalCount = 0;
                var dt = DAL.SelectCoEmployeeList(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, sortStr, out totalCount);
                returnModel.List = new List<EmployeeInfo>();
                // The used-groups table is loaded once before the loop and shared by every row, so
                // there is one extra query for the page, not one per employee.
                var dtUsedGroups = new UserGroupManagerDAL().SelectUsedGroups();
                foreach (DataRow dr in dt.Rows)
                {
                    returnModel.List.Add(new EmployeeInfo(dr, dtUsedGroups));
                }
                // TotalCount comes from the query's out parameter and describes all matching rows,
                // not the size of List.
                returnModel.TotalCount = totalCount;
                return returnModel;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 新增修改职员
        /// </summary>
        /// <param name="model"></param>
        public void Save(EmployeeExtInfo model)
        {
            try
            {
                // The row limit applies when the install is a trial or has expired. It is checked
                // before the insert/update split, so it also applies when an existing employee is
                // edited.
                if (Configuration.Instance.isTrialVer || Configuration.Instance.Expired)
                {
                    // The limit is reached at 100: with 99 employees the save goes on, and with
                    // 100 it throws TrialVer_MAXData_INFO formatted with the employee label and
                    // 100.
                    if (DAL.SelectEployeeTotal() >= 100) throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "职员", 100));
                }



                #region 验证姓名不能重复

                // The record's TypeID is passed along with the name, and it is empty for a new
                // employee. A match stops the save before any write.
                if (DAL.IsExists(model.TypeID, model.Name))
                {
                    throw new BusinessException(UILang.EmployeeManage.EDIT_EMPLOYEE_NAME_EXISTS);
                }
                #endregion

                #region 验证职员类型不能为空

                // Style must be set before anything is written. The null check runs before
                // model.Init, so it tests the value as the caller supplied it.
                if (model.Style == null)
                {
                    throw new BusinessException(UILang.EmployeeManage.EDIT_EMPLOYEE_STYLE_ISNULL);
                }
                #endregion

                // Init runs after all checks and before the TypeID test, so the insert/update
                // choice uses the TypeID as it is after Init.
                model.Init();
                // An empty or null TypeID means a new employee; any other value is treated as an
                // update of that id.
                if (string.IsNullOrEmpty(model.TypeID))
                {
                    // The creator is set only on insert, so an update keeps the stored creator.
                    model.CreatorTypeID = CurrentUserInfo.TypeID;
                    // The new TypeID from the insert is written back onto the model, so the
                    // extended-info write and the workflow-post update below use the new id.
                    model.TypeID = DAL.InsertEmployee(model);

                    // The extended row is written only when the insert returned an id. The false
                    // flag selects the insert form of InsertUpdateEmployeeExtInfo, while true is
                    // used on the update path.
                    if (!string.IsNullOrEmpty(model.TypeID))
                    {
                        DAL.InsertUpdateEmployeeExtInfo(model, false);
                    }
                }
                else
                {

                    // The result is not used, but the call throws EMPLOYEE_NOTFIND for an id with
                    // no row, which stops the update before any write.
                    var existing = GetEmployeeInfoByTypeId(model.TypeID);
                    // The current user's TypeID is passed along with the model on update, as it is
                    // in EmployeeEdit.
                    DAL.UpdateEmloyee(CurrentUserInfo.TypeID, model);

                    DAL.InsertUpdateEmployeeExtInfo(model, true);
                }

                // The comma list is split without trimming: "a,b" gives ["a","b"], "a, b" gives
                // ["a"," b"] and "a,,b" keeps an empty entry. A null or blank string gives an
                // empty list.
                List<string> workFllowPostIds = string.IsNullOrWhiteSpace(model.WorkFllowPostIDString) ? new List<string>() : model.WorkFllowPostIDString.Split(',').ToList();
                // This runs on both insert and update paths, even with an empty list, so the
                // stored posts always follow the current WorkFllowPostIDString.
                DAL.UpdateEmployeeWorkFllowPost(workFllowPostIds, model.TypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置启用职员
        /// </summary>
        /// <param name="typeId">职员TypeId</param>
        public void Enable(string typeId)
        {
            try
            {
                // Only an admin may change the enabled state; other users get
                // EMPLOYEE_SETTING_ISNOTADMIN before the employee is even loaded.
                if (CurrentUserInfo.IsAdmin == false)
                {
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_SETTING_ISNOTADMIN);
                }
                var epi = GetEmployeeInfoByTypeId(typeId);
                // A null IsOp counts as false, so an employee with no operator flag is rejected
                // the same as a non-operator.
                bool isOp = epi.IsOp ?? false;
                if (isOp == false)
                {
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_SETTING_EMPLOYEEISNOTOPERATOR);
                }
                // Only the id is passed, so the resulting state is set inside the data layer.
                DAL.UpdateStartOrStopUse(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置停用职员
        /// </summary>
        /// <param name="typeId">职员TypeId</param>
        public void Disable(string typeId)
        {
            try
            {
                // Same admin and operator checks as Enable, in the same order.
                if (CurrentUserInfo.IsAdmin == false)
                {
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_SETTING_ISNOTADMIN);
                }

                var epi = GetEmployeeInfoByTypeId(typeId);
                bool isOp = epi.IsOp ?? false;
                if (isOp == false)
                {
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_SETTING_EMPLOYEEISNOTOPERATOR);
                }
                // Enable and Disable make the same data-layer call with only the id.
                DAL.UpdateStartOrStopUse(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除职员
        /// </summary>
        /// <param name="typeId">职员typeid</param>
        public void RemoveEmployee(string typeId)
        {
            try
            {
                // Deletion is refused while linked interunit or sales-task data exists. Both
                // checks run before anything is removed.
                if (DAL.IsHaveInterunit(typeId))
                {
                    throw new BusinessException(UILang.EmployeeManage.HAVE_INTERNUIT_DATA);
                }
                if (DAL.IsHaveSaleTask(typeId))
                {
                    throw new BusinessException(UILang.EmployeeManage.HAVE_SALETASK_DATA);
                }
                //删除协作
                DAL.DeleteBatchRelation(typeId);
                // The order of removal is collaboration relations, then attachments of type
                // EMPLOYEE for this id, then the employee row.
                var annexManager = new AnnexManager(CurrentUserInfo);
                annexManager.DelAll(CrmBizObjectType.EMPLOYEE, typeId);

                DAL.Delete(typeId);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置为在职
        /// </summary>
        /// <param name="typeId">职员Id</param>
        public void SetActive(string typeId)
        {

            try
            {
                // The status update runs first; the log line is written only if it did not throw.
                DAL.UpdateToActive(typeId);
                // The log text is the current time converted to text with the current culture,
                // then the employee's name read again by GetEmployees, for example
                // "<time>设置张三为在职。". A lookup with no row makes index [0] throw.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.UPDATE, CrmBizObjectType.EMPLOYEE, DateTime.Now + "设置" + GetEmployees(new[] { typeId })[0].Name + "为在职。");

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置为离职
        /// </summary>
        /// <param name="typeId">职员Id</param>
        public void SetDimission(string typeId, bool validateIsTodo = true)
        {
            try
            {
                // IsTodoList is always called, but an employee who still has to-do items is
                // blocked only when validateIsTodo is true. Passing false skips the block but not
                // the lookup.
                if (new UserManager(CurrentUserInfo).IsTodoList(typeId) && validateIsTodo)
                {
                    throw new BusinessException(UILang.EmployeeManage.NOT_SET_INACTIVE);
                }

                

                DAL.UpdateToDimission(typeId);
                // The log uses LogAction.STOP and the same time-plus-name format as SetActive,
                // with the dimission wording.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.STOP, CrmBizObjectType.EMPLOYEE, DateTime.Now + "设置" + GetEmployees(new[] { typeId })[0].Name + "为离职。");

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取上级职员列表
        /// </summary>
        /// <param name="typeId">职员Id</param>
        /// <returns>职员集合</returns>
        public List<ListItem> GetDutyTypeId(string typeId)
        {
            try
            {
                DataTable dt = DAL.GetDutyTypeId(typeId);
                List<ListItem> emplist = new List<ListItem>();
                // A null or empty table gives an empty list, not an exception.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // The Name column becomes the display text and TypeId the value; a DBNull
                        // value becomes an empty string through ToString.
                        ListItem liItem = new ListItem { Text = row["Name"].ToString(), Value = row["TypeId"].ToString() };
                        emplist.Add(liItem);
                    }
                }
                return emplist;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 转移待办任务
        /// </summary>
        /// <param name="sourceEmployeeID"></param>
        /// <param name="taskEmployeeID"></param>
        /// <param name="type">INACTIVE离职，USERACTIVE有权限</param>
        public void TransferTODO(string sourceEmployeeID, string taskEmployeeID, string type)
        {
            try
            {
                // The to-do items are moved before the status change. Because of this,
                // SetDimission's to-do check then runs on the source employee after the transfer.
                DAL.TransferTODO(sourceEmployeeID, taskEmployeeID);

                // The comparison is exact and case-sensitive: only "INACTIVE" leads to dimission.
                // Any other value, including null or "USERACTIVE", removes the operator rights
                // instead.
                if (type == "INACTIVE")
                {
                    // A new EmployeeManager is created with the same login user instead of calling
                    // this instance, with validateIsTodo set to true.
                    new EmployeeManager(CurrentUserInfo).SetDimission(sourceEmployeeID, true);
                }
                else
                {
                    new UserManager(CurrentUserInfo).RemoveOperator(sourceEmployeeID, true, true);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 根据登录名与部门获取员工
        /// </summary>
        /// <param name="name">登录名</param>
        /// <param name="dep">部门</param>
        public List<EmployeeInfo> GetEmployeeList(string name, string dep)
        {
            // This method has no try/catch, so data-layer exceptions reach the caller unwrapped
            // and unlogged.
            DataTable dt = DAL.SelectLoginUser(name, dep);
            List<EmployeeInfo> returnList = new List<EmployeeInfo>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    returnList.Add(new EmployeeInfo(dr));
                }
            }
            return returnList;
        }



        #region 公共方法

        /// <summary>
        /// 获取职员列表
        /// </summary>
        /// <returns></returns>
        public List<EmployeeInfo> GetEmployeeListForCommonSelect(EmployeeSearchFilter2 filter, bool isManagePage=false)
        {
            try
            {
                // isManagePage defaults to false and goes straight to the data layer, which
                // decides how it changes the query.
                var dt = DAL.SelectEmployeeListForCommonSelect(filter, isManagePage);
                var list = new List<EmployeeInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new EmployeeInfo(dr));
                }
                return list;
            }
            catch (Exception ex)
            {
                // This catch has no CrmCustomException branch, so every exception, business ones
                // included, is logged and turned into ProgramException.
                Logger.Write(ex);
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据员工typeId查员工的登录ID
        /// </summary>
        /// <returns></returns>
        public int GetLoginId(string employeeTypeId)
        {
            try
            {
                // The integer login id is returned as the data layer gives it.
                return DAL.SelectLoginId(employeeTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 验证工号
        /// </summary>
        /// <param name="serialNumber">工号</param>
        /// <param name="typeID">员工TypeId（编辑基本信息时传值）</param>
        /// <returns>true已存在</returns>
        public bool SerialNumberIsExists(string serialNumber, string typeID)
        {
            try
            {
                // typeID is passed when editing an existing employee, as the parameter doc states.
                // The result is true when the number already exists.
                return DAL.SerialNumberIsExists(serialNumber, typeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据职员typeId获取登录名（单记录）
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public string GetLoginNameByTypeId(string typeId)
        {
            // The result starts empty, so an id with no row returns "" and not null. There is no
            // try/catch here either.
            var loginName = string.Empty;
            var dt = DAL.SelectLoginName(typeId);
            if (dt != null && dt.Rows.Count > 0)
            {
                // Only the first column of the first row is read; any further rows are ignored.
                loginName = dt.Rows[0][0].ToString();
            }
            return loginName;
        }

        /// <summary>
        /// 设置是否允许手机端登陆
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="isLanded"></param>
        public void MobileSet(string typeId, bool isLanded)
        {
            try
            {
                // Only admins may set mobile login; the flag is written without loading or
                // checking the employee.
                if (CurrentUserInfo.IsAdmin == false)
                {
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_SETTING_ISNOTADMIN);
                }
                DAL.UpdateMobileSet(typeId, isLanded);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取职员类型列表，人员管理－职员类型列表查询使用
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<string, string>> GetEmployeeTypeList(string CurrentTypeID)
        {
            try
            {
                var returnValue = new List<KeyValuePair<string, string>>();
                // The id passed in goes to the style query as it is; the current login user is not
                // used here.
                DataTable dt = DAL.GetEmployeeStyle(CurrentTypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The id column becomes the Key and the name column the Value, in row
                        // order.
                        KeyValuePair<string, string> keyValue = new KeyValuePair<string, string>(dr["id"].ToString(), dr["name"].ToString());
                        returnValue.Add(keyValue);
                    }
                }
                return returnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 编辑职员类型，人员管理－编辑职务－保存使用
        /// </summary>
        /// <returns></returns>
        public void UpdateEmployeeType(string typeId, string styleId)
        {
            try
            {
                // No permission or existence check is made here; the new style id is written as
                // given.
                DAL.UpdateEmployeeType(typeId, styleId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion
    }
}
