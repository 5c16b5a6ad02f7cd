/*
 * Builds the data for the WeChat work-out (外出) screens: approver and signer lists for one record,
 * a fixed set of form field settings, the list page and its paged data.
 * GetWorkOutRelationCheckSign and both actions pass their results to the views through ViewBag, so
 * a view reads only what its action or helper set beforehand. GetWorkOutFileds builds its nine
 * field settings in code on every call and reads nothing from storage. WorkErrandDataList replaces
 * two filter values with its own before querying, so the posted values for those fields never
 * reach the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Web.Models;
using ZalvoLio.Model;
using ZalvoLio.Frame.Common;
using ZalvoLio.Plugin.WorkAttendance;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.ERP;
using ZalvoLio.SystemInterfaces;
using ZalvoLio.Common;
using Newtonsoft.Json;
using ZalvoLio.Common.Web;
using ZalvoLio.PubBusiness.Dict;
namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_WorkLeaveController : CRMWeiXinAppBaseController
    {






        /// <summary>
        /// Sorts the coworkers linked to a work-out record into approvers (Check) and signers
        /// (Sign). It stores both lists and the two ids in ViewBag and returns nothing. typeId
        /// identifies the record, and model supplies the id, creator, creation time and subject
        /// that go into each entry's AnnexInfo.
        /// </summary>
        private void GetWorkOutRelationCheckSign(string typeId, WorkOutInfo model)
        {
            // Both lists start empty, so the view gets empty lists rather than null when the
            // manager returns no coworkers of a kind.
            List<CheckSignModel> checkList = new List<CheckSignModel>();
            List<CheckSignModel> signList = new List<CheckSignModel>();
            int checkId;
            int signId;
            // One call returns the employee list and also fills checkId and signId through out
            // parameters. That is why both ids can be copied to ViewBag before the loop runs.
            var employeeList = new FlowCoEmployeeManager(CrmBizObjectType.WorkOut, CurrentUserInfo).GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            // Each entry's AnnexInfo is built from the same record fields. The only difference
            // between the two kinds is which ViewHelper method builds it.
            foreach (var m in employeeList)
            {
                // Entries with any FlowCoEmployeeType other than Check or Sign match neither
                // branch and are left out of both lists.
                if (m.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                {
                    // The explicit (DateTime) cast needs model.CreateDate to hold a value. If
                    // CreateDate is a nullable DateTime with no value, the cast throws
                    // InvalidOperationException. The time is written in 24-hour form to the
                    // second.
                    checkList.Add(new CheckSignModel() { TypeID = m.EmployeeTypeID, AnnexInfo = ViewHelper.GetCheckAnndxInfo(m, AppName, CrmBizObjectType.WorkOut, model.TypeId, model.CreateName, ((DateTime)model.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"), model.Subject) });
                }
                // This is a second if rather than else-if, but the type holds one value, so an
                // entry lands in at most one list.
                if (m.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    signList.Add(new CheckSignModel() { TypeID = m.EmployeeTypeID, AnnexInfo = ViewHelper.GetSignAnnexInfo(m, AppName, CrmBizObjectType.WorkOut, model.TypeId, model.CreateName, ((DateTime)model.CreateDate).ToString("yyyy-MM-dd HH:mm:ss"), model.Subject) });
                }
            }
            // Lists are assigned after the loop, so the view sees the complete lists in the order
            // the manager returned the employees.
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;

        }





        /// <summary>
        /// 获取外出申请字段列表
        /// </summary>
        /// <returns></returns>
        private List<ConstDefineCustomSettingInfo> GetWorkOutFileds()
        {
            // The settings are fixed in code and numbered by SortOrder 1 to 9. For every entry,
            // TagObjectName and CoTableField are the same property name, CoObject is
            // CrmBizObjectType.WorkOut.ToString(), and CanEdit and IsShow are 1.
            List<ConstDefineCustomSettingInfo> list = new List<ConstDefineCustomSettingInfo>();
            // Subject field, shown as an editable text input (ShowType Edit) and required, since
            // IsAllowNull is 0.
            list.Add(new ConstDefineCustomSettingInfo()
            {
                SortOrder = 1,
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 2,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.IsMainField,
                IsDefault = 1,
                IfStartUse = true,
                RowPosition = null,
                ShowType = FormFieldShowType.Edit,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.None,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "Subject",
                TagObjectValue = "主题",
                CoObject = CrmBizObjectType.WorkOut.ToString(),
                OldTagObjectName = "主题",
                CoTableField = "Subject",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false,
            });

            // Person going out, shown as a DropDownList, unlike the free-text Subject.
            list.Add(new ConstDefineCustomSettingInfo()
            {
                SortOrder = 2,
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 1,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.IsMainField,
                IsDefault = 1,
                IfStartUse = true,
                RowPosition = null,
                ShowType = FormFieldShowType.DropDownList,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.None,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "WorkOutUser",
                TagObjectValue = "外出人",
                CoObject = CrmBizObjectType.WorkOut.ToString(),
                OldTagObjectName = "外出人",
                CoTableField = "WorkOutUser",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false,
            });

            // Owning department, picked with the SelectDept control instead of typed in.
            list.Add(new ConstDefineCustomSettingInfo()
            {
                SortOrder = 3,
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 1,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.IsMainField,
                IsDefault = 1,
                IfStartUse = true,
                RowPosition = null,
                ShowType = FormFieldShowType.SelectDept,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.None,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "Department",
                TagObjectValue = "归属部门",
                CoObject = CrmBizObjectType.WorkOut.ToString(),
                OldTagObjectName = "归属部门",
                CoTableField = "Department",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false,
            });

            // Start time, chosen with PickDate. Its CoTableField WorkOutStartTime names the
            // property the value maps to.
            list.Add(new ConstDefineCustomSettingInfo()
            {
                SortOrder = 4,
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 2,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.IsMainField,
                IsDefault = 1,
                IfStartUse = true,
                RowPosition = null,
                ShowType = FormFieldShowType.PickDate,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.None,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "WorkOutStartTime",
                TagObjectValue = "开始时间",
                CoObject = CrmBizObjectType.WorkOut.ToString(),
                OldTagObjectName = "结束时间",
                CoTableField = "WorkOutStartTime",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false,
            });
            // End time, also PickDate. Any check that it falls after the start time happens
            // outside this list, because no rule is attached here.
            list.Add(new ConstDefineCustomSettingInfo()
            {
                SortOrder = 5,
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 2,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.IsMainField,
                IsDefault = 1,
                IfStartUse = true,
                RowPosition = null,

                ShowType = FormFieldShowType.PickDate,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.None,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "WorkOutEndTime",
                TagObjectValue = "结束时间",
                CoObject = CrmBizObjectType.WorkOut.ToString(),
                OldTagObjectName = "结束时间",
                CoTableField = "WorkOutEndTime",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false,
            });
            // Duration in days as a plain Text field. Nothing in this list computes it from the
            // start and end times. ClickFunction and ValueChangeFunc are empty, as they are for
            // every field.
            list.Add(new ConstDefineCustomSettingInfo()
            {
                SortOrder = 6,
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 2,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.IsMainField,
                IsDefault = 1,
                IfStartUse = true,
                RowPosition = null,
                ShowType = FormFieldShowType.Text,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.None,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "WorkOutDay",
                TagObjectValue = "外出时长（天）",
                CoObject = CrmBizObjectType.WorkOut.ToString(),
                OldTagObjectName = "外出时长（天）",
                CoTableField = "WorkOutDay",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false,
            });
            // Approval mode as a radio group. It is listed before SignType, matching the
            // Check-then-Sign order used in GetWorkOutRelationCheckSign.
            list.Add(new ConstDefineCustomSettingInfo()
            {
                SortOrder = 7,
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 1,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.IsMainField,
                IsDefault = 1,
                IfStartUse = true,
                RowPosition = null,
                ShowType = FormFieldShowType.Radiobox,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.None,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "CheckType",
                TagObjectValue = "审批方式",
                CoObject = CrmBizObjectType.WorkOut.ToString(),
                OldTagObjectName = "审批方式",
                CoTableField = "CheckType",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false,
            });
            // Sign-off mode, also a Radiobox, at SortOrder 8.
            list.Add(new ConstDefineCustomSettingInfo()
            {
                SortOrder = 8,
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 1,
                IsShowInAdd = 1,
                IsAllowNull = 0,
                Flag = FormFieldFlagType.IsMainField,
                IsDefault = 1,
                IfStartUse = true,
                RowPosition = null,
                ShowType = FormFieldShowType.Radiobox,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.None,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "SignType",
                TagObjectValue = "签收方式",
                CoObject = CrmBizObjectType.WorkOut.ToString(),
                OldTagObjectName = "签收方式",
                CoTableField = "SignType",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false,
            });
            // Reason for going out, as a TextArea. It is the only field with IsAllowNull = 1; the
            // other eight are 0, so this is the one field the form may leave blank.
            list.Add(new ConstDefineCustomSettingInfo()
            {
                SortOrder = 9,
                IsSecrecy = 0,
                CoTempletID = 1,
                IsSysData = 2,
                IsShowInAdd = 1,
                IsAllowNull = 1,
                Flag = FormFieldFlagType.IsMainField,
                IsDefault = 1,
                IfStartUse = true,
                RowPosition = null,
                ShowType = FormFieldShowType.TextArea,
                DefaultValueArray = string.Empty,
                IsDetail = 0,
                Digital = -1,
                StyleClass = string.Empty,
                GetValueFlag = FieldValueFlag.None,
                ClickFunction = string.Empty,
                ValueChangeFunc = string.Empty,
                FormID = 0,
                TagObjectName = "WorkOutContent",
                TagObjectValue = "外出事由",
                CoObject = CrmBizObjectType.WorkOut.ToString(),
                OldTagObjectName = "外出事由",
                CoTableField = "WorkOutContent",
                IsShow = 1,
                CanEdit = 1,
                TablePrefix = null,
                IsDynamic = false,
            });


            // A new list is built on every call, so a caller can change or reorder it without
            // affecting later calls.
            return list;
        }

        #region 外出列表
        /// <summary>
        /// 外出列表
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult WorkErrandList()
        {
            // Any exception is turned into a redirect to the error page carrying the exception
            // message, instead of reaching the client.
            try
            {
                // If UserExists returns false, the action returns null, which ASP.NET MVC treats
                // as an empty result. No page and no redirect are sent.
                if (!UserExists())
                {
                    return null;
                }
                // The add and detail URLs come from GetWeiXinUrl with the target action names. The
                // list view uses them for its links and renders no rows itself.
                ViewBag.WorkErrandAddUrl = GetWeiXinUrl("AddWorkErrand");
                ViewBag.WorkErrandDetailUrl = GetWeiXinUrl("WorkErrandDetail");
                // The rows are not loaded here. They come from WorkErrandDataList, which returns
                // its own view for the paged data.
                return View();

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 等到外出列表
        /// <summary>
        /// 等到外出列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult WorkErrandDataList(WorkErrandFileter filter)
        {
            // Uses the same error handling as WorkErrandList: the exception message goes to
            // RedirectToErrorPage.
            try
            {
                // Page index and size are copied to ViewBag before the query runs, so the view can
                // show paging from the posted values.
                ViewBag.PageIndex = filter.PageIndex;
                ViewBag.PageSize = filter.PageSize;
                // FlowType and CreateTypeID are set here whatever the client posted. The query
                // always uses WorkFlow and the current user's TypeID.
                filter.FlowType = FlowType.WorkFlow;
                filter.CreateTypeID = CurrentUserInfo.TypeID;
                // The manager is created for the current user on each request, and the result of
                // GetListData is passed straight to the view as its model, with no further
                // shaping.
                return View(new WorkErrandManager(CurrentUserInfo).GetListData(filter));
            }
            catch (Exception ex)
            {
                // If GetListData or the model binding of earlier values throws, the user is
                // redirected with the message. No partial list is returned.
                return RedirectToErrorPage(ex.Message);
            }


        }
        #endregion
    }
}
