/*
 * Provides four widget endpoints of the partial CommonController: saving an evaluation by the
 * current user, showing an object's evaluation records, rebuilding a serial number, and returning
 * one detail table of a custom form value. The three JSON endpoints catch every exception and hand
 * it to CrmJson instead of throwing. The record page instead redirects to the error page with the
 * message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Mvc;
using ZalvoLio.CodeRule;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// The calls of the widgets: 097's ViewHelper evaluation widget, 122's serial-number box and
    /// 097's custom detail table.
    /// </summary>
    public partial class CommonController
    {
        /// <summary>
        /// 赞/取消赞（ViewHelper.EvaluateControl）：the widget reads res.value.PraiseEvaluateCount.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SaveEvaluate(CrmBizObjectType bizType, EvaluateType evType, string objectTypeID)
        {
            try
            {
                EvaluateInfo info = new EvaluateInfo()
                {
                    CoObject = bizType,
                    CoObjectTypeID = objectTypeID,
                    EvaluateType = evType,
                    CreateTypeID = CurrentUserInfo.TypeID
                };
                EvaluateManager.Instance.AddEvaluate(info);
                // Returns the same EvaluateInfo instance passed to AddEvaluate, so any value that
                // call set on it reaches the widget.
                return CrmJson(info);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 评价记录（the widget's dialog）
        /// </summary>
        [HttpGet]
        public ActionResult ObjectEvaluateRecord(CrmBizObjectType objectType, EvaluateType evType, string typeID)
        {
            try
            {
                return View(EvaluateManager.Instance.GetEvaluateView(objectType, evType, typeID));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 重读流水号（CrmCommonWidgets.SerialNumberReload）：the widget reads re.value.
        /// </summary>
        [HttpGet]
        [CrmHandleError]
        public ActionResult SerialNumberGenerate(CrmBizObjectType coobject, int flag)
        {
            try
            {
                // flag is passed unchanged to BuildSerialNumber, using a manager built for the
                // current user.
                return CrmJson(new SerialNumberRuleManager(CurrentUserInfo).BuildSerialNumber(coobject, flag));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 自定义明细表数据（CrmCommonWidgetsCustomDetailTable）：the rows of the form's detail table
        /// TablePrefix under the form value of TypeID.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetCustomDetailTableData(string typeId, FormDataType formDataType, int formId, int tablePrefix)
        {
            try
            {
                FormValueManager manager = new FormValueManager(CurrentUserInfo);
                object masterId;
                // If the form value has no ID key, masterId stays null and Convert.ToInt32(null)
                // returns 0, so the detail lookup then runs with master ID 0.
                manager.GetCustomerValue(formId, typeId, formDataType).TryGetValue("ID", out masterId);
                DataTable table;
                // Detail tables are keyed by "Detail" plus the prefix; for example, tablePrefix 2
                // looks up "Detail2". A missing key leaves table null.
                manager.GetDetailValue(formId, Convert.ToInt32(masterId), typeId, formDataType).TryGetValue("Detail" + tablePrefix, out table);
                // A missing table yields an empty DataTable and TotalCount 0, so the widget always
                // receives a List. Otherwise TotalCount is the table's full row count, with no
                // paging.
                return CrmJson(new { List = table ?? new DataTable(), TotalCount = table == null ? 0 : table.Rows.Count });
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
