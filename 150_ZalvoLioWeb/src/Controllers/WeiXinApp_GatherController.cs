/*
 * Serves the WeChat app detail page for one gather record. CheckHasMoudle adds a module check on
 * top of the base check. GatherDetail loads the record and asks RightManager for the user's rights
 * on it. Which right lookup is used depends on whether the record is an order or an invoice
 * gather. It turns those rights into audit and sign flags, fills the check and sign lists through
 * GetGatherRelationCheckSign, and marks related messages as read. Any exception on the way sends
 * the user to the error page with its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.Web.Models;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Business.GatherManager;
using ZalvoLio.PubBusiness.CoObject;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 微信应用汇总分析Controller
    /// </summary>
    public class WeiXinApp_GatherController : CRMWeiXinBaseController
    {
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();

            ModuleValidateManager moduleManager = ModuleValidateManager.Instance;
            // The user is let through if either gather module is valid for their type; the
            // exception is thrown only when both are invalid.
            if (!moduleManager.IsValid(SoftWareMoudle.Gather, CurrentUserInfo.TypeID) && !moduleManager.IsValid(SoftWareMoudle.GatherD, CurrentUserInfo.TypeID))
            {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledGatherModule, null, -1);
            }
        }

        /// <summary>
        /// 获得类型详细信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult GatherDetail(int typeId)
        {
            try
            {
                if (!UserExists())
                {
                    // An unknown user gets a null result, so no view is rendered and no record is
                    // loaded.
                    return null;
                }
                GatherManager bll = new GatherManager(CurrentUserInfo);
                GatherInfo model = bll.GetDetails(typeId);
                RightManager rightBll = new RightManager(CurrentUserInfo);
                int right = 0;
                OperationRightType opRight;
                string creatorTypeId = "";
                // The gather type decides which business object, operation and view type the
                // single-record right lookup uses; the record id is passed as a string.
                if (model.GatherType==GatherType.Order)
                {
                    rightBll.GetSingleRecordRight(CrmBizObjectType.Order, RightModuleOpType.View, RightModuleViewType.WeiXinAppGatherDetail, typeId.ToString(), out right, out creatorTypeId);
                    // The returned integer is a bit mask cast to the flags enum, so several rights
                    // can be set at once.
                    opRight = (OperationRightType)right;
                }
                else if (model.GatherType == GatherType.Invoice)
                {
                    rightBll.GetSingleRecordRight(CrmBizObjectType.INVOICE, RightModuleOpType.InvoiceView, RightModuleViewType.WeiXinAppInvoiceGatherDetail, typeId.ToString(), out right, out creatorTypeId);
                    opRight = (OperationRightType)right;
                }
                else
                    throw new Exception("类型错误。");
                // Each flag is tested on its own bit, so isCheck is true whenever the Audit bit is
                // present, whatever other bits are set.
                ViewBag.isCheck = ((opRight & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = ((opRight & OperationRightType.SignPerson) == OperationRightType.SignPerson);

                // 获取合并审核签名相关的对象
                GetGatherRelationCheckSign(typeId.ToString(), model);
                // 处理消息查看状态
                UpdateMessageReadState(CrmBizObjectType.Gather, typeId.ToString());
                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取合并审核签名对象视图的ViewBag数据。
        /// </summary>
        /// <param name="typeId">对象主键IDs</param>
        /// <param name="model">汇总对象</param>
        private void GetGatherRelationCheckSign(string typeId, GatherInfo model)
        {
            int checkId = 0;
            int signId = 0;

            // Gets the check and sign co-workers for this record and the current employee; checkId
            // and signId come back as out values and go straight into ViewBag.
            List<FlowCoEmployeeInfo> coList = new FlowCoEmployeeManager(CrmBizObjectType.Order, CurrentUserInfo).GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            List<CheckSignModel> checkList = new List<CheckSignModel>();
            List<CheckSignModel> signList = new List<CheckSignModel>();

            foreach (var co in coList)
            {
                // The two type tests are independent, so an entry goes to one list, or to neither
                // if its type is neither Check nor Sign.
                if (co.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    checkList.Add(new CheckSignModel()
                    {
                        TypeID = co.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetCheckAnndxInfo(co, AppName, CrmBizObjectType.Order, typeId, model.CreatorName, model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject)
                    });
                }

                if (co.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    signList.Add(new CheckSignModel()
                    {
                        TypeID = co.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetCheckAnndxInfo(co, AppName, CrmBizObjectType.Order, typeId, model.CreatorName, model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject)
                    });
                }
            }

            // Both lists are always assigned, empty when no co-workers match, so the view never
            // sees them unset.
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;
        }
    }
}
