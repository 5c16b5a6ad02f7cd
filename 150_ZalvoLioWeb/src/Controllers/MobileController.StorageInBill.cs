/*
 * Serves the mobile detail page for one office-product storage-in bill. A single GET action copies
 * the navigation parameters into ViewBag. It asks the rights manager for the caller's rights on
 * the bill and uses the Audit and SignPerson flags to decide which actions the view shows. It then
 * loads the custom product detail field names, the bill's product list, related objects and
 * comments, and renders the bill info as the view model. Any exception redirects to the error page
 * with its message.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ZalvoLio.BLL;
using ZalvoLio.CheckAndSign;
using ZalvoLio.Comment;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Mobile;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Newtonsoft.Json;
using DoddleReport;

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
            // Every load step sits inside this try, so a failure in any of them produces an error
            // page instead of a partly filled view.
            try
            {
                ViewBag.ReturnUrl = returnUrl;
                ViewBag.ReturnPage = returnPage;
                ViewBag.ToDoType = toDoType;
                ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;
                RightManager rightManager = new RightManager();
                int opRight;
                string creatorTypeId;
                // The record-level right comes back as an int bit set through opRight;
                // creatorTypeId is filled but not read in this action.
                rightManager.GetSingleRecordRight(CrmBizObjectType.OfficeProductStorageBill, RightModuleOpType.Modify, RightModuleViewType.BillStorageDetailView, typeid.ToString(), out opRight, out creatorTypeId);
                OperationRightType right = (OperationRightType)opRight;
                //操作权限 根据权限来决定操作的展现
                ViewBag.isCheck = (right & OperationRightType.Audit) == OperationRightType.Audit;
                ViewBag.isSign = (right & OperationRightType.SignPerson) == OperationRightType.SignPerson;
                //得到自定义详情字段列表
                ViewBag.DetailFields = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Products, FieldTemplateKeyType = FieldTemplateKeyType.BillDetail, TemplateId = 1 }, new List<string>() { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_PRICE", "TAG_COMMODITY_UNIT" });
                ZalvoLio.OA.OfficeProductStorageInBillManager inbillMgr = new ZalvoLio.OA.OfficeProductStorageInBillManager();
                ViewBag.ProductList = inbillMgr.GetProductList(typeid);
                BuildCoObjects(CrmBizObjectType.OfficeProductStorageBill, typeid);
                ViewBag.IsAdmin = CurrentUserInfo.IsAdmin;
                ViewBag.CommentList = GetOACommentList(CrmBizObjectType.OfficeProductStorageBill, typeid.ToString());
                // The bill info is loaded last and passed as the model; the ViewBag entries above
                // are all set before View is called.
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
