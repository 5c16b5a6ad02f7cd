/*
 * Renders a print view for one business record (service, contract, quote, internal order or
 * user-defined form). It looks up the form definition, takes the print template path from it,
 * loads the record's data according to fieldtype, and passes everything to the view as JSON
 * strings in ViewBag. Every ViewBag key is set to a placeholder first, so each key exists even
 * when no form is found or a branch leaves a key alone. For contract, quote and internal records,
 * a record-level read-right check decides whether the form's secrecy fields are sent as
 * cantViewFields.
 */
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Const;
using System.IO;
using System.Web.UI;
using ZalvoLio.Common.Resources;
using ZalvoLio.Web.Models;
using ZalvoLio.DAL;

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        /// <summary>
        /// 单据详情打印
        /// </summary>
        /// <param name="objecttypeid">单据ID</param>
        /// <param name="fieldtype">移动端数据状态</param>
        /// <param name="cotemplateid">协同模板</param>
        /// <param name="formid">表单模板</param>
        /// <returns>页面路径</returns>
        [HttpGet]
        public ActionResult PrintFormDetail(string objecttypeid, FormFieldType fieldtype
            , FormDataType? datatype = null
            , int? cotemplateid = null, int? formid = null
            , bool isCoForm = false
            , int valueid = 0)
        {
            // Any exception raised below, from a manager call or from reading a missing nullable
            // value, ends in RedirectToErrorPage with only the exception message.
            try
            {
                //权限项信息为空
                ViewBag.FieldType = fieldtype;
                // Placeholders are JSON text: "[]" for an empty array and "null" for data. A
                // branch overwrites only the keys it loads, and the rest reach the view as these
                // values.
                ViewBag.DetailData = "[]";
                ViewBag.Signatary = "[]";
                ViewBag.Receiver = "[]";
                ViewBag.Assistor = "[]";
                //传递给前台的数据
                ViewBag.Data = "null";
                ViewBag.cantViewFields = "[]";
                ViewBag.readonlyFields = "[]";
                // One RightManager instance serves the read-right checks of the contract, quote
                // and internal-order branches.
                RightManager _rightManager = new RightManager();
                FormManage _frmManage = new FormManage();
                //根据保存的表单id，查找表单信息
                FormInfo _formInfo = GetFormInfo(fieldtype, formid, cotemplateid);
                // If _formInfo is null, the path stays empty, the switch is skipped, and View is
                // called with an empty path and all the placeholders.
                string _templatePath = string.Empty;
                object _data = null;
                if (_formInfo != null)
                {
                    //根据表单信息，查找表单页面
                    _templatePath = _frmManage.GetFormTemplate(_formInfo.ID, 1, false);
                    // Each case fills _data and some ViewBag keys. Call, and any value with no
                    // case, leaves _data null.
                    switch (fieldtype)
                    {
                        case FormFieldType.ServiceDetail://调用服务详情模块（服务，附件）
                            ServiceManager _serviceManager = new ServiceManager();
                            // The service branch runs no rights check, and it is the only branch
                            // that sets ViewBag.Assistor.
                            _data = _serviceManager.GetServiceDetails(objecttypeid);
                            ViewBag.Assistor = _serviceManager.GetServiceAssistor(objecttypeid).ToJsonString();
                            ViewBag.DetailData = new ProductManager().GetProductList(objecttypeid, CrmBizObjectType.Service).ToJsonString();
                            break;
                        case FormFieldType.ContractDetail://调用合同详情模块（合同，附件，产品）
                            // From here the contract branch does four things in order: load the
                            // record, check rights, load products, then split co-employees.
                            ContractDetail _contractDetail = new ContractManager().GetConractDetails(objecttypeid);
                            _data = _contractDetail;
                            //----------------查询权限
                            int _rightNum = 0;
                            string _creator = string.Empty;
                            //读取合同记录权限
                            _rightManager.GetSingleRecordRight(CrmBizObjectType.Contract, RightModuleOpType.Read, RightModuleViewType.Personal, objecttypeid, out _rightNum, out _creator);
                            //单据权限信息
                            OperationRightType _rightLimit = (OperationRightType)_rightNum;
                            //根据权限信息判断当前用户是否为合同所有人且是否有业务对象级别可读以上权限
                            if ((_rightLimit & OperationRightType.View) != OperationRightType.View && _creator != CurrentUserInfo.TypeID)
                            {
                                //获取需要进行加密的字段
                                ViewBag.cantViewFields = new TemplateFieldManager().GetSecrecyFields(CrmBizObjectType.Contract, 1).ToJsonString();
                            }
                            //调用产品详情模块
                            ViewBag.DetailData = new ProductManager().GetProductList(objecttypeid, CrmBizObjectType.Contract).ToJsonString();
                            //------------------------合同详情结束-------------------------
                            //-----------------------------合同协同单位----------------------
                            List<dynamic> _checkers = new List<dynamic>();
                            List<dynamic> _receiverInfo = new List<dynamic>();
                            // Each entry is matched by its FlowCoEmployeeType. Types other than
                            // Assistor and Signatary are skipped.
                            List<FlowCoEmployeeInfo> _coEmployeeInfo = new FlowCoEmployeeManager(CrmBizObjectType.Contract).GetList(objecttypeid);
                            foreach (var item in _coEmployeeInfo)
                            {
                                //协同类型为实际处理
                                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Assistor)
                                {
                                    // The short member names r, s and t become the JSON property
                                    // names the view reads: id, name, and attachment info from
                                    // ViewHelper.
                                    _checkers.Add(new 
                                    {
                                        r = item.EmployeeTypeID,
                                        s = item.EmployeeName,
                                        t = ViewHelper.GetCheckAnndxInfo(item)
                                    });
                                }
                                else if (item.FlowCoEmployeeType == FlowCoEmployeeType.Signatary)
                                {
                                    _receiverInfo.Add(new 
                                    {
                                        r = item.EmployeeTypeID,
                                        s = item.EmployeeName,
                                        t = ViewHelper.GetSignAnnexInfo(item)
                                    });
                                }
                            }
                            // Assistor entries are stored under ViewBag.Signatary and Signatary
                            // entries under ViewBag.Receiver. ViewBag.Assistor keeps its "[]"
                            // placeholder in this branch.
                            ViewBag.Signatary = _checkers.ToJsonString();
                            ViewBag.Receiver = _receiverInfo.ToJsonString();
                            //---------------------------------------------------------------
                            break;
                        case FormFieldType.PriceDetail://调用报价详情模块
                            // The quote branch follows the contract steps in the same order, using
                            // CrmBizObjectType.Price for the rights check, the secrecy fields, the
                            // products and the co-employees.
                            PriceDetail _priceDetail = new PriceManager().GetDetailsInfo(objecttypeid);
                            _data = _priceDetail;
                            //----------------报价权限
                            int _rightNum_price = 0;
                            string _creator_price = string.Empty;
                            //读取报价记录权限
                            _rightManager.GetSingleRecordRight(CrmBizObjectType.Price, RightModuleOpType.Read, RightModuleViewType.Personal, objecttypeid, out _rightNum_price, out _creator_price);
                            //单据权限信息
                            OperationRightType _rightLimit_price = (OperationRightType)_rightNum_price;
                            //根据权限信息判断当前用户是否为报价所有人且是否有业务对象级别可读以上权限
                            if ((_rightLimit_price & OperationRightType.View) != OperationRightType.View && _creator_price != CurrentUserInfo.TypeID)
                            {
                                //获取需要进行加密的字段
                                ViewBag.cantViewFields = new TemplateFieldManager().GetSecrecyFields(CrmBizObjectType.Price, 1).ToJsonString();
                            }
                            ViewBag.DetailData = new ProductManager().GetProductList(objecttypeid, CrmBizObjectType.Price).ToJsonString();
                            //------------------------报价详情结束-------------------------
                            //-----------------------------报价协同单位----------------------
                            List<dynamic> _checkers1 = new List<dynamic>();
                            List<dynamic> _receiverInfo1 = new List<dynamic>();
                            // Co-employees are split the same way as for contracts: Assistor into
                            // _checkers1, Signatary into _receiverInfo1.
                            List<FlowCoEmployeeInfo> _coEmployeeInfo1 = new FlowCoEmployeeManager(CrmBizObjectType.Price).GetList(objecttypeid);
                            foreach (var item in _coEmployeeInfo1)
                            {
                                //协同类型为实际处理
                                if (item.FlowCoEmployeeType == FlowCoEmployeeType.Assistor)
                                {
                                    _checkers1.Add(new 
                                    {
                                        r = item.EmployeeTypeID,
                                        s = item.EmployeeName,
                                        t = ViewHelper.GetCheckAnndxInfo(item)
                                    });
                                }
                                else if (item.FlowCoEmployeeType == FlowCoEmployeeType.Signatary)
                                {
                                    _receiverInfo1.Add(new 
                                    {
                                        r = item.EmployeeTypeID,
                                        s = item.EmployeeName,
                                        t = ViewHelper.GetSignAnnexInfo(item)
                                    });
                                }
                            }
                            // As with contracts, Assistor entries go to the Signatary key and
                            // Signatary entries to the Receiver key.
                            ViewBag.Signatary = _checkers1.ToJsonString();
                            ViewBag.Receiver = _receiverInfo1.ToJsonString();
                            //---------------------------------------------------------------
                            break;
                        case FormFieldType.InterunitDetail://内部单页面调用
                            // Internal orders load no product list or co-employees, so DetailData,
                            // Signatary and Receiver keep their placeholders.
                            InterunitInfo _interunitInfo = new InterunitManager().GetInterunitInfo(objecttypeid);
                            _data = _interunitInfo;
                            // The check follows the same rule as for contracts. UsetempletID.Value
                            // throws when the record has no template id, and the catch then
                            // redirects to the error page.
                            int _rightNumInterunit = 0;
                            string _creatorInterunit = string.Empty;
                            //读取内部单记录权限
                            _rightManager.GetSingleRecordRight(CrmBizObjectType.Interunit, RightModuleOpType.Read, RightModuleViewType.Personal, objecttypeid, out _rightNumInterunit, out _creatorInterunit);
                            //单据权限信息
                            OperationRightType _rightLimitInterunit = (OperationRightType)_rightNumInterunit;
                            //根据权限信息判断当前用户是否为所有人且是否有业务对象级别可读以上权限
                            if ((_rightLimitInterunit & OperationRightType.View) != OperationRightType.View && _creatorInterunit != CurrentUserInfo.TypeID)
                            {
                                //获取需要进行加密的字段
                                ViewBag.cantViewFields = new TemplateFieldManager().GetSecrecyFields(CrmBizObjectType.Interunit, _interunitInfo.UsetempletID.Value).ToJsonString();
                            }
                            break;
                        case FormFieldType.UserDefined:
                            // This case reads datatype.Value, so a request without datatype throws
                            // here and is redirected to the error page.
                            FormValueManager _customManager = new FormValueManager();
                            Dictionary<string, object> _dataObj = _customManager.GetCustomerValue(_formInfo.ID, objecttypeid, datatype.Value, isCoForm, valueid);
                            // When no stored values are found, DetailData stays "[]" and _data is
                            // null.
                            if (_dataObj != null)
                            {
                                // Workflow node field limits apply only to Header data, and only
                                // when the request carries a non-blank nodeid.
                                if (datatype.Value == FormDataType.Header)//请求了具体的某一条流程表单数据
                                {
                                    // Request["nodeid"] is read from the raw request. A
                                    // non-numeric value makes Convert.ToInt32 throw, which leads
                                    // to the error page.
                                    string _nodeid = Request["nodeid"];
                                    if (!string.IsNullOrWhiteSpace(_nodeid))
                                    {
                                        List<string> _readField;
                                        List<string> _readonlyField;
                                        List<string> _changedField;
                                        // The node lookup returns lists of fields that cannot be
                                        // viewed, fields that are read-only, and changed fields.
                                        new WorkFlowManager().GetLimitFieldsByNodeForm(CurrentUserInfo, objecttypeid, Convert.ToInt32(_nodeid), out _readField, out _readonlyField, out _changedField);
                                        // Each list replaces its "[]" placeholder only when it is
                                        // non-null.
                                        if (_readField != null) ViewBag.cantViewFields = _readField.ToJsonString();
                                        if (_readonlyField != null) ViewBag.readonlyFields = _readonlyField.ToJsonString();
                                    }
                                }
                                // Detail rows are keyed by the header's "ID" entry. A dictionary
                                // without that key throws, and the request goes to the error page.
                                ViewBag.DetailData = _customManager.GetDetailValue(_formInfo.ID, Convert.ToInt32(_dataObj["ID"]), objecttypeid, datatype.Value).ToJsonString();
                            }
                            // _data is set even when _dataObj is null, so the view then receives
                            // the serialized null.
                            _data = _dataObj;
                            break;
                        // Call loads nothing, so ViewBag.Data is built from a null _data.
                        case FormFieldType.Call:
                            break;
                    }
                    // Data is serialized once, after whichever branch ran, and only when form info
                    // was found. Otherwise the "null" placeholder remains.
                    ViewBag.Data = _data.ToJsonString();
                }
                // The template path comes from GetFormTemplate, or is empty when no form info was
                // found.
                return View(_templatePath);
            }
            catch (Exception ex)
            {
                // Only the exception message is passed on; the exception object itself is not
                // forwarded.
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
