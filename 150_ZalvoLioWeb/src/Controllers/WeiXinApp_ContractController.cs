/*
 * Builds the contract detail page for this controller, after an overridden module check that
 * rejects users when the contract module is unavailable. ContractDetail loads the contract,
 * resolves its form template and reads the current user's rights mask for the record. It then
 * fills ViewBag with permission flags, check and sign participants, field lists, progress records
 * with annexes and CC lists, products and a dictionary of formatted property values. When the
 * record uses the office control, it also prepares an HTML rendering of the stored Word document.
 * Any exception in the action turns into a redirect to the error page.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Frame.Const;
using System.Web.Mvc;
using ZalvoLio.Common;
using ZalvoLio.Business.SystemManage;
using System.Web;
using System.Reflection;
using ZalvoLio.Business.Flow;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Web.Models;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 合同管理
    /// </summary>
    public class WeiXinApp_ContractController : CRMWeiXinBaseController
    {

        /// <summary>
        /// Runs the base module check first, then adds a contract-specific rejection; the thrown
        /// BusinessException carries -1 as its last argument.
        /// </summary>
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
            var moduleManager = ModuleValidateManager.Instance;
            // Either condition blocks access: an IsEssenceCRM installation, or the ContractManage
            // module not being valid for the current user's TypeID.
            if (moduleManager.IsEssenceCRM
                || !moduleManager.IsValid(SoftWareMoudle.ContractManage, CurrentUserInfo.TypeID))
                throw new BusinessException(ZalvoLio.Common.Resources.UILang.Base.CRMVersion_DisabledContractModule, null, -1);
        }

        /// <summary>
        /// typeId identifies the contract record and is reused as the key for rights, flow
        /// participants, form values, progress records, products and the Word stream.
        /// </summary>
        public ActionResult ContractDetail(string typeId)
        {
            try
            {
                // Returns null, so no view is rendered, before any manager is created when the
                // current user does not exist.
                if (!UserExists())
                    return null;

                var annexMgr = new AnnexManager(CurrentUserInfo);
                ContractManager mgr = new ContractManager(CurrentUserInfo);

                ContractDetail model = mgr.GetConractDetails(typeId);
                ContractTemplateManager tempMgr = new ContractTemplateManager(CurrentUserInfo);
                CRMSystemTemplateInfo TemplateDefault = tempMgr.GetDefaultTemplate(CrmBizObjectType.Contract);

                // A missing or non-positive TemplateID falls back to the default contract
                // template; for example, TemplateID 0 becomes TemplateDefault.TempletID before the
                // template is looked up by id.
                if (!model.TemplateID.HasValue || model.TemplateID.Value <= 0)
                    model.TemplateID = TemplateDefault.TempletID;

                //使用表单的id
                CRMSystemTemplateInfo TemplateByID = tempMgr.GetTemplate(model.TemplateID.Value);

                // EnabledForm is set to false on every path through this action.
                ViewBag.EnabledForm = false;
                //获得操作权限
                RightManager RightMgr = new RightManager(CurrentUserInfo);
                int maskValue;
                string creatorTypeId;
                // The rights call fills two out values: an integer bit mask that is cast to
                // OperationRightType, and the creator's TypeID used for the secrecy check below.
                RightMgr.GetSingleRecordRight(CrmBizObjectType.Contract, RightModuleOpType.Search, RightModuleViewType.Detail, typeId, out maskValue, out creatorTypeId);
                OperationRightType operationRight = (OperationRightType)maskValue;

                // Secret fields are visible with the SeeSecrecy right or when the current user is
                // the creator returned for this record.
                ViewBag.SeeSecret = (((operationRight & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy) || creatorTypeId == CurrentUserInfo.TypeID);
                // Each flag is tested by masking, so isCheck is true only when the Audit bit is
                // present in maskValue, whatever other bits are set; isSign works the same way
                // with SignPerson.
                ViewBag.isCheck = (operationRight & OperationRightType.Audit) == OperationRightType.Audit;
                ViewBag.isSign = (operationRight & OperationRightType.SignPerson) == OperationRightType.SignPerson;

                // Must run after model is loaded, because the check and sign annex info reads the
                // model's TypeID, CreatorName, CreateDate and Subject.
                GetContractRelationCheckSign(typeId, model);

                int templateId = TemplateByID.TempletID;
                var fieldMgr = new TemplateFieldManager(CurrentUserInfo);
                // Field definitions come from the resolved template (the record's own or the
                // default), filtered to the form usage type.
                List<ConstDefineCustomSettingInfo> baseFields = fieldMgr.GetFieldList(new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.Contract, TemplateUsedType = FieldTemplateUsedType.Form, TemplateId = templateId });

                //是否显示产品
                bool isProductField = baseFields.Find(item => item.TagObjectName == "合同产品") != null;
                // The product section is enabled only when the template contains a field tagged
                // "合同产品"; otherwise DetailFields stays null.
                ViewBag.ProductField = isProductField;

                ViewBag.DetailFields = null;
                if (isProductField)
                {
                    //明细--暂时去掉需要设置才显示的choice
                    List<ConstDefineCustomSettingInfo> detailFields = fieldMgr.GetDetailFiled(CrmBizObjectType.Contract, templateId, 1);
                    // Detail fields with IsShowInAdd equal to 0 are dropped only when the list is
                    // non-empty, then renamed by the manager and ordered with its SortCoTempleate
                    // comparison.
                    if (null != detailFields && detailFields.Count > 0)
                    {
                        detailFields.RemoveAll(item => item.IsShowInAdd == 0);
                    }
                    detailFields = mgr.SetProductFiledNames(detailFields);
                    detailFields.Sort(mgr.SortCoTempleate);
                    ViewBag.DetailFields = detailFields;
                }

                // allFields keeps fields whose Flag is not CantModifyEnable and whose tag is none
                // of the eight listed; the product, clause and two append tags go to extendFields
                // instead, and the executor, receiver, create-date and creator-name tags end up in
                // neither list.
                List<ConstDefineCustomSettingInfo> allFields = baseFields.FindAll(item => item.Flag != FormFieldFlagType.CantModifyEnable
                    && item.TagObjectName != "合同产品"
                    && item.TagObjectName != "合同条款"
                    && item.TagObjectName != "TAG_Contract_Append1"
                    && item.TagObjectName != "TAG_Contract_Append2"
                    && item.TagObjectName != "TAG_Contract_Excutor"
                    && item.TagObjectName != "TAG_Contract_Receiver"
                    && item.TagObjectName != "TAG_Contract_CreateDate"
                    && item.TagObjectName != "TAG_Contract_CreatorName"
                    );

                // Unlike allFields, this filter does not look at Flag, so a CantModifyEnable field
                // with one of these four tags still appears in otherFields.
                List<ConstDefineCustomSettingInfo> extendFields = baseFields.FindAll(item => item.TagObjectName == "合同条款"
                    || item.TagObjectName == "合同产品"
                    || item.TagObjectName == "TAG_Contract_Append1" || item.TagObjectName == "TAG_Contract_Append2");



                // Rewrites six CoTableField names to other column names, for example CustName to
                // CoInterunit_Name and ContractMoney to Amount; names not listed in the switch are
                // left unchanged.
                allFields.ForEach(item =>
                {
                    string FieldName = item.CoTableField;

                    switch (FieldName)
                    {
                        case "CustName":
                            {
                                item.CoTableField = "CoInterunit_Name";
                                break;
                            }
                        case "EmployeeName":
                            {
                                item.CoTableField = "SignEmployeeName";
                                break;
                            }

                        case "StatusName":
                            {
                                item.CoTableField = "ExecuteStatusName";
                                break;
                            }
                        case "OrderOfSign":
                            {
                                item.CoTableField = "CheckTypeName";
                                break;
                            }
                        case "ContractMoney":
                            {
                                item.CoTableField = "Amount";
                                break;
                            }
                        case "TypeName":
                            {
                                item.CoTableField = "ClassName";
                                break;
                            }
                    }
                });
                ViewBag.baseFields = allFields;
                ViewBag.otherFields = extendFields;

                // Extension fields are read for the resolved templateId with false as the second
                // argument.
                ViewBag.ExtField = new ContractManager(CurrentUserInfo).GetExtFiledsList(templateId, false);

                // Dynamic form values are read against the default template's id rather than the
                // resolved templateId, keyed by the contract typeId as master data.
                ViewBag.DynamicPropertys = new FormValueManager(CurrentUserInfo).GetValue(FormFieldType.Contract, TemplateDefault.TempletID, typeId, FormDataType.Master);

                ViewBag.ContractRecord = mgr.GetProgressRecordList(typeId);

                // Each progress record is enriched in place: annexes are filtered by the record's
                // ID as a string, and the CC list by the contract typeId and the record ID; both
                // calls read ID through .Value.
                foreach (ContractProgressRecordInfo contractProgress in ViewBag.ContractRecord)
                {
                    contractProgress.AnnexList = annexMgr.GetList(new AnnexFilter()
                    {
                        CobjectType = CrmBizObjectType.ContractProgressRecord,
                        CobjectTypeID = contractProgress.ID.ToString()
                    });
                    contractProgress.ccList = mgr.GetProgressRecord_CCList(typeId, contractProgress.ID.Value);
                }

                ViewBag.ContractProductList = new ProductManager(CurrentUserInfo).GetProductList(typeId, CrmBizObjectType.Contract);

                // Maps every public instance property of ContractDetail to a value by name; Amount
                // uses currency format C2, SignDate, NullityDate, Date1 and Date2 use yyyy-MM-dd,
                // and Num1 to Num13 use N2, with an empty string when the nullable value is
                // absent.
                Dictionary<string, object> dict = new Dictionary<string, object>();

                //所有字段的运算
                foreach (System.Reflection.PropertyInfo pro in typeof(ContractDetail).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (pro.Name == "Amount")
                    {
                        dict.Add(pro.Name, model.Amount.HasValue ? model.Amount.Value.ToString("C2") : "");
                    }
                    else if (pro.Name == "SignDate")
                    {
                        dict.Add(pro.Name, model.SignDate.HasValue ? model.SignDate.Value.ToString("yyyy-MM-dd") : "");
                    }
                    else if (pro.Name == "NullityDate")
                    {
                        dict.Add(pro.Name, model.NullityDate.HasValue ? model.NullityDate.Value.ToString("yyyy-MM-dd") : "");
                    }
                    else if (pro.Name == "Date1")
                    {
                        dict.Add(pro.Name, model.Date1.HasValue ? model.Date1.Value.ToString("yyyy-MM-dd") : "");
                    }
                    else if (pro.Name == "Date2")
                    {
                        dict.Add(pro.Name, model.Date2.HasValue ? model.Date2.Value.ToString("yyyy-MM-dd") : "");
                    }
                    else if (pro.Name == "Num1")
                    {
                        // For example, Num1 = 1234.5 becomes "1,234.50" under a culture with comma
                        // grouping and a dot decimal separator, because N2 follows the current
                        // culture.
                        dict.Add(pro.Name, model.Num1.HasValue ? model.Num1.Value.ToString("N2") : "");
                    }
                    else if (pro.Name == "Num2")
                    {
                        dict.Add(pro.Name, model.Num2.HasValue ? model.Num2.Value.ToString("N2") : "");
                    }
                    else if (pro.Name == "Num3")
                    {
                        dict.Add(pro.Name, model.Num3.HasValue ? model.Num3.Value.ToString("N2") : "");
                    }
                    else if (pro.Name == "Num4")
                    {
                        dict.Add(pro.Name, model.Num4.HasValue ? model.Num4.Value.ToString("N2") : "");
                    }
                    else if (pro.Name == "Num5")
                    {
                        dict.Add(pro.Name, model.Num5.HasValue ? model.Num5.Value.ToString("N2") : "");
                    }
                    else if (pro.Name == "Num6")
                    {
                        dict.Add(pro.Name, model.Num6.HasValue ? model.Num6.Value.ToString("N2") : "");
                    }
                    else if (pro.Name == "Num7")
                    {
                        dict.Add(pro.Name, model.Num7.HasValue ? model.Num7.Value.ToString("N2") : "");
                    }
                    else if (pro.Name == "Num8")
                    {
                        dict.Add(pro.Name, model.Num8.HasValue ? model.Num8.Value.ToString("N2") : "");
                    }
                    else if (pro.Name == "Num9")
                    {
                        dict.Add(pro.Name, model.Num9.HasValue ? model.Num9.Value.ToString("N2") : "");
                    }
                    else if (pro.Name == "Num10")
                    {
                        dict.Add(pro.Name, model.Num10.HasValue ? model.Num10.Value.ToString("N2") : "");
                    }
                    else if (pro.Name == "Num11")
                    {
                        dict.Add(pro.Name, model.Num11.HasValue ? model.Num11.Value.ToString("N2") : "");
                    }
                    else if (pro.Name == "Num12")
                    {
                        dict.Add(pro.Name, model.Num12.HasValue ? model.Num12.Value.ToString("N2") : "");
                    }
                    else if (pro.Name == "Num13")
                    {
                        dict.Add(pro.Name, model.Num13.HasValue ? model.Num13.Value.ToString("N2") : "");
                    }
                    else
                    {
                        // Every other property is stored as its raw value read through reflection,
                        // so a null property gives a null dictionary entry rather than an empty
                        // string.
                        dict.Add(pro.Name, pro.GetValue(model, null));
                    }
                }


                ViewBag.ValueDicts = dict;

                #region 使用微软office
                // The returned configuration object is not kept; the call is made only for its
                // effect.
                ZalvoLio.PubBusiness.Configuration.SystemConfigManager.Create<ZalvoLio.Model.ContractConfigInfo>(true);

                ViewBag.UseOfficeControl = model.UseOfficeControl;
                // The office-control branch depends only on the record's UseOfficeControl value;
                // the path returned by GetWordStreamInfo is exposed as FileName while
                // FilePathAndName stays empty.
                if (ViewBag.UseOfficeControl)
                {
                    ViewBag.MasterID = typeId;
                    ViewBag.MasterType = CrmBizObjectType.Contract;
                    TypeTemplateManager tt = new TypeTemplateManager(CurrentUserInfo);
                    string tmpSavePath = tt.GetWordStreamInfo(CrmBizObjectType.Contract, typeId);
                    ViewBag.FilePathAndName = "";
                    ViewBag.FileName = tmpSavePath;
                    ViewBag.IsReadOnly = true;
                    ViewBag.SetReviewMode = false;
                    ViewBag.SetShowRevisions=true;
                    // A blank path falls back to the name "tmpHtml" so the HTML page still has a
                    // file name to check and write.
                    var htmlToPage = new DocxHtmlToPage(string.IsNullOrWhiteSpace(tmpSavePath) ? "tmpHtml" : tmpSavePath);

                    // The Word stream is read and converted only when no HTML file exists yet; on
                    // later requests the existing file is reused.
                    if (!htmlToPage.HtmlFileExists())
                    {
                        byte[] stream = null;
                        var reader = tt.GetWordStream(CrmBizObjectType.Contract, model.TypeID);
                        // Only the first row's OfficeFileData is used; if the reader has no row, a
                        // null stream is passed to StreamSaveToFile.
                        if (reader.Read())
                        {
                            stream = (byte[])reader["OfficeFileData"];
                        }

                        htmlToPage.StreamSaveToFile(stream);
                    }
                }
                //消除提醒
                base.UpdateMessageReadState(CrmBizObjectType.Contract, typeId);
                #endregion
                return View(model);
            }
            catch (Exception ex)
            {
                // Any exception from the steps above, including a missing nullable value read
                // through .Value, ends here and is reported by its message alone.
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// Publishes the current user's own check and sign ids, then splits every flow participant
        /// of the contract into a check list and a sign list, each entry carrying the employee
        /// TypeID and its annex info.
        /// </summary>
        private void GetContractRelationCheckSign(string typeId, ContractDetail model)
        {
            int Check_ID = 0, Sign_ID = 0;
            // Both ids start at 0 and are filled by the out parameters for the current user's
            // TypeID on this contract.
            new FlowCoEmployeeManager(CrmBizObjectType.Contract, CurrentUserInfo).GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out Check_ID, out Sign_ID);
            ViewBag.checkId = Check_ID;
            ViewBag.signId = Sign_ID;

            // A second FlowCoEmployeeManager is created for the full participant list; the two
            // calls share no instance state here.
            var flowCoEmployeeList = new FlowCoEmployeeManager(CrmBizObjectType.Contract, CurrentUserInfo).GetList(typeId);
            var checkList = new List<CheckSignModel>();
            var signList = new List<CheckSignModel>();

            foreach (var item in flowCoEmployeeList)
            {

                // Only Checking and Signning participants are collected; a participant of any
                // other type goes into neither list.
                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Checking)
                {
                    // The annex info reads CreateDate through .Value and formats it as yyyy-MM-dd
                    // HH:mm:ss, so a record without a create date throws, and ContractDetail's
                    // catch handles it.
                    checkList.Add(new CheckSignModel
                    {
                        TypeID = item.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetCheckAnndxInfo(item,
                            AppName,
                            CrmBizObjectType.Contract,
                            model.TypeID,
                            model.CreatorName,
                            model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                            model.Subject)
                    });
                }


                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Signning)
                {
                    signList.Add(new CheckSignModel
                    {
                        TypeID = item.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetSignAnnexInfo(item,
                            AppName,
                            CrmBizObjectType.Contract,
                            model.TypeID,
                            model.CreatorName,
                            model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                            model.Subject)
                    });
                }

            }

            ViewBag.checkList = checkList;
            ViewBag.signList = signList;
        }
    }


}
