/*
 * Lets users define, list, edit, delete, authorize and run custom reports from an MVC controller.
 * GET actions fill ViewBag and render a view, and on an exception they redirect to the error page
 * with the message. POST actions call the report managers and return their result, or the caught
 * exception, through CrmJson. The field-list endpoints share one call, GetFieldList(formId,
 * fieldType, reportId). Saved-report lookups pass 0 as the form ID, and form lookups pass 0 as the
 * report ID. Saving a report writes the report itself first, then its conditions and template
 * fields under the ID that save returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.IO;

using ZalvoLio.ProductModules;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// Keeps no state between requests. Each action creates the manager instances it needs and
    /// drops them when it returns.
    /// </summary>
    public class CustomReportController : CrmBaseController
    {

        #region 自定义查询列表
        [HttpGet]
        public ActionResult Index()
        {
            // Sets the module flags before the view renders, so the page can show or hide links by
            // the current user's rights.
            this.GetModuleRight();
            return View();
        }
        /// <summary>
        /// Looks up the set of modules the current user's TypeID has rights to, then stores one
        /// boolean per module in ViewBag. The views read six flags: BBSEnabled, TaskEnabled,
        /// InterunitEnabled, ActivityEnabled, FeeEnabled and WorkFlowEnabled. Index, the GET
        /// Operation and ReportQuery each call it.
        /// </summary>
        private void GetModuleRight()
        {
            //取得权限列表：
            HashSet<SoftWareMoudle> hsRights = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);

            //动态赋值：
            this.ViewBag.BBSEnabled = hsRights.Contains(SoftWareMoudle.BBS);                        //论坛管理
            this.ViewBag.TaskEnabled = hsRights.Contains(SoftWareMoudle.任务管理);                      //任务管理
            this.ViewBag.InterunitEnabled = hsRights.Contains(SoftWareMoudle.客户管理);            //往来单位管理
            this.ViewBag.ActivityEnabled = hsRights.Contains(SoftWareMoudle.Activity);              //联系活动
            this.ViewBag.FeeEnabled = hsRights.Contains(SoftWareMoudle.FeeMgr);                        //费用发票管理
            this.ViewBag.WorkFlowEnabled = hsRights.Contains(SoftWareMoudle.工作流);              //流程管理

        }
        /// <summary>
        /// 自定义报表管理数据获取
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult DataList(CustomReportFilter filter)
        {
            try
            {
                // The value "AllCanReport" is rewritten to "Report" before the query, so GetList
                // only ever sees "Report" for that choice.
                if (filter.CoObject == "AllCanReport")
                    filter.CoObject = "Report";

                var datas = (new CustomReportManager()).GetList(filter);
                // TotalCount is just the length of the returned list, not a separate count from
                // the store.
                return CrmJson(new ListAndTotalCount<CustomReportInfo> { List = datas, TotalCount = datas.Count });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 自定义查询添加
        /// <summary>
        /// 添加和修改方法
        /// </summary>
        [HttpGet]
        public ActionResult Operation(int? id)
        {
            try
            {
                this.GetModuleRight();
                CustomReportManager manager = new CustomReportManager();
                ViewBag.FormList = manager.GetFormList();
                CustomReportInfo info = new CustomReportInfo();
                // With no id, the view gets an empty CustomReportInfo, and confield, concanfield
                // and Id are never set in ViewBag.
                if (id.HasValue)
                {
                    info = manager.GetItemInfo(id.Value);
               
                    // Both lists are read by report ID with form ID 0. One holds the condition
                    // fields already chosen, the other the candidate fields offered for the form.
                    ViewBag.confield = (new CustomReportConditonlManager()).GetFieldList(0, CustomReportFieldType.SelectedField, id.Value);

                    ViewBag.concanfield = (new CustomReportConditonlManager()).GetFieldList(0, CustomReportFieldType.FormCandidateField, id.Value);
                    ViewBag.Id = id.Value;
                }
                return View(info);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }
      

        /// <summary>
        /// Returns a saved report's column-distribution fields. If the request has no id, id.Value
        /// throws and the catch returns that exception through CrmJson; the three actions below
        /// behave the same way.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetcolfieldData(int? id)
        {
            try
            {               
                List<CustomReportFieldInfo> info = (new CustomReportConditonlManager()).GetFieldList(0,CustomReportFieldType.ColdistributionField, id.Value);
                return CrmJson(info);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }
        /// <summary>
        /// Returns the row fields saved for the report.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult Getrowfield(int? id)
        {
            try
            {
                List<CustomReportFieldInfo> info = (new CustomReportConditonlManager()).GetFieldList(0, CustomReportFieldType.RowField, id.Value);
                return CrmJson(info);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }

        /// <summary>
        /// Returns the column statistics fields saved for the report.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetColStatsData(int? id)
        {
            try
            {             
                List<CustomReportFieldInfo> info = (new CustomReportConditonlManager()).GetFieldList(0, CustomReportFieldType.ColStatsField, id.Value);
                return CrmJson(info);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }
        /// <summary>
        /// Returns the candidate template fields for the saved report.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult Gettempfield(int? id)
        {
            try
            {             
                List<CustomReportFieldInfo> info = (new CustomReportConditonlManager()).GetFieldList(0, CustomReportFieldType.ReportCandidateField, id.Value);
                return CrmJson(info);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }
        /// <summary>
        /// Returns the query conditions of a saved report, from the same manager call that
        /// QueryDetail uses to build its page.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetConditonField(int? id)
        {
            try
            {
                List<QueryConditonl> list = (new CustomReportManager()).GetReportQueryConditonField(id.Value);
                return CrmJson(list);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }




        /// <summary>
        /// 添加自定义报表
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult Operation(CustomReportInfo report, int workFlow, string conditionfield, string rowField, string statField, string colField)
        {
            try
            {
                // A report without an ID is new, so it gets the creator and creation time. An
                // existing report gets the modifier and modification time instead. Both use server
                // local time.
                if (!report.ID.HasValue)
                {
                    report.CreatorTypeID = CurrentUserInfo.TypeID;
                    report.CreateDate = DateTime.Now;
                }
                else
                {
                    report.ModifiedDate = DateTime.Now;
                    report.ModifiedTypeid = CurrentUserInfo.TypeID;
                }
                // The selected workflow number is stored in ValueID.
                report.ValueID = workFlow;
                // Reports on "TaskSummery" or "TaskContent" get the Task business-object name as
                // their module name, whatever the client sent.
                if (report.CoObject == "TaskSummery" || report.CoObject == "TaskContent")
                    report.MoudleName = CrmBizObjectType.Task.ToString();
                // One serializer is shared by all four lists.
                JsonSerializer serializer = new JsonSerializer();

                // Each field list arrives as a URL-encoded JSON array string. It is decoded, then
                // deserialized into CustomReportFieldInfo items. A JSON null gives a null list.
                JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(Server.UrlDecode(conditionfield)));
                List<CustomReportFieldInfo> conlist = serializer.Deserialize<List<CustomReportFieldInfo>>(reader);
                JsonTextReader readerrow = new JsonTextReader(new System.IO.StringReader(Server.UrlDecode(rowField)));
                List<CustomReportFieldInfo> rowlist = serializer.Deserialize<List<CustomReportFieldInfo>>(readerrow);

                JsonTextReader readercol = new JsonTextReader(new System.IO.StringReader(Server.UrlDecode(colField)));
                List<CustomReportFieldInfo> collist = serializer.Deserialize<List<CustomReportFieldInfo>>(readercol);
                JsonTextReader readerstat = new JsonTextReader(new System.IO.StringReader(Server.UrlDecode(statField)));
                List<CustomReportFieldInfo> statlist = serializer.Deserialize<List<CustomReportFieldInfo>>(readerstat);

                // The report must be saved first, because the returned ID links the conditions and
                // template rows below to it.
                int rid = new CustomReportManager().Edit(report);
                // The condition manager is called only when at least one condition was sent.
                // Otherwise this action makes no condition call at all.
                if (conlist != null && conlist.Count > 0)
                    new CustomReportConditonlManager().Edit(rid, report.FromID.Value, conlist);
                // The template is written only when the statistics list has items. The row and
                // column lists are passed as they are and may be null or empty. Both writes read
                // report.FromID.Value.
                if (statlist != null && statlist.Count > 0)
                    new CustomReportTemplateManager().Edit(rid, report.FromID.Value, rowlist, statlist, collist);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 自定义报表删除
        /// <summary>
        /// 删除自定义报表
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult Remove(string ids)
        {
            try
            {
                // The ids arrive comma-separated, so "3,7,12" becomes [3, 7, 12]. An empty or
                // non-numeric piece, such as the trailing part of "3,", makes Convert.ToInt32
                // throw. Remove is never reached, so nothing from that request is deleted.
                string[] idlist = ids.Split(',');
                List<int> intlist = new List<int>();
                foreach (string id in idlist)
                {
                    intlist.Add(Convert.ToInt32(id));
                }
                new CustomReportManager().Remove(intlist);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        /// <summary>
        /// 取得工作流程列表
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetWorkFlow(int FormID)
        {
            try
            {
                // Returns the workflow list for the given form.
                return CrmJson(new CustomReportManager().GetWorkFlowList(FormID));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        /// <summary>
        /// Returns a form's candidate condition fields. Report ID 0 is passed because no report is
        /// involved yet.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetFormFields(int FormID)
        {
            try
            {
                return CrmJson(new CustomReportConditonlManager().GetFieldList(FormID, CustomReportFieldType.FormCandidateField, 0));

            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        /// <summary>
        /// Returns the template candidate fields for a form, with report ID 0.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetFormTemplateFields(int FormID)
        {
            try
            {
                return CrmJson(new CustomReportConditonlManager().GetFieldList(FormID, CustomReportFieldType.ReportCandidateField, 0));

            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Returns the fields a form offers as report rows.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetFormTemplateRowFields(int FormID)
        {
            try
            {
                return CrmJson(new CustomReportConditonlManager().GetFieldList(FormID, CustomReportFieldType.RowField, 0));

            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Returns the fields a form offers for column statistics.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetFormTemplateStateFields(int FormID)
        {
            try
            {
                return CrmJson(new CustomReportConditonlManager().GetFieldList(FormID, CustomReportFieldType.ColStatsField, 0));

            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// Returns the fields a form offers for column distribution.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetFormTemplateColFields(int FormID)
        {
            try
            {
                return CrmJson(new CustomReportConditonlManager().GetFieldList(FormID, CustomReportFieldType.ColdistributionField, 0));

            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }




        #region 授权
        /// <summary>
        /// Renders the authorization page and stores the report ID in ViewBag, so the page's later
        /// calls can send it back.
        /// </summary>
        [HttpGet]
        public ActionResult RightOperation2(int id)
        {
            try
            {
                ViewBag.ReportId = id;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        /// <summary>
        /// The user and user group lists arrive as URL-encoded JSON arrays of UserGroupInfo. Both
        /// lists, the isTemplate flag and the optional report ID go to Add in one call.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult RightOperation2(int isTemplate, int? rid, string user, string usergroup)
        {
            try
            {
                JsonSerializer serializer = new JsonSerializer();

                JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(Server.UrlDecode(user)));
                List<UserGroupInfo> userlist = serializer.Deserialize<List<UserGroupInfo>>(reader);
                JsonTextReader groupreader = new JsonTextReader(new System.IO.StringReader(Server.UrlDecode(usergroup)));
                List<UserGroupInfo> grouplist = serializer.Deserialize<List<UserGroupInfo>>(groupreader);
                new CustomReportRigthManager().Add(isTemplate, userlist, grouplist, rid);


                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }




        /// <summary>
        /// Lists groups that do not yet have rights on the report. The name filter is URL-decoded
        /// first.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult UserGroup(int reportId, string groupName)
        {
            try
            {
                var datas = (new CustomReportRigthManager()).GetReportNotRightGroupList(reportId, Server.UrlDecode(groupName));
                return CrmJson(datas);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Lists users that do not yet have rights on the report. The name is URL-decoded, while
        /// dep is passed unchanged.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult User(int reportId, string name, string dep)
        {
            try
            {
                var datas = (new CustomReportRigthManager()).GetReportNotRightUserList(reportId, Server.UrlDecode(name), dep);
                return CrmJson(datas);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// Returns the groups that already have rights on the report.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult ReportRightUserGroup(int reportId)
        {
            try
            {
                return CrmJson((new CustomReportRigthManager()).GetReportRightGroup(reportId));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Returns the users that already have rights on the report.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult ReportRightUser(int reportId)
        {
            try
            {
                return CrmJson((new CustomReportRigthManager()).GetReportRightUser(reportId));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion


        #region 选择查询条件
        /// <summary>
        /// coObject is bound as an enum from the request, and its name is handed to the view as a
        /// string.
        /// </summary>
        [HttpGet]
        public ActionResult ReportQuery(CrmBizObjectType coObject)
        {
            try
            {
                this.GetModuleRight();
                ViewBag.coObject = coObject.ToString();
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region  查询报表类表
        [HttpPost]
        [CrmHandleError]
        public ActionResult ReportList(CrmBizObjectType coObject, string report)
        {
            try
            {
                // Lists the reports for the current user's TypeID and the business object's name.
                // -1 and the report text are passed unchanged. TotalCount again equals the list
                // length.
                var datas = (new CustomReportManager()).GetList(CurrentUserInfo.TypeID, coObject.ToString(), -1, report);
                return CrmJson(new ListAndTotalCount<CustomReportInfo> { List = datas, TotalCount = datas.Count });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 查询报表简易查询
        /// <summary>
        /// Builds the simple query page: the report ID, its condition fields, the display name, and
        /// IsBack set to false.
        /// </summary>
        [HttpGet]
        public ActionResult QueryDetail(int reportId, string name)
        {
            try
            {
                ViewBag.reportId = reportId;
                ViewBag.Condtion = new CustomReportManager().GetReportQueryConditonField(reportId);
                ViewBag.IsBack = false;
                ViewBag.name = name;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        /// <summary>
        /// Runs the report query for the current user's TypeID with the client-supplied sql string
        /// and report ID. The result is returned as JSON.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetQuerDetail(string sql, int reportId)
        {
            try
            {
                var dt = (new CustomReportConditonlManager()).GetQueryReportRessult(CurrentUserInfo.TypeID, reportId, sql);
                return CrmJson(dt);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }




        /// <summary>
        /// Unlike the other data actions, this one has no HttpPost, no CrmHandleError and no
        /// try/catch. It answers any HTTP verb, and exceptions are not turned into CrmJson(ex)
        /// here.
        /// </summary>
        public ActionResult GetRowFieldCount(int reportId)
        {
            return CrmJson(new CustomReportConditonlManager().GetRowCount(reportId));
        }
        /// <summary>
        /// Same shape as GetRowFieldCount, but returns the row data from GetRow.
        /// </summary>
        public ActionResult GetRowField(int reportId)
        {
            return CrmJson(new CustomReportConditonlManager().GetRow(reportId));
        }

        /// <summary>
        /// 报表查询条件
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult QueryConditonal(int ReportId)
        {
            try
            {

                return View();
            }
            catch (Exception ex)
            {

                return CrmJson(ex);
            }
        }
        #endregion
    }
}
