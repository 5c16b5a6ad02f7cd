/*
 * Serves a form's template page and the JSON detail data behind it for several CRM record kinds.
 * FormModeObjectDetail1 resolves a form through GetFormInfo, puts the request arguments in ViewBag
 * and renders the form's template HTML as the view model. GetFormDetailData switches on the field
 * source type to load the record plus its related lists: service assistants, products, co-authors
 * and signers. For contracts, prices and inter-units it also loads the secrecy field list when the
 * current user lacks the see-secrecy right and did not create the record. On an exception, the
 * page action redirects to an error page and the JSON action returns the exception through
 * CrmJson.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 公共控制器
    /// </summary>
    public partial class CommonController : CrmBaseController
    {
        #region 公共表单相关

        /// <summary>
        /// 表单设计领域对象明细
        /// </summary>
        /// <param name="objecttypeid">对象ID</param>
        /// <param name="fieldtype">字段来源类型</param>
        /// <param name="datatype">表单的数据类型</param>
        /// <param name="cotemplateid">公文模板ID</param>
        /// <param name="formid">表单的formid</param>
        /// <param name="isCoForm">是否是公文表单</param>
        /// <param name="valueid">表单值的ID，用于查询对象的特定表单的值，比如，客户跟踪表中的某些表单</param>
        /// <returns></returns>
        public ActionResult FormModeObjectDetail1(string objecttypeid, FormFieldType fieldtype, FormDataType? datatype = null, int? cotemplateid = null, int? formid = null, bool isCoForm = false, int valueid = 0)
        {
            try
            {
                // The ViewBag values are set before the form lookup, so the view receives them
                // even when no form is found.
                ViewBag.ObjectTypeid = objecttypeid;
                ViewBag.FieldType = fieldtype;
                ViewBag.Datatype = datatype;
                ViewBag.CoTemplateId = cotemplateid;
                ViewBag.IsCoForm = isCoForm;
                ViewBag.ValueId = valueid;
                FormManage Manage = new FormManage();
                // A null result means no form matched the field type, formid and cotemplateid, and
                // the view then gets an empty string as its model.
                FormInfo info = GetFormInfo(fieldtype, formid, cotemplateid);
                string Html = string.Empty;
                if (info != null)
                {
                    ViewBag.Formid = info.ID;
                    // The template is read by the resolved form's ID, not by the formid argument,
                    // with 0 and false as fixed further arguments.
                    Html = Manage.GetFormTemplate(info.ID, 0, false);
                }
                // The cast makes the call resolve to View(object model), so the HTML string is
                // passed as the model and not read as a view name.
                return View((object)Html);
            }
            catch (Exception ex)
            {
                // Only the exception message is passed to the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取表单详细数据
        /// </summary>
        /// <param name="objecttypeid">对象 ID guid形式</param>
        /// <param name="fieldtype">表单的来源类型</param>
        /// <param name="datatype">表单的数据类型</param>
        /// <param name="cotemplateid">公文表单的ID</param>
        /// <param name="formid">表单Id 如果是表单来源类型则formid不可用cotemplateid也不可用</param>
        /// <param name="isCoForm">是否是公文表单</param>
        /// <param name="valueid">表单要保存的实体ID在表单值里面的ID，目前用于跟踪记录</param>
        /// <returns></returns>
        [HttpPost]
        public CrmJsonResult GetFormDetailData(int formid, string objecttypeid, FormFieldType fieldtype, FormDataType? datatype, int? cotemplateid = null, bool isCoForm = false, int valueid = 0)
        {
            try
            {
                RightManager rightMgr = new RightManager();
                // Every payload slot starts as null and each case fills only the slots it uses, so
                // the JSON sends nulls for the rest; the Service case, for example, leaves
                // Coauthors, Signature, SecreFields and Fields null.
                object obj = null;
                object serviceassistor = null;
                object coauthors = null;
                object signature = null;
                object productlist = null;
                List<string> secrefields = null;
                List<string> fields = null;
                List<string> fieldvalues = null;
                switch (fieldtype)
                {
                    //服务
                    case FormFieldType.Service:
                        // The service case runs no right check, so SecreFields is always null for
                        // services.
                        var servicemanager = new ServiceManager();
                        obj = servicemanager.GetServiceDetails(objecttypeid);
                        serviceassistor = servicemanager.GetServiceAssistor(objecttypeid);
                        productlist = new ProductManager().GetProductList(objecttypeid, CrmBizObjectType.SERVICE);
                        break;
                    //合同
                    case FormFieldType.Contract:
                        ContractDetail detail = new ContractManager().GetConractDetails(objecttypeid);
                        obj = detail;
                        int right = 0;
                        string CreatedByID = "";
                        //检查当前用户访问某个合同详细的权限

                        rightMgr.GetSingleRecordRight(CrmBizObjectType.Contract, RightModuleOpType.LookInfo, RightModuleViewType.Front, objecttypeid, out right, out CreatedByID);
                        // The returned right is a bit set, and the cast lets the SeeSecrecy flag
                        // be tested with a bitwise AND.
                        OperationRightType operationRightType = (OperationRightType)right;

                        // Secrecy fields are loaded only when both conditions hold: the SeeSecrecy
                        // bit is missing and the user is not the creator. A creator without the
                        // bit keeps secrefields null.
                        if ((operationRightType & OperationRightType.SeeSecrecy) != OperationRightType.SeeSecrecy && CreatedByID != CurrentUserInfo.TypeID)
                        {
                            secrefields = new TemplateFieldManager().GetSecrecyFields(CrmBizObjectType.Contract, 1);
                        }
                        productlist = new ProductManager().GetProductList(objecttypeid, CrmBizObjectType.Contract);

                        var coauthorslist = new List<object>();
                        var signaturelist = new List<object>();

                        // Co entries become co-authors with check annex info, and Sign entries
                        // become signers with sign annex info. Entries of any other type are
                        // dropped.
                        var flowcolist = new FlowCoEmployeeManager(CrmBizObjectType.Contract).GetList(objecttypeid);
                        foreach (var flowco in flowcolist)
                        {
                            if (flowco.FlowCoEmployeeType == FlowCoEmployeeType.Co)
                            {
                                coauthorslist.Add(new { ID = flowco.EmployeeTypeID, Name = flowco.EmployeeName, Annex = ViewHelper.GetCheckAnndxInfo(flowco) });
                            }
                            else if (flowco.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                            {
                                signaturelist.Add(new { ID = flowco.EmployeeTypeID, Name = flowco.EmployeeName, Annex = ViewHelper.GetSignAnnexInfo(flowco) });
                            }
                        }
                        coauthors = coauthorslist;
                        signature = signaturelist;
                        break;
                    //报价
                    case FormFieldType.Price:
                        // The price case repeats the contract steps, but with the price-specific
                        // operation and view types for the right check.
                        PriceDetail pdetail = new PriceManager().GetDetailsInfo(objecttypeid);
                        int rightpd = 0;
                        string CreatedByIDpd = "";
                        obj = pdetail;
                        rightMgr.GetSingleRecordRight(CrmBizObjectType.Price, RightModuleOpType.PriceLookInfo, RightModuleViewType.PriceFront, objecttypeid, out rightpd, out CreatedByIDpd);
                        OperationRightType operationRightTypepd = (OperationRightType)rightpd;
                        if ((operationRightTypepd & OperationRightType.SeeSecrecy) != OperationRightType.SeeSecrecy && CreatedByIDpd != CurrentUserInfo.TypeID)
                        {
                            secrefields = new TemplateFieldManager().GetSecrecyFields(CrmBizObjectType.Price, 1);
                        }
                        productlist = new ProductManager().GetProductList(objecttypeid, CrmBizObjectType.Price);
                        var coauthorslistpd = new List<object>();
                        var signaturelistpd = new List<object>();
                        var flowcolistpd = new FlowCoEmployeeManager(CrmBizObjectType.Price).GetList(objecttypeid);
                        foreach (var flowco in flowcolistpd)
                        {
                            if (flowco.FlowCoEmployeeType == FlowCoEmployeeType.Co)
                            {
                                coauthorslistpd.Add(new { ID = flowco.EmployeeTypeID, Name = flowco.EmployeeName, Annex = ViewHelper.GetCheckAnndxInfo(flowco) });
                            }
                            else if (flowco.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                            {
                                signaturelistpd.Add(new { ID = flowco.EmployeeTypeID, Name = flowco.EmployeeName, Annex = ViewHelper.GetSignAnnexInfo(flowco) });
                            }
                        }
                        coauthors = coauthorslistpd;
                        signature = signaturelistpd;
                        break;
                    // Inter-units load neither products nor co-authors and signers; only the
                    // record and, when needed, its secrecy fields are set.
                    case FormFieldType.InterUnit:
                        InterunitInfo interunit = new InterunitManager().GetInterunitInfo(objecttypeid);
                        obj = interunit;

                        #region 查询当前用户是否有查看详情权限操作
                        int iright = 0;
                        string iCreatedByID = "";
                        rightMgr.GetSingleRecordRight(CrmBizObjectType.InterUnit, RightModuleOpType.InterUnitOper, RightModuleViewType.InterUnitView, objecttypeid, out iright, out iCreatedByID);
                        OperationRightType ioperationRightType = (OperationRightType)iright;

                        if ((ioperationRightType & OperationRightType.SeeSecrecy) != OperationRightType.SeeSecrecy && iCreatedByID != CurrentUserInfo.TypeID)
                        {
                            // The secrecy template comes from the record's UsetempletID, not a
                            // fixed 1. A null UsetempletID makes Value throw, and the catch
                            // returns that error as JSON.
                            secrefields = new TemplateFieldManager().GetSecrecyFields(CrmBizObjectType.InterUnit, interunit.UsetempletID.Value);
                        }
                        #endregion

                        break;
                    case FormFieldType.Form:
                        FormValueManager manager = new FormValueManager();
                        // Here datatype must be supplied; a null datatype makes Value throw, and
                        // the catch returns the error.
                        IDictionary<string, object> formvaluetable = manager.GetCustomerValue(formid, objecttypeid, datatype.Value, isCoForm, valueid);

                        // When no value row is found, neither node limits nor detail rows are
                        // read, and Obj and ProductList both go out as null.
                        if (formvaluetable != null)
                        {
                            if (datatype.Value == FormDataType.Object)
                            {
                                // Node limits apply only to Object data and only when the request
                                // carries a nodeid; a non-numeric nodeid makes Convert.ToInt32
                                // throw.
                                string nodeid = Request["nodeid"];
                                if (!string.IsNullOrWhiteSpace(nodeid))
                                {
                                    // The workflow node decides which fields are secret and which
                                    // are limited, overwriting secrefields and fields for this
                                    // response.
                                    new WorkFlowManager().GetLimitFieldsByNodeForm(CurrentUserInfo, objecttypeid, Convert.ToInt32(nodeid), out secrefields, out fieldvalues, out fields);
                                }
                            }
                            //details表单
                            productlist = manager.GetDetailValue(formid, Convert.ToInt32(formvaluetable["ID"]), objecttypeid, datatype.Value);
                        }
                        // The value dictionary is sent as it is; detail rows were read using its
                        // "ID" entry.
                        obj = formvaluetable;
                        break;
                }

                // The anonymous property names become the JSON keys that the client reads.
                return CrmJson(new { Obj = obj, ServiceAssistor = serviceassistor, Coauthors = coauthors, Signature = signature, ProductList = productlist, SecreFields = secrefields, Fields = fields });
            }
            catch (Exception ex)
            {
                // Any exception in a case, such as a failed lookup or a bad conversion, is
                // returned through CrmJson instead of a payload.
                return CrmJson(ex);
            }
        }

        #endregion
    }
}
