using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web.Mvc;
using DoddleReport;
using Newtonsoft.Json;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;


namespace ZalvoLio.Web.Controllers
{
    public partial class SystemManageController : CrmBaseController
    {
        #region 员工管理模块

        [HttpGet]
        public ActionResult EmployeeOperation(string typeId)
        {
            try
            {
                // The workflow flag is checked against the current user's TypeID, not the employee
                // being edited.
                ViewBag.WorkFlowEnabled = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.STD_WORKFLOW, CurrentUserInfo.TypeID);
                ViewBag.AnnexConfig = ConfigBuilder.Create<AnnexConfigInfo>(true);
                // Photo attachments are looked up by typeId before the code branches, so the
                // create path also runs this query with an empty or null typeId.
                this.ViewBag.EmployeePhoto = new AnnexManager().GetList(new AnnexFilter { CobjectType = CrmBizObjectType.EmployeePhoto, CobjectTypeID = typeId });

                RightManager rightManager = new RightManager();
                EmployeeExtInfo model = new EmployeeExtInfo();
                // The department field is editable by default for a new employee. The edit branch
                // replaces this with the DepartmentCanModify special right.
                ViewBag.EditDepartment = true;
                if (!String.IsNullOrEmpty(typeId)) //编辑
                {
                    EmployeeManager employeeManager = new EmployeeManager();
                    model = employeeManager.GetEmployeeExtInfoByTypeId(typeId);

                    int rightValue;
                    string creatorTypeId;
                    // rightValue comes back as a bit set of OperationRightType flags for this
                    // single record. The AND tests below read individual bits from it.
                    rightManager.GetSingleRecordRight(CrmBizObjectType.Employee, RightModuleOpType.Employee, RightModuleViewType.List, typeId, out rightValue, out creatorTypeId);

                    ViewBag.EditDepartment = rightManager.HasOperationRight(RightModuleSpecialType.DepartmentCanModify);

                    // Editing is allowed when the current user is the employee and holds EditSelf,
                    // or when the user holds EditAll. For example, with EditSelf set and EditAll
                    // clear, opening another employee's record reaches the throw.
                    if (!(CurrentUserInfo.TypeID == model.TypeID && (rightValue & (int)OperationRightType.EditSelf) == (int)OperationRightType.EditSelf) && (rightValue & (int)OperationRightType.EditAll) != (int)OperationRightType.EditAll)
                    {
                        // The catch below turns this into an error-page redirect, so the edit view
                        // is never shown.
                        throw new CrmRightException("对不起，对指定的职员数据您没有修改权限。");
                    }
                }
                else //新建
                {
                    rightManager.HasOperationRight(RightModuleOpType.Employee, OperationRightType.Add);

                    // A new record starts from Init() with defaults for gender and marital status,
                    // plus a generated serial number for the current user.
                    model.Init();
                    model.Gender = "Male";
                    model.Marry = "";
                    model.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Employee, this.CurrentUserInfo.TypeID);
                }

                // The view needs the custom-field column definitions in both the create and edit
                // branches.
                SetColumnsViewBag(FieldTemplateUsedType.Custom);

                return View(model);

            }
            catch (Exception ex)
            {
                // This action passes the full ex.ToString() text, stack trace included, while the
                // other GET actions pass only ex.Message.
                return RedirectToErrorPage(ex.ToString());
            }
        }
        #region 员工信息保存操作

        /// <summary>
        /// Request validation is turned off because the experience fields carry rich-text markup
        /// that the default validator would reject.
        /// </summary>
        [HttpPost, CrmHandleError]
        [ValidateInput(false)]
        public ActionResult EmployeeOperationSave(EmployeeExtInfo model, String avatarInfo)
        {
            try
            { 
                // Each of the five rich-text experience fields goes through
                // ViewHelper.LocalImageEncode before the model is saved.
                model.WorkExperience = ViewHelper.LocalImageEncode(model.WorkExperience);
                model.EduExperience = ViewHelper.LocalImageEncode(model.EduExperience);
                model.TranExperience = ViewHelper.LocalImageEncode(model.TranExperience);
                model.FimalExperience = ViewHelper.LocalImageEncode(model.FimalExperience);
                model.InRecordExperience = ViewHelper.LocalImageEncode(model.InRecordExperience);

                EmployeeManager employeeManager = new EmployeeManager();
                // The avatar step below runs only when model.TypeID is non-blank after Save, so it
                // relies on Save leaving the record's ID on the model.
                employeeManager.Save(model);

                //保存头像
                if (!String.IsNullOrWhiteSpace(avatarInfo) && !String.IsNullOrWhiteSpace(model.TypeID))
                {
                    // avatarInfo is expected to be a JSON array of AnnexInfo. If the JSON is
                    // malformed, the catch returns an error, but the employee has already been
                    // saved by then.
                    List<AnnexInfo> avatarInfoList = Newtonsoft.Json.JsonConvert.DeserializeObject(avatarInfo, typeof(List<AnnexInfo>)) as List<AnnexInfo>;
                    if (avatarInfoList != null && avatarInfoList.Count > 0)
                    {
                        avatarInfoList.ForEach(item =>
                        {
                            // Each uploaded attachment is tied to this employee as an
                            // EmployeePhoto and records the current user as its creator.
                            item.CoObject = CrmBizObjectType.EmployeePhoto;
                            item.CoObjectTypeID = model.TypeID;
                            item.CreatorTypeID = CurrentUserInfo.TypeID;
                        });

                        //保存附件
                        new AnnexManager().Add(avatarInfoList);
                    }
                }

                // The client gets the TypeID back, which lets a newly created employee be
                // referenced afterwards.
                return CrmJson(new { Value = model.TypeID });

            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        #endregion
        #endregion

        #region 离职员工管理模块
        /// <summary>
        /// 离职员工查看页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult EmployeeDimissionIndex()
        {
            try
            {

                DepartmentManager departmentMg = new DepartmentManager();
                DataTable dtDepartment = departmentMg.GetDepartments(false);

                // The department table becomes tree JSON rooted at the employee tree's RootID.
                // Nodes link through ParentID, use TypeID as the value and Summary as the label,
                // and the first two levels start expanded.
                ViewBag.First = ConvertDataTableToJsonTreeData(dtDepartment, new DataTableToJsonTreeOption
                {
                    RootNodeParentValue = TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, TreeType.Employee).RootID,
                    ParentFieldName = "ParentID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Summary",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true
                });

                // The list-UI field definitions for employees are the view's model and supply its
                // columns.
                List<ConstDefineCustomSettingInfo> listField = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Employee,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed,
                });

                return View(listField);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #region 员工操作：包括启用/锁定/离职/转任务/删除

        /// <summary>
        /// 员工操作（包括启用/锁定/离职/删除）
        /// </summary>
        /// <param name="typeId">员工ID</param> 
        /// <param name="type">操作类型</param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult EmployeeOperationSet(string typeId, string type, bool validateIsTodo = true)
        {
            try
            {
                EmployeeManager employeeMg = new EmployeeManager();

                // The labels are compared case-sensitively and use mixed casing, such as "Remove"
                // and "ToActive". Any unmatched type does nothing and still answers "OK".
                switch (type)
                {
                    case "ENABLE"://启用
                        employeeMg.Enable(typeId);
                        break;
                    case "DISABLE": //锁定
                        employeeMg.Disable(typeId);
                        break;
                    case "ADDLOGIN":
                        new UserManager().AddOperator(typeId);
                        break;
                    case "DELLOGIN":
                        // validateIsTodo defaults to true. A caller must pass false explicitly to
                        // skip the manager's to-do validation.
                        new UserManager().RemoveOperator(typeId, validateIsTodo);
                        break; 
                    case "Remove": //删除
                        employeeMg.RemoveEmployee(typeId);
                        break;
                    case "INACTIVE":  //离职
                        // The dismissal path receives the same validateIsTodo flag as removing a
                        // login.
                        employeeMg.SetDimission(typeId, validateIsTodo);
                        break;
                    case "ToActive":
                        employeeMg.SetActive(typeId);
                        break;
                }
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }

        }

        [HttpGet]
        public ActionResult TODOIndex(string employeeID, string type)
        {
            // A blank employee ID is rejected here, before the to-do page is rendered.
            if (String.IsNullOrWhiteSpace(employeeID))
            {
                return RedirectToErrorPage("操作员ID为空，请稍后重试！");
            }
            ViewBag.EmployeeID = employeeID;
            ViewBag.Type = type;
            return View();
        }

        [CrmHandleError, HttpPost]
        public ActionResult TODOIndexData(string employeeID, Int32 pageIndex, Int32 pageSize)
        {
            try
            {
                UserManager userManager = new UserManager();
                // Paging is passed straight through to UserManager. The result is serialized
                // without further processing.
                var list = userManager.GetTODOList(employeeID, pageIndex, pageSize);

                return CrmJson(list);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }


        [CrmHandleError, HttpPost]
        public ActionResult GetEmployeeDimissionList(EmployeeSearchFilter filter, int pageIndex, int pageSize)
        {

            try
            {
                EmployeeManager em = new EmployeeManager();

                // These four filter values overwrite whatever the client posted for them, so this
                // list always uses the same fixed status criteria regardless of the request.
                filter.IsActive = "0";
                filter.IsOperator = 0;
                filter.Object = "3";
                filter.Style = "0";

                ListAndTotalCount<EmployeeInfo> list = em.GetList(filter, pageIndex, pageSize, string.Empty, 0);


                return CrmJson(list);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 员工配置页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult EmployeeParameterSetting()
        {
            try
            {
                // The current employee configuration is the form's model. The POST overload below
                // persists the edited copy.
                EmployeeConfigInfo modelConfig = ConfigBuilder.Create<EmployeeConfigInfo>(true);
                return View(modelConfig);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 员工参数配置页面提交
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult EmployeeParameterSetting(EmployeeConfigInfo config)
        {
            try
            {
                // The whole posted configuration object is written to the database in one call.
                ConfigUpdater.SaveToDatabase<EmployeeConfigInfo>(config);
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 删除员工照片
        /// </summary>
        /// <param name="id">附件ID</param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult EmployeePhotoRemove(int id)
        {
            try
            {
                // The integer attachment id is converted to string and deleted under the
                // EmployeePhoto object type.
                DeleteAnnex(id.ToString(), CrmBizObjectType.EmployeePhoto);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 员工是否有待办事项
        /// </summary>
        /// <param name="employeeID">员工ID</param>
        /// <param name="type">操作类型</param>
        /// <returns></returns>
        [CrmHandleError, HttpPost]
        public ActionResult IsTodoList(string employeeID, string type)
        {
            try
            {
                // The request's type value is echoed back with the to-do result, so the client can
                // tell which pending operation the answer belongs to.
                return CrmJson(new { IsTodo = new UserManager().IsTodoList(employeeID), Type = type });
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 转任务
        /// </summary>
        /// <param name="sourceEmployeeID">原员工ID</param>
        /// <param name="taskEmployeeID">接收任务的员工ID</param>
        /// <param name="type">操作类型</param>
        /// <returns></returns>
        [CrmHandleError, HttpPost]
        public ActionResult TransferTODO(string sourceEmployeeID, string taskEmployeeID, string type)
        {
            try
            {
                // The to-do items of sourceEmployeeID are handed to taskEmployeeID. The type value
                // is forwarded unchanged to the manager.
                new EmployeeManager().TransferTODO(sourceEmployeeID, taskEmployeeID, type);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        #endregion

        #region 员工导数
        [HttpGet]
        public ActionResult EmployeeDataExport(string typeId)
        {
            try
            {
                // The system export page limit goes to the view as AllowExportMaxPageCount.
                int pageSize = ConfigBuilder.Create<SystemConfigInfo>(true).AllowExportMaxPageCount;
                // The export column choices come from template 1's custom export fields for
                // employees.
                List<ConstDefineCustomSettingInfo> columnList = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Employee,
                    FieldType = FieldTemplateFieldType.自定义的,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.Export
                });
                ViewBag.template = columnList;
                ViewBag.typeId = typeId;
                ViewBag.AllowExportMaxPageCount = pageSize;
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);

            }

        }

        /// <summary>
        /// This action returns nothing. It answers by redirecting the response to either a download
        /// URL or a failure URL.
        /// </summary>
        [HttpPost, CrmHandleError]
        public void EmployeeDataExportExe(string JSONFilter, List<String> columnName, DataExportType exportType, string typeId, int pageIndex, int pageSize)
        {
            try
            {
                Report report;
                // A non-empty typeId exports that single employee. Otherwise JSONFilter is
                // deserialized and one page of the filtered employees is exported. Either way,
                // HTML is stripped from the table before the report is built.
                if (!string.IsNullOrEmpty(typeId))
                {
                    report = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new EmployeeManager().GetExportData(typeId, columnName)));
                }
                else
                {
                    JsonSerializer j = new JsonSerializer();
                    // A null JSONFilter makes the StringReader constructor throw
                    // ArgumentNullException, which the catch turns into the failure redirect.
                    EmployeeSearchFilter filter = j.Deserialize<EmployeeSearchFilter>(new JsonTextReader(new StringReader(JSONFilter)));
                    report = DataExportHelper.CreateReportFromDataTable(DataExportHelper.RemoveHtmlFromDt(new EmployeeManager().GetAllExportData(columnName, filter, pageIndex, pageSize)));
                }
                // The report file is built first, and its name is wrapped into the success URL.
                // Passing false to Redirect leaves the request running instead of ending it at
                // once.
                Response.Redirect(DataExportHelper.SuccessUrlWrapin(DataExportHelper.GetDownloadFileDisplayName(exportType, ZalvoLio.Common.Resources.UILang.EmployeeManage.EMPLOYEE_DATA), DataExportHelper.BuildReportFile(report, exportType)), false);
            }
            catch (Exception e)
            {
                // The failure URL carries the exception message and the path and query of the
                // referring page.
                Response.Redirect(DataExportHelper.FailedUrlWrapin(e.Message, Request.UrlReferrer.PathAndQuery));
            }
        }

        #endregion

        /// <summary>
        /// 管理界面用：查看我的联系人的权限详细设置页面
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public ActionResult CoEmployeeDetail(string typeId)
        {
            try
            {
                ViewBag.TypeID = typeId;
                CustomerConfigInfo customerConfig = ConfigBuilder.Create<CustomerConfigInfo>(true);
                // Both the checked and the full lists of co-object types come from the same
                // customer configuration, with the boolean argument selecting which list is
                // returned.
                ViewBag.CheckedCoObjectTypes = customerConfig.GetCoObjectTypes(true);
                ViewBag.AllCoObjectTypes = customerConfig.GetCoObjectTypes(false);
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        #endregion
    }
}
