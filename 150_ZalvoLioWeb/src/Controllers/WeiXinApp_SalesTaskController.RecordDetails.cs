/*
 * Builds two detail pages for sales data: a sales task record page with its co-check and co-sign
 * participants, and a sales register page with template-driven field lists and product lines. Each
 * action returns null when UserExists fails and sends any exception's message to the error page
 * through RedirectToErrorPage. The record page gets its check and sign data only when the record
 * has a check status. The register page loads the default template's detail fields, adds product
 * detail columns when the template has the product tag, then loads the record and its products.
 * ChangeStyle fills a task's StyleName from a tree lookup.
 */
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_SalesTaskController : CRMWeiXinAppBaseController
    {
        // GET: /WeiXinApp_SalesTask/

        [HttpGet]
        public ActionResult SaleTaskRecordDetail(int typeId)
        {

            try
            {
                // The empty result is returned before any manager is created, so nothing is loaded
                // without a current user.
                if (!UserExists())
                    return null;

                LoginUserInfo currentUser = this.CurrentUserInfo;

                SalesTaskManager bll = new SalesTaskManager(currentUser);

                SalesTaskRecordInfo model = bll.GetSalesTaskRecord(typeId);
                // A null record throws here, and the catch turns that into an error-page redirect.
                // When CheckStatus is null, checkId, AllowCheck, signId, AllowSign and the two
                // lists are never set on ViewBag.
                if (model.CheckStatus != null)
                {
                    int bCheckId = 0;
                    int bSignId = 0;

                    List<CheckSignModel> checkList = new List<CheckSignModel>();
                    List<CheckSignModel> signList = new List<CheckSignModel>();

                    FlowCoEmployeeManager cobll = new FlowCoEmployeeManager(CrmBizObjectType.SaleTaskRecord, currentUser);
                    // The two out values are later matched against entry IDs to find the current
                    // user's own check and sign entries.
                    List<FlowCoEmployeeInfo> checkAndSignInfo = cobll.GetCoCheckAndSignInfoForEmployee(typeId.ToString(), CurrentUserInfo.TypeID, out bCheckId, out bSignId);

                    ViewBag.checkId = bCheckId;

                    FlowCoEmployeeInfo infoChk = checkAndSignInfo.Find(c => c.ID == bCheckId);

                    // Allowed only when an entry with ID bCheckId exists and its Opinion maps to
                    // Checking. For example, if bCheckId is 0 and no entry has ID 0, Find returns
                    // null and AllowCheck is false.
                    ViewBag.AllowCheck = infoChk != null && CheckActionTypeDBMap.FromDBString(infoChk.Opinion) == CheckActionType.Checking;


                    ViewBag.signId = bSignId;
                    FlowCoEmployeeInfo infoSign = checkAndSignInfo.Find(s => s.ID == bSignId);
                    ViewBag.AllowSign = infoSign != null && SignActionTypeDBMap.FromDBString(infoSign.Opinion) == SignActionType.NotSigned;



                    // Each entry goes to checkList or signList by its FlowCoEmployeeType, and
                    // entries of any other type are dropped.
                    foreach (var item in checkAndSignInfo)
                    {
                        if (item.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                            checkList.Add(new CheckSignModel() { TypeID = item.EmployeeTypeID, AnnexInfo = ViewHelper.GetCheckAnndxInfo(item, AppName, CrmBizObjectType.SaleTaskRecord, typeId.ToString(), "", "", model.SalesTaskSubject) });

                        if (item.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                            signList.Add(new CheckSignModel() { TypeID = item.EmployeeTypeID, AnnexInfo = ViewHelper.GetSignAnnexInfo(item, AppName, CrmBizObjectType.SaleTaskRecord, typeId.ToString(), "", "", model.SalesTaskSubject) });
                    }


                    ViewBag.checkList = checkList;
                    ViewBag.signList = signList;

                }

                return View(model);
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }

        }

        [HttpGet]
        public ActionResult SalesRegisterDetail(string typeId)
        {
            try
            {
                if (!UserExists())
                    return null;

                LoginUserInfo currentUserInfo = this.CurrentUserInfo;

                string creatorTypeId;
                int opRight;
                new RightManager(base.CurrentUserInfo).GetSingleRecordRight(
                    CrmBizObjectType.SalesRegister, RightModuleOpType.CommentView,
                    RightModuleViewType.Detail, typeId, out opRight, out creatorTypeId);

                var currentTemplate = new CRMSystemTemplateManager(currentUserInfo).GetDefaultTemplate(CrmBizObjectType.SalesRegister);
                int templateId = currentTemplate.TempletID;

                SalesRegisterManager bll = new SalesRegisterManager(currentUserInfo);
                var fieldMgr = new TemplateFieldManager(currentUserInfo);

                var condiction = new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.SalesRegister,
                    FieldType = FieldTemplateFieldType.Detail,
                    TemplateId = templateId,
                    TemplateUsedType = FieldTemplateUsedType.Detail
                };
                var items = fieldMgr.GetFieldList(condiction);

                ViewBag.MasterFields = items;

                // The product detail columns are loaded only when the template's detail fields
                // include the TAG_SalesRegister_ProductAll tag.
                bool bProductField = items.Find(item => item.TagObjectName == "TAG_SalesRegister_ProductAll") != null;
                ViewBag.ProductField = bProductField;
                // Set to null first so the view gets null, not a missing value, when there is no
                // product field.
                ViewBag.DetailFields = null;
                if (bProductField)
                {
                    List<ConstDefineCustomSettingInfo> fieldList = fieldMgr.GetDetailFiled(CrmBizObjectType.SalesRegister, templateId, (int)PageType.CrmAdd);
                    if (fieldList != null && fieldList.Count > 0)
                    {
                        // Fields whose IsShowInAdd equals PageType.None are removed, so they are
                        // not shown.
                        fieldList.RemoveAll(item => item.IsShowInAdd == (int)PageType.None);
                    }
                    fieldList = bll.SetProductFiledNames(fieldList);

                    // Sorting comes after SetProductFiledNames, on the list that call returns.
                    fieldList.Sort(bll.SortCoTempleate);
                    ViewBag.DetailFields = fieldList;
                }



                ExchangeLogInfo model = bll.GetDetailBy(typeId);
                List<BillDetailProductInfo> relation = new ProductManager(currentUserInfo).GetProductList(typeId, CrmBizObjectType.SalesRegister);
                ViewBag.priceProductList = relation;
                // This call runs only after the record and its products have loaded, because a
                // load failure jumps to the catch.
                base.UpdateMessageReadState(CrmBizObjectType.SalesRegister, typeId);
                return View(model);

            }

            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }

        private void ChangeStyle(ref SalesTaskInfo model, int templateId)
        {
            // The tree is picked by templateId, and the node name is looked up by model.Style. The
            // result is written back into the model passed by ref.
            model.StyleName = new TreeCommonManagerDAL().SelectNodeName(TreeCommonManager.GetTreeTypeInfo(base.CurrentUserInfo, TreeType.SalesTaskType, templateId, false), model.Style);
        }
    }
}
