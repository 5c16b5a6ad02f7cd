/*
 * Serves form data and field option lists to the client as JSON for the service, contract, price,
 * customer and custom (其他) form types. GetFormOperationData branches on fieldtype. A blank
 * objecttypeid yields a new model prefilled with a serial number, the current user's department
 * and details copied from a related record given by coobjecttype and coobjecttypeid. Otherwise it
 * loads the stored record with its product list and, for contracts and prices, the co-employee
 * lists. FormModeEnumList chains GetCrmBizObjectType, GetEnumType and GetNamedEnumType to find a
 * field's options: first a dictionary-backed EnumType, then a named .NET enum. Both actions turn
 * exceptions into a CrmJson error payload instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using EnumManager = ZalvoLio.PubBusiness.Dict.EnumManager;

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        #region 表单操作

        /// <summary>
        /// 获取明细数据列表
        /// </summary>
        /// <param name="formid">表单编号</param>
        /// <param name="fieldtype">功能模块类型</param>
        /// <param name="datatype">数据类型</param>
        /// <param name="objecttypeid">数据编号</param>
        /// <param name="coobjecttype">相关数据类型</param>
        /// <param name="coobjecttypeid">相关数据编号</param>
        /// <returns></returns>
        [HttpPost]
        public CrmJsonResult GetFormOperationData(int formid, FormFieldType fieldtype, FormDataType? datatype, string objecttypeid
          , CrmBizObjectType? coobjecttype, string coobjecttypeid, int cotemplateid = 1, bool isCoForm = false, int valueid = 0, string styleid = "")
        {
            // Any exception thrown by a manager call or a conversion below ends in the catch,
            // which returns it through CrmJson, so the client receives an error payload rather
            // than a failed request.
            try
            {
                // All outputs start null, and only the branch for the chosen fieldtype fills some
                // of them; the others go out as null properties, so the client must accept missing
                // parts for every form type.
                object basemodel = null, serversinfo = null, contractsigninfo = null, interunitsigninfo = null, pricelistinfo = null;
                // These field lists stay null unless the 其他 branch with NormalData and a non-blank
                // nodeid request value fills them through out parameters.
                List<string> fields = null, linkfields = null, interunitfields = null;
                // Sent as issalerclient; only the 其他 branch sets a nonzero code (5, 6 or 2), every
                // other branch leaves 0.
                int isSalerClient = 0;
                // The default case sets nothing, so an unlisted fieldtype still returns a response
                // whose only filled property is linkmanSecrecy.
                switch (fieldtype)
                {
                    case FormFieldType.服务:
                        var servicemgr = new ServiceManager();
                        // A blank objecttypeid means a new record, so a fresh model is prefilled;
                        // otherwise the stored service is loaded by that id.
                        if (string.IsNullOrWhiteSpace(objecttypeid))
                        {
                            var serinfo = new ServiceInfo();
                            if (!string.IsNullOrWhiteSpace(styleid))
                            {
                                // The style id and its display name are set together, and the name
                                // comes from a lookup of the given id.
                                serinfo.Style = styleid;
                                serinfo.StyleName = servicemgr.GetServiceStyleById(styleid).Name;
                            }
                            // A serial number is requested for the Services type and the current
                            // user's TypeID; the contract, price and customer branches use the
                            // same call with their own type.
                            serinfo.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Services, CurrentUserInfo.TypeID);
                            serinfo.Department = CurrentUserInfo.DepartmentTypeId;
                            serinfo.DepartmentName = CurrentUserInfo.DepartmentName;
                            // Only a Customer reference with a non-blank id copies company and
                            // contact into the new service; any other related type is ignored in
                            // this branch.
                            if (coobjecttype.HasValue && !String.IsNullOrWhiteSpace(coobjecttypeid) && coobjecttype.Value == CrmBizObjectType.Customer)
                            {
                                var customerInfo = new InterunitManager().GetInterunitInfo(coobjecttypeid);
                                serinfo.InterunitTypeID = customerInfo.TypeID;
                                serinfo.InterunitName = customerInfo.Name;
                                serinfo.LinkManTypeID = customerInfo.LinkManTypeId;
                                serinfo.LinkManName = customerInfo.LinkMan;
                            }
                            basemodel = serinfo;

                        }
                        else
                        {
                            // An existing service returns three parts: assistor info, the product
                            // list keyed by the service id under the Services type, and the
                            // service details as the model.
                            serversinfo = servicemgr.GetServiceAssistor(objecttypeid);
                            pricelistinfo = new ProductManager().GetProductList(objecttypeid, CrmBizObjectType.Services);
                            basemodel = servicemgr.GetServiceDetails(objecttypeid); ;
                        }
                        break;
                    case FormFieldType.合同:
                        if (string.IsNullOrWhiteSpace(objecttypeid))
                        {
                            var contractinfo = new ContractDetail();
                            contractinfo.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Contract, CurrentUserInfo.TypeID);
                            contractinfo.SignEmployeeID = CurrentUserInfo.TypeID;
                            contractinfo.SignEmployeeName = CurrentUserInfo.Name;
                            contractinfo.CreatorTypeID = CurrentUserInfo.TypeID;
                            contractinfo.CreatorName = CurrentUserInfo.Name;
                            contractinfo.Department = CurrentUserInfo.DepartmentTypeId;
                            contractinfo.DepartmentName = CurrentUserInfo.DepartmentName;
                            // The switch runs only for a non-blank coobjecttypeid; a null or
                            // unlisted coobjecttype matches no case and leaves the contract with
                            // just the current-user defaults.
                            if (!string.IsNullOrWhiteSpace(coobjecttypeid))
                            {
                                switch (coobjecttype)
                                {
                                    // Converting a quote: a quote subject "A" gives the contract
                                    // subject 报价【A】转入合同. The counterparty and PriceAmount are
                                    // copied, and the quote's products are loaded by its TypeID so
                                    // the new contract starts with the same lines.
                                    case CrmBizObjectType.Price:
                                        var priceInfo = new PriceManager().GetDetailsInfo(coobjecttypeid);
                                        contractinfo.Subject = string.Format("报价【{0}】转入合同", priceInfo.Subject);
                                        contractinfo.CoInterunit_TypeID = priceInfo.CoInterunit_TypeID;
                                        contractinfo.CoInterunit_Name = priceInfo.CoInterunit_Name;
                                        contractinfo.Amount = priceInfo.PriceAmount;
                                        pricelistinfo = new ProductManager().GetProductList(priceInfo.TypeID, CrmBizObjectType.Price);
                                        break;

                                    // Converting a follow-up works like a quote, except no amount
                                    // is copied; the subject becomes 跟单【subject】转入合同 and products
                                    // come from the follow-up.
                                    case CrmBizObjectType.BusinessFollowUp:
                                        var salesTaskInfo = new SalesTaskManager().GetSalesTaskDetail(coobjecttypeid);
                                        contractinfo.Subject = string.Format("跟单【{0}】转入合同", salesTaskInfo.Subject);
                                        contractinfo.CoInterunit_TypeID = salesTaskInfo.InterunitTypeID;
                                        contractinfo.CoInterunit_Name = salesTaskInfo.InterunitName;
                                        pricelistinfo = new ProductManager().GetProductList(salesTaskInfo.TypeID, CrmBizObjectType.BusinessFollowUp);
                                        break;
                                    // A customer reference only fills the counterparty id and
                                    // name; subject, amount and product list stay unset.
                                    case CrmBizObjectType.Customer:
                                        var companiesInfo = new InterunitManager().GetInterunitInfo(coobjecttypeid);
                                        contractinfo.CoInterunit_TypeID = companiesInfo.TypeID;
                                        contractinfo.CoInterunit_Name = companiesInfo.Name;
                                        break;
                                }
                            }
                            basemodel = contractinfo;
                        }
                        else
                        {
                            // An existing contract returns its details, its product list under the
                            // Contract type, and its co-employees split into two lists below.
                            basemodel = new ContractManager().GetConractDetails(objecttypeid);
                            pricelistinfo = new ProductManager().GetProductList(objecttypeid, CrmBizObjectType.Contract);
                            var coemplist = new FlowCoEmployeeManager(CrmBizObjectType.Contract).GetList(objecttypeid);
                            var ituCheckAnnexls = new List<object>();
                            var ituSignAnnexls = new List<object>();
                            // Each co-employee goes to the first list when its type is 会签 and to
                            // the second when it is 签报; any other type is skipped. The anonymous
                            // property names 员工, 姓名 and 附件 become the JSON keys the client reads.
                            foreach (var item in coemplist)
                            {
                                if (item.FlowCoEmployeeType == FlowCoEmployeeType.会签)
                                    ituCheckAnnexls.Add(new { 员工 = item.EmployeeTypeID, 姓名 = item.EmployeeName, 附件 = ViewHelper.GetCheckAnndxInfo(item) });
                                else if (item.FlowCoEmployeeType == FlowCoEmployeeType.签报)
                                    ituSignAnnexls.Add(new { 员工 = item.EmployeeTypeID, 姓名 = item.EmployeeName, 附件 = ViewHelper.GetSignAnnexInfo(item) });
                            }
                            // The 会签 list is sent as contractsigninfo and the 签报 list as
                            // intersigninfo.
                            contractsigninfo = ituCheckAnnexls;
                            interunitsigninfo = ituSignAnnexls;
                        }
                        break;
                    // Prices follow the contract structure: a prefilled new model, or the stored
                    // record with products and co-employee lists.
                    case FormFieldType.报价:
                        if (string.IsNullOrWhiteSpace(objecttypeid))
                        {
                            var priceinfo = new PriceDetail();
                            priceinfo.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Price, CurrentUserInfo.TypeID);
                            priceinfo.Department = CurrentUserInfo.DepartmentTypeId;
                            priceinfo.DepartmentName = CurrentUserInfo.DepartmentName;
                            //基于跟单商机创建报价信息处理相关客户信息
                            if (coobjecttype.HasValue)
                            {
                                // Unlike the contract branch, this switch runs whenever
                                // coobjecttype has a value; the Customer case checks the id
                                // itself, while the follow-up case does not.
                                switch (coobjecttype.Value)
                                {
                                    case CrmBizObjectType.Customer:
                                        if (!string.IsNullOrWhiteSpace(coobjecttypeid))
                                        {
                                            var customerInfo = new InterunitManager().GetInterunitInfo(coobjecttypeid);
                                            priceinfo.CoInterunit_TypeID = customerInfo.TypeID;
                                            priceinfo.CoInterunit_Name = customerInfo.Name;
                                            priceinfo.CoContact_TypeID = customerInfo.LinkManTypeId;
                                            priceinfo.CoContact_Name = customerInfo.LinkMan;
                                        }
                                        break;
                                    case CrmBizObjectType.BusinessFollowUp:
                                        // The product list is fetched with an empty string when
                                        // the id is blank, but the follow-up detail is fetched
                                        // with coobjecttypeid as given. A follow-up subject "B"
                                        // yields 跟单【B】转入报价, and its Sum becomes the quote's
                                        // PriceAmount.
                                        pricelistinfo = new ProductManager().GetProductList(string.IsNullOrWhiteSpace(coobjecttypeid) ? "" : coobjecttypeid, CrmBizObjectType.BusinessFollowUp);
                                        var salesTaskInfo = new SalesTaskManager().GetSalesTaskDetail(coobjecttypeid);
                                        priceinfo.Subject = string.Format("跟单【{0}】转入报价", salesTaskInfo.Subject);
                                        priceinfo.CoContact_TypeID = salesTaskInfo.LinkManTypeID;
                                        // The contact name is taken from the follow-up's Field1
                                        // property.
                                        priceinfo.CoContact_Name = salesTaskInfo.Field1;
                                        priceinfo.CoInterunit_TypeID = salesTaskInfo.InterunitTypeID;
                                        priceinfo.CoInterunit_Name = salesTaskInfo.InterunitName;
                                        priceinfo.PriceAmount = salesTaskInfo.Sum;
                                        break;
                                }
                            }
                            basemodel = priceinfo;
                        }
                        else
                        {
                            // An existing price fills the same output slots as a contract, so
                            // contractsigninfo carries the price's 会签 list even though the record
                            // is a price.
                            basemodel = new PriceManager().GetDetailsInfo(objecttypeid);
                            pricelistinfo = new ProductManager().GetProductList(objecttypeid, CrmBizObjectType.Price);
                            var coemplist = new FlowCoEmployeeManager(CrmBizObjectType.Price).GetList(objecttypeid);
                            var ituCheckAnnexls = new List<object>();
                            var ituSignAnnexls = new List<object>();
                            foreach (var item in coemplist)
                            {
                                if (item.FlowCoEmployeeType == FlowCoEmployeeType.会签)
                                    ituCheckAnnexls.Add(new { 员工 = item.EmployeeTypeID, 姓名 = item.EmployeeName, 附件 = ViewHelper.GetCheckAnndxInfo(item) });
                                else if (item.FlowCoEmployeeType == FlowCoEmployeeType.签报)
                                    ituSignAnnexls.Add(new { 员工 = item.EmployeeTypeID, 姓名 = item.EmployeeName, 附件 = ViewHelper.GetSignAnnexInfo(item) });
                            }
                            contractsigninfo = ituCheckAnnexls;
                            interunitsigninfo = ituSignAnnexls;
                        }
                        break;
                    case FormFieldType.客户信息:
                        if (string.IsNullOrWhiteSpace(objecttypeid))
                        {
                            var interunitInfo = new InterunitInfo();
                            interunitInfo.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Customer, CurrentUserInfo.TypeID);
                            // cotemplateid defaults to 1 when the caller omits it; it is stored on
                            // the new customer and also picks the 客户 tree used for the style name
                            // lookup.
                            interunitInfo.UsetempletID = cotemplateid;
                            interunitInfo.DynamicPropertys = new Dictionary<string, object>();
                            interunitInfo.Department = CurrentUserInfo.DepartmentTypeId;
                            interunitInfo.DepartmentName = CurrentUserInfo.DepartmentName;
                            // Style and telephone come from raw request values rather than action
                            // parameters; the style name is looked up only when a style was sent.
                            interunitInfo.Style = Request["style"];
                            if (!string.IsNullOrWhiteSpace(interunitInfo.Style))
                                interunitInfo.StyleName = new TreeCommonManager(TreeType.客户).GetNode(TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.客户, cotemplateid), interunitInfo.Style).Name;

                            // Telephone is prefilled from the incomingTel request value and stays
                            // null when that value is absent.
                            interunitInfo.Telephone = Request["incomingTel"];
                            basemodel = interunitInfo;
                        }
                        else
                        {
                            // An existing customer returns only its info; no product list or
                            // co-employee lists are loaded.
                            basemodel = new InterunitManager().GetInterunitInfo(objecttypeid);
                        }
                        break;
                    case FormFieldType.其他:
                        // Custom form values load only when datatype is given; with a null
                        // datatype the model stays null, and the switch below still sets
                        // isSalerClient to 0.
                        if (datatype != null)
                        {
                            FormValueManager formValueMgr = new FormValueManager();
                            // The returned dictionary holds the record's values, and the code
                            // below depends on it carrying an "ID" entry.
                            var dictionary = formValueMgr.GetCustomerValue(formid, objecttypeid, datatype.Value, isCoForm, valueid);
                            // A null or empty dictionary skips the node field limits and the
                            // detail rows, yet it is still sent as the model.
                            if (dictionary != null && dictionary.Count > 0)
                            {
                                // Field limits apply only to NormalData with a nodeid request
                                // value; a non-numeric nodeid makes Convert.ToInt32 throw, which
                                // the outer catch returns as an error.
                                if (datatype.Value == FormDataType.NormalData)
                                {
                                    string nodeId = Request["nodeid"];
                                    if (!string.IsNullOrWhiteSpace(nodeId))//是否处理过滤
                                        new WorkFlowManager().GetLimitFieldsByNodeForm(Convert.ToInt32(nodeId), formid, out fields, out linkfields, out interunitfields);
                                }
                                // Detail rows are keyed by the stored "ID" value converted to int,
                                // not by the valueid parameter.
                                pricelistinfo = formValueMgr.GetDetailValue(formid, Convert.ToInt32(dictionary["ID"]), objecttypeid, datatype.Value);
                            }
                            basemodel = dictionary;
                        }
                        // Maps datatype to the issalerclient code: LinkMan gives 5, Recontact
                        // gives 6, CoInterunit and Interunit both give 2, and anything else,
                        // including null, gives 0.
                        switch (datatype)
                        {
                            case FormDataType.LinkMan:
                                isSalerClient = 5;
                                break;
                            case FormDataType.Recontact:
                                isSalerClient = 6;
                                break;
                            case FormDataType.CoInterunit:
                                isSalerClient = 2;
                                break;
                            case FormDataType.Interunit:
                                isSalerClient = 2;
                                break;
                            default:
                                isSalerClient = 0;
                                break;
                        }
                        break;
                    default:
                        break;
                }
                // The anonymous property names are the JSON keys the client reads; linkmanSecrecy
                // is computed on every successful call whatever branch ran.
                return CrmJson(new
                {
                    model = basemodel,
                    servicassistmodel = serversinfo,
                    contractsigninfo,
                    intersigninfo = interunitsigninfo,
                    pricelist = pricelistinfo,
                    issalerclient = isSalerClient,
                    fields,
                    linkfields,
                    interunitfields,
                    linkmanSecrecy = new TemplateFieldManager().GetLinkmanSecrecyFields()
                });
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }


        /// <summary>
        /// 获取表单信息
        /// </summary>
        /// <param name="fieldtype">表单类型</param>
        /// <param name="formid">表单编号</param>
        /// <param name="cotemplateid">模版编号</param>
        /// <returns></returns>
        [NonAction]
        private FormInfo GetFormInfo(FormFieldType fieldtype, int? formid = null, int? cotemplateid = null)
        {
            // A given formid takes precedence, and fieldtype and cotemplateid are then ignored.
            if (formid != null)
                return new FormManage().GetForm(formid.Value);
            // Without a formid the form is resolved from fieldtype and the optional template id.
            return new FormManage().GetForm(fieldtype, cotemplateid);
        }
        /// <summary>
        /// 获取业务类型枚举
        /// </summary>
        /// <param name="fieldtype"></param>
        /// <returns></returns>
        [NonAction]
        private CrmBizObjectType? GetCrmBizObjectType(FormFieldType fieldtype)
        {
            // Only the four listed form types map to a business type; 其他 and any other value fall
            // through to null, which FormModeEnumList treats as having no options.
            switch (fieldtype)
            {
                case FormFieldType.服务:
                    return CrmBizObjectType.Services;

                case FormFieldType.合同:
                    return CrmBizObjectType.Contract;

                case FormFieldType.报价:
                    return CrmBizObjectType.Price;

                case FormFieldType.客户信息:
                    return CrmBizObjectType.Customer;
            }
            return null;
        }

        /// <summary>
        /// 获取枚举类型
        /// </summary>
        /// <param name="cot">业务类型</param>
        /// <param name="fieldname">字段名</param>
        /// <returns></returns>
        [NonAction]
        private EnumType? GetEnumType(CrmBizObjectType cot, string fieldname)
        {
            // Field names are matched per business type with ordinal, case-sensitive string
            // equality, so a differently cased name finds no enum.
            switch (cot)
            {
                case CrmBizObjectType.Contract:
                    if (fieldname == "StatusName")
                    {
                        return EnumType.合同状态;
                    }
                    else if (fieldname == "TypeName")
                    {
                        return EnumType.合同类型;
                    }
                    else if (fieldname == "Combox1Name")
                    {
                        return EnumType.合同对应用户;
                    }
                    else if (fieldname == "Combox2Name")
                    {
                        return EnumType.合同对应服务;
                    }
                    // Unlisted contract field names break out of the switch and reach the final
                    // null.
                    break;

                case CrmBizObjectType.Price:
                    if (fieldname == "StatusName")
                    {
                        return EnumType.报价状态;
                    }
                    else if (fieldname == "Combox1Name")
                    {
                        return EnumType.报价对应用户;
                    }
                    else if (fieldname == "Combox2Name")
                    {
                        return EnumType.报价对应服务;
                    }
                    break;

                case CrmBizObjectType.Customer:
                    // Customer fields never resolve to a dictionary enum here, so they fall back
                    // to the named enum lookup.
                    return null;

                case CrmBizObjectType.Services:
                    //服务类型
                    if (fieldname == "FeeName")
                    {
                        return EnumType.收费项目;
                    }
                    else if (fieldname == "ServiceState" || fieldname == "StateName")
                    {
                        // Both ServiceState and StateName map to the same 服务状态 list.
                        return EnumType.服务状态;
                    }
                    else if (fieldname == "QualityName")
                    {
                        return EnumType.服务质量;
                    }
                    else if (fieldname == "NotifyState")
                    {
                        return EnumType.通知签收状态;
                    }
                    else if (fieldname == "Combox1Name")
                    {
                        return EnumType.服务对应用户;
                    }
                    else if (fieldname == "Combox2Name")
                    {
                        return EnumType.服务对应合同;
                    }
                    else if (fieldname == "Subject")
                    {
                        return EnumType.服务主题;
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// 获取自定义枚举类型
        /// </summary>
        /// <param name="fieldname">字段名</param>
        /// <returns></returns>
        [NonAction]
        private Type GetNamedEnumType(string fieldname)
        {

            // OrderOfSign is the only field with a named enum, and the check does not depend on
            // the business type.
            if (fieldname == "OrderOfSign")
            {
                return typeof(CheckMethodType);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取自定义字段选项列表
        /// </summary>
        /// <param name="fieldtype">字段模块类型</param>
        /// <param name="fieldname">字段名</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult FormModeEnumList(FormFieldType fieldtype, string fieldname)
        {
            try
            {
                // A fieldtype without a business type skips all lookups and returns null.
                CrmBizObjectType? bizObj = GetCrmBizObjectType(fieldtype);

                if (bizObj.HasValue)
                {
                    EnumType? et = GetEnumType(bizObj.Value, fieldname);
                    // A dictionary-backed enum wins; when GetEnumType finds one, its list is
                    // returned and the named enum is never consulted.
                    if (et != null)
                        return CrmJson(new EnumManager(et.Value).GetList().List);

                    Type targetType = GetNamedEnumType(fieldname);
                    if (targetType != null)
                    {
                        List<object> ituList = new List<object>();

                        // The dictionary maps enum member names to display text. Each key is
                        // checked with Enum.IsDefined, so a key naming no member is skipped. A key
                        // whose member value is 2 yields EnumID 2 with its text as EnumName.
                        // Output order follows Hashtable enumeration, not declaration order.
                        System.Collections.Hashtable names = EnumNameConvert.GetNamedEnumNameDict(targetType);
                        foreach (string key in names.Keys)
                        {
                            if (Enum.IsDefined(targetType, key))
                            {
                                int value = Convert.ToInt32(Enum.Parse(targetType, key));
                                ituList.Add(new { EnumID = value, EnumName = names[key] });
                            }
                        }
                        return CrmJson(ituList);
                    }

                    // Neither a dictionary enum nor a named enum matched the field name, so the
                    // client gets null.
                    return CrmJson(null);
                }
                return CrmJson(null);
            }
            catch (Exception e)
            {
                // Errors return through CrmJson as in GetFormOperationData, so a failed lookup
                // reaches the client as an error payload.
                return CrmJson(e);
            }
        }
        #endregion

    }
}
