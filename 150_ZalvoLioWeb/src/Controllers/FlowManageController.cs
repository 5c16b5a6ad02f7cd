/*
 * Serves the tenant-admin pages and JSON endpoints for activity and fee type templates, and for
 * the sign-off history of a flow. View actions fill ViewBag and return pages. The POST actions
 * wrap TypeTemplateManager calls and turn any exception into a JSON reply through CrmJson(ex), so
 * the client receives errors as data instead of an error page. The edit page loads a template by
 * ID, and its posted form goes to CreateTypeTemplate, whose out parameter supplies the ID sent
 * back. SignHistory walks a chain of history queries through FlowCoEmployeeManager, one query per
 * step, until a query comes back empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 流程设置控制器（租户管理员使用）
    /// </summary>
    public class FlowManageController : CrmBaseController
    {
        #region 视图部分

        /// <summary>
        /// 流程主页
        /// </summary>
        [HttpGet]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// 类型模版首页
        /// </summary>
        /// <param name="t">模版类型</param>
        public ActionResult TypeTemplateIndex(TypeTemplate? t)
        {
            // When t did not bind, a BusinessException is thrown instead of showing the page; any
            // bound value other than Activity gets the fee title.
            if (t.HasValue)
            {
                if (t == TypeTemplate.Activity) { ViewBag.Title = "活动类型模版"; }
                else { ViewBag.Title = "费用类型模版"; }

                return View();
            }
            else
            {
                throw new BusinessException("获取类型出错，请重新进入页面。");
            }
        }

        #region 活动/费用模版

        /// <summary>
        /// 模版列表
        /// </summary>
        [CrmHandleError, HttpPost]
        public ActionResult TypeTemplateDataList(TypeTemplateFilter filter)
        {
            // Exceptions from the filtered query are returned through CrmJson(ex), so the list
            // caller gets the error as its result.
            try
            {
                TypeTemplateManager bll = new TypeTemplateManager();
                return CrmJson(bll.GetTypeTemplateList(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 活动类型模版新建/编辑页面
        /// </summary>
        /// <param name="id">活动类型ID</param>
        public ActionResult TypeTemplateOperation(TypeTemplate t, int? id)
        {
            try
            {
                // When no id is given, -1 marks a new template for the view, and the model stays
                // an empty TypeTemplateInfo.
                ViewBag.ID = id.HasValue ? id : -1;
                ViewBag.OpType = t;

                ViewBag.FormList = new TypeTemplateManager().GetFormList();
                
                TypeTemplateInfo info = new TypeTemplateInfo();
                
                //编辑
                if (id.HasValue)
                {
                    info = new TypeTemplateManager().GetTypeTemplateDetails(id.Value);
                }

                // Checker and signer lists reach the view as JSON arrays of TypeID/Name pairs; a
                // null or empty list becomes the literal "[]", so the view always gets an array
                // string, including for a new template.
                ViewBag.CheckerList = info.Checker != null && info.Checker.Count > 0
                                   ? info.Checker.Select(o => new CP.Key.KeyValuePair<string, string>(o.TypeID, o.Name)).ToList().ToJsonString()
                                   : "[]";
                ViewBag.SignerList = info.Signer != null && info.Signer.Count > 0
                                   ? info.Signer.Select(o => new CP.Key.KeyValuePair<string, string>(o.TypeID, o.Name)).ToList().ToJsonString()
                                   : "[]";

                return View(info);
            }
            catch (Exception ex)
            {
                // Failures on this page redirect to the error page with the message, unlike the
                // JSON actions.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 添加/更新类型模版
        /// </summary>
        /// <param name="o">活动类型模版实体</param>
        [CrmHandleError, HttpPost, ValidateInput(false)]
        public ActionResult TypeTemplateOperation(TypeTemplateInfo o)
        {
            try
            {
                // ValidateInput(false) lets HTML content through binding; the content is
                // HTML-decoded and then passed through LocalImageEncode before saving, while blank
                // content instead has ContentLen forced to 0.
                if (!string.IsNullOrWhiteSpace(o.Content))
                {
                    o.Content = ViewHelper.LocalImageEncode(Server.HtmlDecode(o.Content));
                }
                else
                {
                    o.ContentLen = 0;
                }

                // The manager reports the saved template's ID through templateID, which is
                // returned to the client as JSON.
                int templateID;
                new TypeTemplateManager().CreateTypeTemplate(o, out templateID);
                return CrmJson(templateID);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 移除活动类型模版
        /// </summary>
        /// <param name="ids">待移除的ID，多值英文逗号分隔</param>
        [HttpPost, CrmHandleError]
        public ActionResult RemoveTypeTemplate(string ids)
        {
            try
            {
                // A blank ids string skips removal but still answers true; otherwise the
                // comma-separated list is passed unchanged to TypeTemplateRemove.
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    new TypeTemplateManager().TypeTemplateRemove(ids);
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        /// <summary>
        /// Returns a template's details as JSON, looked up by a type ID string together with the
        /// template kind instead of by numeric ID.
        /// </summary>
        [CrmHandleError, HttpPost]
        public ActionResult GetTypeTemplate(string templateTypeID, TypeTemplate typeTemplate)
        {
            try
            {
                return CrmJson(new TypeTemplateManager().GetTypeTemplateDetails(templateTypeID, typeTemplate));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// 流程审批处理历史
        /// </summary>
        [HttpGet]
        public ActionResult SignHistory(string typeId, CrmBizObjectType objectType)
        {
            try
            {
                List<DataRow> allHisList = new List<DataRow>();
                Dictionary<string, List<FlowCoEmployeeInfo>> allEmployeeList = new Dictionary<string, List<FlowCoEmployeeInfo>>();

                FlowCoEmployeeManager bll = new FlowCoEmployeeManager(objectType);
                DataTable dt = bll.GetSignHistory(typeId, objectType);
                // Each pass takes the first row of the current result and queries again with that
                // row's TypeID, so the loop follows a chain until a query returns no rows. For
                // example, typeId A yields first row B, B yields C, and C yields nothing;
                // AllHisList is then [B, C], and AllEmployeeList maps B and C to their sign
                // employees.
                while (dt.Rows.Count > 0)
                {
                    DataRow firstRow = dt.Rows[0];

                    List<FlowCoEmployeeInfo> employeeList = bll.GetList(firstRow["TypeID"].ToString(), FlowCoEmployeeType.Sign);

                    // Dictionary.Add throws if a TypeID comes up twice in the chain, and the catch
                    // turns that into an error-page redirect.
                    allEmployeeList.Add(firstRow["TypeID"].ToString(), employeeList);

                    allHisList.Add(firstRow);
                    dt = bll.GetSignHistory(firstRow["TypeID"].ToString(), objectType);
                }

                //审批历史记录列表
                ViewBag.AllHisList = allHisList;
                //每条历史记录对应的审批人
                ViewBag.AllEmployeeList = allEmployeeList;
                // The detail link depends on the object type; any type other than Activity or Fee
                // throws after the history has already been read, and the user is redirected to
                // the error page.
                switch (objectType)
                {
                    case CrmBizObjectType.Activity: ViewBag.DetailUrl = "~/Activity/GetActivityDetailsUI/?"; break;
                    case CrmBizObjectType.Fee: ViewBag.DetailUrl = "~/Fee/GetFeeDetailsUI/?"; break;
                    default: throw new BusinessException("业务对象错误。");
                }
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion
    }
}
