/*
 * Serves the read-only detail page for one price record in the WeiXin CRM app. CheckHasMoudle
 * extends the base module check and refuses the Essence edition, and also refuses users whose
 * TypeID has no valid Price module. PriceDetail resolves the default price template and the
 * caller's rights on the record. It then loads the detail model and hands it to
 * GetPriceRelationCheckSign, which adds the check and sign data. Finally it fills ViewBag with
 * master fields, extended fields, form values, line-item fields, products and a value dictionary,
 * and renders the view.
 */
namespace ZalvoLio.Web.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Web.Mvc;
    using ZalvoLio.Business.Flow;
    using ZalvoLio.Business.SystemManage;
    using ZalvoLio.Common;
    using ZalvoLio.Common.Exception;
    using ZalvoLio.Common.Resources;
    using ZalvoLio.Frame.Const;
    using ZalvoLio.Model;
    using ZalvoLio.PubBusiness.CoObject;
    using ZalvoLio.PubBusiness.ProductModules;
    using ZalvoLio.PubBusiness.RightManage;
    using ZalvoLio.PubBusiness.Template;
    using ZalvoLio.Web.Models;
    using ZalvoLio.WeiXinWeb;

    public class WeiXinApp_PriceController : CRMWeiXinBaseController
    {
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
            ModuleValidateManager moduleValidateManager = ModuleValidateManager.Instance;
            // Either condition alone blocks access: an Essence edition is rejected even when the
            // Price module is valid for the user.
            if (moduleValidateManager.IsEssenceCRM || !moduleValidateManager.IsValid(SoftWareMoudle.Price, this.CurrentUserInfo.TypeID))
            {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledPriceModule);
            }
        }

        [HttpGet]
        public ActionResult PriceDetail(string typeId)
        {
            try
            {
                if (!this.UserExists())
                {
                    // With no user the action returns null, not a view or a redirect.
                    return null;
                }
                // Every field query and form-value lookup below uses this one default template id,
                // so all lists describe the same layout.
                int templateId = new CRMSystemTemplateManager(this.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Price, null).TempletID;
                ViewBag.EnabledForm = false;
                RightManager rightManager = new RightManager(this.CurrentUserInfo);
                int operationRight;
                string creatorTypeId;
                // The right comes back as an int bit mask plus the creator's TypeID. Each flag
                // below is tested by mask-and-compare, so a mask holding both Audit and SignPerson
                // sets isCheck and isSign to true.
                rightManager.GetSingleRecordRight(CrmBizObjectType.Price, RightModuleOpType.View, RightModuleViewType.PersonalPrice, typeId, out operationRight, out creatorTypeId);
                OperationRightType operationRightType = (OperationRightType)operationRight;
                ViewBag.isCheck = (operationRightType & OperationRightType.Audit) == OperationRightType.Audit;
                ViewBag.isSign = (operationRightType & OperationRightType.SignPerson) == OperationRightType.SignPerson;
                // Locked fields are visible with the LockView right, and also to the user recorded
                // as the creator of this record.
                ViewBag.SeeSecret = (operationRightType & OperationRightType.LockView) == OperationRightType.LockView || creatorTypeId == this.CurrentUserInfo.TypeID;
                ZalvoLio.BLL.PriceManager priceMgr = new ZalvoLio.BLL.PriceManager();
                PriceDetail detailModel = priceMgr.GetDetailsInfo(typeId);
                // This must follow GetDetailsInfo because the check and sign annex text reads
                // TypeID, CreatorName, CreateDate and Subject from the loaded model.
                this.GetPriceRelationCheckSign(typeId, detailModel);
                TemplateFieldManager templateFiledMgr = new TemplateFieldManager(this.CurrentUserInfo);
                List<ConstDefineCustomSettingInfo> list = templateFiledMgr.GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Price,
                    TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed,
                    TemplateId = templateId
                }, new List<string>
                {
                    "TAG_Price_Excutor",
                    "TAG_Price_Receiver",
                    "TAG_Price_CreatorName",
                    "TAG_Price_CreateDate"
                }, null);
                // Appends an auto-inserted field bound to CheckStatusName, labelled with the
                // literal shown. Its SortOrder is one past the current count: 13 when the template
                // returned 12 fields.
                list.Add(new ConstDefineCustomSettingInfo
                {
                    TagObjectValue = "审批状态",
                    CoTableField = "CheckStatusName",
                    ShowType = FormFieldShowType.AutoInsert,
                    SortOrder = list.Count + 1
                });
                list.Sort(new Comparison<ConstDefineCustomSettingInfo>(priceMgr.SortCoTempleate));
                ViewBag.MasterFields = list;
                // ProductField is true only when some master field's TagObjectName equals the
                // literal label.
                ViewBag.ProductField = (list.Find((ConstDefineCustomSettingInfo item) => item.TagObjectName == "产品") != null);
                ViewBag.Field = priceMgr.GetExtFiledsList(templateId);
                ViewBag.DynamicPropertys = new FormValueManager(this.CurrentUserInfo).GetValue(FormFieldType.Price, templateId, typeId, FormDataType.DetailData);
                List<ConstDefineCustomSettingInfo> detailFields = templateFiledMgr.GetDetailFiled(CrmBizObjectType.Price, templateId, 1);
                // The guard only skips RemoveAll; the list, even if null, still goes on to
                // SetProductFiledNames. Fields whose IsShowInAdd is 0 are dropped.
                if (detailFields != null && detailFields.Count > 0)
                {
                    detailFields.RemoveAll((ConstDefineCustomSettingInfo item) => item.IsShowInAdd == 0);
                }
                // The returned list replaces the local one and is then sorted with the same
                // comparison used for the master fields.
                detailFields = priceMgr.SetProductFiledNames(detailFields);
                detailFields.Sort(new Comparison<ConstDefineCustomSettingInfo>(priceMgr.SortCoTempleate));
                ViewBag.DetailFields = detailFields;
                ViewBag.priceProductList = new ProductManager(this.CurrentUserInfo).GetProductList(typeId, CrmBizObjectType.Price);
                // Every public instance property of PriceDetail is copied into this dictionary.
                // The eight properties in the switch are stored under the key names the view
                // reads, and all others keep their own names. Because Add throws on a repeated
                // key, renamed keys must not match another property's name, or the catch below
                // shows the error page.
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                PropertyInfo[] properties = typeof(PriceDetail).GetProperties(BindingFlags.Instance | BindingFlags.Public);
                foreach (PropertyInfo propertyInfo in properties)
                {
                    string key = string.Empty;
                    switch (propertyInfo.Name)
                    {
                        case "CheckTypeName":
                            key = "OrderOfSign";
                            break;
                        case "PriceAmount":
                            key = "ProvidePriceSum";
                            break;
                        case "PriceStatusName":
                            key = "StatusName";
                            break;
                        case "CoInterunit_Email":
                            key = "Email";
                            break;
                        case "CoInterunit_Fax":
                            key = "CompanyFax";
                            break;
                        case "CoInterunit_Telphone":
                            key = "CompanyTelphone";
                            break;
                        case "CoContact_Name":
                            key = "LinkManName";
                            break;
                        case "InterunitName":
                            key = "CustName";
                            break;
                        default:
                            key = propertyInfo.Name;
                            break;
                    }
                    // PriceDate, Date1 and Date2 keep only the date part as yyyy-MM-dd, and a null
                    // becomes an empty string.
                    if (propertyInfo.Name == "PriceDate" || propertyInfo.Name == "Date1" || propertyInfo.Name == "Date2")
                    {
                        object dateValue = propertyInfo.GetValue(detailModel, null);
                        if (dateValue == null)
                        {
                            dictionary.Add(key, string.Empty);
                        }
                        else
                        {
                            dictionary.Add(key, Convert.ToDateTime(dateValue).ToString("yyyy-MM-dd"));
                        }
                    }
                    else if (propertyInfo.Name == "PriceAmount")
                    {
                        // The amount is formatted as two-decimal currency in the current culture.
                        // Convert.ToDecimal turns a null into 0, so a missing amount shows as zero
                        // currency.
                        dictionary.Add(key, Convert.ToDecimal(propertyInfo.GetValue(detailModel, null)).ToString("C2"));
                    }
                    else
                    {
                        dictionary.Add(key, propertyInfo.GetValue(detailModel, null));
                    }
                }
                ViewBag.ValueDicts = dictionary;
                // Message read state changes only after every lookup has succeeded, so an earlier
                // failure leaves it as it was.
                base.UpdateMessageReadState(CrmBizObjectType.Price, typeId);
                return View(detailModel);
            }
            catch (Exception ex)
            {
                // Any exception thrown in the action body, including a BusinessException, ends on
                // the error page with its message.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Puts the current user's own check and sign ids and the record's check and sign
        /// participant lists into ViewBag.
        /// </summary>
        private void GetPriceRelationCheckSign(string typeId, PriceDetail model)
        {
            int checkId = 0;
            int signId = 0;
            FlowCoEmployeeManager flowCoEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.Price, this.CurrentUserInfo);
            // The out values are the caller's own entries for this record and reach the view
            // unchanged.
            flowCoEmployeeManager.GetCoCheckAndSignInfoForEmployee(typeId, this.CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            // A second manager instance loads all co-employees. Each one goes into checkList or
            // signList according to FlowCoEmployeeType, and any other type goes into neither.
            List<FlowCoEmployeeInfo> coEmployees = new FlowCoEmployeeManager(CrmBizObjectType.Price, this.CurrentUserInfo).GetList(typeId, null);
            List<CheckSignModel> checkList = new List<CheckSignModel>();
            List<CheckSignModel> signList = new List<CheckSignModel>();
            foreach (FlowCoEmployeeInfo flowCoEmployeeInfo in coEmployees)
            {
                if (flowCoEmployeeInfo.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    // The annex text gets the record's creation time to the second. A null
                    // CreateDate becomes DateTime.MinValue through Convert.ToDateTime.
                    checkList.Add(new CheckSignModel
                    {
                        TypeID = flowCoEmployeeInfo.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetCheckAnndxInfo(flowCoEmployeeInfo, AppName, CrmBizObjectType.Price, model.TypeID, model.CreatorName, Convert.ToDateTime(model.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"), model.Subject)
                    });
                }
                if (flowCoEmployeeInfo.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    // Built the same way as the check entries, but through GetSignAnnexInfo.
                    signList.Add(new CheckSignModel
                    {
                        TypeID = flowCoEmployeeInfo.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetSignAnnexInfo(flowCoEmployeeInfo, AppName, CrmBizObjectType.Price, model.TypeID, model.CreatorName, Convert.ToDateTime(model.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"), model.Subject)
                    });
                }
            }
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;
        }
    }
}
