/*
 * Handles two mobile actions: a POST that builds a customer record from the posted form and
 * creates it, and a GET that gathers everything an activity detail page shows. CustomerOperation
 * copies the dynamic fields named in the form into the model. It then resolves a template from the
 * style, sets the audit flag from the user's rights, calls CreateInterunit and returns the result
 * as JSON. ActivityDetail reads the user's record rights, loads the activity, its detail field
 * layout, form data, progress and comments into ViewBag, and renders the view.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ZalvoLio.BLL;
using ZalvoLio.Common;
using ZalvoLio.Component;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        [CrmHandleErrorAttribute]
        [HttpPost]
        public ActionResult CustomerOperation(InterunitInfo newInfo, CrmBizObjectType? coObjectA, string coObjectATypeId, string coObjectOP)
        {
            try
            {
                // This posted value is a comma-separated list of dynamic field names; for "a,b"
                // the values are read from "Dynamic_a" and "Dynamic_b". Empty entries, such as
                // from a trailing comma, are skipped.
                string formKeys = Request.Form["interuintDynamicFields"];
                if (!string.IsNullOrWhiteSpace(formKeys))
                {
                    string[] keys = formKeys.Split(',');
                    // The dictionary is only replaced when the name list is non-blank; otherwise
                    // whatever model binding produced stays.
                    newInfo.DynamicPropertys = new Dictionary<string, object>();
                    foreach ( var item in keys)
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            formKeys = Request.Form["Dynamic_" + item];
                            // Blank values are stored as "". Others are HTML-decoded and then
                            // passed through ViewHelper.LocalImageEncode. A repeated name makes
                            // Add throw, and the catch below returns that as JSON.
                            newInfo.DynamicPropertys.Add(item, string.IsNullOrWhiteSpace(formKeys) ? "" : ViewHelper.LocalImageEncode(Server.HtmlDecode(formKeys)));
                        }
                    }
                }
                string Style = newInfo.Style;
                RightManager rm = new RightManager();
                InterunitManager bll = new InterunitManager();
                //学习模板
                int? useTemplateID = null;
                if (!string.IsNullOrWhiteSpace(Style))
                {
                    useTemplateID = bll.GetUseTemplate(Style);
                }
                // When no template is found for the style, the style is cleared, so the record
                // takes the no-template branch and IsAudit becomes false.
                if (!useTemplateID.HasValue)
                {
                    Style = string.Empty;
                }
                if (!string.IsNullOrWhiteSpace(Style))
                {
                    //检查类型模板权限
                    rm.HasOperationRight(OperationRightType.Add, Style);
                    // If the type uses auditing, IsAudit is true only when the user's Create
                    // rights for the style include the Audit bit. If it does not, IsAudit is set
                    // to true.
                    if (bll.hasAudit(Style))
                        newInfo.IsAudit = ((rm.GetOperationRight(RightModuleOpType.Create, Style) & OperationRightType.Audit) == OperationRightType.Audit);
                    else
                        newInfo.IsAudit = true;
                }
                else
                {
                    newInfo.IsAudit = false;
                }

                if (string.IsNullOrWhiteSpace(newInfo.Department))
                {
                    // When no department is posted, the record defaults to the current user's
                    // department.
                    newInfo.Department = this.CurrentUserInfo.DepartmentTypeId;
                }
                newInfo.UsetempletID = useTemplateID;
                //检查创建客户间往来权限
                rm.HasOperationRight(OperationRightType.Add, newInfo.Style);

                // No contact person is created with the record, so null is passed on.
                LinkManInfo linkInfo = null;
                InterunitValidateResult result = bll.CreateInterunit(newInfo, linkInfo, coObjectA, coObjectATypeId, coObjectOP);
                return CrmJson(result);
            }
            catch (Exception exception)
            {
                // Failures are returned as a JSON payload rather than redirecting, so the mobile
                // client receives the exception in the response.
                return CrmJson(exception);
            }
        }

        [System.Web.Mvc.HttpGet]
        public ActionResult ActivityDetail(string typeID, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            try
            {
                ViewBag.ReturnUrl = returnUrl;
                ViewBag.ReturnPage = returnPage;
                ViewBag.ToDoType = toDoType;
                ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;


                RightManager bll = new RightManager();
                int rightValue = 0; string rightModifyValue = "";
                bll.GetSingleRecordRight(CrmBizObjectType.Activity, RightModuleOpType.View, RightModuleViewType.ACTIVITY_SIDE, typeID, out rightValue, out rightModifyValue);
                // The returned integer is treated as a flag set; each ViewBag flag below tests a
                // single bit.
                OperationRightType thisRight = (OperationRightType)rightValue;
                ViewBag.isCheck = (thisRight & OperationRightType.Audit) == OperationRightType.Audit;
                ViewBag.isSign = (thisRight & OperationRightType.SignPerson) == OperationRightType.SignPerson;
                ActivityManager bllActivity = new ActivityManager();

                ActivityDetail info = bllActivity.GetActivityDetail(typeID);
                TemplateFieldManager bllField = new TemplateFieldManager();
                FieldTemplateListQueryFilter detailFilter = new FieldTemplateListQueryFilter();
                detailFilter.CobjectType = CrmBizObjectType.Activity;
                detailFilter.TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed;
                // The detail-UI field list for activities is fetched with two tag names passed for
                // the create and modify dates.
                var DetailConstDefine = bllField.GetFieldList(detailFilter, new List<string> { "TAG_ACTIVITY_CREATEDATE", "TAG_ACTIVITY_MODIFYDATE" }, null, null);
                ViewBag.DetailConstDefineColumn = DetailConstDefine;
                // The first field tagged as the description is kept aside. It is removed at 124
                // from the same list that ViewBag.DetailConstDefineColumn refers to, so it is not
                // shown among the regular columns.
                foreach (var item in DetailConstDefine)
                {
                    if (item.TagObjectName == "TAG_ACTIVITY_DESCRIPTION")
                    {
                        ViewBag.DescriptionColumn = item;
                        break;
                    }
                }
                if (ViewBag.DescriptionColumn != null)
                {
                    DetailConstDefine.Remove(ViewBag.DescriptionColumn);
                }
                TypeTemplateInfo Entity = new TypeTemplateManager().GetTypeTemplateDetails(info.StyleID, TypeTemplate.Activity);
                // With no type template found, the description is shown by default.
                ViewBag.EnabledDesc = Entity == null ? true : Entity.UseDes;
                // Only the first row is used; an empty table throws, which leads to the error
                // page.
                ViewBag.DetailRow = bllActivity.GetDataTableDetail(typeID).Rows[0];

                GetActivityRelationCheckSign(typeID, false);
                //表单
                List<MobileFormInfo> forms = new List<MobileFormInfo>();
                DataTable childForm = new DataTable();
                // The out arguments replace the empty collections created just above.
                GetFormData(info.FormID, info.TypeID, FormDataType.Activity,out forms,out childForm);
                ViewBag.ChildForm = childForm;
                ViewBag.ParentForm = forms;
                //进度记录
                ViewBag.ProgressList = bllActivity.GetProgress2(typeID);
                //批语记录
                ViewBag.CommentList = bllActivity.GetCommentList(typeID);

                return View(info);
            }
            catch (Exception ex)
            {
                // Any failure sends the user to the error page with the exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
