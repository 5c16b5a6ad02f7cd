/*
 * Supplies the CRM web layer's shared plumbing: a base controller that checks every GET request
 * and redirects or answers with JSON when the user is not logged in, unless the path matches a
 * page list read from app settings. It also holds attachment add/remove helpers, paging defaults,
 * and current-user and client-IP helpers. Static builders render permission-configuration HTML
 * tables by walking DataSet rows recursively, and bit-flag helpers decide add, edit and delete
 * rights. A plugin helper maps a right bitmask to business object types, and a session-backed
 * store keeps article passwords per user. The exempt page list is read once per app domain in a
 * static constructor and shared by every request.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Web;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;

namespace ZalvoLio.Web
{
    /// <summary>
    /// 无需进行登录验证就可以访问的页面
    /// 例如：登录页面以及分享出来的页面等
    /// 由于登录页面以及分享页面都不验正登录，未登录时后台执行验正则会自动跳转至登录页面，因此设立此属性；
    /// </summary>
    public class IgnoreAuthorisePageHelper
    {
        /// <summary>
        /// Lowercased page prefixes split on commas, filled once by the static constructor and read
        /// by every request afterwards.
        /// </summary>
        private static readonly string[] pv_pagearray;
        static IgnoreAuthorisePageHelper()
        {
            // If the NotValidateSessionPages setting is absent, the indexer returns null and
            // ToLower throws inside the static constructor, so every later use of this class fails
            // with a TypeInitializationException.
            pv_pagearray = System.Configuration.ConfigurationManager.AppSettings["NotValidateSessionPages"].ToLower().Split(new char[] { ',' }
            , StringSplitOptions.RemoveEmptyEntries);
        }
        /// <summary>
        /// Returns true when the request path equals an exempt page or lies below one, compared
        /// case-insensitively after the virtual directory is removed. Example: app at "/crm",
        /// setting "Login, share/", url "/CRM/Share/View" becomes "/crm/share/view", then
        /// "/share/view"; entry "share/" becomes "/share", and the path starts with "/share/", so
        /// the result is true.
        /// </summary>
        public static bool IgnoreAuthorise(string url)
        {
            url = url.ToLower();
            // A site hosted at the root has the virtual path "/", which becomes empty after
            // TrimEnd, so nothing is stripped.
            string root = (HttpRuntime.AppDomainAppVirtualPath ?? "").ToLower().TrimEnd('/');
            // The trailing slash in the test keeps an app at "/crm" from also stripping paths such
            // as "/crmx/...".
            if (root.Length > 0 && url.StartsWith(root + "/"))
                url = url.Substring(root.Length);
            // Normalises the path to exactly one leading slash so it can be compared with the
            // entries prepared the same way below.
            url = "/" + url.TrimStart('/');
            foreach (string str in pv_pagearray)
            {
                // Entries may carry spaces or slashes around them; an entry that is empty after
                // trimming is skipped rather than matching every path.
                string page = str.Trim().Trim('/');
                if (page.Length == 0)
                    continue;
                page = "/" + page;
                // Matching on page + "/" rather than a bare prefix keeps "/login" from also
                // exempting "/loginhistory".
                if (url == page || url.StartsWith(page + "/"))
                    return true;
            }
            return false;
        }
    }
    
    /// <summary>
    /// Base for CRM controllers: it adds the login gate in Initialize and attachment helpers that
    /// act on behalf of the current user.
    /// </summary>
    public class CrmBaseController : ZalvoLio.Common.Web.CrmBaseController
    {
        protected AppType AppName
        {
            get
            {
                return ZalvoLio.Model.AppType.CRM;
            }
        }


        /// <summary>
        /// 设置分页页码及记录数的默认值
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        protected void SetDefaultPageIndex_Size(ref int? pageIndex, ref int? pageSize)
        {
            // Only nulls are replaced, so an omitted page index or size becomes page 1 of 30 rows.
            // Explicit values, including 0 or negatives, pass through unchanged.
            if (!pageIndex.HasValue)
            {
                pageIndex = 1;
            }
            if (!pageSize.HasValue)
            {
                pageSize = 30;
            }
        }

        #region 自定义Action

        /// <summary>
        /// 上传附件的封装
        /// </summary>
        /// <param name="jsonAnnex"></param>
        /// <param name="coTypeID"></param>
        /// <param name="coType"></param>
        [NonAction]
        public void UploadAnnex(string jsonAnnex, string coTypeID, CrmBizObjectType coType)
        {
            // The literal "[]" is treated as an empty upload and returns before any
            // deserialisation. A null or blank json or owner id does nothing either.
            if (jsonAnnex == "[]")
            {
                return;
            }
            if (!string.IsNullOrWhiteSpace(jsonAnnex) && !string.IsNullOrWhiteSpace(coTypeID))
            {
                // Malformed JSON makes JsonConvert throw, and the exception reaches the caller
                // before anything is stored.
                List<ZalvoLio.Model.AnnexInfo> annexList = (List<ZalvoLio.Model.AnnexInfo>)JsonConvert.DeserializeObject(jsonAnnex, typeof(List<ZalvoLio.Model.AnnexInfo>));
                if (annexList != null && annexList.Count > 0)
                {
                    var curuser = this.CurrentUserInfo;
                    // Each attachment is stamped with the owning object type, the owner id and the
                    // current user as creator, replacing whatever the client sent in those fields.
                    annexList.ForEach(item =>
                    {
                        item.CoObject = coType;
                        item.CoObjectTypeID = coTypeID;
                        item.CreatorTypeID = curuser.TypeID;
                        item.CreatorName = curuser.Name;
                    });
                    // The whole list goes to the manager in one Add call, after every item has
                    // been stamped.
                    AnnexManager manager = new AnnexManager(this.CurrentUserInfo);
                    manager.Add(annexList);
                }
            }
        }

        /// <summary>
        /// 删除附件的封装
        /// </summary>
        /// <param name="deleteAnnexs"></param>
        [NonAction]
        public void DeleteAnnex(string deleteAnnexs, CrmBizObjectType? biztype)
        {
            // The input is a comma-separated id list, for example "12,,15" gives [12, 15] because
            // empty entries are dropped; "[]" returns early.
            if (deleteAnnexs == "[]")
            {
                return;
            }
            if (!string.IsNullOrWhiteSpace(deleteAnnexs))
            {
                string[] deleteStrItems = deleteAnnexs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                List<int> delitems = new List<int>();
                foreach (var item in deleteStrItems)
                {
                    // A non-numeric token makes Convert.ToInt32 throw a FormatException while the
                    // list is still being built, so Remove is never reached and nothing is
                    // deleted.
                    delitems.Add(Convert.ToInt32(item));
                }
                AnnexManager manager = new AnnexManager(this.CurrentUserInfo);
                manager.Remove(delitems, biztype);
            }
        }

        #endregion

        /// <summary>
        /// 重载Controller的
        /// </summary>
        /// <param name="requestContext"></param>
        protected override void Initialize(RequestContext requestContext)
        {
            // The base initialisation runs before the login checks below.
            base.Initialize(requestContext);

            #region 20130128
            HttpRequestBase request = requestContext.HttpContext.Request;
            // Only GET requests are gated here; other verbs skip this block entirely.
            if (request.RequestType.ToUpper() == "GET")
            {
                // Ordinary exceptions inside the block are swallowed and the request goes on to
                // the action. Response.End and Redirect with endResponse true abort the thread,
                // and that ThreadAbortException is raised again after the empty catch, so those
                // calls still end the request.
                try
                {
                    RouteValueDictionary controllerActionDict = requestContext.RouteData.Values;
                    HttpResponseBase response = requestContext.HttpContext.Response;
                    // A GET to crmmainframe/index is always transferred server-side to the login
                    // page, whether or not the user is logged in, and the form collection is not
                    // preserved.
                    if (controllerActionDict["controller"].ToString().ToLower() == "crmmainframe" && controllerActionDict["action"].ToString().ToLower() == "index")
                    {
                        Server.Transfer(ResourceRef.Url("~/login"), false);
                    }


                    //判断session是否存在，如果不存在视图弹出登录界面
                    else if (!IgnoreAuthorisePageHelper.IgnoreAuthorise(request.Path) && !UserHelper.IsAuthenticated)
                    {
                        // An unauthenticated request to the mobile controller goes to the mobile
                        // login page instead of the desktop one.
                        if ((controllerActionDict["controller"].ToString().ToLower() == "mobile"))
                        {
                            response.Redirect(ResourceRef.Url("~/m/login"), true);
                            return;
                        }
                        // The servicerequest controller is let through unauthenticated here, with
                        // no redirect and no JSON error.
                        if (!(controllerActionDict["controller"].ToString().ToLower() == "servicerequest"))
                        {


                            // Ajax calls get a JSON error body rather than a redirect, because a
                            // redirect would hand the login page's HTML to the calling script. The
                            // body carries error code 0, the not-logged-in message and the
                            // business-exception type.
                            if (request.Headers["X-Requested-With"] == "XMLHttpRequest")
                            {
                                response.ClearContent();
                                response.Write(new AjaxRequestResult { error = new AjaxRequestErrorInfo { errorCode = 0, message = ZalvoLio.Common.Resources.UILang.Base.CURRENTUSER_NOTLOGIN, errorType = Common.Exception.CustomExceptionType.BusinessException } }.ToJsonString());
                                response.End();
                            }
                            else
                            {
                                //为了打开弹屏页面
                                if (request.Url.ToString().IndexOf("popwnd") != -1)
                                {
                                    // When the full URL contains "popwnd" anywhere, the marker is
                                    // passed on as a bare query string so the login page knows it
                                    // was opened from a pop-up.
                                    response.Redirect(ResourceRef.Url("~/login") + "?popwnd", true);
                                }
                                else
                                {
                                    response.Redirect(ResourceRef.Url("~/login"), true);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            #endregion
        }

    }



    /// <summary>
    /// 用户辅助类
    /// </summary>
    public static class UserHelper
    {
        /// <summary>
        /// 当前用户配置信息
        /// </summary>
        public static UserConfigInfo CurrentUserConfigInfo
        {
            get
            {
                // Config is loaded only when it is still null. This relies on LoadConfig filling
                // the Config property of the same user object, which is then returned.
                if (WebCurrentUserInfo.CurrentUserInfo.Config == null)
                    ZalvoLio.PubBusiness.Configuration.UserConfigManager.LoadConfig(WebCurrentUserInfo.CurrentUserInfo, Reload: false);

                return WebCurrentUserInfo.CurrentUserInfo.Config;
            }
        }

        /// <summary>
        /// 当前登录用户
        /// </summary>
        public static LoginUserInfo CurrentUser
        {
            get
            {
                return WebCurrentUserInfo.CurrentUserInfo;
            }
        }


        /// <summary>
        /// 当前用户是否已经登录
        /// </summary>
        public static bool IsAuthenticated
        {
            get
            {
                return WebCurrentUserInfo.IsAuthenticated;
            }
        }

        /// <summary>
        /// 判断是否使用代理上网
        /// </summary>
        /// <returns>true代理上网/false直接上网</returns>
        public static bool IsProxy()
        {
            // Only the presence of a Via header counts as proxied; its value is not read.
            if (System.Web.HttpContext.Current.Request.ServerVariables["HTTP_VIA"] != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 根据请求的信息，获取真实的ip(ipv6)
        /// </summary>
        /// <returns></returns>
        public static string GetClientIpPv6()
        {
            string userIP = string.Empty;

            // With a proxy, X-Forwarded-For is returned as-is and may hold several comma-separated
            // addresses. If Via is present but this header is missing, ToString on null throws a
            // NullReferenceException.
            if (IsProxy())
                userIP = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString();        //取得代理IP
            else
                userIP = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"].ToString();                 //取得客户机IP

            return userIP;
        }

        /// <summary>
        /// 根据请求的信息，获取真实的ip(ipv4)
        /// </summary>
        /// <returns></returns>
        public static string GetClientIpPv4()
        {
            string userIP = string.Empty;

            // UserHostAddress is an address literal, so GetHostAddresses parses it rather than
            // querying DNS, which normally gives a one-element array.
            System.Net.IPAddress[] addresses = System.Net.Dns.GetHostAddresses(System.Web.HttpContext.Current.Request.UserHostAddress);

            //大型企业，分为两堵墙，外网ip，在外面那面墙的机器的请求都来自这里，比如防火墙
            foreach (System.Net.IPAddress ipa in addresses)
            {
                // Compares the enum's name text, which matches AddressFamily.InterNetwork, the
                // IPv4 family.
                if (ipa.AddressFamily.ToString() == "InterNetwork")//AddressFamily.InterNetwork.ToString() = InterNetwork
                {
                    userIP = ipa.ToString();
                    break;
                }
            }

            // A plain IPv4 client returns here; only IPv6 forms reach the fallback below.
            if (userIP != string.Empty)
                return userIP;
            //外网IP取不到时，使用局域网取
            //内部局域网的机器，比如公司内部使用的ip
            foreach (System.Net.IPAddress ipa in addresses)
            {
                if (ipa.IsIPv4MappedToIPv6)
                {
                    userIP = ipa.MapToIPv4().ToString();
                    break;
                }
            }

            return userIP;
        }

        /// <summary>
        /// 获取 IP 顺序，ipv4 >> ipv6
        /// </summary>
        public static string GetClientIP()
        {
            // Prefers an IPv4 form. Only when none was found, for example with a pure IPv6 client,
            // does it fall back to GetClientIpPv6, which reads the proxy header or REMOTE_ADDR.
            var ipv4 = GetClientIpPv4();
            if (!string.IsNullOrWhiteSpace(ipv4))
                return ipv4;

            return GetClientIpPv6();
        }

        /// <summary>
        /// 获取售后附录路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetServiceAnnexPath(string path)
        {
            if (!string.IsNullOrWhiteSpace(path))
            {
                // Expects an app-relative path starting with "/", for example "/upload/a.doc"
                // becomes "~/upload/a.doc" and is mapped to the physical file path. An empty or
                // blank path returns "".
                return System.Web.HttpContext.Current.Server.MapPath("~" + path);
            }
            else
            {
                return "";
            }
        }
    }




    public static class PluginHelper
    {
        /// <summary>
        /// 获取出所请求权限对应的插件对象类型
        /// 同时请求多个权限时，返回多个插件类型对象
        /// </summary>        
        /// <param name="right">
        /// 出自 <see cref="Frame.Plugin.TopicRightConstant"/>
        /// </param>        
        public static List<CrmBizObjectType> GetCoObjectRight(int right)
        {
            // Each set bit adds one object type, in bit order. Example: right 21 = 1 + 4 + 16
            // gives [Email, Lead, Account]. A right of 0 returns an empty list, and bits above
            // 524288 are ignored.
            List<CrmBizObjectType> list = new List<CrmBizObjectType>();
            //写信
            if ((right & 1) == 1)
                list.Add(CrmBizObjectType.Email);
            //收信
            if ((right & 2) == 2)
                list.Add(CrmBizObjectType.EmailInbox);

            //请求线索
            if ((right & 4) == 4)
                list.Add(CrmBizObjectType.Lead);
            //请求机会
            if ((right & 8) == 8)
                list.Add(CrmBizObjectType.Chance);
            //请求客户
            if ((right & 16) == 16)
                list.Add(CrmBizObjectType.Account);
            //请求联系人
            if ((right & 32) == 32)
                list.Add(CrmBizObjectType.Contact);
            //请求服务设备
            if ((right & 64) == 64)
                list.Add(CrmBizObjectType.SvrAsset);
            //请求客户服务记录
            if ((right & 128) == 128)
                list.Add(CrmBizObjectType.ServiceRequest);
            //请求客户服务计划
            if ((right & 256) == 256)
                list.Add(CrmBizObjectType.SvrPlan);

            if ((right & 512) == 512)
                list.Add(CrmBizObjectType.Enterprise);

            if ((right & 1024) == 1024)
                list.Add(CrmBizObjectType.Standard);

            if ((right & 2048) == 2048)
                list.Add(CrmBizObjectType.CRManage);

            if ((right & 4096) == 4096)
                list.Add(CrmBizObjectType.RMManage);

            //请求伙伴客户
            if ((right & 8192) == 8192)
                list.Add(CrmBizObjectType.PartnerCustomer);

            if ((right & 16384) == 16384)
                list.Add(CrmBizObjectType.Contract);

            if ((right & 32768) == 32768)
                list.Add(CrmBizObjectType.Product);

            if ((right & 65536) == 65536)
                list.Add(CrmBizObjectType.Activity);

            if ((right & 131072) == 131072)
                list.Add(CrmBizObjectType.SalesOrder);

            if ((right & 262144) == 262144)
                list.Add(CrmBizObjectType.Quotation);

            if ((right & 524288) == 524288)
                list.Add(CrmBizObjectType.Competitor);

            return list;
        }
    }

    /// <summary>
    ///  权限相关辅助类
    /// </summary>
    public static class RightHelper
    {
        /// <summary>
        /// 生成带icon的按钮html
        /// </summary>
        /// <param name="id"></param>
        /// <param name="text"></param>
        /// <param name="iconCls"></param>
        /// <param name="enabled">是否启用，默认不启用</param>
        /// <param name="onclick">点击事件的函数名称，不需带括号，如果没有，可传空字符</param>
        /// <returns></returns>
        public static string OutputDetailsButtonWithIcon(string id, string text, string iconCls, bool enabled = false, string onclick = "", string otherTag = "")
        {
            // The icon class gets a leading space so it stays separate from the fixed class in the
            // attribute. The text and otherTag values are written verbatim, with no HTML encoding.
            if (string.IsNullOrWhiteSpace(iconCls))
                iconCls = "";
            else
                iconCls = " " + iconCls.Trim();//为了更好的效果，前面补空格

            // A disabled button gets no id attribute and a different class, but keeps its click
            // handler. Example: onclick "save" gives href "javascript:save()", and an empty
            // onclick gives "javascript:void(0)".
            if (!enabled)
                return string.Format("<a class=\"details-topfunc-a-disabled {0}\" href=\"javascript:{1}\" {3}>{2}</a>"
                    , iconCls
                    , string.IsNullOrWhiteSpace(onclick) ? "void(0)" : (onclick + "()")
                    , text
                    ,otherTag
                    );
            else
                return string.Format("<a id=\"{0}\" class=\"details-topfunc-a {1}\"  href=\"javascript:{2}\" {4}>{3}</a>"
                    , id
                    , iconCls
                    , string.IsNullOrWhiteSpace(onclick) ? "void(0)" : onclick + "()"
                    , text
                    , otherTag
                    );
        }

        /// <summary>
        /// 生成无icon的按钮html
        /// </summary>
        /// <param name="id"></param>
        /// <param name="text"></param>
        /// <param name="enabled">是否启用，默认不启用</param>
        /// <param name="onclick">点击事件的函数名称，不需带括号，如果没有，可传空字符</param>
        /// <returns></returns>
        public static string OutputDetailsButtonWithoutIcon(string id, string text, bool enabled = false, string onclick = "")
        {
            // Same rule without an icon: a disabled link has class "disabled" and no id, and the
            // text is inserted unencoded.
            if (!enabled)
                return string.Format("<a class=\"disabled\" href=\"javascript:{0}\">{1}</a>"
                    , string.IsNullOrWhiteSpace(onclick) ? "void(0)" : (onclick + "()")
                    , text);
            else
                return string.Format("<a id=\"{0}\" href=\"javascript:{1}\">{2}</a>"
                    , id
                    , string.IsNullOrWhiteSpace(onclick) ? "void(0)" : (onclick + "()")
                    , text);
        }


        /// <summary>
        /// 生成工作流权限树
        /// </summary>
        /// <param name="contrlId"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static string BuildWorkFlowRightConfigTree(string contrlId, UserGroupRightConfigInfo model)
        {
            // Only the first table's row count decides whether the tree or the empty-list message
            // is rendered.
            var styleds = new ZalvoLio.PubBusiness.RightManage.RightManageDAL().SelectWorkFllowStyles();
            if (styleds != null && styleds.Tables[0].Rows.Count > 0)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
                sb.AppendLine("<table cellpadding=\"0\" cellspacing=\"0\" class=\"tableTree\" id=\"" + contrlId + "\">");
                // Rendering starts at level 0 with the first-table rows whose ParentTypeID is
                // "000". The single StringBuilder is passed down so every level appends into the
                // same table.
                BuildWorkFlowRightConfigTree_Row(BuildWorkFlowRightConfigTree_SelectDs("000", styleds), styleds, ref sb, 0, model);
                sb.AppendLine("</table>");

                return sb.ToString();
            }
            else
            {
                return "<div class=\"emptyList\">还没有工作流</div>";
            }
        }

        /// <summary>
        /// 用于检索工作流
        /// </summary>
        private static System.Data.DataRow[] BuildWorkFlowRightConfigTree_SelectDs(string parentTypeId, System.Data.DataSet ds)
        {
            //需要检索结点(类别结点、流子结点)
            if (parentTypeId == "000")//只需第一层，如果需要检索第二层，则直接使用parentTypeId条件
            {
                // The top level is taken only from the first table.
                return ds.Tables[0].Select("ParentTypeID='000'");
            }
            else
            {
                // The filter string is built by concatenation. Below the top level, rows of the
                // first table come before rows of the second, so they render first within a level.
                var rows = ds.Tables[0].Select("ParentTypeID='" + parentTypeId + "'").ToList();//流子节点
                rows.AddRange(ds.Tables[1].Select("ParentTypeID='" + parentTypeId + "'"));//类别节点
                return rows.ToArray();
            }
        }

        /// <summary>
        /// Writes one table row per data row, and recurses only into category rows with level + 1.
        /// The level feeds the tableTreeNode{level} CSS class.
        /// </summary>
        private static void BuildWorkFlowRightConfigTree_Row(System.Data.DataRow[] rows, System.Data.DataSet ds, ref System.Text.StringBuilder buf, int level, UserGroupRightConfigInfo model)
        {
            bool isCateGory;
            string id;
            bool isInUserRightSetting;

            foreach (var item in rows)
            {
                isCateGory = Convert.ToBoolean(item["IsCategory"]);
                // The element id joins the IsCategory text with TopFlowID, for example "True12". A
                // category and a flow that share a TopFlowID therefore get different ids.
                id = item["IsCategory"].ToString() + item["TopFlowID"].ToString();

                buf.AppendLine("<tr IsCategory=\"" + item["IsCategory"] + "\" TypeID=\"" + item["TypeID"] + "\">");
                // 显示节点名称
                buf.AppendFormat("<td><span class=\"tableTreeNode tableTreeNode{0} {1}\" value=\"{2}\" IsCategory=\"{3}\" >{4}</span></td>"
                    , level
                    , isCateGory ? "icon_category" : "icon_node"
                    , item["TopFlowID"]
                    , item["IsCategory"]
                    , item["Name"]);

                buf.Append("<td class=\"tableTreeSplitTd\">&nbsp;</td>");
                #region 权限
                buf.Append("<td>");
                isInUserRightSetting = false;

                // Slot 0 is the hidden "unset" option with value -1. Slots 1 to 4 follow None,
                // Self, Department and All and belong to the radios with values 0, 1, 2 and 4.
                string[] viewRadioString = new string[] { "", "", "", "", "" };// 设置5个radio单选框的是否被选中，即: -1 0 1 2 4
                int myViewRight = -1;//保存用于新增状态下
                bool isChecked_Add = false;//保存用于新增状态下
                bool isChecked_ViewForm = false;//保存用于新增状态下

                // The first setting with the same category flag and a WorkFlowID equal to
                // TopFlowID wins, because of the break. On a matched setting, a null ViewRange or
                // OperLimit makes .Value throw an InvalidOperationException.
                foreach (var wfRight in model.WorkFlowRightSetting)
                {
                    // 如果在当前用户权限设置中有已存在的权限，则从用户权限设置里取权限
                    // 否则使用默认设置的权限
                    if (wfRight.IsStyle == isCateGory && wfRight.WorkFlowID == Convert.ToInt32(item["TopFlowID"]))
                    {
                        myViewRight = (int)(wfRight.ViewRange.Value);
                        isChecked_Add = ((int)wfRight.OperLimit.Value & (int)OperationRightType.Add) == (int)OperationRightType.Add;
                        isChecked_ViewForm = wfRight.ViewForm == true;

                        switch (wfRight.ViewRange.Value)
                        {
                            case ViewRightType.None:
                                viewRadioString[1] = " checked ";
                                break;
                            case ViewRightType.Self:
                                viewRadioString[2] = " checked ";
                                break;
                            case ViewRightType.Department:
                                viewRadioString[3] = " checked ";
                                break;
                            case ViewRightType.All:
                                viewRadioString[4] = " checked ";
                                break;
                            default:
                                break;
                        }

                        isInUserRightSetting = true;
                        break;
                    }
                }

                // With no matching setting, the hidden -1 radio is checked. myViewRight stays -1,
                // so both checkboxes below render disabled and unchecked.
                if (!isInUserRightSetting)
                {
                    viewRadioString[0] = " checked ";
                }

                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"wfview_-1_" + id + "\" name=\"wfview_" + id + "\" lang=\"wfview_-1_" + item["ParentTypeID"] + "\" value=\"-1\" style=\"display:none\" " + viewRadioString[0] + "/>");
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"wfview_0_" + id + "\" name=\"wfview_" + id + "\" lang=\"wfview_0_" + item["ParentTypeID"] + "\" value=\"0\" " + viewRadioString[1] + "/><label class=\"input\" for=\"wfview_0_" + id + "\">不允许</label>&nbsp;");
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"wfview_1_" + id + "\" name=\"wfview_" + id + "\" lang=\"wfview_1_" + item["ParentTypeID"] + "\" value=\"1\" " + viewRadioString[2] + "/><label class=\"input\" for=\"wfview_1_" + id + "\">查看自建</label>&nbsp;");
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"wfview_2_" + id + "\" name=\"wfview_" + id + "\" lang=\"wfview_2_" + item["ParentTypeID"] + "\" value=\"2\" " + viewRadioString[3] + "/><label class=\"input\" for=\"wfview_2_" + id + "\">查看部门</label>&nbsp;");
                // The extra-departments link is visible only on non-category rows whose checked
                // view range is Department.
                buf.AppendLine("<a href=\"javascript:void(0)\" id=\"wfMoreDepartment_" + id + "\" lang=\"wfMoreDepartment_" + item["ParentTypeID"] + "\" style=\"" + (viewRadioString[3] == " checked " && isCateGory == false ? "" : "display:none") + "\">更多部门</a>");
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"wfview_4_" + id + "\" name=\"wfview_" + id + "\" lang=\"wfview_4_" + item["ParentTypeID"] + "\" value=\"4\" " + viewRadioString[4] + "/><label class=\"input\" for=\"wfview_4_" + id + "\">查看所有</label>&nbsp;");
                buf.Append("</td>");
                #endregion

                buf.Append("<td class=\"tableTreeSplitTd\">&nbsp;</td>");

                #region 操作限制
                // The Add checkbox is enabled only when the stored view range converts to an
                // integer above 0. It is checked only if, in addition, the Add bit is set in
                // OperLimit.
                buf.Append(@"<td><input type=""checkbox"" class=""input"" id=""wf_add_" + id + "\" lang=\"wf_add_"
                    + item["ParentTypeID"] + "\" " + (myViewRight > 0 ? "" : "disabled") + " " + (myViewRight > 0 && isChecked_Add == true ? "checked" : "") + @" /><label for=""wf_add_" + id + "\">新增</label></td>");

                #endregion

                buf.Append("<td class=\"tableTreeSplitTd\">&nbsp;</td>");

                #region 查看表单配置
                // The view-form checkbox follows the same rule, using the ViewForm flag instead of
                // the Add bit.
                buf.Append(@"<td><input type=""checkbox"" class=""input"" id=""wf_viewform_" + id + "\" lang=\"wf_viewform_"
                    + item["ParentTypeID"] + "\" " + (myViewRight > 0 ? "" : "disabled") + " " + (myViewRight > 0 && isChecked_ViewForm == true ? "checked" : "") + @" /><label for=""wf_viewform_" + id + "\">查看表单</label></td>");

                #endregion
                buf.AppendLine("</tr>");

                // Only category rows recurse, so flow rows are always leaves of the tree.
                if (isCateGory == true)
                {
                    // 递归构建子树列表
                    BuildWorkFlowRightConfigTree_Row(
                        BuildWorkFlowRightConfigTree_SelectDs(item["TypeID"].ToString(), ds),
                        ds,
                        ref buf,
                        level + 1,
                        model);
                }
            }
        }

        /// <summary>
        /// 生成跨行部门权限树
        /// </summary>
        /// <param name="contrlId"></param>
        /// <returns></returns>
        public static string BuildInterunitStyleRightConfigTree(string contrlId, List<string> canViewStyleLst)
        {
            // Read once here and passed down the recursion, so every row of one call uses the same
            // value.
            bool IsECTSaas = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsECTSaas;

            // This query returns a single DataTable. The root rows are those whose ParentID is
            // "00001".
            var styleds = new ZalvoLio.PubBusiness.RightManage.RightManageDAL().SelectInterunitStyles();
            if (styleds != null && styleds.Rows.Count > 0)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
                sb.AppendLine("<table cellpadding=\"0\" cellspacing=\"0\" class=\"tableTree\" id=\"" + contrlId + "\">");
                BuildInterunitStyleRightConfigTree_Row(BuildInterunitStyleRightConfigTree_SelectDs("00001", styleds), styleds, ref sb, 0, canViewStyleLst, IsECTSaas);
                sb.AppendLine("</table>");
                return sb.ToString();
            }
            else
            {
                return "<div class=\"emptyList\">还没有客户主分类</div>";
            }
        }

        /// <summary>
        /// 用于检索跨行类别
        /// </summary>
        private static System.Data.DataRow[] BuildInterunitStyleRightConfigTree_SelectDs(string parentTypeId, System.Data.DataTable dt)
        {
            // The parent id is concatenated into the DataTable filter expression.
            return dt.Select("ParentID='" + parentTypeId + "'");
        }

        /// <summary>
        /// Every row recurses, not only categories, so leaf rows run one more Select that finds
        /// nothing. The depth of the table equals the depth of the type hierarchy.
        /// </summary>
        private static void BuildInterunitStyleRightConfigTree_Row(System.Data.DataRow[] rows, System.Data.DataTable dt, ref System.Text.StringBuilder buf, int level, List<string> canViewStyleLst, bool IsECTSaas)
        {
            string disabled = "";

            foreach (var item in rows)
            {
                // A type absent from canViewStyleLst gets all its inputs disabled. The list must
                // not be null, or Contains throws.
                if (canViewStyleLst.Contains(item["TypeID"].ToString()))
                    disabled = "";
                else
                    disabled = "disabled";

                buf.AppendLine("<tr TypeID=\"" + item["TypeID"] + "\">");
                // 显示节点名称
                buf.AppendFormat("<td><div class=\"treeContent\"><span class=\"tableTreeNode tableTreeNode{0} {1}\" title=\"{2}\">{2}</span></div></td>"
                    , level
                    , "icon_category"
                    , item["Name"]);

                buf.Append("<td class=\"tableTreeSplitTd\">&nbsp;</td>");
                #region 权限
                buf.Append("<td style=\"width:360px\">");

                // The hidden -1 option is always rendered checked and every operation checkbox is
                // rendered disabled; this method does not apply any stored rights.
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"styleview_-1_" + item["TypeID"] + "\" name=\"styleview_" + item["TypeID"] + "\" lang=\"styleview_-1_" + item["ParentID"] + "\" value=\"-1\" style=\"display:none\" checked " + disabled + "/>");
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"styleview_0_" + item["TypeID"] + "\" name=\"styleview_" + item["TypeID"] + "\" lang=\"styleview_0_" + item["ParentID"] + "\" value=\"0\" " + disabled + "/><label class=\"input\" for=\"styleview_0_" + item["TypeID"] + "\">不允许</label>");
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"styleview_1_" + item["TypeID"] + "\" name=\"styleview_" + item["TypeID"] + "\" lang=\"styleview_1_" + item["ParentID"] + "\" value=\"1\" " + disabled + "/><label class=\"input\" for=\"styleview_1_" + item["TypeID"] + "\">查看自建</label>");
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"styleview_2_" + item["TypeID"] + "\" name=\"styleview_" + item["TypeID"] + "\" lang=\"styleview_2_" + item["ParentID"] + "\" value=\"2\" " + disabled + "/><label class=\"input\" for=\"styleview_2_" + item["TypeID"] + "\">查看部门</label>");
                buf.AppendLine("<a href=\"javascript:void(0)\" id=\"moreDepartment_" + item["TypeID"] + "\" style=\"display:none\">更多部门</a>");
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"styleview_4_" + item["TypeID"] + "\" name=\"styleview_" + item["TypeID"] + "\" lang=\"styleview_4_" + item["ParentID"] + "\" value=\"4\" " + disabled + "/><label class=\"input\" for=\"styleview_4_" + item["TypeID"] + "\">查看所有</label>&nbsp;");
                buf.AppendLine("<a href=\"javascript:void(0)\" id=\"lkClear_" + item["TypeID"] + "\">清空</a>");

                buf.Append("</td>");
                #endregion

                buf.Append("<td class=\"tableTreeSplitTd\">&nbsp;</td>");

                #region 操作限制

                buf.Append(@"<td>");
                // All operation checkboxes of one type share the name styleOper_{TypeID}, so the
                // form posts each checked value under that single name.
                buf.Append(@"<input type=""checkbox"" class=""input"" id=""styleAdd_" + item["TypeID"] + @""" name=""styleOper_" + item["TypeID"] + @""" lang=""styleAdd_" + item["ParentID"] + @""" value=""1"" disabled /><label for=""styleAdd_" + item["TypeID"] + @""">新增</label>");

                // When IsECTSaas is true, the checkbox for adding without approval is left out.
                if (!IsECTSaas)
                {
                    buf.Append(@"<input type=""checkbox"" class=""input"" id=""styleAddForNoAudit_" + item["TypeID"] + @""" name=""styleOper_" + item["TypeID"] + @""" lang=""styleAddForNoAudit_" + item["ParentID"] + @""" value=""2097152"" disabled /><label for=""styleAddForNoAudit_" + item["TypeID"] + @""">新增后无需审批</label>");
                }

                buf.Append(@"<input type=""checkbox"" class=""input"" id=""styleEditSelf_" + item["TypeID"] + @""" name=""styleOper_" + item["TypeID"] + @""" lang=""styleEditSelf_" + item["ParentID"] + @""" value=""2"" disabled /><label for=""styleEditSelf_" + item["TypeID"] + @""">修改自建</label>");
                buf.Append(@"<input type=""checkbox"" class=""input"" id=""styleEditAll_" + item["TypeID"] + @""" name=""styleOper_" + item["TypeID"] + @""" lang=""styleEditAll_" + item["ParentID"] + @""" value=""4"" disabled /><label for=""styleEditAll_" + item["TypeID"] + @""">修改所有</label>");
                buf.Append(@"<input type=""checkbox"" class=""input"" id=""styleDelSelf_" + item["TypeID"] + @""" name=""styleOper_" + item["TypeID"] + @""" lang=""styleDelSelf_" + item["ParentID"] + @""" value=""8"" disabled /><label for=""styleDelSelf_" + item["TypeID"] + @""">删除自建</label>");
                buf.Append(@"<input type=""checkbox"" class=""input"" id=""styleDelAll_" + item["TypeID"] + @""" name=""styleOper_" + item["TypeID"] + @""" lang=""styleDelAll_" + item["ParentID"] + @""" value=""16"" disabled /><label for=""styleDelAll_" + item["TypeID"] + @""">删除所有</label>");
                buf.Append(@"</td>");

                #endregion
                buf.AppendLine("</tr>");

                // 递归构建子树列表
                BuildInterunitStyleRightConfigTree_Row(
                    BuildInterunitStyleRightConfigTree_SelectDs(item["TypeID"].ToString(), dt),
                    dt,
                    ref buf,
                    level + 1,
                    canViewStyleLst,
                    IsECTSaas);
            }
        }

        /// <summary>
        /// 判断是否启用短信且是否被用户启用
        /// </summary>
        /// <returns></returns>
        public static bool SmsEnable()
        {
            // The system-wide SMS switch is checked first. Admins then pass without the per-user
            // special right being looked up.
            var config = ZalvoLio.PubBusiness.Configuration.SystemConfigManager.Create<ZalvoLio.Model.SmsConfigInfo>(true);
            if (!config.SmsEnabled)//系统不启用
                return false;
            else if (WebCurrentUserInfo.CurrentUserInfo.IsAdmin)
                return true;
            else
            {
                var re = new ZalvoLio.PubBusiness.RightManage.RightManager(WebCurrentUserInfo.CurrentUserInfo).GetSpecialRight(RightModuleSpecialType.SMS);
                return re == SpecialRightType.Allow;
            }

        }

        /// <summary>
        /// Only this overload lets admins through unconditionally. The overload below fetches the
        /// rights for the module and style and has no admin shortcut.
        /// </summary>
        public static bool hasDelRight(OperationRightType re, string curEmployeeTypeid, string creatorTypeID)
        {
            if (WebCurrentUserInfo.CurrentUserInfo.IsAdmin)
                return true;

            // DelAll allows deleting any record. DelSelf allows it only when the creator's TypeID
            // equals the current employee's, compared as case-sensitive strings, so "E01" and
            // "e01" do not match.
            if (((int)re & (int)OperationRightType.DelAll) == (int)OperationRightType.DelAll
                ||
                (((int)re & (int)OperationRightType.DelSelf) == (int)OperationRightType.DelSelf
                    && curEmployeeTypeid == creatorTypeID))
                return true;

            return false;
        }
        /// <summary>
        /// The current user's operation right for the module and style is fetched first, then the
        /// same DelAll or DelSelf test is applied to it.
        /// </summary>
        public static bool hasDelRight(RightModuleOpType rm, string style, string curEmployeeTypeid, string creatorTypeID)
        {
            var re = new ZalvoLio.PubBusiness.RightManage.RightManager(WebCurrentUserInfo.CurrentUserInfo).GetOperationRight(rm, style);
            if (((int)re & (int)OperationRightType.DelAll) == (int)OperationRightType.DelAll
               ||
               (((int)re & (int)OperationRightType.DelSelf) == (int)OperationRightType.DelSelf
                   && curEmployeeTypeid == creatorTypeID))
                return true;

            return false;
        }

        public static bool hasEditRight(OperationRightType re, string curEmployeeTypeid, string creatorTypeID)
        {

            // Same all-or-own rule for editing, with EditAll and EditSelf; there is no admin
            // shortcut here.
            if (((int)re & (int)OperationRightType.EditAll) == (int)OperationRightType.EditAll
                ||
                (((int)re & (int)OperationRightType.EditSelf) == (int)OperationRightType.EditSelf
                    && curEmployeeTypeid == creatorTypeID))
                return true;
            return false;
        }

        public static bool hasAddRight(OperationRightType re)
        {

            // True only when the Add bit is set in the flags.
            if (((int)re & (int)OperationRightType.Add) == (int)OperationRightType.Add)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Keeps article passwords for one user in the session, in a Hashtable keyed by article id.
    /// </summary>
    public class TopicPwdContainer
    {
        private string _key = "";

        public TopicPwdContainer(string userTypeID)
        {
            // The key is per user, for example user "u7" gets "TopicPwdContainer_u7", so users
            // sharing a session would not share tables.
            _key = string.Format("TopicPwdContainer_{0}", userTypeID);
            // The session is captured at construction, so the object must be created while
            // handling a request that has session state. Outside one, HttpContext.Current is null
            // and this line throws.
            _session = HttpContext.Current.Session;
        }

        private HttpSessionState _session;

        public void Add(string articleID, string pwd)
        {
            Hashtable table = null;
            // The table is created on first Add and put into the session; later calls read it back
            // from the same key.
            if (_session[_key] == null)
            {
                table = new Hashtable();
                _session[_key] = table;
            }
            else
            {
                table = (Hashtable)_session[_key];
            }
            // Adding an article id that is already present replaces its password instead of
            // throwing.
            if (!table.ContainsKey(articleID))
            {
                table.Add(articleID, pwd);
            }
            else
                table[articleID] = pwd;
        }

        public string Get(string articleID)
        {
            if (_session[_key] != null)
            {
                Hashtable table = (Hashtable)_session[_key];
                // Returns "" when there is no table or the article id is unknown. A password
                // stored as null would make ToString throw here.
                if (table.ContainsKey(articleID))
                { return table[articleID].ToString(); }
            }
            return "";
        }

        public void Destroy()
        {
            // Removes this user's whole table, forgetting every stored password at once.
            _session.Remove(_key);
        }
    }
}
