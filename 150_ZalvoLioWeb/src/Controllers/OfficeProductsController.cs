/*
 * Serves the office-product pages: bills that bring products into storage ("storage-in"), bills
 * that issue them out ("storage-out"), the stock report, the in/out log and the per-employee usage
 * reports. GET actions fill ViewBag with permission flags, module switches, field captions and
 * list ranges, then render a view; any exception redirects to the error page. POST actions return
 * JSON through CrmJson, and a caught exception is passed to CrmJson(ex) as well. The edit and
 * detail pages call BuildCoObjects first, because it sets the co-check/co-sign JSON and the
 * IsCheckor/IsSignPerson flags that later steps read. Edit forms come back as a product JSON array
 * plus comma-separated employee and fee ids, which are handed to the bill managers' Add or Edit.
 */
using ZalvoLio.BLL;
using ZalvoLio.CheckAndSign;
using ZalvoLio.Model;
using ZalvoLio.OA;
using DoddleReport;
using DoddleReport.OpenXml;
using ZalvoLio.DAL;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// Each action builds its managers fresh per call, so the controller keeps no state of its own
    /// between requests beyond what the base controller supplies, such as CurrentUserInfo.
    /// </summary>
    public class OfficeProductsController : OABaseController
    {
        #region 帮助函数

        /// <summary>
        /// 构造会签和会审对象
        /// </summary>
        private void BuildCoObjects(CrmBizObjectType billtype, int billid)
        {

            // Defaults are set first so the view always receives valid empty JSON arrays and false
            // flags, even for a new bill (billid 0) where nothing is loaded; FlowIsStart is still
            // queried in that case.
            CheckAndSignManager aManager = new CheckAndSignManager(billtype, billid.ToString());
            ViewBag.CoFees = "[]";
            ViewBag.Checkors = "[]";
            ViewBag.SignPersons = "[]";
            ViewBag.FlowIsStart = aManager.FlowIsStart();
            ViewBag.IsCheckor = false;
            ViewBag.IsSignPerson = false;
            if (billid > 0)
            {
                // Only storage-in bills carry co-signed fees; for storage-out bills ViewBag.CoFees
                // stays "[]".
                if (billtype == CrmBizObjectType.OfficeProductStorageInBill)
                {
                    #region 会签费用

                    // Each related row becomes {TypeID, Name}, with Name taken from the Subject
                    // column; a null or empty table yields the literal "[]" rather than
                    // serialising an empty list.
                    System.Data.DataTable cofeeTable = new BasicObjectManagerDAL().SelectCoObjectListByObject(billtype, billid.ToString(), CrmBizObjectType.None, 0);
                    ViewBag.CoFees = cofeeTable != null && cofeeTable.Rows.Count > 0 ? cofeeTable.Rows.Cast<System.Data.DataRow>().Select(row => new
                            {
                                TypeID = row["TypeID"],
                                Name = row["Subject"]
                            }).ToList().ToJsonString() : "[]";

                    #endregion
                }
                // A null result leaves the defaults in place, so a bill with no co-check data
                // renders as having no checkers and no signers.
                CoCheckAndSignList list = aManager.GetEmployeeList();
                if (list != null)
                {
                    #region 会签人
                    if (list.CoCheckList != null && list.CoCheckList.Count > 0)
                    {
                        // Each checker is sent to the view with its id, a display string built
                        // from name plus check state, and its annex info.
                        ViewBag.Checkors = list.CoCheckList.Select(item => new { id = item.EmplyeeTypeID, value = ViewHelper.GetCoEmployeeNameString(item.EmplyeeName, item.CheckState), checkAnnex = ViewHelper.GetCheckAnndxInfo(item) }).ToList().ToJsonString();
                        // True only when the current user is in the co-check list and has not
                        // acted yet: state unset or CheckBefore. A user who already checked gets
                        // false, and the detail pages use this to hide the audit action.
                        ViewBag.IsCheckor = list.CoCheckList.Find(item => item.EmplyeeTypeID == CurrentUserInfo.TypeID && (!item.CheckState.HasValue || (item.CheckState.HasValue && item.CheckState.Value == CheckStateType.CheckBefore))) != null;
                    }
                    #endregion
                    #region 会审人
                    if (list.CoSignList != null && list.CoSignList.Count > 0)
                    {
                        ViewBag.SignPersons = list.CoSignList.Select(item => new { id = item.EmplyeeTypeID, value = ViewHelper.GetCoEmployeeNameString(item.EmplyeeName, item.SignState), signAnnex = ViewHelper.GetSignAnnexInfo(item) }).ToList().ToJsonString();
                        // Same rule for co-signing: the current user must be listed with state
                        // unset or NotSigned.
                        ViewBag.IsSignPerson = list.CoSignList.Find(item => item.EmplyeeTypeID == CurrentUserInfo.TypeID && (!item.SignState.HasValue || (item.SignState.HasValue && item.SignState.Value == SignActionType.NotSigned))) != null;
                    }
                    #endregion
                }
            }
        }
        #endregion
        #region 入库单

        #region 报表
        /// <summary>
        /// Returns one page of storage-in bills for the given range and filter as JSON.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult StorageInBillListData(ListDataRange range, OfficeProductStorageInBillFilter filter)
        {
            try
            {
                // The user id always comes from the session, whatever value the client posted in
                // the filter.
                filter.CurrentUserTypeID = CurrentUserInfo.TypeID;
                // End dates are widened to the last second of their day so the whole day is
                // included: an end of day D at 14:00 becomes D 00:00, plus one day, minus one
                // second, giving D 23:59:59.
                if (filter.EndRegisterTime.HasValue) { filter.EndRegisterTime = filter.EndRegisterTime.Value.Date.AddDays(1).AddSeconds(-1); }
                if (filter.EndCreateTime.HasValue) { filter.EndCreateTime = filter.EndCreateTime.Value.Date.AddDays(1).AddSeconds(-1); }
                return CrmJson(new OfficeProductStorageInBillManager().GetBillList(range, filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// Storage-out counterpart of StorageInBillListData; the applicant end time gets the same
        /// end-of-day widening.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult StorageOutBillListData(ListDataRange range, OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                filter.CurrentUserTypeID = CurrentUserInfo.TypeID;
                if (filter.EndApplicantTime.HasValue) { filter.EndApplicantTime = filter.EndApplicantTime.Value.Date.AddDays(1).AddSeconds(-1); }
                if (filter.EndCreateTime.HasValue) { filter.EndCreateTime = filter.EndCreateTime.Value.Date.AddDays(1).AddSeconds(-1); }
                return CrmJson(new OfficeProductStorageOutBillManager().GetBillList(range, filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Stock list for the current user; unlike the bill lists, the filter's dates are passed on
        /// unchanged.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult StorageReportData(StorageFilter filter)
        {
            try
            {
                return CrmJson(new OfficeProductStorageManager(CurrentUserInfo.TypeID).GetStorageProdctList(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Returns the in/out movement log used by the OutAndInStorageList page.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult OutAndInStorageData(OutAndInStorageFilter filter)
        {
            try
            {

                return CrmJson(new OfficeProductStorageManager(CurrentUserInfo.TypeID).GetOutAndInStorageLog(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// Usage totals per applicant, filtered with the storage-out bill filter; no end-date
        /// widening is done here.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult EmployeeUseReportData(OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                return CrmJson(new OfficeProductStorageManager(CurrentUserInfo.TypeID).GetApplicantSum(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Row-level usage records behind EmployeeUseDetail, filtered the same way as
        /// EmployeeUseReportData.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult EmployeeUseDetailData(OfficeProductStorageOutBillFilter filter)
        {
            try
            {

                return CrmJson(new OfficeProductStorageManager(CurrentUserInfo.TypeID).GetApplicantDetailList(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 入库单管理

        /// <summary>
        /// 我的入库单报表
        /// </summary>
        [HttpGet]
        public ActionResult MyStorageInBill()
        {
            try
            {
                // Add is shown only when the Add bit is set in the operation-right flags; other
                // bits such as EditAll do not count.
                OperationRightType aRight = new RightManager().GetOperationRight(RightModuleOpType.OfficeProductBillOper, "");
                ViewBag.Add = (aRight & OperationRightType.Add) == OperationRightType.Add;
                // Tells the view whether the KH module is enabled for the current user.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(Frame.Const.SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);
                // The range is the same ListDataRange type that StorageInBillListData accepts;
                // here it selects bills the user created.
                ViewBag.Range = ListDataRange.MyCreate;
                return View();
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 审核入库单报表
        /// </summary>
        [HttpGet]
        public ActionResult AuditingStorageInBill()
        {
            try
            {
                // Audit list: the range is Check and, unlike MyStorageInBill, no Add flag is set.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(Frame.Const.SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);
                ViewBag.Range = ListDataRange.Check;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 会签入库单报表
        /// </summary>
        [HttpGet]
        public ActionResult SignStorageInBill()
        {
            try
            {
                // Co-sign list: the range is Sign.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(Frame.Const.SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);
                ViewBag.Range = ListDataRange.Sign;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 所有入库单报表
        /// </summary>
        [HttpGet]
        public ActionResult AllStorageInBill()
        {
            try
            {
                // Full list: the range is All, with no per-page right check here.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(Frame.Const.SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);
                ViewBag.Range = ListDataRange.All;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        #region 入库单编辑删除

        /// <summary>
        /// A null typeid opens an empty form for a new bill; a value opens that bill for editing.
        /// </summary>
        [HttpGet]
        public ActionResult StorageInBillOperation(int? typeid)
        {
            try
            {
                // The licensed-module list is fetched once and tested for both the KH and FY
                // modules.
                var hasRightModuleList = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                ViewBag.EnabledKH = hasRightModuleList.Contains(Frame.Const.SoftWareMoudle.KH_Moudle);
                ViewBag.EnabledFY = hasRightModuleList.Contains(Frame.Const.SoftWareMoudle.FY_Moudle);
                // Column captions come from the default commodity template for these six tags, so
                // the grid follows configured field names.
                ViewBag.DetailFields = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Commodity,
                    FieldTemplateKeyType = FieldTemplateKeyType.TagObjectName,
                    TemplateId = (int)DefaultTemplateType.Default
                }, new System.Collections.Generic.List<string>() { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_PRICE", "TAG_COMMODITY_FIELD1", "TAG_COMMODITY_CLASSIFICATION1", "TAG_COMMODITY_UNIT" });
                // New bills start with an empty product grid.
                ViewBag.Products = "[]";
                RightManager rightManager = new RightManager();
                if (typeid.HasValue)
                {
                    // The record-level edit check runs before any bill data is loaded; its return
                    // value is not read, and an exception from it is caught below and redirects to
                    // the error page.
                    rightManager.HasSingleRecordEditRight(CrmBizObjectType.OfficeProductStorageInBill, RightModuleOpType.OfficeProductBillOper, RightModuleViewType.OfficeProductBillView, typeid.Value.ToString());
                    OfficeProductStorageInBillManager aManager = new OfficeProductStorageInBillManager();
                    OfficeProductStorageInBillInfo info = aManager.GetBillInfo(typeid.Value);
                    ViewBag.Products = aManager.GetProductList(typeid.Value).ToJsonString();
                    // Loads the current co-checkers, co-signers and co-fees so the form can show
                    // and change them.
                    BuildCoObjects(CrmBizObjectType.OfficeProductStorageInBill, typeid.Value);

                    return View(info);
                }
                else
                {
                    // Creating a bill requires the Add operation right rather than a record-level
                    // right.
                    rightManager.HasOperationRight(RightModuleOpType.OfficeProductBillOper, OperationRightType.Add);
                    // The new bill is pre-filled with the current time and the current user as
                    // handling person and department.
                    OfficeProductStorageInBillInfo info = new OfficeProductStorageInBillInfo();
                    info.RegisterTime = DateTime.Now;
                    info.HandPersonDepartmentTypeID = CurrentUserInfo.DepartmentTypeId;
                    info.HandPersonDepartmentName = CurrentUserInfo.DepartmentName;
                    info.HandPersonName = CurrentUserInfo.Name;
                    info.HandPersonTypeID = CurrentUserInfo.TypeID;
                    // Passing 0 skips all lookups, giving empty lists and false flags, but
                    // FlowIsStart is still set.
                    BuildCoObjects(CrmBizObjectType.OfficeProductStorageInBill, 0);
                    return View(info);
                }
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// Saves a storage-in bill. Saving happens only when productjson is non-blank; otherwise
        /// nothing is written and true is still returned.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult StorageInBillOperation(OfficeProductStorageInBillInfo model, string productjson, string checkor, string signPerson, string cofee)
        {
            try
            {
                List<ProductSelectInfo> selectInfos = new List<ProductSelectInfo>();
                if (!String.IsNullOrWhiteSpace(productjson))
                {
                    #region 产品列表
                    // The product array is read with Json.NET into ProductSelectInfo items, and
                    // both readers are closed afterwards.
                    StringReader sr = new StringReader(productjson);
                    JsonTextReader jr = new JsonTextReader(sr);
                    selectInfos = new JsonSerializer().Deserialize<List<ProductSelectInfo>>(jr);
                    sr.Close();
                    jr.Close();
                    #endregion
                    #region 会签、会审和会签费用
                    List<string> checkorList = new List<string>();
                    List<string> signPersonList = new List<string>();
                    List<string> cofeeList = new List<string>();
                    // Ids are split on commas without trimming or dropping empties: "12,15" gives
                    // ["12","15"], "12, 15" gives ["12"," 15"], and "12,,15" includes an empty
                    // string.
                    if (!string.IsNullOrWhiteSpace(checkor)) { checkorList = checkor.Split(new char[] { ',' }).ToList(); }
                    if (!string.IsNullOrWhiteSpace(signPerson)) { signPersonList = signPerson.Split(new char[] { ',' }).ToList(); }
                    if (!string.IsNullOrWhiteSpace(cofee)) { cofeeList = cofee.Split(new char[] { ',' }).ToList(); }
                    #endregion
                    OfficeProductStorageInBillManager aManager = new OfficeProductStorageInBillManager();
                    // A missing ID marks a new bill: the creator is set to the current user before
                    // Add. Otherwise Edit updates the existing bill. Both receive the current
                    // user's id and name.
                    if (!model.ID.HasValue)
                    {
                        model.CreatorTypeID = CurrentUserInfo.TypeID;
                        aManager.Add(model, selectInfos, checkorList, signPersonList, cofeeList, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                    }
                    else
                    {
                        aManager.Edit(model, selectInfos, checkorList, signPersonList, cofeeList, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                    }
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Updates only the co-check and co-sign people, and for storage-in bills the co-fees, of
        /// an existing bill, without touching its products.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult SaveCoobject(CrmBizObjectType billtype, int billid, string checkor, string signPerson, string cofee)
        {
            try
            {
                #region 会签、会审和会签费用
                List<string> checkorList = new List<string>();
                List<string> signPersonList = new List<string>();
                List<string> cofeeList = new List<string>();
                if (!string.IsNullOrWhiteSpace(checkor)) { checkorList = checkor.Split(new char[] { ',' }).ToList(); }
                if (!string.IsNullOrWhiteSpace(signPerson)) { signPersonList = signPerson.Split(new char[] { ',' }).ToList(); }
                if (!string.IsNullOrWhiteSpace(cofee)) { cofeeList = cofee.Split(new char[] { ',' }).ToList(); }
                #endregion
                // People are saved for any bill type before messages are sent.
                new CheckAndSignManager(billtype, billid.ToString()).Save(checkorList, signPersonList);
                // Any bill type other than storage-in falls to the else branch and is messaged
                // through the storage-out manager; the cofee argument is ignored there.
                if (billtype == CrmBizObjectType.OfficeProductStorageInBill)
                {
                    new OfficeProductStorageInBillManager().SendCheckAndSignMsg(billid, checkorList, signPersonList, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                    BasicObjectManagerDAL dal = new BasicObjectManagerDAL();
                    // Fee links are replaced, not merged: all existing links are deleted first, so
                    // posting an empty cofee clears every fee from the bill.
                    dal.DeleteBatchCoObjectRelation(billtype, billid.ToString(), CrmBizObjectType.None, CoObjectDirection.BToA);
                    if (cofeeList.Count > 0)
                    {

                        foreach (string item in cofeeList)
                        {
                            // One link per posted fee id, inserted as the storage-in bill relating
                            // to an untyped object, with zero and empty strings for the remaining
                            // arguments.
                            dal.InsertCoObjectRelation(CoObjectDirection.BToA, CrmBizObjectType.OfficeProductStorageInBill, billid.ToString(), CrmBizObjectType.None, item, 0, "", "");
                        }
                    }
                }
                else
                {
                    new OfficeProductStorageOutBillManager().SendCheckAndSignMsg(billid, checkorList, signPersonList, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {

                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Shows a storage-in bill read-only, with permission flags for edit, delete, audit and
        /// sign.
        /// </summary>
        [HttpGet]
        public ActionResult StorageInBillDetail(int typeid)
        {
            try
            {
                OfficeProductStorageInBillManager aManager = new OfficeProductStorageInBillManager();
                OfficeProductStorageInBillInfo info = aManager.GetBillInfo(typeid);
                // Must run before the isCheck/isSign lines, which read ViewBag.IsCheckor and
                // ViewBag.IsSignPerson set here.
                BuildCoObjects(CrmBizObjectType.OfficeProductStorageInBill, typeid);

                // Co-fees are queried again here for a separate ViewBag entry; an empty or missing
                // table gives null instead of a list.
                System.Data.DataTable cofeeTable = new BasicObjectManagerDAL().SelectCoObjectListByObject(CrmBizObjectType.OfficeProductStorageInBill, typeid.ToString(), CrmBizObjectType.None, 0);

                var cofeeList = cofeeTable != null && cofeeTable.Rows.Count > 0 ? cofeeTable.Rows.Cast<System.Data.DataRow>().Select(row => new
                    {

                        TypeID = row["TypeID"],
                        Name = row["Subject"]
                    }).ToList() : null;

                ViewBag.CofeeList = cofeeList.ToJsonString();

                var hasRightModuleList = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                ViewBag.EnabledKH = hasRightModuleList.Contains(Frame.Const.SoftWareMoudle.KH_Moudle);
                ViewBag.EnabledFY = hasRightModuleList.Contains(Frame.Const.SoftWareMoudle.FY_Moudle);

                RightManager rightManager = new RightManager();
                int right = 0;
                string creatorTypeId = "";
                // Returns the user's right bits for this record and the creator's id through out
                // parameters.
                rightManager.GetSingleRecordRight(CrmBizObjectType.OfficeProductStorageInBill, RightModuleOpType.OfficeProductBillOper, RightModuleViewType.OfficeProductBillView, typeid.ToString(), out right, out creatorTypeId);
                OperationRightType aRight = (OperationRightType)right;
                // Edit and delete need the EditAll or DelAll bit and also require the user to be
                // the creator or an admin; a user with EditAll who did not create the bill and is
                // not an admin gets false.
                ViewBag.Edit = (aRight & OperationRightType.EditAll) == OperationRightType.EditAll && (creatorTypeId == CurrentUserInfo.TypeID || CurrentUserInfo.IsAdmin);
                ViewBag.Delete = (aRight & OperationRightType.DelAll) == OperationRightType.DelAll && (creatorTypeId == CurrentUserInfo.TypeID || CurrentUserInfo.IsAdmin);
                // The audit action shows only when the bill has not failed checking, the user is a
                // pending checker, and the Audit bit is set; isSign follows the same rule with
                // signing.
                ViewBag.isCheck = info.CheckStateCode!=(int)CheckStateType.CheckFailure && ViewBag.IsCheckor && (aRight & OperationRightType.Audit) == OperationRightType.Audit;
                ViewBag.isSign = info.CheckStateCode != (int)CheckStateType.CheckFailure && ViewBag.IsSignPerson && (aRight & OperationRightType.SignPerson) == OperationRightType.SignPerson;
                // Only four commodity columns are captioned on the detail page, fewer than on the
                // edit form.
                ViewBag.DetailFields = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Commodity,
                    FieldTemplateKeyType = FieldTemplateKeyType.TagObjectName,
                    TemplateId = (int)DefaultTemplateType.Default
                }, new System.Collections.Generic.List<string>() { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_PRICE", "TAG_COMMODITY_UNIT" });
                // Passed as the raw list, not as JSON, unlike the Products value on the edit page.
                ViewBag.priceProductList = aManager.GetProductList(typeid);
                ViewBag.IsAdmin = CurrentUserInfo.IsAdmin;
                return View(info);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the storage-in bills whose ids are given as a comma-separated string.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult RemoveStorageInBillDetail(String billids)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(billids))
                {
                    String[] ids = billids.Split(new char[] { ',' });
                    // "3,7" becomes [3,7]; a non-numeric or empty entry makes Convert.ToInt32
                    // throw before Remove is called, so no bill is removed and the error is
                    // returned as JSON.
                    int[] bills = (from id in ids select Convert.ToInt32(id)).ToArray();
                    new OfficeProductStorageInBillManager().Remove(bills);
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #endregion

        #region 出库单

        /// <summary>
        /// 我的出库单报表
        /// </summary>
        [HttpGet]
        public ActionResult MyStorageOutBill()
        {
            try
            {
                // Same as MyStorageInBill but checks the storage-out operation right; storage-out
                // pages set no module flags.
                OperationRightType aRight = new RightManager().GetOperationRight(RightModuleOpType.OfficeProductOutBillOper, "");
                ViewBag.Add = (aRight & OperationRightType.Add) == OperationRightType.Add;
                ViewBag.Range = ListDataRange.MyCreate;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 审核出库单报表
        /// </summary>
        [HttpGet]
        public ActionResult AuditingStorageOutBill()
        {
            try
            {
                // Audit list of storage-out bills: the range is Check and no Add flag is set.
                ViewBag.Range = ListDataRange.Check;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 会签出库单报表
        /// </summary>
        [HttpGet]
        public ActionResult SignStorageOutBill()
        {
            try
            {
                // Co-sign list of storage-out bills: the range is Sign.
                ViewBag.Range = ListDataRange.Sign;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 所有出库单报表
        /// </summary>
        [HttpGet]
        public ActionResult AllStorageOutBill()
        {
            try
            {

                // Full list of storage-out bills: the range is All.
                ViewBag.Range = ListDataRange.All;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #region 出库单编辑删除

        /// <summary>
        /// Storage-out counterpart of the storage-in edit page: three caption tags and no KH/FY
        /// module flags.
        /// </summary>
        [HttpGet]
        public ActionResult StorageOutBillOperation(int? typeid)
        {
            try
            {
                ViewBag.DetailFields = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Commodity,
                    FieldTemplateKeyType = FieldTemplateKeyType.TagObjectName,
                    TemplateId = (int)DefaultTemplateType.Default
                }, new System.Collections.Generic.List<string>() { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_UNIT" });
                ViewBag.Products = "[]";
                RightManager rightManager = new RightManager();
                if (typeid.HasValue)
                {
                    // Record-level edit check against the storage-out rights, run before the bill
                    // is loaded.
                    rightManager.HasSingleRecordEditRight(CrmBizObjectType.OfficeProductStorageOutBill, RightModuleOpType.OfficeProductOutBillOper, RightModuleViewType.OfficeProductOutBillView, typeid.Value.ToString());
                    OfficeProductStorageOutBillManager aManager = new OfficeProductStorageOutBillManager();
                    OfficeProductStorageOutBillInfo info = aManager.GetBillInfo(typeid.Value);
                    ViewBag.Products = aManager.GetProductList(typeid.Value).ToJsonString();
                    BuildCoObjects(CrmBizObjectType.OfficeProductStorageOutBill, typeid.Value);
                    return View(info);
                }
                else
                {
                    // New storage-out bills need the Add right, and the form is pre-filled with
                    // the current user as applicant.
                    rightManager.HasOperationRight(RightModuleOpType.OfficeProductOutBillOper, OperationRightType.Add);
                    OfficeProductStorageOutBillInfo info = new OfficeProductStorageOutBillInfo();
                    info.ApplicantTime = DateTime.Now;
                    info.ApplicantDepartmentTypeID = CurrentUserInfo.DepartmentTypeId;
                    info.ApplicantDepartmentName = CurrentUserInfo.DepartmentName;
                    info.ApplicantName = CurrentUserInfo.Name;
                    info.ApplicantTypeID = CurrentUserInfo.TypeID;
                    // Storage-out bills never load co-fees, so passing 0 here just sets defaults
                    // and FlowIsStart.
                    BuildCoObjects(CrmBizObjectType.OfficeProductStorageOutBill, 0);
                    return View(info);
                }

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the storage-in save, minus co-fees; a blank productjson again saves nothing
        /// and still returns true.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult StorageOutBillOperation(OfficeProductStorageOutBillInfo model, string productjson, string checkor, string signPerson)
        {
            try
            {
                List<ProductSelectInfo> selectInfos = new List<ProductSelectInfo>();
                if (!String.IsNullOrWhiteSpace(productjson))
                {
                    #region 产品列表
                    StringReader sr = new StringReader(productjson);
                    JsonTextReader jr = new JsonTextReader(sr);
                    // Deserialises the posted product array into ProductSelectInfo items, then
                    // closes both readers.
                    selectInfos = new JsonSerializer().Deserialize<List<ProductSelectInfo>>(jr);
                    sr.Close();
                    jr.Close();
                    #endregion
                    #region 会签、会审
                    List<string> checkorList = new List<string>();
                    List<string> signPersonList = new List<string>();
                    // Same raw comma split as the storage-in save, with no trimming.
                    if (!string.IsNullOrWhiteSpace(checkor)) { checkorList = checkor.Split(new char[] { ',' }).ToList(); }
                    if (!string.IsNullOrWhiteSpace(signPerson)) { signPersonList = signPerson.Split(new char[] { ',' }).ToList(); }
                    #endregion
                    OfficeProductStorageOutBillManager aManager = new OfficeProductStorageOutBillManager();
                    // A missing ID means a new bill: the creator is set to the current user before
                    // Add.
                    if (!model.ID.HasValue)
                    {
                        model.CreatorTypeID = CurrentUserInfo.TypeID;
                        aManager.Add(model, selectInfos, checkorList, signPersonList, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                    }
                    else
                    {
                        aManager.Edit(model, selectInfos, checkorList, signPersonList, CurrentUserInfo.TypeID, CurrentUserInfo.Name);
                    }
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Storage-out detail page; it differs from the storage-in one only in having no co-fee
        /// list, no module flags and three caption tags.
        /// </summary>
        [HttpGet]
        public ActionResult StorageOutBillDetail(int typeid)
        {
            try
            {
                OfficeProductStorageOutBillManager aManager = new OfficeProductStorageOutBillManager();
                OfficeProductStorageOutBillInfo info = aManager.GetBillInfo(typeid);

                // Runs before the isCheck/isSign lines below, which depend on the flags it sets.
                BuildCoObjects(CrmBizObjectType.OfficeProductStorageOutBill, typeid);
                RightManager rightManager = new RightManager();
                int right = 0;
                string creatorTypeId = "";
                rightManager.GetSingleRecordRight(CrmBizObjectType.OfficeProductStorageOutBill, RightModuleOpType.OfficeProductOutBillOper, RightModuleViewType.OfficeProductOutBillView, typeid.ToString(), out right, out creatorTypeId);
                OperationRightType aRight = (OperationRightType)right;
                // Creator-or-admin rule as on the storage-in detail page, using the storage-out
                // record rights.
                ViewBag.Edit = (aRight & OperationRightType.EditAll) == OperationRightType.EditAll && (creatorTypeId == CurrentUserInfo.TypeID || CurrentUserInfo.IsAdmin);
                ViewBag.Delete = (aRight & OperationRightType.DelAll) == OperationRightType.DelAll && (creatorTypeId == CurrentUserInfo.TypeID || CurrentUserInfo.IsAdmin);
                ViewBag.isCheck = info.CheckStateCode != (int)CheckStateType.CheckFailure && ViewBag.IsCheckor && (aRight & OperationRightType.Audit) == OperationRightType.Audit;
                ViewBag.isSign = info.CheckStateCode != (int)CheckStateType.CheckFailure && ViewBag.IsSignPerson && (aRight & OperationRightType.SignPerson) == OperationRightType.SignPerson;
                ViewBag.DetailFields = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Commodity,
                    FieldTemplateKeyType = FieldTemplateKeyType.TagObjectName,
                    TemplateId = (int)DefaultTemplateType.Default
                }, new System.Collections.Generic.List<string>() { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_UNIT" });
                // Passed as the raw list for the view to render.
                ViewBag.ProductList = aManager.GetProductList(typeid);
                ViewBag.IsAdmin = CurrentUserInfo.IsAdmin;
                return View(info);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Storage-out counterpart of RemoveStorageInBillDetail, with the same all-or-nothing id
        /// parsing.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult RemoveStorageOutBillDetail(String billids)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(billids))
                {
                    String[] ids = billids.Split(new char[] { ',' });
                    int[] bills = (from id in ids select Convert.ToInt32(id)).ToArray();
                    new OfficeProductStorageOutBillManager().Remove(bills);
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #endregion

        #region 库存

        /// <summary>
        /// 库存报表
        /// </summary>
        [HttpGet]
        public ActionResult StorageReport()
        {
            try
            {
                // Sets the three commodity column captions; the rows themselves are fetched later
                // through StorageReportData.
                ViewBag.DetailFields = new TemplateFieldManager().GetFieldNameDicts(new FieldTemplateFilterBase()
                {
                    CobjectType = CrmBizObjectType.Commodity,
                    FieldTemplateKeyType = FieldTemplateKeyType.TagObjectName,
                    TemplateId = (int)DefaultTemplateType.Default
                }, new System.Collections.Generic.List<string>() { "TAG_COMMODITY_SERIALNUMBER", "TAG_COMMODITY_NAME", "TAG_COMMODITY_UNIT" });
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// The product is optional; a blank id sets ViewBag.Product to null so the view shows the
        /// log without a chosen product.
        /// </summary>
        [HttpGet]
        public ActionResult OutAndInStorageList(string ProductTypeID)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ProductTypeID)) { ViewBag.Product = new ProductManager().GetProductInfo(ProductTypeID); }
                else { ViewBag.Product = null; }
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// 人员领用报表
        /// </summary>
        [HttpGet]
        public ActionResult EmployeeUseReport()
        {
            // Renders only the page; its data comes from EmployeeUseReportData.
            return View();
        }

        /// <summary>
        /// 人员领用列表
        /// </summary>
        [HttpGet]
        public ActionResult EmployeeUseDetail()
        {
            // Renders only the page; its data comes from EmployeeUseDetailData.
            return View();
        }

        #endregion

        #region 返回
        /// <summary>
        /// Returns stock figures for a comma-separated list of product ids; the ids are passed as
        /// strings without numeric conversion.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetProdutStorages(string pids)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(pids))
                {
                    return CrmJson(new OfficeProductStorageManager(CurrentUserInfo.TypeID).GetProdutStorages(pids.Split(new char[] { ',' })));
                }
                // Blank input returns null instead of a JSON result, so the client gets no JSON
                // body.
                return null;
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
    }
}
