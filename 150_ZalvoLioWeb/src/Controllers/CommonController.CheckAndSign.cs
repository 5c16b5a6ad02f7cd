/*
 * Serves shared CRM endpoints: it saves per-field template settings from posted form values,
 * remembers each user's viewport region sizes and expand states per page, runs check (approval)
 * and sign actions on business bills, and feeds the employee picker. For check and sign,
 * CheckAndSignManager records the step first. A per-type handler from GetResourceCheckInterface or
 * GetResourceSignInterface then updates the bill and sends messages. When the last check passes,
 * the bill's state change and its after-pass work share one transaction on the manager's
 * connection, and messages go out only if it was not rolled back. JSON actions return failures
 * through CrmJson(ex), while view actions redirect to the error page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Data;

using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.OA;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        /// <summary>
        /// Saves the field settings of one template for a business object type. fieldidstring is a
        /// comma-separated list of field IDs, and each ID keys posted form values named
        /// "&lt;Setting&gt;_&lt;id&gt;", so the form must use those exact prefixes. A blank list
        /// saves nothing but still returns success.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult SaveObjectTemplateSetting(CrmBizObjectType CoObject, int TempletID, string fieldidstring)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(fieldidstring))
                {
                    // Split keeps empty entries, so "3,,5" yields an empty ID that Convert.ToInt32
                    // rejects. Any non-numeric ID or value throws before SaveFieldSetting is
                    // reached, so nothing is saved and the error is returned as JSON.
                    string[] ids = fieldidstring.Split(',');
                    List<ConstDefineCustomSettingInfo> list = new List<ConstDefineCustomSettingInfo>();
                    ConstDefineCustomSettingInfo setting = null;
                    string _postformvalue = null;
                    foreach (string _id in ids)
                    {
                        // A new object on every pass is needed because the list holds references;
                        // reusing one instance would make every entry identical.
                        setting = new ConstDefineCustomSettingInfo();
                        setting.ID = Convert.ToInt32(_id);
                        
                        _postformvalue = Request.Form["Flag_" + _id];
                        // A missing Flag falls back to FormFieldFlagType.Normal, while CanEdit falls
                        // back to 1 and the show and secrecy switches fall back to 0.
                        setting.Flag = !string.IsNullOrWhiteSpace(_postformvalue) ? 
                            (FormFieldFlagType)Convert.ToInt32(_postformvalue) : FormFieldFlagType.Normal;

                        _postformvalue = Request.Form["CanEdit_" + _id];
                        setting.CanEdit = !string.IsNullOrWhiteSpace(_postformvalue) ?
                            Convert.ToInt32(_postformvalue) : 1;

                        // These two values are copied as posted with no blank check, so a missing
                        // key stores null.
                        setting.OldTagObjectName = Request.Form["OldTagObjectName_" + _id];
                        setting.TagObjectValue = Request.Form["TagObjectValue_" + _id];

                        _postformvalue = Request.Form["isShowInAdd_" + _id];
                        setting.isShowInAdd = !string.IsNullOrWhiteSpace(_postformvalue) ?
                            Convert.ToInt32(_postformvalue) : 0;

                        _postformvalue = Request.Form["IsShow_" + _id];
                        setting.IsShow = !string.IsNullOrWhiteSpace(_postformvalue) ?
                            Convert.ToInt32(_postformvalue) : 0;

                        _postformvalue = Request.Form["IsSecrecy_" + _id];
                        setting.IsSecrecy = !string.IsNullOrWhiteSpace(_postformvalue) ?
                            Convert.ToInt32(_postformvalue) : 0;

                        // IsDefault also falls back to 0 when absent.
                        _postformvalue = Request.Form["IsDefault_" + _id];
                        setting.IsDefault = !string.IsNullOrWhiteSpace(_postformvalue) ?
                            Convert.ToInt32(_postformvalue) : 0;

                        // The posted "must_" value is inverted into isAllowNull: 1 stores 0, any
                        // other number stores 1, and an absent value stores 1. For example,
                        // must_7=1 gives isAllowNull 0 for field 7.
                        _postformvalue = Request.Form["must_" + _id];
                        setting.isAllowNull = string.IsNullOrWhiteSpace(_postformvalue) ? 1 :
                            Convert.ToInt32(_postformvalue) == 1 ? 0 : 1;

                        // ShowType falls back to the FormFieldShowType whose value is 1. The cast
                        // accepts any integer, defined member or not.
                        _postformvalue = Request.Form["ShowType_" + _id];
                        setting.ShowType = (FormFieldShowType)(!string.IsNullOrWhiteSpace(_postformvalue) ?
                            Convert.ToInt32(_postformvalue) : 1);

                        list.Add(setting);
                    }

                    // Every setting built in the loop is handed to SaveFieldSetting in a single
                    // call, after all IDs have parsed.
                    TemplateFieldManager manager = new TemplateFieldManager();
                    manager.SaveFieldSetting(CoObject, TempletID, list);
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        /// <summary>
        /// Passes the control ID through ViewBag so the view can refer to the calling control.
        /// </summary>
        [HttpGet]
        public ActionResult HtmlDisplayField(string ctrlID)
        {
            try
            {
                ViewBag.CtrlID = ctrlID;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Stores a width and height for one region, keyed by the current user's TypeID and the
        /// page name. A blank page name or region is ignored, but the request still reports
        /// success.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult RememberViewportSize(string pagename, string region, int width, int height)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(pagename) && !string.IsNullOrWhiteSpace(region))
                {
                    ViewportSizeConfigManager m = new ViewportSizeConfigManager(this.CurrentUserInfo.TypeID, pagename);
                    m.SetSize(region, width, height);
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Uses the same user-and-page keying as RememberViewportSize. True calls Expand and false
        /// calls Collapse, and blank page or region input is ignored with success.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult RememberViewportExpandState(string pagename, string region, bool isexpand)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(pagename) && !string.IsNullOrWhiteSpace(region))
                {
                    ViewportSizeConfigManager m = new ViewportSizeConfigManager(this.CurrentUserInfo.TypeID, pagename);
                    if (isexpand)
                    {
                        m.Expand(region);
                    }
                    else
                    {
                        m.Collapse(region);
                    }
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #region 审核和签收

        /// <summary>
        /// Renders the check form, handing the object type to the view as its integer value.
        /// </summary>
        [HttpGet]
        public ActionResult CheckOperation(CrmBizObjectType CobjectType, string CobjectTypeId)
        {
            ViewBag.CobjectType = (int)CobjectType;
            ViewBag.CobjectTypeId = CobjectTypeId;
            return View();
        }

        /// <summary>
        /// Maps a business object type to the manager that updates that bill's check state and
        /// sends its messages. Only four types have a handler. Any other type returns null, and
        /// callers then skip state updates and messages while the check record itself is still
        /// written.
        /// </summary>
        CheckAndSign.IResourceCheck GetResourceCheckInterface(CrmBizObjectType CobjectType)
        {
            CheckAndSign.IResourceCheck checkResource = null;
            if (CobjectType == CrmBizObjectType.办公用品入库单)
                checkResource = new OfficeProductStorageInBillManager();
            else if (CobjectType == CrmBizObjectType.办公用品出库单)
                checkResource = new OfficeProductStorageOutBillManager();
            else if (CobjectType == CrmBizObjectType.用车单)
                checkResource = new CarUseManager();
            else if (CobjectType == CrmBizObjectType.车辆维修记录)
                checkResource = new CarMaintainManager();

            return checkResource;
        }


        /// <summary>
        /// Sign counterpart of GetResourceCheckInterface, with the same four types and the same
        /// managers, and null for every other type.
        /// </summary>
        CheckAndSign.IResourceSign GetResourceSignInterface(CrmBizObjectType CobjectType)
        {
            CheckAndSign.IResourceSign signResource = null;
            if (CobjectType == CrmBizObjectType.办公用品入库单)
                signResource = new OfficeProductStorageInBillManager();
            else if (CobjectType == CrmBizObjectType.办公用品出库单)
                signResource = new OfficeProductStorageOutBillManager();
            else if (CobjectType == CrmBizObjectType.用车单)
                signResource = new CarUseManager();
            else if (CobjectType == CrmBizObjectType.车辆维修记录)
                signResource = new CarMaintainManager();

            return signResource;
        }


        /// <summary>
        /// Handles one check action by the current user. The CheckAndSignManager call always comes
        /// first, and for Agree the boolean from CheckPass picks the branch: true runs the
        /// transactional final-pass path, false marks the bill as still checking. Action values
        /// other than Agree, Refuse and CheckContinue do nothing and still return success.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CheckOperation(CrmBizObjectType CobjectType, string CobjectTypeId, CheckActionType checkActionType, string remark)
        {
            try
            {
                CheckAndSign.CheckAndSignManager m = new CheckAndSign.CheckAndSignManager(CobjectType, CobjectTypeId);
                if (checkActionType == CheckActionType.Agree)
                {
                    //审核通过
                    if (m.CheckPass(CurrentUserInfo.TypeID, remark))
                    {
                        CheckAndSign.IResourceCheck checkResource = this.GetResourceCheckInterface(CobjectType);
                        if (checkResource != null)
                        {
                            // The connection comes from the check manager, so UpdateCheckState and
                            // AllCheckPassedAfter commit or roll back together on it.
                            System.Data.Common.DbConnection conn = m.GetConnObjectForTran();
                            System.Data.Common.DbTransaction tran = null;
                            bool isRollback = false;

                            try
                            {

                                conn.Open();
                                tran = conn.BeginTransaction();

                                // The state is set to CheckPass before AllCheckPassedAfter runs,
                                // and both receive tran so they run inside the same transaction.
                                checkResource.UpdateCheckState(tran, CobjectTypeId, CheckStateType.CheckPass);
                                checkResource.AllCheckPassedAfter(tran, CobjectTypeId, CurrentUserInfo.TypeID);

                                tran.Commit();
                            }
                            catch (Exception ex)
                            {
                                // tran is still null if Open or BeginTransaction threw. In that
                                // case no rollback happens and isRollback stays false, so the
                                // finally block takes the message path.
                                if (tran != null)
                                {
                                    tran.Rollback();
                                    isRollback = true;
                                }

                                // Rethrowing sends the error to the outer catch, which returns it
                                // as JSON after the finally block has run.
                                throw ex;
                            }
                            finally
                            {
                                if (conn != null)
                                {
                                    conn.Close();
                                }

                                // Messages are sent only after the connection is closed and only
                                // when no rollback happened.
                                if (!isRollback)
                                {
                                    checkResource.CheckAfterSendMsg(CobjectTypeId, checkActionType, remark, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                                    checkResource.AllCheckPassedAfterSendMsg(CobjectTypeId, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                                }
                                else
                                {
                                    //若审核后续操作失败则将psstate还原
                                    m.CheckContinue(CurrentUserInfo.TypeID, null);
                                }
                            }
                        }
                    }
                    else
                    {
                        //后续还有待审核节点存在
                        CheckAndSign.IResourceCheck checkResource = this.GetResourceCheckInterface(CobjectType);
                        if (checkResource != null)
                        {
                            // A null transaction means the state update runs on its own, outside
                            // any transaction.
                            checkResource.UpdateCheckState(null, CobjectTypeId, CheckStateType.Checking);
                            checkResource.CheckAfterSendMsg(CobjectTypeId, checkActionType, remark, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                        }
                    }
                }
                else if (checkActionType == CheckActionType.Refuse)
                {
                    //审核不通过
                    m.CheckReject(CurrentUserInfo.TypeID, remark);
                    // The rejection is recorded before the bill's state becomes CheckFailure. For
                    // an unmapped type, only the record is written.
                    CheckAndSign.IResourceCheck checkResource = this.GetResourceCheckInterface(CobjectType);
                    if (checkResource != null)
                    {
                        checkResource.UpdateCheckState(null, CobjectTypeId, CheckStateType.CheckFailure);
                        checkResource.CheckAfterSendMsg(CobjectTypeId, checkActionType, remark, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                    }
                }
                else if (checkActionType == CheckActionType.CheckContinue)
                {
                    //自动通过
                    m.CheckContinue(CurrentUserInfo.TypeID, remark);
                    CheckAndSign.IResourceCheck checkResource = this.GetResourceCheckInterface(CobjectType);
                    if (checkResource != null)
                    {
                        // CheckContinue leaves the bill in the Checking state and notifies, just
                        // as a non-final Agree does.
                        checkResource.UpdateCheckState(null, CobjectTypeId, CheckStateType.Checking);
                        checkResource.CheckAfterSendMsg(CobjectTypeId, checkActionType, remark, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                    }
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult SignOperation(CrmBizObjectType CobjectType, string CobjectTypeId)
        {
            ViewBag.CobjectType = (int)CobjectType;
            ViewBag.CobjectTypeId = CobjectTypeId;

            return View();
        }

        /// <summary>
        /// Handles one sign action. Unlike the check flow, no bill state is updated and no
        /// transaction is used; only messages are sent. When SignPass returns true, both the
        /// per-step and all-passed messages go out; when it returns false, only the per-step
        /// message does. Action values other than Signed and SignContinue do nothing and still
        /// return success.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SignOperation(CrmBizObjectType CobjectType, string CobjectTypeId, SignActionType signActionType, string remark)
        {
            try
            {
                CheckAndSign.CheckAndSignManager m = new CheckAndSign.CheckAndSignManager(CobjectType, CobjectTypeId);
                // The handler is fetched once before branching because every branch uses it. It is
                // null for types without a sign manager.
                CheckAndSign.IResourceSign signResource = this.GetResourceSignInterface(CobjectType);
                if (signActionType == SignActionType.Signed)
                {
                    //签收
                    if (m.SignPass(CurrentUserInfo.TypeID, remark))
                    {
                        if (signResource != null)
                        {
                            signResource.SignAfterSendMsg(CobjectTypeId, signActionType, remark, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                            signResource.AllSignPassedAfterSendMsg(CobjectTypeId, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                        }
                    }
                    else
                    {
                        //后续还有待签收节点存在
                        if (signResource != null)
                        {
                            signResource.SignAfterSendMsg(CobjectTypeId, signActionType, remark, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                        }
                    }
                }
                else if (signActionType == SignActionType.SignContinue)
                {
                    //继续
                    m.SignContinue(CurrentUserInfo.TypeID, remark);
                    if (signResource != null)
                    {
                        signResource.SignAfterSendMsg(CobjectTypeId, signActionType, remark, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                    }
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 可选实体列表

        /// <summary>
        /// Builds the employee picker view. The add-employee option is offered only when the user's
        /// List operation right includes Add and onlyoperator is false. Departments are loaded and
        /// converted into JSON tree data for the view.
        /// </summary>
        [HttpGet]
        public ActionResult EmployeeSelectIndex2(bool onlyoperator, bool isSingle)
        {
            try
            {
                RightManager rightManager = new RightManager();
                OperationRightType operationRightType = rightManager.GetOperationRight(RightModuleOpType.List, "");
                // OperationRightType is tested as a bit set, so the Add bit must be present
                // whatever other bits are set.
                bool hasAddOperationRight = (operationRightType & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.AddEmployee = hasAddOperationRight && (!onlyoperator);

                ViewBag.IsSingle = isSingle;

                DepartmentManager departmentManager = new ZalvoLio.BLL.DepartmentManager();
                DataTable dtDepartments = departmentManager.GetDepartments(true);
                CrmBaseController.DataTableToJsonTreeOption option = new CrmBaseController.DataTableToJsonTreeOption();
                // The option tells the converter which DataTable columns hold the parent link,
                // node value and node text. Its root parent value comes from the current user's
                // common tree, and the first two levels start expanded.
                option.RootNodeParentValue = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.CommonTree).RootID;
                option.ParentFieldName = "ParentID";
                option.ValueFieldName = "TypeID";
                option.TextFieldName = "Name";
                option.IsExpendFirstLevel = true;
                option.IsExpendSecondLevel = true;
                ViewBag.Departments = this.ConvertDataTableToJsonTreeData(dtDepartments, option);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Returns one page of employees for the picker. CurrentUserID is overwritten from the
        /// session, so any posted value is ignored, and ExcludeIds is URL-decoded before the query.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult EmployeeSelectIndexDataList(EmployeeSearchFilter2 filter)
        {
            try
            {
                filter.CurrentUserID = CurrentUserInfo.TypeID;
                filter.ExcludeIds = Server.UrlDecode(filter.ExcludeIds);

                var table = new EmployeeManager().GetEmployeeListForCommonSelect(filter);
                // TotalCount is read from the filter after the list call, so whatever that call
                // stores there is the count returned alongside the list.
                return CrmJson(new ListAndTotalCount<EmployeeInfo>() { List = table, TotalCount = filter.TotalCount });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion
    }
}
