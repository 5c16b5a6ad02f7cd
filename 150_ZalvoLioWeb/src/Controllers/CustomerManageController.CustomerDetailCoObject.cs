/*
 * Supplies two POST actions for a customer's detail page: one loads the data behind a detail
 * sub-panel, and one moves a comma-separated batch of customers to the public pool. The panel
 * action picks a data-access query by the requested object type, keyed by the customer id, and
 * sets ViewBag values the partial view can read. Any exception there is caught into
 * ViewBag.ErrorMessage, and the same view is still rendered. The batch action returns JSON, either
 * a success summary or the caught exception.
 */
using ZalvoLio.BLL;
using ZalvoLio.CheckAndSign;
using ZalvoLio.DAL;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 客户管理控制器
    /// </summary>
    public partial class CustomerManageController : CustomerManageBaseController
    {
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetCustomerDetailCoObjectPartial(string typeid, InterunitDetailObjectType type)
        {
            // Reset to empty first, so an empty message means the load did not fail.
            ViewBag.ErrorMessage = string.Empty;
            ViewBag.ObjectType = type;
            // Stays null when the type matches no branch, or when the query throws before
            // assigning it, so the view can receive a null model.
            object model = null;
            try
            {
                InterunitManageDAL dal = new InterunitManageDAL();
                // These four types share one query, which is told the type and returns a single
                // status record instead of a list.
                if (type == InterunitDetailObjectType.Plan
                    || type == InterunitDetailObjectType.Finance
                    || type == InterunitDetailObjectType.Outline || type == InterunitDetailObjectType.Summary)
                {
                    model = dal.SelectInterunitSingleStatus(typeid, type);
                }
                else
                {
                    switch (type)
                    {
                        case InterunitDetailObjectType.ChangeItems: //数据变更
                            // Each flag is true only when that module is among those the current
                            // user has rights to.
                            var rightList = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                            ViewBag.EnabledRC = rightList.Contains(SoftWareMoudle.RC_Moudle); //录音
                            ViewBag.EnabledBJ = rightList.Contains(SoftWareMoudle.BJ_Moudle);
                            ViewBag.EnabledHT = rightList.Contains(SoftWareMoudle.HT_Moudle); //合同
                            ViewBag.EnabledFY = rightList.Contains(SoftWareMoudle.FY_Moudle);       //费用
                            ViewBag.EnabledFW = rightList.Contains(SoftWareMoudle.Service);   //服务
                            ViewBag.EnabledHD = rightList.Contains(SoftWareMoudle.Activity);
                            ViewBag.EnabledKH = rightList.Contains(SoftWareMoudle.Customer);
                            ViewBag.EnabledMB = rightList.Contains(SoftWareMoudle.MB_Moudle);
                            ViewBag.EnabledGZL = rightList.Contains(SoftWareMoudle.MyTask);
                            ViewBag.EnabledGSPT = rightList.Contains(SoftWareMoudle.GSPT_Moudle);
                            ViewBag.EnabledXS = rightList.Contains(SoftWareMoudle.Sales);
                            // Fixed arguments 1 and 30 are passed to the change-list query.
                            model = dal.SelectNewChangeList(typeid, 1, 30);
                            break;
                        case InterunitDetailObjectType.CallLog:
                            InterunitAnalyzeManageDAL analyzeDal = new InterunitAnalyzeManageDAL();
                            // The filter leaves receiver and telephone empty and sets a time
                            // window from ten years before now up to now, with both ends read from
                            // DateTime.Now when the request runs.
                            model = analyzeDal.SelectCoCallerList(typeid, new InterunitCallerFilter { Receiver = string.Empty, Telphone = string.Empty, CallMaxTime = DateTime.Now, CallMinTime = DateTime.Now.AddYears(-10) });
                            break;
                        case InterunitDetailObjectType.Linkman:
                            // Only the listed linkman tags are fetched, from template 1, for the
                            // linkman object type.
                            ViewBag.linkmanfields = new TemplateFieldManager().GetFieldsRange(new FieldTemplateFilterBase()
                            {
                                CobjectType = CrmBizObjectType.LinkMan,
                                TemplateId = 1,
                            }, new List<string> { "TAG_LINKMAN_NAME", "TAG_LINKMAN_SEX", "TAG_LINKMAN_JOB", "TAG_LINKMAN_MOBILEPHONE", "TAG_LINKMAN_QQ", "TAG_LINKMAN_OFFICEEMAIL", "TAG_LINKMAN_PERSONEMAIL", "TAG_LINKMAN_CLASSIFICATION1", "TAG_LINKMAN_OFFICEPHONE", "TAG_LINKMAN_CALL" }, true);
                            var mailSettingList = new MailSettingManager().GetList("");
                            // Stays -1 when no mailbox is marked default. The loop does not stop
                            // at the first match, so if several are marked default the last one
                            // wins.
                            ViewBag.MailBoxId = -1;
                            foreach (var mail in mailSettingList)
                            {
                                if (mail.IsDefaultMail)
                                {
                                    ViewBag.MailBoxId = mail.ID;
                                }
                            }
                            model = new LinkManManageDAL().SelectLinkManList(typeid, 10);
                            break;
                        case InterunitDetailObjectType.Bulletin: //客户公海，信息流转，公告
                            // This case and the ones after it all pass the Customer type, the
                            // customer id, 10 and -1. The last argument is 30 in each, except
                            // Activity, which passes 20.
                            model = dal.SelectCoInterunitList(CrmBizObjectType.Customer, typeid, 10, -1, 30);
                            break;
                        case InterunitDetailObjectType.Task:
                            var taskdal = new SalesTaskManagerDAL();
                            model = taskdal.SelectCoSalesTaskList(CrmBizObjectType.Customer, typeid, 10, -1, 30);
                            break;
                        case InterunitDetailObjectType.Log:
                            var logdal = new SalesLogManagerDAL();
                            model = logdal.SelectCoSalesRegisterList(CrmBizObjectType.Customer, typeid, 10, -1, 30);
                            break;
                        case InterunitDetailObjectType.Activity:
                            var activityDal = new ActivityManagerDAL();
                            model = activityDal.SelectCoActivityList(CrmBizObjectType.Customer, typeid, 10, -1, 20);
                            break;
                        case InterunitDetailObjectType.Fee:
                            var feeDal = new FeeManagerDAL();
                            model = feeDal.SelectCoFeeList(CrmBizObjectType.Customer, typeid, 10, -1, 30);
                            break;
                        case InterunitDetailObjectType.Service:
                            var serviceDal = new ServiceManagerDAL();
                            model = serviceDal.SelectCoService(CrmBizObjectType.Customer, typeid, 10, -1, 30);
                            break;
                        case InterunitDetailObjectType.ProPrice:
                            var priceDal = new PriceManagerDAL();
                            model = priceDal.SelectCoPriceList(CrmBizObjectType.Customer, typeid, 10, -1, 30);
                            break;
                        case InterunitDetailObjectType.Contract:
                            var contractDal = new ContractManagerDAL();
                            model = contractDal.SelectCoContractList(CrmBizObjectType.Customer, typeid, 10, -1, 30);
                            break;
                        case InterunitDetailObjectType.Schedule:
                            var scheduleDal = new ScheduleManageDAL();
                            model = scheduleDal.SelectCoScheduleList(CrmBizObjectType.Customer, typeid, 10, -1, 30);
                            break;
                        case InterunitDetailObjectType.MyTask:
                            var myTaskDal = new MyTaskManageDAL();
                            model = myTaskDal.SelectCoMyTaskList(CrmBizObjectType.Customer, typeid, 10, -1, 30);
                            break;
                        case InterunitDetailObjectType.Opinion:
                            var opinionDal = new FormManagerDAL();
                            model = opinionDal.SelectCoFormList(CrmBizObjectType.Customer, typeid, 10, -1, 30);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept, and execution falls through to render the view with
                // whatever the model held when the exception was thrown.
                ViewBag.ErrorMessage = ex.Message;
            }
            return View("CustomerDetailCoObjectPartial", model);
        }

        /// <summary>
        /// 批量将客户放入公海
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult MarkRemove(string typeId)
        {
            try
            {
                // Blank input gives an empty list. Otherwise the ids are split on commas with no
                // trimming, so "a, b" yields " b", and ",," keeps empty entries.
                var typeIdArray = string.IsNullOrWhiteSpace(typeId) ? new List<string>() : typeId.Split(',').ToList();
                var bll = new InterunitManager();
                List<string> lst = null;
                // The out parameter receives the customers the manager reports as lacking the
                // right to be removed.
                bll.MarkRemove(typeIdArray, out lst);
                // A single-customer request with a rejection becomes an error response. For a
                // batch, partial failure is reported in the JSON instead. For example, with three
                // ids and one rejected, the result has Success true, NoEditRight 1, and a tip
                // naming the rejected customer.
                if (lst.Count > 0 && typeIdArray.Count == 1)
                {
                    throw new CrmRightException(ViewHelper.GetNoRemoveRightObjNameTip(CrmBizObjectType.Customer, lst), null, -1);
                }
                // NoTransTip is null when nothing was rejected.
                return CrmJson(new { Success = true, NoEditRight = lst.Count, NoTransTip = lst.Count > 0 ? ViewHelper.GetNoEditRightObjNameTip(CrmBizObjectType.Customer, lst) : null });
            }
            catch (Exception ex)
            {
                // The rights exception thrown above lands here too, along with any failure from
                // splitting or the manager, and all of them are returned as JSON.
                return CrmJson(ex);
            }
        }
    }
}
