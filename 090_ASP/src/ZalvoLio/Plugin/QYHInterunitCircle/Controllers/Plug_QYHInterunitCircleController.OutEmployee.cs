/*
 * Handles the conversion of a CRM contact into an external employee and then pushes that employee
 * to the WeChat address book; the rest are admin pages and JSON endpoints for the inter-unit
 * circle's rights and service-request settings. UpdateOutEmployee validates the contact, inserts
 * the employee, creates a login through SaveOperator, links the contact and an approved
 * registration record, and finally calls SyncEmployeeSingle. SyncEmployeeSingle uses CreateFile to
 * prepare a per-user CSV path and SaveEmpToCSVFile to fill it. It then uploads the file and starts
 * a WeChat batch user update, saving the returned job. POST actions report errors as JSON through
 * CrmJson(e), while page actions redirect to the error page.
 */
using ZalvoLio.Business;
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Web;
using ZalvoLio.Common.Resources;
using CrmBaseController = ZalvoLio.Web.CrmBaseController;
using CrmHandleErrorAttribute = ZalvoLio.Common.Web.CrmHandleErrorAttribute;
using CrmJsonResult = ZalvoLio.Common.Web.CrmJsonResult;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinQYH.Model;
using ZalvoLio.Model;
using ZalvoLio.Plugin.QYHInterunitCircleCommunicate;
using ZalvoLio.Plugin.QYHInterunitCircleCommunity;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.PubBusiness;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    /// <summary>
    /// Plug_QYHInterunitCircle 控制器
    /// </summary>
    public partial class Plug_QYHInterunitCircleController : ZalvoLio.Web.CrmBaseController
    {
        /// <summary>
        /// 根据联系人ID获取联系人及其往来单位信息。
        /// </summary>
        /// <param name="linkManTypeId"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult GetInterunitInfoByLinkManTypeID(string linkManTypeId)
        {
            try
            {
                // The contact and its inter-unit data come straight from CommunityManager. Any
                // exception is returned as a JSON error instead of propagating.
                return CrmJson(new CommunityManager(CurrentUserInfo).GetCrmLinkManAndInterunitByTypeID(linkManTypeId));
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// Renders the employee type picker. The type list is loaded for the current user's TypeID,
        /// and the other arguments pass through ViewBag unchanged so the view can send them back
        /// with the chosen type.
        /// </summary>
        public ActionResult GetEmpoyeeType(int registerId, string Checked, string interunitId, string linkManId,string outEmployeeTypeId)
        {
            try
            {
                ViewBag.EmpStyle = (new EmployeeManager(this.CurrentUserInfo).GetEmployeeTypeList(CurrentUserInfo.TypeID));
                ViewBag.RegisterID = registerId;
                ViewBag.Checked = Checked;
                ViewBag.InterunitTypeID = interunitId;
                ViewBag.LinkManTypeID = linkManId;
                ViewBag.outEmployeeTypeId = outEmployeeTypeId;
                return View();
            }
            catch (Exception e)
            {
                // Page actions turn failures into a redirect to the error page with the exception
                // message, not a JSON payload.
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// Checks run in this order before anything is written: external department, contact
        /// existence, at least one contact channel, and no clash with an already registered
        /// external employee. Only after all four pass are the employee, login, contact link and
        /// registration record created.
        /// </summary>
        [HttpPost, CrmHandleError]
        public ActionResult UpdateOutEmployee(string typeId, int styleId)
        {
            try
            {
                LinkMananager lmManager = new LinkMananager(CurrentUserInfo);
                // The external department must exist first, because the new employee is placed in
                // it and nothing has been saved yet if this throws.
                string outDepartmentId = new TreeCommonManager(TreeType.Department, null).GetOutDepartment();
                if (string.IsNullOrWhiteSpace(outDepartmentId))
                {
                    throw new Exception("未找到外部部门,请联系管理员。");
                }
                LinkManInfo lkInfo = lmManager.GetLinkManInfo(typeId);
                if (lkInfo == null)
                {
                    throw new Exception("联系人未找到");
                }
                // A mobile number or a WeChat ID is needed because both the duplicate check below
                // and the later WeChat sync identify the person by them.
                if (string.IsNullOrWhiteSpace(lkInfo.MobilePhone) && string.IsNullOrWhiteSpace(lkInfo.WeiXiNumber))
                {
                    throw new Exception("转为外部职员的联系人手机和微信号不能同时为空。");
                }
                CommunityManager comManager = new CommunityManager(CurrentUserInfo);
                // A result of 1 means the mobile number is already registered and 2 means the
                // WeChat ID is. Any other value lets the conversion continue.
                int checkValue = comManager.GetEmployeeByMobilePhoneOrWeiXin(lkInfo.MobilePhone, lkInfo.WeiXiNumber);
                if (checkValue == 1)
                {
                    throw new Exception("联系人手机号已经被外部职员注册，联系人无法转外部职员。");
                }
                else if (checkValue == 2)
                {
                    throw new Exception("联系人微信号已经被外部职员注册,联系人无法转外部职员。");
                }
                EmployeeExtInfo empInfo = new EmployeeExtInfo();
                // The serial number is generated for the Employee object type under the current
                // user's TypeID.
                empInfo.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Employee, CurrentUserInfo.TypeID);
                empInfo.EmployeeObjectStyle = EmployeeObjectStyle.OutEmployee;
                empInfo.EmployeeObjectStyleTypeID = lkInfo.TypeID;
                empInfo.CreatorTypeID = CurrentUserInfo.TypeID;
                // The display name joins unit and contact with an underscore, e.g. unit "UnitA"
                // and contact "ContactB" give "UnitA_ContactB". The same string becomes the login
                // name below.
                empInfo.Name = lkInfo.InterunitName + "_" + lkInfo.Name;
                empInfo.Gender = lkInfo.Sex;
                empInfo.Birthday = lkInfo.BirthDay;
                empInfo.Style = styleId;
                empInfo.MobilePhone = lkInfo.MobilePhone;
                empInfo.Email = lkInfo.PersonEMail;
                empInfo.Department = outDepartmentId;
                empInfo.isService = "false";
                empInfo.IsSL = 0;
                empInfo.WeiXiNumber = lkInfo.WeiXiNumber;
                empInfo.LeaderTypeID = "";
                // The ID returned by InsertEmployee keys every later step: the login, the contact
                // link, the registration record and the WeChat sync.
                string newEmpId = new EmployeeManagerDAL().InsertEmployee(empInfo);
                // Creating the login tolerates a login-name limit error (see SaveOperator), so the
                // conversion continues when that specific error occurs.
                SaveOperator(newEmpId, lkInfo.InterunitName + "_" + lkInfo.Name);
                // Stores the new employee ID on the contact, tying the contact to its external
                // employee.
                lmManager.EditExternalEmployeeTypeID(typeId, newEmpId);

                // The registration is created already approved, with the admin as the suggested
                // employee, so it does not enter the normal review flow.
                CommunityInterunitRegisterInfo registerInfo = new CommunityInterunitRegisterInfo()
                {
                    SuggestEmployeeTypeID = ConstDefined.AdminTypeID,
                    LinkManSex = lkInfo.Sex,
                    LinkManMobilePhone = lkInfo.MobilePhone,
                    LinkManName = lkInfo.Name,
                    WXH = lkInfo.WeiXiNumber,
                    LinkManBirthDay = lkInfo.BirthDay,
                    LinkManJob = lkInfo.Job,
                    InterunitName = lkInfo.InterunitName,
                    InterunitPhone = lkInfo.OfficePhone,
                    Checked = CheckedStatusType.PassApproved
                };
                // The register must be inserted first, because its returned ID is needed to link
                // the unit, contact and employee in the next call.
                int registerId = comManager.InsertCommunityInterunitRegister(registerInfo);
                comManager.UpdateCommunityInterunitRegisterCoLinkManAndEmp(lkInfo.InterunitTypeID,lkInfo.TypeID, newEmpId, CheckedStatusType.PassApproved,registerId);

                // Sync runs last because it reads the employee back by the new ID. If it throws,
                // the catch below returns the error as JSON.
                SyncEmployeeSingle(newEmpId);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// Creates a login for the employee as a synthetic admin user, so the current user's rights
        /// do not limit it. Only an exception whose message equals the CONFIG_LIMIT_LOGINNAME_RE
        /// resource text is swallowed; every other error is rethrown.
        /// </summary>
        private void SaveOperator(string employeeId, string loginName)
        {
            try
            {
                UserManager userManager = new UserManager(new Model.LoginUserInfo() { TypeID = ConstDefined.AdminTypeID, IsAdmin = true });
                userManager.AddOperator(employeeId, loginName, true);
            }
            catch (Exception e)
            {
                if (e.Message != ZalvoLio.Common.Resources.UILang.EmployeeManage.CONFIG_LIMIT_LOGINNAME_RE)
                {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Exports the one employee to CSV, uploads it as a temporary WeChat file, and starts an
        /// asynchronous batch user update. The job is recorded only when WeChat returns errcode 0.
        /// Every failure path throws.
        /// </summary>
        private void SyncEmployeeSingle(string employeeTypeId)
        {
            try
            {
                DataTable employeeInfo = new DataTable();
                CRMWeixin weixin = new CRMWeixin(this.CurrentUserInfo);
                // With a blank ID the table stays empty, so the method ends in the "no employee to
                // sync" exception below.
                if (!string.IsNullOrWhiteSpace(employeeTypeId))
                {
                    employeeInfo = weixin.GetIncrementalCRMEmployeeByTypeID(employeeTypeId);
                }
                if (employeeInfo.Rows.Count > 0)
                {
                    // The file name depends only on the current user's TypeID, so repeated syncs
                    // by the same user reuse and overwrite one file.
                    string csvFileName = CurrentUserInfo.TypeID + "_Employee.csv";
                    string currentFilePath = this.CreateFile(csvFileName);
                    if (SaveEmpToCSVFile(employeeInfo, currentFilePath))
                    {
                        // The upload and the batch update both use the address-book access token.
                        // The media_id returned here identifies the file for BatchUpdateUser.
                        var material = WeiXinMaterialManager.UploadTemporaryFile(CRMWeixinAppManager.Instance.GetAddressBookMenuAccessToken.Access_Token, WeiXinMaterialType.file, new HttpUploadingFile(currentFilePath, Path.GetFileName(currentFilePath)));
                        CRMWeiXinAppInfo indexWeiXinAppInfo = weixin.GetCRMWeiXinAppInfo("WeiXinApp_Message", "Index");
                        Common.Web.ResourceRef.GetWebAbsPath();
                        // The callback URL is the configured WeChat callback base joined with the
                        // message app's callback path. The same app supplies the token and AES key
                        // that WeChat uses when calling back with the job result.
                        string url = CRMWeixinAppManager.Instance.WeiXinCallBackBaseUrl + indexWeiXinAppInfo.WeiXinCallBackUrl;
                        var taskSendResult = WeiXinAsyncTaskManager.BatchUpdateUser(CRMWeixinAppManager.Instance.GetAddressBookMenuAccessToken.Access_Token, material.media_id, new WeiXinAsyncTaskCallBackInfo() { url = url ,encodingaeskey=indexWeiXinAppInfo.WeiXinAppEncodingAESKey, token =indexWeiXinAppInfo.WeiXinAppToken});
                        // A non-zero errcode is mapped to a readable message and thrown, so no
                        // async task record is saved for a failed submission.
                        if (taskSendResult.errcode != 0)
                        {
                            throw new Exception(WeiXinErrCodeMessageMap.getErrMsg(taskSendResult.errcode));
                        }
                        // The saved job ID, marked as an employee-creation task, lets the callback
                        // result be matched to this request later.
                        weixin.SaveAsyncTask(new CRMWeiXinAsyncTask() { JobId = taskSendResult.jobid, ErrCode = taskSendResult.errcode.ToString(), WeiXinAsyncTaskType = WeiXinAsyncTaskType.CreateEmplys, ErrMsg = taskSendResult.errmsg });
                    }
                    else
                    {
                        throw new Exception("导出CSV文件失败。");
                    }
                }
                else
                {
                    throw new Exception("没有可同步的职员信息。");
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Writes the rows as UTF-8 CSV and overwrites the file. Any write error is rethrown after
        /// the writer is disposed, so a completed call returns true.
        /// </summary>
        private bool SaveEmpToCSVFile(DataTable dt, string filePath)
        {
            bool isSuccess = true;
            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(filePath, false, System.Text.Encoding.UTF8);
                // The header names the columns: name, account, WeChat ID, mobile, email,
                // department and position. The row values below must stay in this same order, with
                // TypeID as the account.
                writer.WriteLine("姓名,帐号,微信号,手机号,邮箱,所在部门,职位");
                List<string> line = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    // One list is reused for every row, so it is cleared before each row's values
                    // are added.
                    line.Clear();
                    line.Add(row["Name"].ToString());
                    line.Add(row["TypeID"].ToString());
                    line.Add(row["WeiXiNumber"].ToString());
                    line.Add(row["MobilePhone"].ToString());
                    line.Add(row["Email"].ToString());
                    line.Add(row["Department"].ToString());
                    line.Add(row["Duty"].ToString());
                    writer.WriteLine(string.Join(",", line));
                }
            }
            catch (Exception e)
            {
                isSuccess = false;
                throw e;
            }
            finally
            {
                if (writer != null)
                { writer.Dispose(); }
            }
            return isSuccess;
        }


        /// <summary>
        /// Ensures the WeChat CSV folder under the application root exists, then creates or
        /// truncates the named file and returns its full path. MapPath needs a current HttpContext,
        /// so this works only during a request.
        /// </summary>
        private string CreateFile(string fileName)
        {
            FileStream fs = null;
            string folder = System.Web.HttpContext.Current.Server.MapPath("~/UploadFolder/WeiXiCSVFile/");
            try
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // File.Create truncates an existing file. The stream is disposed in finally so
                // StreamWriter can reopen the path afterwards.
                fs = System.IO.File.Create(folder + fileName);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
            return folder + fileName;
        }
        /// <summary>
        /// 人员权限设置页
        /// </summary>
        /// <param name="module"></param>
        /// <returns></returns>
        public ActionResult UserRightIndex(InterunitCircleModuleType module)
        {
            try
            {
                // Non-admins get an exception with the "not an admin page" message, which turns
                // into the error-page redirect.
                if (!CurrentUserInfo.IsAdmin)
                {
                    throw new Exception(Common.Resources.UILang.Base.NOTGOADMINPAGE);
                }
                // Builds the department tree from TypeID/ParentID/Name columns, rooted at the
                // department tree's RootID, with the first two levels expanded.
                ViewBag.Departments = ConvertDataTableToJsonTreeData(new DepartmentManager(CurrentUserInfo).GetDepartments(true), new DataTableToJsonTreeOption()
                {
                    RootNodeParentValue = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.Department, 1, false).RootID,
                    ParentFieldName = "ParentID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Name",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true
                });
                ViewBag.InterunitCircleModule = module;
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 用户组权限界面
        /// </summary>
        /// <returns></returns>
        public ActionResult GroupRightIndex(InterunitCircleModuleType module)
        {
            try
            {
                // Same admin gate as the other settings pages; the view only needs the module
                // type.
                if (!CurrentUserInfo.IsAdmin)
                {
                    throw new Exception(Common.Resources.UILang.Base.NOTGOADMINPAGE);
                }
                ViewBag.InterunitCircleModule = module;
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 职员权限选择列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult EmployeeDataList(EmployeeSearchFilter2 filter)
        {
            try
            {
                // Paging, keyword and department filtering are all delegated to CommunityManager
                // and scoped by the current user's TypeID.
                return CrmJson(new CommunityManager(CurrentUserInfo).GetEmployeeInfo(CurrentUserInfo.TypeID, filter.PageIndex, filter.PageSize, filter.Keywords, filter.DepartmentID));
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 获取用户组
        /// </summary>
        /// <param name="keywords"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult UserGroupDataList(string keywords)
        {
            try
            {
                // The search box placeholder text ("user group name") arrives as the keyword when
                // the box is untouched, so it is cleared to mean no filter.
                if (keywords == "用户组名称")
                {
                    keywords = string.Empty;
                }
                List<UserGroupInfo> currentData = new UserGroupManager(CurrentUserInfo).GetGroupList(keywords);
                // There is no paging here: TotalCount is simply the size of the full returned
                // list.
                return CrmJson(new ListAndTotalCount<UserGroupInfo>() { List = currentData, TotalCount = currentData.Count });
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 服务请求权限设置
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="objectTypeId"></param>
        /// <returns></returns>
        public ActionResult ServiceRequestRightSetting(InterunitCircleRightObjectType objectType, string objectTypeId)
        {
            try
            {
                if (!CurrentUserInfo.IsAdmin)
                {
                    throw new Exception(Common.Resources.UILang.Base.NOTGOADMINPAGE);
                }
                // When no rights are stored for this object, a default with view and operation
                // rights both 0 is used, so the view always receives a model.
                ServiceRequestRightInfo info = new ServiceRequestManager(CurrentUserInfo).GetServiceRequestRightInfo(objectTypeId, objectType);
                if (info == null)
                {
                    info = new ServiceRequestRightInfo() { ObjectType = objectType, ObjectTypeId = objectTypeId, ViewRight = 0, OperationRight = 0 };
                }
                return View(info);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 保存服务请求权限设置
        /// </summary>
        /// <param name="right"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult SaveServiceRequestRight(ServiceRequestRightInfo right)
        {
            try
            {
                new ServiceRequestManager(CurrentUserInfo).SetServiceRequestRight(right);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }
        /// <summary>
        /// 成员权限设置
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="objectTypeId"></param>
        /// <returns></returns>
        public ActionResult MemberRightSetting(InterunitCircleRightObjectType objectType, string objectTypeId)
        {
            try
            {
                if (!CurrentUserInfo.IsAdmin)
                {
                    throw new Exception(Common.Resources.UILang.Base.NOTGOADMINPAGE);
                }
                // The stored rights for the user or group are passed to the view as returned by
                // CommunityManager.
                CommunityInterunitRightInfo info = new CommunityManager(CurrentUserInfo).GetManagerRight(objectTypeId, objectType);
                return View(info);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 保存用户组或用户成员管理权限
        /// </summary>
        /// <param name="rightInfo"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public ActionResult SaveMemberRight(CommunityInterunitRightInfo rightInfo)
        {
            try
            {
                // AddOrEditRight decides between insert and update for the posted rights object.
                new CommunityManager(CurrentUserInfo).AddOrEditRight(rightInfo);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        [HttpPost, CrmHandleError]
        public ActionResult GetCRMLinkManList(string linkManTypeIdStr)
        {
            try
            {
                return CrmJson(new CommunityManager(CurrentUserInfo).GetCrmLinkManAndInterunit(linkManTypeIdStr));
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 服务请求参数设置
        /// </summary>
        /// <returns></returns>
        public ActionResult ServiceRequestParameterSetting()
        {
            try
            {
                if (!CurrentUserInfo.IsAdmin)
                {
                    throw new Exception(Common.Resources.UILang.Base.NOTGOADMINPAGE);
                }
                // Loads the service-request configuration object that the settings view edits.
                ServiceRequestConfigInfo info = SystemConfigManager.Create<ServiceRequestConfigInfo>(true);
                return View(info);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// Saving repeats the admin check, and errors still come back as JSON through the catch
        /// because this action is called by a post rather than by page navigation.
        /// </summary>
        [HttpPost]
        public ActionResult SaveServiceRequestParameter(ServiceRequestConfigInfo config)
        {
            try
            {
                if (!CurrentUserInfo.IsAdmin)
                {
                    throw new Exception(Common.Resources.UILang.Base.NOTGOADMINPAGE);
                }
                SystemConfigManager.SaveToDatabase<ServiceRequestConfigInfo>(config);
                return CrmJson(true);
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// Admin-only page; the view loads its own data.
        /// </summary>
        public ActionResult DistributionSchemeList()
        {
            try
            {
                if (!CurrentUserInfo.IsAdmin)
                {
                    throw new Exception(Common.Resources.UILang.Base.NOTGOADMINPAGE);
                }
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
    }
}
