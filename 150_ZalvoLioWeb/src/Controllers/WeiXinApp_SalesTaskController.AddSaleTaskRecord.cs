/*
 * Prepares the mobile form for adding or editing a sales-task progress record by filling the
 * ViewBag, then renders the view. The flow is: check the user, load the parent sales task and
 * block it when its status is 12 unless configuration allows replies, load the record when an id
 * is given, and settle the status to show. The status then selects the level settings, which
 * decide whether check and sign employee lists are built and where they come from. Receiver
 * options and the last schedule choice come from the user's favorite data. Any exception sends the
 * user to the error page with its message.
 */
using ZalvoLio.Business.SalesManage;
using ZalvoLio.CodeRule;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.UserFavorite;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.WeiXinWeb;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_SalesTaskController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// 添加销售进展
        /// </summary>
        /// <param name="id">编号</param>
        /// <param name="salesTypeId">销售ID</param>
        /// <param name="statusId">当前状态</param>
        /// <param name="isAuto">是否是自动弹出的</param>
        /// <param name="gotobackurl">返回URL</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AddSaleTaskRecord(int? id, string salesTypeId, int? statusId, bool isAuto = false, string gotobackurl = "")
        {
            try
            {
                // With no user the action returns null, which MVC treats as an empty result, so
                // nothing is rendered.
                if (!UserExists()) return null;

                // A missing BaiDuMapKey setting makes the indexer return null, and ToString then
                // throws, which ends on the error page.
                base.ViewBag.MapKey = System.Configuration.ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();

                base.ViewBag.SalesTaskDetailUrl = base.GetWeiXinUrl("SalesTaskDetail");

                base.ViewBag.SaleTaskRecordDetailUrl = base.GetWeiXinUrl("SaleTaskRecordDetail");

                base.ViewBag.GoToBackUrl = gotobackurl;

                var LoginUserInfo = CurrentUserInfo;

                ZalvoLio.Business.SalesManage.SalesTaskManager manager = new ZalvoLio.Business.SalesManage.SalesTaskManager(LoginUserInfo);

                base.ViewBag.EnableSchedule = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance
                        .IsValid(ZalvoLio.Frame.Const.SoftWareMoudle.MyTask, LoginUserInfo.TypeID);

                var salesTask = manager.GetSalesTaskDetail(salesTypeId);
                // Status 12 is refused unless the sales configuration flag IfCanReplySaleTaskAt9
                // is set; the exception below is caught further down and shown as the error page
                // message.
                if (salesTask.StatusID == 12
                    && !SystemConfigManager.Create<SalesConfigInfo>(true).IfCanReplySaleTaskAt9)
                {
                    throw new Exception("跟单完成，不允许添加新的进展记录");
                }
                // Starts as an empty record with no ID, so a new entry leaves the fields below
                // unset.
                SalesTaskRecordInfo recordInfo = new SalesTaskRecordInfo();
                if (id.HasValue)
                {
                    recordInfo = manager.GetSalesTaskRecord(id.Value);
                }
                // An explicit non-zero statusId wins. Otherwise, for an existing record, its own
                // status is used, else the task's status, and a null status becomes 0. Example:
                // statusId null, id 7, record status 5 gives 5.
                if (!statusId.HasValue || statusId == 0)
                {
                    if (recordInfo.ID.HasValue)
                    {
                        statusId = recordInfo.CoSaleTaskStatusID == null ? 0 : recordInfo.CoSaleTaskStatusID.Value;
                    }
                    else
                    {
                        statusId = salesTask.StatusID == null ? 0 : salesTask.StatusID.Value;
                    }
                }
                ZalvoLio.Business.SalesManage.SaleTaskLevelManager levelManager = new ZalvoLio.Business.SalesManage.SaleTaskLevelManager(LoginUserInfo);
                var statusInfo = levelManager.GetSalesStatusInfo(statusId.Value, salesTask.Style);
                // The lists are built only when CheckAndSign is true; when it is null or false,
                // checkList and signList are never set in the ViewBag.
                if (statusInfo.CheckAndSign.HasValue)
                {
                    if (statusInfo.CheckAndSign == true)
                    {
                        List<ControlDataInfo> checkList = new List<ControlDataInfo>();
                        List<ControlDataInfo> signList = new List<ControlDataInfo>();
                        // Editing a record that was not auto-popped reloads the participants saved
                        // for that record. A new record, or an auto-popped one, takes the defaults
                        // configured for the status and task style.
                        if (id != null && !isAuto)
                        {
                            int checkId = 0;
                            int signId = 0;
                            FlowCoEmployeeManager sm = new FlowCoEmployeeManager(CrmBizObjectType.SALETASKRECORD, base.CurrentUserInfo);
                            // checkId and signId are required out arguments and are not used
                            // afterwards.
                            var flowInfo = sm.GetCoCheckAndSignInfoForEmployee(id.Value.ToString(), base.CurrentUserInfo.TypeID, out checkId, out signId);
                            // Items whose type is neither Sign nor Check are skipped.
                            foreach (var item in flowInfo)
                            {
                                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                                {
                                    signList.Add(new ControlDataInfo() { Value = item.EmployeeTypeID, Text = item.EmployeeName });
                                }
                                else if (item.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                                {
                                    checkList.Add(new ControlDataInfo() { Value = item.EmployeeTypeID, Text = item.EmployeeName });
                                }
                            }
                        }
                        else
                        {
                            DataTable dt = levelManager.GetCheckAndSignEmployee(statusId.Value, salesTask.Style);
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dt.Rows)
                                {
                                    // Convert.ToInt32 throws on a DBNull Style, which reaches the
                                    // error page.
                                    var styleType = (ZalvoLio.Model.FlowUseType)Convert.ToInt32(dr["Style"]);

                                    // Rows with style Signatary go to checkList and Receiver rows
                                    // go to signList; other styles are ignored.
                                    if (styleType == ZalvoLio.Model.FlowUseType.Signatary)
                                    {
                                        checkList.Add(new ControlDataInfo() { Value = dr["TypeID"].ToString(), Text = dr["Name"].ToString() });
                                    }
                                    else if (styleType == ZalvoLio.Model.FlowUseType.Receiver)
                                    {
                                        signList.Add(new ControlDataInfo() { Value = dr["TypeID"].ToString(), Text = dr["Name"].ToString() });
                                    }
                                }
                            }
                        }
                        base.ViewBag.checkList = checkList;
                        base.ViewBag.signList = signList;
                    }
                }
                // The level list is always loaded, whatever the CheckAndSign setting.
                base.ViewBag.TaskLeveList = new SaleTaskLevelManager(base.CurrentUserInfo).GetSaleTaskLevelList(salesTask.Style, false);
                // This is the settled status, not the raw query value.
                base.ViewBag.StatusID = statusId;
                base.ViewBag.StatusInfo = statusInfo;
                base.ViewBag.SalesTaskInfo = salesTask;
                base.ViewBag.RecordInfo = recordInfo;
                List<ControlDataInfo> receiverLst = new List<ControlDataInfo>();
                UserExperienceManager uManager = new UserExperienceManager(base.CurrentUserInfo);
                var items = uManager.GetUserFavoriteData(CrmBizObjectType.DbModule, "", FavoriteDataType.Normal);
                if (items != null)
                {
                    // Name and TypeId are read by reflection; an item without either property
                    // gives a null PropertyInfo, and the GetValue call then throws.
                    foreach (dynamic item in items)
                    {
                        Type t = item.GetType();
                        System.Reflection.PropertyInfo nameProperty = t.GetProperty("Name");
                        var name = nameProperty.GetValue(item, null);
                        System.Reflection.PropertyInfo typeIdProperty = t.GetProperty("TypeId");
                        var typeId = typeIdProperty.GetValue(item, null);
                        receiverLst.Add(new ControlDataInfo { Text = name, Value = typeId });
                    }
                }
                ViewBag.ReceiverLst = receiverLst;

                var lastToSchedule = uManager.GetUserFavoriteSingleData(CrmBizObjectType.SALETASKRECORD, "", FavoriteDataType.Last);
                // With no saved last choice the view gets the string "0".
                base.ViewBag.ToSchedule = lastToSchedule == null ? "0" : lastToSchedule;

                return View();
            }
            catch (Exception ex)
            {
                // Every failure, including the status guard above, is turned into a redirect
                // carrying only the exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
