/*
 * Implements the employee business layer: reads, saves, enables, disables, deletes and exports
 * employee records through an EmployeeManagerDAL, turning DataTables into EmployeeInfo,
 * EmployeeExtInfo or ListItem objects. Almost every public method shares the same error pattern:
 * CrmCustomException passes through unchanged, and any other exception is written to the log with
 * the UNKNOWN_ERROR prefix and rethrown as a ProgramException that carries only the message.
 * Business rules are checked before any write, such as the trial-version cap of 100 employees,
 * duplicate names, admin rights and pending to-do items. Status changes and exports also add an
 * entry through LogInfoManager.Singleton. The export methods look up the same exported-field
 * template to map field names to column captions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Configuration;
using ListItem = ZalvoLio.Common.Model.ListItem;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 员工管理业务处理类。
    /// </summary>
    public class EmployeeManager : CrmBllBase
    {
        /// <summary>
        /// Data-access object created once per manager instance and used by every method here
        /// except the cross-manager calls.
        /// </summary>
        private EmployeeManagerDAL DAL;
        /// <summary>
        /// 构造函数
        /// </summary>
        public EmployeeManager()
        {
            // Each EmployeeManager gets its own DAL, so a new manager, like the one TransferTODO
            // creates, does not share DAL state with the caller.
            this.DAL = new EmployeeManagerDAL();
        }
        /// <summary>
        /// 获取员工列表
        /// </summary>
        /// <param name="filter">查询过滤器</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">每页数量</param>
        /// <param name="sortStr">排序字符串</param>
        /// <param name="returnAll"></param>
        /// <returns></returns>
        public ListAndTotalCount<EmployeeInfo> GetList(EmployeeSearchFilter filter, int pageIndex, int pageSize, string sortStr, int returnAll)
        {
            try
            {
                // The filter is initialised before it reaches the DAL, so callers may pass a
                // filter with unset fields.
                filter.Init();
                // The DAL returns two tables in a fixed order: table 0 holds workflow data and
                // table 1 holds the employee page, so swapping them would build every EmployeeInfo
                // from the wrong rows.
                DataSet dataSet = DAL.SelectEmployees(filter, pageIndex, pageSize, sortStr, returnAll);
                DataTable dt = dataSet.Tables[1];
                DataTable dt_workflow = dataSet.Tables[0];
                List<EmployeeInfo> lst = new List<EmployeeInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    // The whole workflow table is handed to each row's constructor so each
                    // employee can pick out its own workflow entries.
                    lst.Add(new EmployeeInfo(row, dt_workflow));
                }
                // The total is read from the RecordCount column of the first returned row, not
                // from the page size, so a page of 20 rows can report a larger total; an empty
                // page gives 0 instead of reading a missing row.
                return new ListAndTotalCount<EmployeeInfo> { TotalCount = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0, List = lst };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据TypeID获取EmployeeInfo
        /// </summary>
        /// <param name="TypID"></param>
        /// <returns></returns>
        public EmployeeInfo GetEmployeeInfoByTypeId(string TypID)
        {
            try
            {
                // An unknown id returns an empty table, which is turned into a BusinessException
                // so callers such as Enable, Disable and GetExportData stop before using a model.
                DataTable _dt = DAL.GetEmployeeInfoByTypeId(TypID);
                if (_dt.Rows.Count == 0)
                {
                    //提示数据不存在
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_NOTFIND);
                }
                // The first row is used as the employee, and the same table is passed as the
                // second argument, unlike GetList, which passes its separate workflow table.
                return new EmployeeInfo(_dt.Rows[0], _dt);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 手机号
        /// </summary>
        /// <returns></returns>
        public string GetEmployeeMobilePhone(string TypID)
        {
            try
            {
                // Returns whatever the DAL returns for the id, with no empty or missing-row check
                // here.
                return DAL.SelectEmployeeMobilePhone(TypID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取员工信息
        /// </summary>
        /// <param name="typeids"></param>
        /// <returns></returns>
        public List<EmployeeInfo> GetEmployees(params string[] typeids)
        {
            try
            {
                List<EmployeeInfo> lst = new List<EmployeeInfo>();
                // Any number of ids may be passed, including one; the result has one EmployeeInfo
                // per returned row, in the DAL's order, and is empty if no id matches.
                DataTable dt = DAL.SelectEmployees(typeids);
                foreach (DataRow row in dt.Rows)
                {
                    lst.Add(new EmployeeInfo(row));
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据TypeID获取EmployeeExtInfo
        /// </summary>
        /// <param name="TypID"></param>
        /// <returns></returns>
        public EmployeeExtInfo GetEmployeeExtInfoByTypeId(string TypID)
        {
            try
            {
                // Uses the same DAL query as GetEmployeeInfoByTypeId but builds the extended model
                // from the first row, with the same not-found BusinessException.
                DataTable _dt = DAL.GetEmployeeInfoByTypeId(TypID);
                if (_dt.Rows.Count == 0)
                {
                    //提示数据不存在
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_NOTFIND);
                }
                return new EmployeeExtInfo(_dt.Rows[0]);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改员工信息（编辑Employee表中内容）
        /// </summary>
        /// <param name="epi"></param>
        public void EmployeeEdit(EmployeeInfo epi)
        {
            try
            {
                string id = string.Empty;
                // The description update runs only when the main update returns the string "0";
                // any other returned value skips it.
                id = DAL.EmployeeEdit(epi);
                if (id == "0")
                {
                    // Null or whitespace-only text, for example "   ", is stored as an empty
                    // string so the description update never receives null.
                    if (string.IsNullOrWhiteSpace(epi.Improvement))
                    {
                        epi.Improvement = "";
                    }
                    if (string.IsNullOrWhiteSpace(epi.WorkDescription))
                    {
                        epi.WorkDescription = "";
                    }
                    DAL.EmployeeDescriptionEdit(epi);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取行动者列表
        /// </summary>
        /// <param name="filter">查询过滤器</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">每页数量</param>
        /// <param name="sortStr">排序字符串</param>
        /// <returns>EmployeeInfo列表</returns>
        public ListAndTotalCount<EmployeeInfo> GetCoEmployeeList(EmployeeSearchFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                ListAndTotalCount<EmployeeInfo> ret = new ListAndTotalCount<EmployeeInfo>();
                int totalCount = 0;
                // The DAL fills totalCount through the out parameter, separate from the rows of
                // the page.
                DataTable dt = DAL.SelectCoEmployeeList(filter, pageIndex, pageSize, sortStr, out totalCount);
                ret.List = new List<EmployeeInfo>();
                // The group table is loaded once and shared by every row instead of being queried
                // per employee.
                DataTable dt_usergroup = new UserGroupManagerDAL().SelectUsedGroups();
                foreach (DataRow row in dt.Rows)
                {
                    ret.List.Add(new EmployeeInfo(row, dt_usergroup));
                }
                ret.TotalCount = totalCount;
                return ret;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 编辑页面相关

        /// <summary>
        /// 保存职员（新增或修改）
        /// </summary>
        public void Save(EmployeeExtInfo model)
        {
            try
            {
                // In trial mode the cap is checked against the current total before the method
                // knows whether this is an insert or an update, so with 100 or more employees an
                // edit of an existing one is refused as well.
                if (Configuration.Instance.isTrialVer && DAL.SelectEployeeTotal() >= 100)
                {
                    throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "职员", 100));
                }
                // The name check receives the TypeID too, so the DAL can tell an edit of the same
                // employee from a clash with another one.
                if (DAL.IsExists(model.TypeID, model.Name))
                {
                    throw new BusinessException(UILang.EmployeeManage.EDIT_EMPLOYEE_NAME_EXISTS);
                }
                if (model.Style == null)
                {
                    throw new BusinessException(UILang.EmployeeManage.EDIT_EMPLOYEE_STYLE_ISNULL);
                }
                // Init runs only after all three validations pass, so a rejected model is left as
                // it came in.
                model.Init();
                // An empty TypeID means a new employee: the id returned by InsertEmployee is
                // written back to the model, and the extended info is inserted (false) only when
                // an id came back; an existing id updates both tables (true).
                if (string.IsNullOrEmpty(model.TypeID))
                {
                    model.TypeID = DAL.InsertEmployee(model);
                    if (!string.IsNullOrEmpty(model.TypeID))
                    {
                        DAL.InsertUpdateEmployeeExtInfo(model,false);
                    }
                }
                else
                {
                    DAL.UpdateEmloyee(model);
                    DAL.InsertUpdateEmployeeExtInfo(model,true);

                }
                // The post ids arrive as one comma-separated string, for example "3,7" becomes
                // ["3","7"]; no trimming is done, so "3, 7" gives " 7". A blank string sends an
                // empty list, which the DAL receives for this employee as well.
                var ids = string.IsNullOrWhiteSpace(model.WorkFllowPostIDString) ? new List<string>() : model.WorkFllowPostIDString.Split(',').ToList();
                DAL.UpdateEmployeeWorkFllowPost(ids, model.TypeID);
                
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion 编辑页面相关

        #region 禁启用编辑页面
        /// <summary>
        /// 启用行动者
        /// </summary>
        /// <param name="typeId"></param>
        public void Enable(string typeId)
        {
            try
            {
                // Only an administrator of the current session may change the enabled state.
                if (!this.CurrentUserInfo.IsAdmin)
                {
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_SETTING_ISNOTADMIN);
                }
                // Loading the model throws BusinessException for an unknown id before any update
                // is made.
                EmployeeInfo model = GetEmployeeInfoByTypeId(typeId);
                // Only a value equal to true passes, so the change applies only to employees
                // marked as operators.
                if (!(model.IsOp == true))
                {
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_SETTING_EMPLOYEEISNOTOPERATOR);
                }
                // Enable and Disable make the same DAL call; the state that gets written is not
                // chosen in this method.
                DAL.UpdateStartOrStopUse(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 禁用行动者
        /// </summary>
        /// <param name="typeId"></param>
        public void Disable(string typeId)
        {
            try
            {
                // Same admin and operator checks as Enable, in the same order.
                if (!this.CurrentUserInfo.IsAdmin)
                {
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_SETTING_ISNOTADMIN);
                }
                EmployeeInfo model = GetEmployeeInfoByTypeId(typeId);
                if (!(model.IsOp == true))
                {
                    throw new BusinessException(UILang.EmployeeManage.EMPLOYEE_SETTING_EMPLOYEEISNOTOPERATOR);
                }
                DAL.UpdateStartOrStopUse(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除

        /// <summary>
        /// 删除员工记录
        /// </summary>
        /// <param name="typeId">员工ID</param>
        public void RemoveEmployee(string typeId)
        {
            try
            {
                // Deletion is refused while the employee still has internal-unit data or
                // sales-task data, and each case has its own message.
                if (DAL.IsHaveInterunit(typeId))
                {
                    throw new BusinessException(UILang.EmployeeManage.HAVE_INTERNUIT_DATA);
                }
                if (DAL.IsHaveSaleTask(typeId))
                {
                    throw new BusinessException(UILang.EmployeeManage.HAVE_SALETASK_DATA);
                }
                // Related rows and attachment info are removed before the employee row itself.
                DAL.DeleteBatchRelation(typeId);
                DAL.DeleteByAttachInfo(typeId);
                DAL.Delete(typeId);              
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 行动者管理

        /// <summary>
        /// 设置在职
        /// </summary>
        /// <param name="typeId"></param>
        public void SetActive(string typeId)
        {
            try
            {
                // The status is written first; the log entry that follows looks up the name, so if
                // no row comes back for the id, indexing [0] throws and is wrapped as
                // ProgramException after the update has already been made.
                DAL.UpdateToActive(typeId);
                LogInfoManager.Singleton.AddLog(LogAction.Set, CrmBizObjectType.HR_EE_Employee, DateTime.Now + "设置" + GetEmployees(typeId)[0].Name + "为在职。");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置离职
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="validateIsTodo"></param>
        public void SetDimission(string typeId,bool validateIsTodo=true)
        {
            try
            {
                // An employee with pending to-do items is refused unless validateIsTodo is false,
                // which lets a caller skip the check and set the status anyway.
                if (new UserManager().IsTodoList(typeId))
                {
                    if (validateIsTodo)
                    {
                        throw new BusinessException(UILang.EmployeeManage.NOT_SET_INACTIVE);
                    }
                }
                // The log text is built from the current time, the employee's name and a fixed
                // Chinese phrase, and the name is fetched after the status update.
                DAL.UpdateToDimission(typeId);
                LogInfoManager.Singleton.AddLog(LogAction.Disable, CrmBizObjectType.HR_EE_Employee, DateTime.Now +"设置"+GetEmployees(typeId)[0].Name+"为离职。");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取职务列表
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public List<ListItem> GetDutyTypeId(string  typeId)
        {
            try
            {
                // The query result for this id is mapped into Text = Name and Value = TypeId
                // pairs; when the table has no rows, an empty list is returned.
                DataTable dt = DAL.GetDutyTypeId(typeId);

                List<ListItem> list = new List<ListItem>();
                if (ChkDataTableHasRow(dt))
                {
                    foreach (DataRow var in dt.Rows)
                    {
                        list.Add(new ListItem() { Text = var["Name"].ToString(), Value = var["TypeId"].ToString() });
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 移交资料
        /// </summary>
        public void TransferTODO(string sourceEmployeeID,string taskEmployeeID,string type)
        {
            try
            {
                // Pending items are moved to the target employee first, so the SetDimission call
                // below finds no to-do list when validateIsTodo keeps its default of true.
                DAL.TransferTODO(sourceEmployeeID, taskEmployeeID);

                // The comparison is exact and case-sensitive: only "INACTIVE" marks the source
                // employee as having left; any other value, including null, removes the source as
                // an operator instead.
                if (type == "INACTIVE")
                {
                    new EmployeeManager().SetDimission(sourceEmployeeID);
                }
                else
                {
                    new UserManager().RemoveOperator(sourceEmployeeID,true);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }


        }

        /// <summary>
        /// 获取用户列表
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dep"></param>
        /// <returns></returns>
        public List<EmployeeInfo> GetEmployeeList(string name, string dep)
        {
            // This method has no try/catch of its own, so DAL exceptions reach the caller
            // unwrapped; a null table or a table with no rows gives an empty list.
            DataTable dt = DAL.SelectLoginUser(name,dep);

            List<EmployeeInfo> list = new List<EmployeeInfo>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow var in dt.Rows)
                {
                    list.Add(new EmployeeInfo(var));
                }
            }
            return list;
        }

        /// <summary>
        /// 获取员工列表信息
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<EmployeeInfo> GetEmployeeListForCommonSelect(EmployeeSearchFilter2 filter)
        {
            try
            {
                DataTable dt = DAL.SelectEmployeeListForCommonSelect(filter);
                List<EmployeeInfo> lst = new List<EmployeeInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    lst.Add(new EmployeeInfo(row));
                }
                return lst;
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 导出模板设置数据
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            try
            {
                // Column captions come from the exported-field template with id 1 for employees;
                // each entry maps a field name (CoTableField) to a caption (TagObjectValue).
                List<ConstDefineCustomSettingInfo> lstDataSource = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.HR_EE_Employee, FieldType = FieldTemplateFieldType.ExportFiled, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.ExportedTemplate });
                // Throws BusinessException for an unknown id before the table is built.
                EmployeeInfo model = GetEmployeeInfoByTypeId(typeId);
                DataTable dt = new DataTable();
                string DataColumn;
                // One column is made per requested field, named by its caption; two fields with
                // the same caption share one column.
                foreach (string var in ColumnName)
                {
                    DataColumn = lstDataSource.Find(item => item.CoTableField == var).TagObjectValue;
                    if (!dt.Columns.Contains(DataColumn))
                    {
                        dt.Columns.Add(DataColumn, typeof(object));
                    }
                }
                // Values are read by reflection, so a requested name must match an EmployeeInfo
                // property exactly, case included; names with no match leave their cell DBNull.
                Type rowType = model.GetType();
                DataRow dr = dt.NewRow();
                foreach (string var in ColumnName)
                {
                    DataColumn = lstDataSource.Find(item => item.CoTableField == var).TagObjectValue;
                    if (rowType.GetProperty(var) != null && dt.Columns.Contains(DataColumn))
                    {
                        // Coded fields export their readable counterpart instead of the raw value,
                        // for example Gender exports GenderName and LeaderTypeID exports
                        // LeaderName.
                        if (var == "Gender")
                        {
                            dr[DataColumn] = rowType.GetProperty("GenderName").GetValue(model, null);
                        }
                        else if (var == "Style")
                        {
                            dr[DataColumn] = rowType.GetProperty("StyleName").GetValue(model, null);
                        }
                        else if (var == "Department")
                        {
                            dr[DataColumn] = rowType.GetProperty("DepartmentName").GetValue(model, null);
                        }
                        else if (var == "LeaderTypeID")
                        {
                            dr[DataColumn] = rowType.GetProperty("LeaderName").GetValue(model, null);
                        }
                        else if (var == "ResidenceRank")
                        {
                            dr[DataColumn] = rowType.GetProperty("ResidenceRankName").GetValue(model, null);
                        }
                        else if (var == "Marry")
                        {
                            dr[DataColumn] = rowType.GetProperty("MarryName").GetValue(model, null);
                        }
                        else
                        {
                            dr[DataColumn] = rowType.GetProperty(var).GetValue(model, null);
                        }
                    }
                    else if (rowType.GetProperty("WorkFllowPostNameString") != null && dt.Columns.Contains(DataColumn) && var == "WFDuty")
                    {
                        dr[DataColumn] = rowType.GetProperty("WorkFllowPostNameString").GetValue(model, null);
                    }
                }
                // The result always holds exactly one row, for the single employee.
                dt.Rows.Add(dr);
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.HR_EE_Employee, "导出一条数据:" + model.Name);
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取列名的中文名
        /// </summary>
        /// <param name="htKey"></param>
        /// <returns></returns>
        public string GetColumnCHNName(string htKey)
        {
            // The lookup table is rebuilt from the template on every call; Hashtable.Add throws if
            // two template entries share a CoTableField.
            Hashtable ht = new Hashtable();
            List<ConstDefineCustomSettingInfo> lstDataSource = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.HR_EE_Employee, FieldType = FieldTemplateFieldType.ExportFiled, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.ExportedTemplate });
            foreach (ConstDefineCustomSettingInfo var in lstDataSource)
            {
                ht.Add(var.CoTableField, var.TagObjectValue);
            }
            // An unknown key is returned unchanged, so a field with no caption shows its own name,
            // for example "Foo" returns "Foo".
            if (ht.ContainsKey(htKey))
            {
                return ht[htKey].ToString();
            }
            return htKey;
        }

        /// <summary>
        /// 导出全部数据，根据查询条件
        /// </summary>
        /// <param name="ColumnNames"></param>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataTable GetAllExportData(List<string> ColumnNames, EmployeeSearchFilter filter, int pageIndex, int pageSize)
        {
            // Calls GetList with returnAll set to 1 and an empty sort, and keeps only the list;
            // errors raised there arrive already wrapped, while this method has no try/catch of
            // its own.
            List<EmployeeInfo> lstDataInfo = GetList(filter, pageIndex, pageSize, "", 1).List;
            List<ConstDefineCustomSettingInfo> lstDataSource = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.HR_EE_Employee, FieldType = FieldTemplateFieldType.ExportFiled, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.ExportedTemplate });
            DataTable dt = new DataTable();
            string DataColumn;
            // Columns are built in the same way as in GetExportData, once for the whole export.
            foreach (string var in ColumnNames)
            {
                DataColumn = lstDataSource.Find(item => item.CoTableField == var).TagObjectValue;
                if (!dt.Columns.Contains(DataColumn))
                {
                    dt.Columns.Add(DataColumn, typeof(object));
                }
            }
            // Each employee becomes one row, filled with the same property mapping as the single
            // export, so a change to the mapping has to be made in both methods.
            foreach (EmployeeInfo row in lstDataInfo)
            {
                Type rowType = row.GetType();
                DataRow dr = dt.NewRow();
                foreach (string var in ColumnNames)
                {
                    DataColumn = lstDataSource.Find(item => item.CoTableField == var).TagObjectValue;
                    if (rowType.GetProperty(var) != null && dt.Columns.Contains(DataColumn))
                    {
                        if (var == "Gender")
                        {
                            dr[DataColumn] = rowType.GetProperty("GenderName").GetValue(row, null);
                        }
                        else if (var == "Style")
                        {
                            dr[DataColumn] = rowType.GetProperty("StyleName").GetValue(row, null);
                        }
                        else if (var == "Department")
                        {
                            dr[DataColumn] = rowType.GetProperty("DepartmentName").GetValue(row, null);
                        }
                        else if (var == "LeaderTypeID")
                        {
                            dr[DataColumn] = rowType.GetProperty("LeaderName").GetValue(row, null);
                        }
                        else if (var == "ResidenceRank")
                        {
                            dr[DataColumn] = rowType.GetProperty("ResidenceRankName").GetValue(row, null);
                        }
                        else if (var == "Marry")
                        {
                            dr[DataColumn] = rowType.GetProperty("MarryName").GetValue(row, null);
                        }
                        else
                        {
                            dr[DataColumn] = rowType.GetProperty(var).GetValue(row, null);
                        }
                    }
                    else if (rowType.GetProperty("WorkFllowPostNameString") != null && dt.Columns.Contains(DataColumn) && var == "WFDuty")
                    {
                        dr[DataColumn] = rowType.GetProperty("WorkFllowPostNameString").GetValue(row, null);
                    }
                }
                dt.Rows.Add(dr);
            }
            // A single log entry covers the whole batch, whatever the number of rows.
            LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.HR_EE_Employee, "批量导出数据");
            return dt;
        }

        /// <summary>
        /// 返回报表中职员LoginID
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public int GetLoginId(string employeeTypeId)
        {
            try
            {
                // The DAL's integer result is returned as it is, without a not-found check here.
                return DAL.SelectLoginId(employeeTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
