#region

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ZalvoLio.Archive;
using ZalvoLio.BLL;
using ZalvoLio.CheckAndSign;
using ZalvoLio.Comment;
using ZalvoLio.DAL;
using ZalvoLio.Frame.BehindTask.Catch;
using ZalvoLio.Frame.BehindTask.Tools;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Security.Core;
using ZalvoLio.HR;
using ZalvoLio.Market.Core;
using ZalvoLio.Mobile;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.ProductModules.ActivityCore;
using ZalvoLio.ProductModules.ActivityModel;
using ZalvoLio.ProductModules.AsyncTask.Task;
using ZalvoLio.ProductModules.BusinessObject.Approval.Model;
using ZalvoLio.ProductModules.BusinessObject.Approval.TempLate;
using ZalvoLio.ProductModules.BusinessObject.CostRebate.Core;
using ZalvoLio.ProductModules.BusinessObject.CostRebate.Task;
using ZalvoLio.ProductModules.BusinessObject.MarketActivity.Core;
using ZalvoLio.ProductModules.BusinessObject.MarketActivity.Model;
using ZalvoLio.ProductModules.BusinessObject.Meeting.Core;
using ZalvoLio.ProductModules.BusinessObject.Meeting.Model;
using ZalvoLio.ProductModules.CORE;
using ZalvoLio.ProductModules.ModuleCoreController.Calendar.OnDayView;
using ZalvoLio.ProductModules.ModuleCoreController.Internal;
using ZalvoLio.ProductModules.ModuleCoreController.PendingApproval;
using ZalvoLio.ProductModules.ModuleCoreController.Personnel;
using ZalvoLio.ProductModules.ModuleCoreController.Reports.Financial;
using ZalvoLio.ProductModules.ModuleCoreController.Reports.Sales;
using ZalvoLio.ProductModules.ModuleCoreController.Role.Mobile;
using ZalvoLio.ProductModules.ModuleCoreController.Task;
using ZalvoLio.ProductModules.ModuleCoreController.WorkFlow;
using ZalvoLio.ProductModules.ModuleCoreController.WorkFlow.ViewModel;
using ZalvoLio.ProductModules.ModuleDataStruct.Dataview;
using ZalvoLio.ProductModules.ModuleDataStruct.Field.Domain;
using ZalvoLio.ProductModules.QualityReport;
using ZalvoLio.ProductModules.QualityReport.Model;
using ZalvoLio.ProductModules.SchedulerTask.Core;
using ZalvoLio.ProductModules.ScheduleTask.Core;
using ZalvoLio.ProductModules.SnailTask;
using ZalvoLio.ProductModules.SystemReport;
using ZalvoLio.ProductModules.Workflow;
using ZalvoLio.Report;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Newtonsoft.Json;
using DataDictListModel = ZalvoLio.Model.DataDictListModel;
using DepartmentInfoModel = ZalvoLio.Model.DepartmentInfoModel;
using DictionaryEntryModel = ZalvoLio.Model.DictionaryEntryModel;
using DoddleReport;
using DoddleReport.Web;
using FrameListInfoExtension = ZalvoLio.Model.FrameListInfoExtension;
using FrameListInfoModel = ZalvoLio.Model.FrameListInfoModel;
using StageModel = ZalvoLio.ProductModules.BusinessObject.Opportunity.Model.StageModel;
using VacationApplyModel = ZalvoLio.Model.VacationApplyModel;
using WorkflowLog = ZalvoLio.ProductModules.WorkflowLog;

#endregion

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController  
    {

        #region 库存单据详情
        /// <summary>
        /// 库存单据详情
        /// </summary>
        /// <param name="typeid">对象Id</param>
        /// <param name="returnUrl">待办列表返回的页面</param>
        /// <param name="returnPage">返回待办类型</param>
        /// <param name="toDoType">待办类型标记</param>
        /// <param name="IsOnlyIncludeNotReadMessage">是否只包含未读消息</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult StorageInBillDetail(int typeid, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            try
            {
                ViewBag.ReturnUrl = returnUrl;
                ViewBag.ReturnPage = returnPage;
                ViewBag.ToDoType = toDoType;
                ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;
                ZalvoLio.BLL.RightManager reightManager = new RightManager();
                int r1;
                string r2;
                reightManager.GetSingleRecordRight(CrmBizObjectType.OfficeProductStorageBill, RightModuleOpType.Modify, RightModuleViewType.BillStorageDetailView, typeid.ToString(), out r1, out r2);
                OperationRightType r = (OperationRightType)r1;
                //操作权限 根据权限来决定操作的展现
                ViewBag.isCheck = (r & OperationRightType.RightCheck) == OperationRightType.RightCheck;
                ViewBag.isSign = (r & OperationRightType.RightSign) == OperationRightType.RightSign;
                //得到自定义详情字段列表
                ViewBag.DetailFields = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Products, FieldTemplateKeyType = FieldTemplateKeyType.BillDetail, TemplateId = 1 }, new List<string>() { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_PRICE", "TAG_COMMODITY_UNIT" });
                ZalvoLio.OA.OfficeProductStorageInBillManager inbillMgr = new ZalvoLio.OA.OfficeProductStorageInBillManager();
                ViewBag.ProductList = inbillMgr.GetProductList(typeid);
                BuildCoObjects(CrmBizObjectType.OfficeProductStorageBill, typeid);
                ViewBag.IsAdmin = CurrentUserInfo.IsAdmin;
                ViewBag.CommentList = GetOACommentList(CrmBizObjectType.OfficeProductStorageBill, typeid.ToString());
                var inBillInfo = inbillMgr.GetBillInfo(typeid);
                return View(inBillInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        #endregion
    }
    }
