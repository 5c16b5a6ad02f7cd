/*
 * Renders and saves the panels of related records shown beside a main business object.
 * CoObjectDisplayConfig reads the current user's item list for the main type, drops items whose
 * software module the user lacks, and passes the rest to the view as a JSON string.
 * SaveCoObjectDisplayConfig marks items checked from a comma-separated id list and persists the
 * user's config. Each Co* list action sets edit or delete rights into ViewBag, validates the id
 * with ParameterCheck, loads rows for the object, and records paging data through SetViewBag
 * before rendering. Page actions redirect to the error page on any exception, while the save
 * action returns the exception through CrmJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Frame.Const;

using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.OA;
using System.Data;
using System.IO.Compression;
using System.IO;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.ProductModules;



namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        /// <summary>
        /// Only InterunitNotices and SalesTask have item lists, so any other main type serializes
        /// an empty list as "[]". FindAll builds a new list without the "BasicInfo" item, so the
        /// RemoveAll below filters that copy and leaves the stored user config untouched.
        /// </summary>
        [HttpGet]
        public ActionResult CoObjectDisplayConfig(CrmBizObjectType mainObjectType)
        {
            try
            {
                List<CoObjectConfigItemInfo> list = new List<CoObjectConfigItemInfo>();
                switch (mainObjectType)
                {
                    case CrmBizObjectType.InterunitNotices://发文通知公告
                        list = UserHelper.CurrentUserConfigInfo.InterunitCoObjectItems.FindAll(item => { return item.EnName != "BasicInfo"; });
                        break;
                    case CrmBizObjectType.SalesTask://销售任务
                        list = UserHelper.CurrentUserConfigInfo.SalesTaskCoObjectItems.FindAll(item => { return item.EnName != "BasicInfo"; });
                        break;
                }

                // Module availability is looked up once for the current user's TypeID, so the
                // filter below does not query it again for each item.
                var modules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                var EnabledRC = modules.Contains(SoftWareMoudle.Recruitment);
                var EnabledBJ = modules.Contains(SoftWareMoudle.PriceListManage);
                var EnabledHT = modules.Contains(SoftWareMoudle.ContractManage);
                var EnabledFY = modules.Contains(SoftWareMoudle.FeeManage);
                var EnabledFW = modules.Contains(SoftWareMoudle.CustomerService);
                var EnabledHD = modules.Contains(SoftWareMoudle.ActivityManage);
                var EnabledKH = modules.Contains(SoftWareMoudle.CustomerManage);
                var EnabledMB = modules.Contains(SoftWareMoudle.TemplateLabelManage);
                var EnabledGZL = modules.Contains(SoftWareMoudle.WorkFlowTemplate);
                var EnabledGSPT = modules.Contains(SoftWareMoudle.OAPortal);
                var EnabledXS = modules.Contains(SoftWareMoudle.SaleManage);
                var EnabledOA = modules.Contains(SoftWareMoudle.OAManage);

                // An item is dropped when the module that owns its type is not licensed. Some
                // modules gate several types: without SaleManage, Client, SalesTask,
                // AchievementAssignment, EntityConf and History items all disappear. Types listed
                // under no module always stay.
                list.RemoveAll(item =>
                {
                    if (!EnabledRC && item.Type == CrmBizObjectType.JobRequest) return true;
                    if (!EnabledBJ && item.Type == CrmBizObjectType.Commodity) return true;
                    if (!EnabledHT && item.Type == CrmBizObjectType.Contract) return true;
                    if (!EnabledFY && item.Type == CrmBizObjectType.Receivables) return true;
                    if (!EnabledHD && item.Type == CrmBizObjectType.Activity) return true;
                    if (!EnabledFW && item.Type == CrmBizObjectType.ServiceTask) return true;
                    if (!EnabledKH && (item.Type == CrmBizObjectType.InterunitNotices || item.Type == CrmBizObjectType.Contact || item.Type == CrmBizObjectType.Expert)) return true;
                    if (!EnabledMB && item.Type == CrmBizObjectType.EmailBox) return true;
                    if (!EnabledGZL && item.Type == CrmBizObjectType.WorkFlow) return true;
                    if (!EnabledGSPT && item.Type == CrmBizObjectType.AboutUs) return true;
                    if (!EnabledXS && (item.Type == CrmBizObjectType.Client || item.Type == CrmBizObjectType.SalesTask || item.Type == CrmBizObjectType.AchievementAssignment || item.Type == CrmBizObjectType.EntityConf || item.Type == CrmBizObjectType.History)) return true;
                    if (!EnabledOA && (item.Type == CrmBizObjectType.Meet || item.Type == CrmBizObjectType.Bulletins || item.Type == CrmBizObjectType.MeetRoom)) return true;
                    return false;
                });

                var sw = new System.IO.StringWriter();
                Newtonsoft.Json.JsonSerializer jw = new Newtonsoft.Json.JsonSerializer();
                // The list is written to a string with Newtonsoft so the view receives ready-made
                // JSON.
                jw.Serialize(sw, list);
                ViewBag.mainObjectType = mainObjectType;
                // The cast to object makes MVC use the string as the model; the View(string)
                // overload would treat it as a view name instead.
                return View((object)sw.ToString());
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Unlike the display action, this works on the stored list itself, including the
        /// "BasicInfo" item, so each item's UserChecked flag is overwritten in place before the
        /// whole config is saved.
        /// </summary>
        [CrmHandleError]
        public ActionResult SaveCoObjectDisplayConfig(CrmBizObjectType mainObjectType, string OjectOrderSelect)
        {
            try
            {
                int[] orders;
                if (!string.IsNullOrWhiteSpace(OjectOrderSelect))
                {
                    // For input "3,7" the array becomes [3, 7]. Items with ID 3 and 7 become
                    // checked, every other item becomes unchecked, and the response lists the Type
                    // names of the checked items. A non-numeric or empty piece such as "3,,7"
                    // makes Convert.ToInt32 throw, and the catch returns that exception as JSON.
                    var arrOrder = OjectOrderSelect.Split(',');
                    orders = arrOrder.Select(id => Convert.ToInt32(id)).ToArray();
                }
                else
                {
                    // Blank input gives an empty array, which unchecks every item.
                    orders = new int[] { };
                }
                var list = new List<CoObjectConfigItemInfo>();
                var configs = new List<string>();
                // For any other main type the list stays empty, so nothing is marked and the
                // response is an empty list, but UpdateConfig below still runs.
                switch (mainObjectType)
                {
                    case CrmBizObjectType.InterunitNotices://发文通知公告
                        list = UserHelper.CurrentUserConfigInfo.InterunitCoObjectItems;
                        break;
                    case CrmBizObjectType.SalesTask://销售任务
                        list = UserHelper.CurrentUserConfigInfo.SalesTaskCoObjectItems;
                        break;
                }
                foreach (var item in list)
                {
                    item.UserChecked = orders.Contains(item.ID);
                    if (item.UserChecked)
                    {
                        configs.Add(item.Type.ToString());
                    }
                }
                // Called after the loop so the saved config carries the new flags.
                PersonalManager.UpdateConfig(UserHelper.CurrentUserConfigInfo);
                return CrmJson(configs);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Edit rights decide both hasDelCoRelation and hasAddCobject. Meetings, bulletins and work
        /// logs each use their own rule; every other type goes through HasCoRelationEdit.
        /// </summary>
        [HttpGet]
        public ActionResult CoAnnex(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                var rightManager = new RightManager();
                //编辑按钮权限
                bool edit = false;

                if (mainObjectType == CrmBizObjectType.Meet)
                {
                    // mainObjectId is converted here before ParameterCheck runs, so a non-numeric
                    // id for a meeting throws and leads to the error page.
                    var model = new MeetManager().GetDetail(Convert.ToInt32(mainObjectId));
                    // The admin, the meeting's creator, or its principal may edit.
                    if (CurrentUserInfo.IsAdmin || model.CreateTypeID == CurrentUserInfo.TypeID || CurrentUserInfo.TypeID == model.PrincipalTypeID)
                    {
                        edit = true;
                    }
                }
                else if (mainObjectType == CrmBizObjectType.Bulletins)
                {
                    edit = rightManager.GetSpecialRight(RightModuleSpecialType.OaBulletins) == SpecialRightType.Yes;
                }
                else if (mainObjectType == CrmBizObjectType.WorkLog)
                {
                    edit = rightManager.GetSpecialRight(RightModuleSpecialType.OaWorkLog) == SpecialRightType.Yes;
                }
                else
                {
                    edit = HasCoRelationEdit(rightManager, mainObjectType, mainObjectId);
                }

                ViewBag.hasDelCoRelation = edit;
                ViewBag.hasAddCobject = edit;
                // Delete and view default to allowed; only InterunitNotices narrows them, by
                // checking the operation-right flags below.
                ViewBag.hasDel = true;
                ViewBag.hasView = true;
                if (mainObjectType == CrmBizObjectType.InterunitNotices)
                {
                    var opRight = rightManager.GetOperationRight(RightModuleOpType.InterunitNotices, "");
                    // The mask test is true only when every bit of DelAll is set in opRight.
                    ViewBag.hasDel = ((opRight & OperationRightType.DelAll) == OperationRightType.DelAll);
                    ViewBag.hasView = ((opRight & OperationRightType.View) == OperationRightType.View);
                }

                ParameterCheck(mainObjectId);
                //分页查询信息
                SetViewBag(mainObjectType, mainObjectId, 1, 30, null);
                ViewBag.AnnexConfigInfo = ConfigBuilder.Create<AnnexConfigInfo>(true);
                var list = new AnnexManager().GetList(new AnnexFilter() { CobjectType = mainObjectType, CobjectTypeID = mainObjectId });
                return View(list);

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// Column captions for six commodity fields come from field template 1 of Commodity32, so
        /// the view can label them from that template.
        /// </summary>
        [HttpGet]
        public ActionResult CoCommodity(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                GetCoObjectRight(RightModuleOpType.CoProduct, RightModuleViewType.CrmCoProductView, mainObjectType, mainObjectId);
                ParameterCheck(mainObjectId);
                ViewBag.ColumnDict = new TemplateFieldManager().GetFieldNameDicts(
                    new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Commodity32, TemplateId = 1 },
                    new List<string>()
                    {
                        "TAG_COMMODITY_NAME",
                        "TAG_COMMODITY_UNIT",
                        "TAG_COMMODITY_PRICE",
                        "TAG_COMMODITY_CLASSIFICATION1",
                        "TAG_COMMODITY_CLASSIFICATION2",
                        "TAG_COMMODITY_CLASSIFICATION3"
                    });
                // The DAL returns one page of rows; the total count travels in each row's RowCount
                // column.
                var dt = new ProductManagerDAL().SelectCoProductList(mainObjectType, mainObjectId, pageIndex, pageSize);
                // The total is taken from the first row's RowCount and falls back to 0 when the
                // table is null or empty. For example, page 2 of size 20 on 45 matches shows rows
                // 21 to 40 with RowCount 45.
                SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize, dt != null && dt.Rows.Count > 0 ? dt.Rows[0]["RowCount"] : 0);
                return View(dt);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult CoFee(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                // Fee rows use the Receivables operation right and the ReceivablesView view right.
                GetCoObjectRight(RightModuleOpType.Receivables, RightModuleViewType.ReceivablesView, mainObjectType, mainObjectId);
                ParameterCheck(mainObjectId);
                // Paging follows the same RowCount pattern as the commodity list.
                var dt = new FeeManagerDAL().SelectCoFeeList(mainObjectType, mainObjectId, 0, pageIndex, pageSize);
                SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize, dt != null && dt.Rows.Count > 0 ? dt.Rows[0]["RowCount"] : 0);
                return View(dt);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult CoAllCanReport(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                // Unlike the other list actions, this one has no GetCoObjectRight call; removal
                // uses HasCoRelationEdit.
                ViewBag.hasDelCoRelation = HasCoRelationEdit(new RightManager(), mainObjectType, mainObjectId);
                // Adding is offered only when at least one workflow exists, because there would be
                // nothing to link otherwise.
                ViewBag.hasAddCoRelation = new WorkFlowManager().GetWorkFlowList().Count > 0;
                ParameterCheck(mainObjectId);
                // One page of related workflow rows is loaded, counted the same way through
                // RowCount.
                var dt = new WorkFlowManageDAL().SelectCoWorkFlowList(mainObjectType, mainObjectId, pageIndex, pageSize);
                SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize, dt != null && dt.Rows.Count > 0 ? dt.Rows[0]["RowCount"] : 0);
                return View(dt);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取对象关联的安排
        /// </summary>
        [HttpGet]
        public ActionResult CoSchedule(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 10)
        {
            try
            {
                // Rights come from the schedule operation and view rights. The default page size
                // of 10 differs from the other lists.
                GetCoObjectRight(RightModuleOpType.CoSchedule, RightModuleViewType.CrmCoScheduleView, mainObjectType, mainObjectId);
                ParameterCheck(mainObjectId);
                // The count again comes from the first row's RowCount column.
                var dt = new ScheduleManageDAL().SelectCoScheduleList(mainObjectType, mainObjectId, 0, pageIndex, pageSize);
                SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize, dt != null && dt.Rows.Count > 0 ? dt.Rows[0]["RowCount"] : 0);
                return View(dt);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary> 查询联系人或客户的活动列表信息 </summary>
        [HttpGet]
        public ActionResult CoActivity(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = 1, int pageSize = 20)
        {
            try
            {
                // Activity rows use the CoActivity operation right and the CrmCoActivityView view
                // right.
                GetCoObjectRight(RightModuleOpType.CoActivity, RightModuleViewType.CrmCoActivityView, mainObjectType, mainObjectId);
                ParameterCheck(mainObjectId);
                // Paging and the row count follow the same pattern as the other list actions.
                var dt = new ActivityManagerDAL().SelectCoActivityList(mainObjectType, mainObjectId, 0, pageIndex, pageSize);
                SetViewBag(mainObjectType, mainObjectId, pageIndex, pageSize, dt != null && dt.Rows.Count > 0 ? dt.Rows[0]["RowCount"] : 0);
                return View(dt);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取对象关联的提醒
        /// </summary>
        [HttpGet]
        public ActionResult CoRemind(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                // Only removal of the relation is gated here; there is no add flag for reminders.
                var rightManager = new RightManager();
                var hasDelCoRelation = HasCoRelationEdit(rightManager, mainObjectType, mainObjectId);
                ViewBag.hasDelCoRelation = hasDelCoRelation;
                // The user's TypeID goes to the view alongside the list.
                ViewBag.UserTypeID = CurrentUserInfo.TypeID;
                ParameterCheck(mainObjectId);
                // Reminders are not paged: page 1, size 30 and a null count are recorded.
                SetViewBag(mainObjectType, mainObjectId, 1, 30, null);
                // The reminder list is looked up by mainObjectId alone; mainObjectType is used
                // only for rights and ViewBag.
                return View(new ServiceManager().GetServiceRemindList(mainObjectId));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
