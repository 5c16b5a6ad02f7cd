/*
 * Builds the mobile detail page for one price record, passing almost everything to the view
 * through ViewBag alongside the loaded model. PriceDetail checks the current user's rights on the
 * record and calls GetPriceRelationCheckSign to load the check and sign participants. It then
 * sorts the custom field templates and flattens the detail model into a name-to-value dictionary
 * for display. Any exception thrown along the way sends the user to the error page with the
 * exception message.
 */
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Reflection;
using ZalvoLio.Web.Models;
using System.Web.UI;
using ZalvoLio.Web.Controllers;

namespace ZalvoLio.Web.Controllers
{
    //价格
    public partial class MobileController : MobileBaseController
    {
        #region 详细页
        [HttpGet]
        public ActionResult PriceDetail(string typeID, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            try
            {
                ViewBag.ReturnUrl = returnUrl;
                ViewBag.ReturnPage = returnPage;
                ViewBag.ToDoType = toDoType;
                ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;

                var priceConfig = ConfigBuilder.Create<PriceConfigInfo>(true).FormEnabled;
                var rightManager = new RightManager();

                int intRight = 0;
                string ownerTypeId = "";

                // Fills intRight with a bitmask of OperationRightType flags for this record, and
                // ownerTypeId with the owner's TypeID, both of which drive the flags below.
                rightManager.GetSingleRecordRight(CrmBizObjectType.Price, RightModuleOpType.View, RightModuleViewType.PriceView, typeID, out intRight, out ownerTypeId);

                OperationRightType opRight = (OperationRightType)intRight;
                // Each right is tested by masking a single bit, so other bits in intRight do not
                // affect the result; for example, a mask holding Audit plus other bits still sets
                // isCheck to true.
                ViewBag.isCheck = ((opRight & OperationRightType.Audit) == OperationRightType.Audit);
                ViewBag.isSign = ((opRight & OperationRightType.SignPerson) == OperationRightType.SignPerson);

                // The owner of the record can always see secret fields, even when the SeeSecrecy
                // bit is missing from the mask.
                ViewBag.SeeSecret = ((opRight & OperationRightType.SeeSecrecy) == OperationRightType.SeeSecrecy) || ownerTypeId == CurrentUserInfo.TypeID;
                //审批
                GetPriceRelationCheckSign(typeID);
                //自定义字段
                var templateFieldMgr = new TemplateFieldManager();
                var filter = new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Price,
                    TemplateUsedType = FieldTemplateUsedType.Default
                };
                // The three tags named in the list are left out of the returned field list.
                var infos = templateFieldMgr.GetFieldList(filter, new List<string>() { "TAG_Price_Excutor", "TAG_Price_Receiver", "TAG_Price_CreateDate" }, null, null);
                var templates = new List<ConstDefineCustomSettingInfo>();

                // Three tags found by TagObjectName are moved to their own ViewBag entries, and
                // the other fields stay in templates in their returned order. If a tag name
                // appears twice, the later field overwrites the earlier one.
                foreach (var info in infos)
                {
                    if (info.TagObjectName == "备注")
                    {
                        ViewBag.CommodityDescriptionField = info;
                    }
                    else if (info.TagObjectName == "报价条款")
                    {
                        ViewBag.DescriptionField = info;
                    }
                    else if (info.TagObjectName == "产品")
                    {
                        ViewBag.ProductField = info;
                    }
                    else
                    {
                        templates.Add(info);
                    }
                }

                // This is added after the loop, so the approval status label is always the last
                // template and shows as a read-only label bound to CheckStatusName.
                templates.Add(new ConstDefineCustomSettingInfo
                {
                    TagObjectValue = "审批状态",
                    CoTableField = "CheckStatusName",
                    ShowType = FormFieldShowType.FormLabel
                });

                ViewBag.Templates = templates;

                var manager = new PriceManager();
                var model = manager.GetDetailsInfo(typeID);

                ViewBag.CommentList = manager.GetCommentList(typeID);

                var dict = new Dictionary<string, object>();
                // Every public instance property of PriceDetail is read from model by reflection,
                // so a property added to that type shows up in ValueDicts without changes here.
                var properties = typeof(PriceDetail).GetProperties(BindingFlags.Instance | BindingFlags.Public);

                foreach (var property in properties)
                {
                    string newName = string.Empty;

                    // Renames properties to the keys the view expects; any other property keeps
                    // its own name. Dictionary.Add throws on a repeated key, so a renamed key that
                    // matches another property's name would send the request to the error page.
                    switch (property.Name)
                    {
                        case "CheckTypeName":
                            newName = "OrderOfSign";
                            break;
                        case "PriceAmount":
                            newName = "ProvidePriceSum";
                            break;
                        case "PriceStatusName":
                            newName = "StatusName";
                            break;
                        case "CoInterunit_Email":
                            newName = "Email";
                            break;
                        case "CoInterunit_Fax":
                            newName = "CompanyFax";
                            break;
                        case "CoInterunit_Telphone":
                            newName = "CompanyTelphone";
                            break;
                        case "CoContact_Name":
                            newName = "LinkManName";
                            break;
                        case "CoInterunit_Name":
                            newName = "CustName";
                            break;
                        default:
                            newName = property.Name;
                            break;
                    }

                    // These three date properties are formatted as yyyy-MM-dd, and a null date
                    // becomes an empty string rather than null.
                    if (property.Name == "PriceDate" || property.Name == "Date1" || property.Name == "Date2")
                    {
                        var PriceDate = property.GetValue(model, null);

                        if (PriceDate == null)
                        {
                            dict.Add(newName, string.Empty);
                        }
                        else
                        {
                            dict.Add(newName, Convert.ToDateTime(PriceDate).ToString("yyyy-MM-dd"));
                        }
                    }
                    else if (property.Name == "PriceAmount")
                    {
                        // Convert.ToDecimal turns a null value into 0, so a missing amount shows
                        // as zero. "C2" formats the amount as currency with two decimal places in
                        // the current culture.
                        dict.Add(newName, Convert.ToDecimal(property.GetValue(model, null)).ToString("C2"));
                    }
                    else
                    {
                        dict.Add(newName, property.GetValue(model, null));
                    }
                }

                ViewBag.ValueDicts = dict;

                return View(model);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取报价相关审批信息
        /// </summary>
        /// <param name="typeId"></param>
        void GetPriceRelationCheckSign(string typeId)
        {
            int checkId;
            int signId;

            var manager = new FlowCoEmployeeManager(CrmBizObjectType.Price);
            // Sets checkId and signId for the current employee on this record; the view reads them
            // from ViewBag.
            manager.GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);

            ViewBag.checkId = checkId;
            ViewBag.signId = signId;

            var infos = manager.GetList(typeId, null);

            var checkModels = new List<CheckSignModel>();
            var signModels = new List<CheckSignModel>();
            bool flowIsStart = false;

            // Each participant goes into the check list or the sign list according to
            // FlowCoEmployeeType, and each kind builds its extra information with its own helper.
            foreach (var info in infos)
            {
                if (info.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    checkModels.Add(new CheckSignModel
                    {
                        TypeID = info.EmployeeTypeID,
                        Name = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion),
                        AnnexInfo = ViewHelper.GetCheckAnndxInfo(info)
                    });
                }

                if (info.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    signModels.Add(new CheckSignModel
                    {
                        TypeID = info.EmployeeTypeID,
                        Name = ViewHelper.GetCoEmployeeNameString(info.EmployeeName, info.Opinion),
                        AnnexInfo = ViewHelper.GetSignAnnexInfo(info)
                    });
                }

                // The flow counts as started once any participant's Opinion differs from the
                // literal text "Null". A real null Opinion also differs from that text, so it
                // marks the flow as started too.
                if (info.Opinion != "Null")
                {
                    flowIsStart = true;
                }
            }

            // With no participants, both lists are empty and flowIsStart stays false.
            ViewBag.flowIsStart = flowIsStart;
            ViewBag.checkList = checkModels;
            ViewBag.signList = signModels;
        }  
        #endregion
    }
}
