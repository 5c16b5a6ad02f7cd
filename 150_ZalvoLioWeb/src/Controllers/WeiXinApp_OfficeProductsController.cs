/*
 * Serves WeChat detail pages for office-product stock-in and stock-out bills. Each detail action
 * checks the user and loads the bill through its manager. It then calls BuildCoObjects to fill the
 * approver and signer lists and flags in ViewBag, and combines those flags with the bill's check
 * state and a per-record right mask to decide whether the viewer may approve or sign. It also sets
 * the commodity detail field names and the bill's product list, marks the related message read and
 * renders the bill. Any exception becomes a redirect to the error page.
 */
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Business.OA;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Frame.Const;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.PubBusiness.RightManage;

namespace ZalvoLio.Web.Controllers
{
	public class WeiXinApp_OfficeProductsController : CRMWeiXinBaseController
	{
        /// <summary>
        /// 检查系统是否有办公用品模块
        /// </summary>
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
            // Access is refused in two cases: when the Essence CRM edition flag is set, even if
            // the module is licensed, and when the office-product module is not valid for the
            // user's type.
            if ((ModuleValidateManager.Instance.IsEssenceCRM) || !ModuleValidateManager.Instance.IsValid(SoftWareMoudle.OfficeProductManage, CurrentUserInfo.TypeID))
            {
                throw new ZalvoLio.Common.Exception.BusinessException(ZalvoLio.Common.Resources.UILang.Base.CRMVersion_DisabledOAModule, null);
            }
        }

		/// <summary>
		/// 明细
		/// </summary>
		/// <param name="typeId">单据ID</param>
		/// <returns></returns>
		[HttpGet]
		public ActionResult OfficeProductStorageInBillDetail(int typeId)
		{
			try
			{
				// With no current user the action returns null instead of a view or an error page.
				if (!this.UserExists())
					return null;

				ZalvoLio.OA.OfficeProductStorageInBillManager mgr = new ZalvoLio.OA.OfficeProductStorageInBillManager();

				ZalvoLio.OA.OfficeProductStorageInBillInfo model = mgr.GetBillInfo(typeId);

				// This call must come before the isCheck and isSign lines, because they read
				// ViewBag.IsCheckor and IsSignPerson, which it sets. The creation time is passed
				// as text, for example "2020-03-05 14:07:09".
				this.BuildCoObjects(CrmBizObjectType.OA_OfficeProductStorageInBill, typeId, model.CreatorName, model.CreateTime.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject);



                // EnabledFY is true only when the financial module is among the modules the user's
                // type has rights to; the stock-out action does not set it.
                ViewBag.EnabledFY = ModuleValidateManager.Instance.ModulesOfHasRight(this.CurrentUserInfo.TypeID).Contains(SoftWareMoudle.FinancialManagement);
                //操作敏感权限
                RightManager rightMgr = new RightManager(this.CurrentUserInfo);
                int rightValue = 0;
                string creatorTypeId = "";
                // rightValue receives the user's operation-right bit mask for this one bill;
                // creatorTypeId is filled but not used afterwards.
                rightMgr.GetSingleRecordRight(CrmBizObjectType.OA_OfficeProductStorageInBill, RightModuleOpType.OfficeProductStorageInBillDetail, RightModuleViewType.OfficeProductStorageInBillDetailDefView, typeId.ToString(), out rightValue, out creatorTypeId);
                // The mask is tested bit by bit below. A mask with View but without SignPerson can
                // make isCheck true while isSign stays false, and once the bill is CheckPass both
                // are false whatever the mask holds.
                OperationRightType moduleOpRight = (OperationRightType)rightValue;

			

				//是否查看为经办人，查看大图
				ViewBag.isCheck = model.CheckState != CheckStateType.CheckPass && ViewBag.IsCheckor && (moduleOpRight & OperationRightType.View) == OperationRightType.View;
				//是否经办人签字、查看大图
				ViewBag.isSign = model.CheckState != CheckStateType.CheckPass && ViewBag.IsSignPerson && (moduleOpRight & OperationRightType.SignPerson) == OperationRightType.SignPerson;
				// The stock-in page asks for four commodity tags, including price, while the
				// stock-out page asks for three and leaves out price.
				ViewBag.DetailFields = new TemplateFieldManager(this.CurrentUserInfo).GetFieldNameDicts(
				    new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.CommodityStock, FieldTemplateKeyType = FieldTemplateKeyType.CommodityDetail, TemplateId = 1 },//不是模板，用于标记列表字段的id
					new List<string>() { 
					"TAG_COMMODITY_SERIALNUMBER",
					"TAG_COMMODITY_NAME",
                    "TAG_COMMODITY_PRICE",
					"TAG_COMMODITY_UNIT"});
				// The stock-in view reads its products from priceProductList, while the stock-out
				// view uses ProductList.
				ViewBag.priceProductList = mgr.GetProductList(typeId);

				//消息已读状态更新
				this.UpdateMessageReadState(CrmBizObjectType.OA_OfficeProductStorageInBill, typeId.ToString());

				return View(model);
			}
			catch (Exception ex)
			{
				// Only the exception message is passed on, so a failure anywhere above, from
				// loading the bill to marking the message read, shows the error page.
				return base.RedirectToErrorPage(ex.Message);
			}
		}


        /// <summary>
        /// 明细
        /// </summary>
        /// <param name="typeId">单据ID</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult OfficeProductStorageOutBillDetail(int typeId)
        {
            try
            {
                if (!this.UserExists())
                    return null;

                // Unlike the stock-in manager, this manager is built with the current user info.
                OfficeProductStorageOutBillManager mgr = new OfficeProductStorageOutBillManager(this.CurrentUserInfo);

                OfficeProductStorageOutBillInfo model = mgr.GetBillInfo(typeId);

                this.BuildCoObjects(CrmBizObjectType.OA_OfficeProducStorageOutBill, typeId, model.CreatorName, model.CreateTime.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject);
                //操作敏感权限
                RightManager rightMgr = new RightManager(this.CurrentUserInfo);
                int rightValue = 0;
                string creatorTypeId = "";
                rightMgr.GetSingleRecordRight(CrmBizObjectType.OA_OfficeProducStorageOutBill, RightModuleOpType.OfficeProductStorageOutBillDetail, RightModuleViewType.OfficeProductStorageOutBillDetailDefView, typeId.ToString(), out rightValue, out creatorTypeId);
                OperationRightType moduleOpRight = (OperationRightType)rightValue;


                //是否查看为经办人，查看大图
                ViewBag.isCheck = model.CheckState != CheckStateType.CheckPass && ViewBag.IsCheckor && (moduleOpRight & OperationRightType.View) == OperationRightType.View;
                //是否经办人签字、查看大图
                ViewBag.isSign = model.CheckState != CheckStateType.CheckPass && ViewBag.IsSignPerson && (moduleOpRight & OperationRightType.SignPerson) == OperationRightType.SignPerson;
                ViewBag.DetailFields = new TemplateFieldManager(this.CurrentUserInfo).GetFieldNameDicts(
                    new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.CommodityStock, FieldTemplateKeyType = FieldTemplateKeyType.CommodityDetail, TemplateId = 1 },//不是模板，用于标记列表字段的id
                    new List<string>() { 
					"TAG_COMMODITY_SERIALNUMBER",
					"TAG_COMMODITY_NAME",
					"TAG_COMMODITY_UNIT" });
                // Stored under ProductList, not priceProductList as in the stock-in action.
                ViewBag.ProductList = mgr.GetProductList(typeId);

                //消息已读状态更新
                this.UpdateMessageReadState(CrmBizObjectType.OA_OfficeProducStorageOutBill, typeId.ToString());

                return View(model);
            }
            catch (Exception ex)
            {
                return base.RedirectToErrorPage(ex.Message);
            }
		}

		/// <summary>
		/// 初始化审批、签字信息
		/// </summary>
		/// <param name="billtype"></param>
		/// <param name="billid"></param>
		private void BuildCoObjects(CrmBizObjectType billtype, int billid, string creatorName, string createDate, string subject)
		{
			//经办人是否可审批
			ViewBag.IsCheckor = false;
			//经办人是否可签字
			ViewBag.IsSignPerson = false;

			// Both lists start empty, so the view still gets empty lists when there is no flow
			// data or the flow has no approvers or signers.
			List<CheckSignModel> checkList = new List<CheckSignModel>();
			List<CheckSignModel> signList = new List<CheckSignModel>();

			CheckAndSignManager mgr = new CheckAndSignManager(billtype, billid.ToString(), this.CurrentUserInfo);
			// FlowIsStart comes straight from the manager; the approver and signer lists are
			// filled independently of it.
			ViewBag.FlowIsStart = mgr.FlowIsStart();
            CoCheckAndSignList signObj = mgr.GetEmployeeList();

			if (signObj != null)
			{
				#region 审批权限处理
				if (signObj.CoCheckList != null && signObj.CoCheckList.Count > 0)
				{
					// Each approver becomes a model holding the employee type ID and annex info
					// built from the bill type, ID, creator, creation time and subject.
					foreach (var itemCheck in signObj.CoCheckList)
					{
						checkList.Add(new CheckSignModel
						{
							TypeID = itemCheck.EmplyeeTypeID,
                            AnnexInfo = ViewHelper.GetCheckAnndxInfo(itemCheck, AppName, billtype, billid.ToString(), creatorName, createDate,subject)
						});
					}

					// The viewer counts as a pending approver only if listed with a null or
					// CheckBefore state; an entry that has already been acted on gives false.
					ViewBag.IsCheckor = signObj.CoCheckList.Find(item => item.EmplyeeTypeID == this.CurrentUserInfo.TypeID && (item.CheckState == null || item.CheckState == CheckStateType.CheckBefore)) != null;
				}
				#endregion

				#region 签字权限处理
				if (signObj.CoSignList != null && signObj.CoSignList.Count > 0)
				{
					// Signers are wrapped the same way as approvers, but their annex info comes
					// from the signing helper.
					foreach (var itemSign in signObj.CoSignList)
					{
						signList.Add(new CheckSignModel
						{
							TypeID = itemSign.EmplyeeTypeID,
                            AnnexInfo = ViewHelper.GetSignAnnexInfo(itemSign, AppName, billtype, billid.ToString(), creatorName, createDate,subject)
						});
					}

					// The viewer counts as a pending signer only if listed with a null or
					// SignState NotSigned; having signed already gives false.
					ViewBag.IsSignPerson = signObj.CoSignList.Find(item => item.EmplyeeTypeID == this.CurrentUserInfo.TypeID && (item.SignState == null || item.SignState == SignActionType.NotSigned)) != null;
				}
				#endregion
			}

			// These are assigned on every call, replacing any earlier values, so a view can always
			// read them as lists.
			ViewBag.checkList = checkList;
			ViewBag.signList = signList;
		}

	}
}
