/*
 * Handles mobile sign-off (approval) requests for CRM flow records and a few customer list
 * helpers. The GET sign action loads the sign record through a FlowCoEmployeeManager built for the
 * given business object type and passes the caller's navigation values to the view through
 * ViewBag. The POST action stamps the submitted record on the server side, saves it, and then
 * notifies the sign initiator through FlowSendMsgManager, choosing the message by object type. The
 * customer helpers fill ViewBag with form values and template-specific field labels, and
 * SelectCustomer returns one page of customers as JSON.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Web.Models;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        /// <summary>
        /// 签批操作页面
        /// </summary>
        /// <param name="signID">流程签批ID</param>
        /// <param name="returnUrl">返回URL</param>
        /// <param name="returnPage">返回页面提示</param>
        /// <param name="toDoType">工作事项类型</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SignOperation(int signID, string typeID, CrmBizObjectType objectType, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            try
            {
                ViewBag.ReturnUrl = returnUrl;
                ViewBag.ReturnPage = returnPage;
                ViewBag.ToDoType = toDoType;
                ViewBag.ReadMessage = IsOnlyIncludeNotReadMessage;
                ViewBag.TypeID = typeID;
                ViewBag.ObjectType = objectType;

                // The enum's display-name dictionary is indexed by the enum member name; a name
                // missing from it throws KeyNotFoundException, which the catch below turns into an
                // error page.
                ViewBag.ObjectTypeName = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType))[objectType.ToString()];
                // The manager is constructed per object type, so the same signID is resolved
                // against the data for that type.
                return View(new FlowCoEmployeeManager(objectType).GetDetails(signID));
            }
            catch (Exception exp)
            {
                // Any failure while loading, including a lookup miss above, sends the user to the
                // error page with the exception message instead of rendering a partial view.
                return RedirectToErrorPage(exp.Message);
            }
        }

        [HttpPost]
        public ActionResult SignOperation(FlowCoEmployeeInfo model, SignActionType signActionType)
        {
            try
            {
                // Whatever opinion the client posted is replaced by the database string mapped
                // from the chosen action type.
                model.Opinion = SignActionTypeDBMap.ToDBString(signActionType);
                // The employee type and co-employee type come from the current session and a fixed
                // value, not from the posted form.
                model.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                model.FlowCoEmployeeType = FlowCoEmployeeType.CoEmployee;
                // Saving happens before the notification, so if Save throws, the catch returns the
                // error and no message is sent.
                new FlowCoEmployeeManager(model.CoObjectType).Save(model);

                //签批完成之后，发送sysMessage站内消息给签批发起人
                FlowSendMsgManager flowSendMsg = new FlowSendMsgManager();
                // Only Activity, Fee, Price and Contract send a message; any other object type is
                // saved without notifying anyone.
                switch (model.CoObjectType)
                {
                    case CrmBizObjectType.Activity:
                        flowSendMsg.ActivitySignSend(model);
                        break;
                    case CrmBizObjectType.Fee:
                        flowSendMsg.FeeSignSend(model);
                        break;
                    case CrmBizObjectType.Price:
                        flowSendMsg.PriceSignSend(model);
                        break;
                    case CrmBizObjectType.Contract:
                        flowSendMsg.ContractSignSend(model);
                        break;
                    default:
                        break;
                }

                return CrmJson(true);
            }
            catch (Exception exp)
            {
                // Exceptions are returned to the mobile client as a JSON error rather than as an
                // error page.
                return CrmJson(exp);
            }
        }

        #region 客户管理     

        /// <summary>
        /// 获取表单数据（只取生产环境的数据）
        /// </summary>
        /// <param name="formID">表单ID</param>
        /// <param name="typeID">类型ID</param>
        /// <param name="dataType">数据类型</param>
        /// <param name="parentFormData">主表单数据</param>
        /// <param name="childFormData">子表单数据</param>
        private void GetFormData(int? formID, string typeID, FormDataType dataType, out List<MobileFormInfo> parentFormData, out DataTable childFormData)
        {
            try
            {
                FormValueManager formValueManager = new FormValueManager();//根据表单获取表单值BLL
                // Starts empty so ViewBag.FieldProperty is a non-null dictionary even when no
                // detail rows are read.
                Dictionary<string, string[]> fieldProperties = new Dictionary<string, string[]>();

                //客户主表单默认取数据
                if (formID.HasValue && formID.Value > 0)//表单不存在则不取值
                {
                    parentFormData = formValueManager.GetMobileCustomerValue(formID.Value, typeID, dataType, false, 0);

                    //取子表数据
                    object objectID = parentFormData.Find(form => form.FieldName == "ID").FieldValue;
                    // Detail rows are read only when the ID field has non-blank text; int.Parse
                    // then needs an integer string, e.g. "42" gives 42, otherwise a
                    // FormatException reaches the caller.
                    if (!string.IsNullOrWhiteSpace(objectID.ToString()))
                    {
                        childFormData = formValueManager.GetMobileDetailValue(
                            formID.Value,
                            int.Parse(objectID.ToString())
                            , typeID
                            , dataType, out fieldProperties);
                    }
                    else
                    {
                        // A blank ID gives main-form values but no detail table.
                        childFormData = null;
                    }
                }
                else
                {
                    // With no form ID, or an ID of 0 or less, both outputs are null; out
                    // parameters must be assigned on every path.
                    parentFormData = null;
                    childFormData = null;
                }
                ViewBag.FieldProperty = fieldProperties;

            }
            catch (Exception ex)
            {
                // Any exception from the value lookups is passed on to the calling action.
                throw ex;
            }

        }

        /// <summary>
        /// Reads the template's display names for the interunit fields shown in the customer list
        /// search bar and puts each into its own ViewBag entry.
        /// </summary>
        private void SetCustomerListSearchBarFieldShowName(int templateId)
        {
            TemplateFieldManager fieldMgr = new TemplateFieldManager();
            List<string> fieldNameCodes = new List<string>()
                {
                    FieldNameCodeDefine.TAG_INTERUNIT_CLASSIFICATION1,
                    FieldNameCodeDefine.TAG_INTERUNIT_CLASSIFICATION2,
                    FieldNameCodeDefine.TAG_INTERUNIT_CLASSIFICATION3,
                    FieldNameCodeDefine.TAG_INTERUNIT_CLASSIFICATION4,
                    FieldNameCodeDefine.TAG_INTERUNIT_CREATEDATE,
                    FieldNameCodeDefine.TAG_INTERUNIT_MODIFYDATE,
                    FieldNameCodeDefine.TAG_INTERUNIT_STYLE,
                    FieldNameCodeDefine.TAG_INTERUNIT_SERIALNUMBER,
                    FieldNameCodeDefine.TAG_INTERUNIT_NAME,
                    FieldNameCodeDefine.TAG_INTERUNIT_TELEPHONE,
                    FieldNameCodeDefine.TAG_INTERUNIT_EMAIL,
                    FieldNameCodeDefine.TAG_INTERUNIT_DESCRIPTION
                };
            FieldTemplateFilterBase tempFilter = new FieldTemplateFilterBase()
            {
                CobjectType = CrmBizObjectType.Interunit,
                TemplateId = templateId
            };
            // Every code in the list is then read with the indexer, so a code missing from the
            // returned dictionary throws KeyNotFoundException, which this method does not catch.
            Dictionary<string, string> dic = fieldMgr.GetFieldNameDicts(tempFilter, fieldNameCodes);

            ViewBag.Classification1Name = dic[FieldNameCodeDefine.TAG_INTERUNIT_CLASSIFICATION1];
            ViewBag.Classification2Name = dic[FieldNameCodeDefine.TAG_INTERUNIT_CLASSIFICATION2];
            ViewBag.Classification3Name = dic[FieldNameCodeDefine.TAG_INTERUNIT_CLASSIFICATION3];
            ViewBag.Classification4Name = dic[FieldNameCodeDefine.TAG_INTERUNIT_CLASSIFICATION4];
            ViewBag.CreateDateName = dic[FieldNameCodeDefine.TAG_INTERUNIT_CREATEDATE];
            ViewBag.ModifyDateName = dic[FieldNameCodeDefine.TAG_INTERUNIT_MODIFYDATE];
            ViewBag.StyleName = dic[FieldNameCodeDefine.TAG_INTERUNIT_STYLE];
            ViewBag.SerialNumberName = dic[FieldNameCodeDefine.TAG_INTERUNIT_SERIALNUMBER];
            ViewBag.NameField_Name = dic[FieldNameCodeDefine.TAG_INTERUNIT_NAME];
            ViewBag.TelephoneName = dic[FieldNameCodeDefine.TAG_INTERUNIT_TELEPHONE];
            ViewBag.EmailName = dic[FieldNameCodeDefine.TAG_INTERUNIT_EMAIL];
            // The creator and department labels are fixed strings rather than template names.
            ViewBag.CreatorFieldName = "创建人";
            ViewBag.DeptFieldName = "权限部门";
            ViewBag.Remark = dic[FieldNameCodeDefine.TAG_INTERUNIT_DESCRIPTION];

        }

        /// <summary>
        /// 根据高级查询条件分页获取客户列表
        /// </summary>
        /// <param name="filter">查询条件</param>       
        /// <param name="pageIndex">当前索引页</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SelectCustomer(InterunitSearchFilter filter, int pageIndex)
        {
            try
            {
                // Page size is fixed at 10; pageIndex comes straight from the request.
                int pageSize = 10;

                // An empty order string leaves the sort order to GetCoInterunitList.
                string order = "";

                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // Keywords arrive URL-encoded and are decoded once here, e.g. "a%20b" becomes
                    // "a b".
                    filter.Keywords = Server.UrlDecode(filter.Keywords);
                }

                InterunitManager im = new InterunitManager();
                return CrmJson(im.GetCoInterunitList(filter, pageIndex, pageSize, order));
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        #endregion 客户管理
    }


}
