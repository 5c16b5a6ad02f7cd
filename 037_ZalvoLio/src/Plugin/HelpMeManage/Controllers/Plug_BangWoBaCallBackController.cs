/*
 * Handles BangWoBa callbacks and two customer-search pages on top of HelpMeManager. The route's
 * "operation" value is lower-cased into a field before any action runs. CallBack then rejects
 * requests whose authcode differs from HelpMeManager.Instance.AuthCode and picks an operation with
 * an if/else chain. "companyinfo" queries customers, and "contact" changes or adds a contact when
 * the setting allows it; both read JSON from the first form value. The two page actions resolve a
 * CRM employee for a view or search customers by keyword for a type id, and show the "Error" view
 * on failure.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.Plugin.HelpMeManage;
using ZalvoLio.OutSide.BangWoBa.Model;
using Newtonsoft.Json;
using ZalvoLio.Common.Model;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.Common.Util;
using ZalvoLio.OutSide.BangWoBa;
namespace ZalvoLio.Plugin.HelpMeManage.Controllers
{
    /// <summary>
    /// operation is filled by Initialize before the action method, and CallBack only reads it.
    /// </summary>
    public class Plug_BangWoBaCallBackController : Controller
    {
        /// <summary>
        /// 帮我吧的操作类型
        /// </summary>
        protected string operation = "";

        /// <summary>
        /// A route without "operation" leaves the field at "", so CallBack falls through to empty
        /// content.
        /// </summary>
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            // RouteData is read right after this call, so the base initialization has to come
            // first.
            base.Initialize(requestContext);

            if (RouteData.Values != null)
            {
                if (RouteData.Values.ContainsKey("operation"))
                {
                    // Lower-casing makes the checks in CallBack case-insensitive, e.g. "Contact"
                    // matches "contact".
                    operation = RouteData.Values["operation"].ToString().ToLower();
                }
            }
        }

        /// <summary>
        /// 云端服务中企业信息查询、创建客户接口的回调方法
        /// </summary>
        /// <param name="supportname">云端服务专员名称</param>
        /// <param name="crmname">当前名称</param>
        /// <param name="pwd">当前密码</param>
        /// <param name="authcode">帮我吧内部进行授权使用的随机码</param>
        /// <returns></returns>
        public ContentResult CallBack(string supportname, string crmname, string pwd, string authcode)
        {
            try
            {
                // Every operation is gated here; the failure reply uses the query format
                // regardless of operation.
                if (string.IsNullOrEmpty(authcode) || authcode != HelpMeManager.Instance.AuthCode)
                {
                    return Content(BangWoBa.FormtQueryClientInfo(false, "帮我吧授权码错误。", null));
                }

                // Each inner path returns, so control reaches the final return only when neither
                // branch is taken.
                if (operation == "companyinfo")
                {
                    #region CompanyInfo

                    // The JSON payload must be the first form value; an empty form gets the
                    // form-error reply.
                    if (Request.Form.Count > 0)
                    {
                        try
                        {
                            // Unparsable JSON or a null type throws inside this try, and the catch
                            // answers with the query-error reply.
                            BWBInterunitQueryParmeter interunitQueryParmeter = JsonConvert.DeserializeObject<BWBInterunitQueryParmeter>(Request.Form[0]);

                            // type is compared after ToLower, so "GET" and "get" behave the same;
                            // "get" uses companyid and the rest use querycontent.
                            if (interunitQueryParmeter.type.ToLower() == "get")
                            {
                                var resultInterunitInfo = HelpMeManager.Instance.GetInterunitByIdList(interunitQueryParmeter.companyid);

                                return Content(BangWoBa.FormtQueryClientInfo(true, "", resultInterunitInfo));
                            }
                            else if (interunitQueryParmeter.type.ToLower() == "querycompany")
                            {
                                var resultInterunitInfo = HelpMeManager.Instance.GetInterunitByInterunitNameList(interunitQueryParmeter.querycontent);

                                return Content(BangWoBa.FormtQueryClientInfo(true, "", resultInterunitInfo));
                            }
                            else if (interunitQueryParmeter.type.ToLower() == "querycontact")
                            {
                                // The three contact-style types share one lookup method that
                                // receives the type unchanged to tell them apart.
                                var resultInterunitInfo = HelpMeManager.Instance.GetInterunitByLinkManList(interunitQueryParmeter.querycontent, interunitQueryParmeter.type);

                                return Content(BangWoBa.FormtQueryClientInfo(true, "", resultInterunitInfo));
                            }
                            else if (interunitQueryParmeter.type.ToLower() == "querymobile")
                            {
                                var resultInterunitInfo = HelpMeManager.Instance.GetInterunitByLinkManList(interunitQueryParmeter.querycontent, interunitQueryParmeter.type);

                                return Content(BangWoBa.FormtQueryClientInfo(true, "", resultInterunitInfo));
                            }
                            else if (interunitQueryParmeter.type.ToLower() == "querynote")
                            {
                                var resultInterunitInfo = HelpMeManager.Instance.GetInterunitByLinkManList(interunitQueryParmeter.querycontent, interunitQueryParmeter.type);

                                return Content(BangWoBa.FormtQueryClientInfo(true, "", resultInterunitInfo));
                            }
                            else
                            {
                                // Unrecognized type values produce a failure reply.
                                return Content(BangWoBa.FormtQueryClientInfo(false, "帮我吧请求参数type错误。"
                                                  , null));
                            }

                        }
                        catch (Exception)
                        {
                            // The exception is swallowed; only a fixed message is returned.
                            return Content(BangWoBa.FormtQueryClientInfo(false, "查询错误。"
                                                  , null));
                        }
                    }
                    else
                    {
                        return Content(BangWoBa.FormtQueryClientInfo(false, "帮我吧请求参数Form错误。"
                                                  , null));
                    }

                    #endregion
                }
                else if (operation == "contact" && HelpMeManager.Instance.GetSetting().EnableModifyLinkMan)
                {
                    #region Contact

                    // The form must carry the JSON as its first value, or a form-error reply is
                    // sent.
                    if (Request.Form.Count > 0)
                    {
                        try
                        {
                            // Parse failures land in the catch below as a contact-creation
                            // failure.
                            BWBModifyLinkManParmeter modifyLinkManParmeter = JsonConvert.DeserializeObject<BWBModifyLinkManParmeter>(Request.Form[0]);

                            // A present cid means updating an existing contact; a null one means
                            // creating it.
                            if (modifyLinkManParmeter.cid != null)
                            {
                                //更新联系人信息
                                HelpMeManager.Instance.ModifyLinkManInfo(modifyLinkManParmeter.cid.Value, modifyLinkManParmeter.contactmobile,
                                    modifyLinkManParmeter.contactname, modifyLinkManParmeter.contactremark);
                            }
                            else
                            {
                                // The creator defaults to AdminTypeID and is replaced only when
                                // supportname resolves to a CRM employee.
                                string directorEmployeeTypeId = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID;
                                ListItem actualDirectorListItem = HelpMeManager.Instance.GetCrmEmployeeInfo(supportname);
                                if (actualDirectorListItem != null)
                                {
                                    // The lookup result's Value becomes the creating employee's
                                    // id.
                                    directorEmployeeTypeId = actualDirectorListItem.Value.ToString();
                                }
                                //添加联系人到CRM中，添加人为后台人员
                                modifyLinkManParmeter.cid = HelpMeManager.Instance.AddLinkManInfo(Convert.ToInt32(modifyLinkManParmeter.companyid),
                                    modifyLinkManParmeter.contactmobile, modifyLinkManParmeter.contactname, modifyLinkManParmeter.contactremark, directorEmployeeTypeId);
                            }
                            // Returns the contact id as text, existing for updates or newly
                            // assigned for creates.
                            return Content(BangWoBa.FormtModifyLinkanInfo(true, ""
                                                               , modifyLinkManParmeter.cid.ToString()));
                        }
                        catch (Exception)
                        {
                            // Any error in parsing, updating or creating ends here with one fixed
                            // message.
                            return Content(BangWoBa.FormtModifyLinkanInfo(false, "创建联系人失败。"
                                                               , null));
                        }
                    }
                    else
                    {
                        return Content(BangWoBa.FormtModifyLinkanInfo(false, "帮我吧请求参数Form错误。"
                                                               , null));
                    }


                    #endregion
                }
                // Covers unknown operations and "contact" with the setting disabled.
                return Content("");
            }
            catch (Exception ex)
            {
                // Failures outside the inner try blocks come back as the bare exception message,
                // not a formatted reply.
                return Content(ex.Message);
            }
        }

        /// <summary>
        /// 查询帮我吧客户信息界面
        /// </summary>
        /// <returns></returns>
        public ActionResult HelpMeSearchInterunit(string supportname)
        {
            try
            {
                // Blank names are rejected before any lookup.
                if (string.IsNullOrWhiteSpace(supportname))
                {
                    throw new Exception("帮我吧传入参数错误。");
                }

                // Resolves the support name to a CRM employee; null means no mapping exists.
                ListItem actualDirectorListItem = HelpMeManager.Instance.GetCrmEmployeeInfo(supportname);

                if (actualDirectorListItem == null)
                {
                    throw new Exception("未找到帮我吧对应的CRM职员。");
                }

                // The view gets the employee's value through ViewBag.
                ViewBag.CRMEmployeeTypeID = actualDirectorListItem.Value;

                return View();
            }
            catch (Exception ex)
            {
                // The error text becomes the Error view's model.
                return View("Error", null, ex.Message);
            }
        }

        /// <summary>
        /// Accepts only POST requests.
        /// </summary>
        [HttpPost]
        /// <summary>
        /// 获取客户数据
        /// </summary>
        /// <param name="crmEmployeeTypeId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public ActionResult GetInterunitList(string crmEmployeeTypeId, string key)
        {
            try
            {
                // Both the type id and the key must be non-blank.
                if (string.IsNullOrWhiteSpace(crmEmployeeTypeId) || string.IsNullOrWhiteSpace(key))
                {
                    throw new Exception("参数不能为空。");
                }
                // The key is URL-decoded once more before searching, so "%20" and "+" turn into
                // spaces.
                key = Server.UrlDecode(key);
                InterunitSearchFilter filter = new InterunitSearchFilter();
                filter.Keywords = key;

                // Results are scoped to the employee type id and filtered by the keywords only.
                List<InterunitInfo> list = HelpMeManager.Instance.GetInterunitList(crmEmployeeTypeId, filter);

                // The list is handed to the default view for this action.
                return View(list);
            }
            catch (Exception ex)
            {
                return View("Error", null, ex.Message);
            }
        }
    }
}
