/*
 * Builds HTML and JavaScript fragments for MVC views as strings: approval and sign-off status
 * blocks in browser, mobile-page and web-app layouts, task read and completion lines, permission
 * radio and checkbox groups, related-object tab configurations and drop-downs filtered by the
 * user's licensed modules, rating and praise widgets, mobile detail URLs and navigation menus.
 * Most methods are independent builders that read the current user from WebCurrentUserInfo and
 * licensing from ModuleValidateManager. Several write normalized or cleared state back onto the
 * object they are given. Plugin menus run as a pipeline: MakePlugMenu builds PlugMenuInfo trees,
 * MergeMenu flattens them, AddPlugMenu and AddTopPlugMenu convert them through Translate, and
 * CreateLeftMenu renders MenuModel trees.
 */
using ZalvoLio.Common.UIControls;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Log;
using CrmLogger = ZalvoLio.Frame.Log.CrmLogger;
using ZalvoLio.Frame.Plugin;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.Web.Models;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using ZalvoLio.PubBusiness.FullSearch;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Business.OA;
using ZalvoLio.OutSidePlugInterfaceManager;
using ZalvoLio.Frame.Fingerprint;

namespace ZalvoLio.Web
{
    public static partial class ViewHelper
    {
        /// <summary>
        /// 构建对象属性的Html字符串，属性名小写
        /// </summary>
        /// <param name="o">对象</param>
        /// <returns></returns>
        public static string BuildObjectHtml(object o)
        {
            // A null object yields an empty string, so the caller gets no attributes at all, not
            // even the object-property-info list that is otherwise always present.
            if (o == null)
            {
                return string.Empty;
            }
            // attrs holds the finished name="value" pairs, and propNames keeps the original-case
            // names of exactly those properties, so the client can tell which lowercased custom_
            // attributes exist.
            List<string> attrs = new List<string>();
            List<string> propNames = new List<string>();
            object value;
            // Reflection is not guaranteed to return properties in declaration order, so attribute
            // order in the output may differ from the class layout.
            foreach (PropertyInfo prop in o.GetType().GetProperties())
            {
                // GetValue is called with no index arguments, so every public property of the
                // runtime type is read, including any from base classes.
                value = prop.GetValue(o, null);
                // A property is skipped when its value is null, its ToString is empty or
                // whitespace, or StringExt.HasHtml reports markup in it. A Name of "   " or
                // "<b>x</b>" therefore produces no attribute and is left out of propNames.
                if (value != null && !string.IsNullOrWhiteSpace(value.ToString()) && !StringExt.HasHtml(value.ToString()))
                {
                    // The attribute name is the property name lowercased with a custom_ prefix,
                    // and the value is attribute-encoded so quotes and ampersands cannot end the
                    // attribute. For example, a property UserName with value a"b becomes
                    // custom_username="a&quot;b".
                    attrs.Add(string.Format("custom_{0}=\"{1}\"", prop.Name.ToLower(), HttpUtility.HtmlAttributeEncode(value.ToString())));
                    propNames.Add(prop.Name);
                }
            }
            // Always appended, even when propNames is empty. An object with Id=7 and a blank Title
            // yields custom_id="7" object-property-info="Id"; one with only blank values yields
            // object-property-info="".
            attrs.Add(string.Format("object-property-info=\"{0}\"", string.Join(",", propNames)));
            // Pairs are joined with single spaces so the result can be dropped straight into an
            // element's opening tag.
            return string.Join(" ", attrs);
        }
        #region 审批方法


        /// <summary>
        /// 根据制定的celInfo集合，构造审批意见的展示HTML----应用于JSP页面
        /// </summary>
        /// <param name="o">审批集合</param>
        /// <returns></returns>
        public static string GetCheckAnndxInfo(FlowCoEmployeeInfo o, AppType reqType = AppType.BrowserHtml, CrmBizObjectType objType = CrmBizObjectType.None, string objTypeId = "", string creatorName = "", string createDate = "", string subject = "")
        {
            // The 256 passed here is only an initial buffer capacity; the builder grows as needed.
            StringBuilder annexinfo = new StringBuilder(256);//默认容量256            
            // A blank Opinion is normalized to the literal "Null" and written back onto o, so the
            // caller's object changes and every comparison below treats it as pending.
            if (string.IsNullOrWhiteSpace(o.Opinion))
            {
                o.Opinion = "Null";
            }
            // BrowserHtml produces labelled paragraphs, MoblieWebPage and WebApp share a
            // two-column layout, and any other AppType matches neither branch, so the method
            // returns an empty string.
            if (reqType == AppType.BrowserHtml)
            {
                // The nested conditional maps "Null" to the pending label, "Yes" to the agreed
                // label and "Cancel" to the ignored label. Every other value, including "No" and
                // unexpected strings, falls through to the veto label inside a red span.
                annexinfo.AppendFormat("<p>【审批状态】{0}</p>",
                    o.Opinion == "Null" ? "待审" : (o.Opinion == "Yes" ? "同意" : (o.Opinion == "Cancel" ? "忽略" : "<span class=\"red\">否决</span>")));
                // The time line appears only for the three decided opinions. A pending or
                // unrecognized opinion shows no time even when ModifyDate is set.
                if (o.Opinion == "Yes" || o.Opinion == "No" || o.Opinion == "Cancel")
                {
                    if (o.ModifyDate.HasValue)
                    {
                        // Formatting is delegated to CRMBusinessUtil.ToCRMDateTime;
                        // GetCheckAnndxInfoFullTime uses a fixed pattern for the same field
                        // instead.
                        annexinfo.AppendFormat("<p>【审批时间】{0}</p>", CRMBusinessUtil.ToCRMDateTime(o.ModifyDate));
                    }
                }
                // The remark line is always written, even when Remark is empty. The remark goes
                // through LineToBR and is not HTML-encoded, unlike the employee name in the mobile
                // branches.
                annexinfo.AppendFormat("<p>【审批意见】{0}</p>", o.Remark.LineToBR());
            }
            else if (reqType == AppType.MoblieWebPage || reqType == AppType.WebApp)
            {
                // The icon class and inline color are chosen from Opinion. The final else covers
                // both the normalized "Null" and any unrecognized value, so those share the
                // waiting icon.
                string color = "";
                string iconfont = "";
                if (o.Opinion == "Yes")
                {
                    color = "color:#55b460;";
                    iconfont = "icon-tongyi";
                }
                else if (o.Opinion == "No")
                {
                    color = "color:#dc4444;";
                    iconfont = "icon-jujue";
                }
                else if (o.Opinion == "Cancel")
                {
                    color = "color:#dc4444;";
                    iconfont = "icon-hulue";
                }
                else
                {
                    color = "color:#a0a0a0;";
                    iconfont = "icon-dengdai";
                }
                // The right-hand column is a fixed 130px float that holds only the time. The left
                // block below reserves the same 130px with margin-right, so the two widths have to
                // be changed together.
                annexinfo.Append("<div style=\"float:right;width:130px;\">");
                // As in the browser branch, the time cell is filled only for Yes, No or Cancel
                // with a ModifyDate present; otherwise the floated column stays empty but still
                // takes its width.
                if (o.Opinion == "Yes" || o.Opinion == "No" || o.Opinion == "Cancel")
                {
                    if (o.ModifyDate.HasValue)
                    {
                        annexinfo.Append("<div style=\"text-align:right;margin-right:10px;\">" + CRMBusinessUtil.ToCRMDateTime(o.ModifyDate) + "</div>");
                    }
                }
                annexinfo.Append("</div>");

                annexinfo.Append("<div style=\"margin-right:130px;\">");
                // The style attribute receives the color chosen above, which already ends in a
                // semicolon.
                annexinfo.Append("<i class=\"iconfont " + iconfont + "\" style=\"font-size:14px;" + color + ";\"></i>");
                // WebApp renders the employee name as a link whose onclick calls
                // $.bootstrap.sysPanelShow. It passes the employee id, the object type as its
                // integer enum value, the object id, creator, creation date and subject. Each
                // string goes through JsAttrArg so quotes keep the script and the attribute well
                // formed.
                if (reqType == AppType.WebApp)
                {
                    annexinfo.Append("<span style=\"margin-left:5px;font-size:14px;\"><a style=\"text-decoration:none; color:#33569f;\" href=\"javascript:void(0)\" onclick=\"$.bootstrap.sysPanelShow('"
                        + JsAttrArg(o.EmployeeTypeID) + "'," + ((int)objType).ToString() + ",'" + JsAttrArg(objTypeId) + "','" + JsAttrArg(creatorName) + "','" + JsAttrArg(createDate) + "','" + JsAttrArg(subject) + "');\">" + HttpUtility.HtmlEncode(o.EmployeeName) + "</a></span>");
                }
                else if (reqType == AppType.MoblieWebPage)
                {
                    // The mobile page shows the name as plain HTML-encoded text with no link. Any
                    // AppType other than these two gets an icon but no name.
                    annexinfo.Append("<div style=\"margin-left:10px;font-size:14px;\">" + HttpUtility.HtmlEncode(o.EmployeeName) + "</div>");
                }
                annexinfo.Append("</div>");

                // The clearing div ends both floats so the remark always starts below the time
                // column and the name block.
                annexinfo.Append("<div style=\"clear:both;\"></div>");
                // Remark is written through LineToBR without encoding, and it is written even when
                // empty, unlike the CoCheckInfo browser branch.
                annexinfo.Append("<div style=\"line-height:16px;\">" + o.Remark.LineToBR() + "</div>");
            }
            return annexinfo.ToString();
        }

        /// <summary>
        /// 根据制定的CheckAndSign集合，构造审批意见的展示HTML----应用于JSP页面
        /// </summary>
        /// <param name="o">审批集合</param>
        /// <returns></returns>
        public static string GetCheckAnndxInfo(ZalvoLio.PubBusiness.CheckAndSign.CoCheckInfo o, AppType reqType = AppType.BrowserHtml, CrmBizObjectType objType = CrmBizObjectType.None, string objTypeId = "", string creatorName = "", string createDate = "", string subject = "")
        {
            StringBuilder annexinfo = new StringBuilder(256);//默认容量256            
            // A missing CheckState defaults to CheckBefore and is written back onto o, so later
            // code and the caller see the pending state.
            if (o.CheckState == null)
            {
                o.CheckState = CheckStateType.CheckBefore;
            }
            if (reqType == AppType.BrowserHtml)
            {
                // Only CheckBefore, CheckFailure and CheckPass write a status line. Any other
                // state value produces no status paragraph, and the time and remark lines may
                // still follow.
                if (o.CheckState == CheckStateType.CheckBefore)
                {
                    annexinfo.AppendFormat("<p>【审批状态】{0}</p>", "待审");
                }
                else if (o.CheckState == CheckStateType.CheckFailure)
                {
                    annexinfo.AppendFormat("<p>【审批状态】<span color=\"red\">{0}</span></p>", "否决");
                }
                else if (o.CheckState == CheckStateType.CheckPass)
                {
                    annexinfo.AppendFormat("<p>【审批状态】{0}</p>", "同意");
                }
                // Unlike the FlowCoEmployeeInfo overload, the time is shown whenever OperateTime
                // has a value, whatever the state.
                if (o.OperateTime.HasValue)
                {
                    annexinfo.AppendFormat("<p>【审批时间】{0}</p>", CRMBusinessUtil.ToCRMDateTime(o.OperateTime));
                }
                // The remark paragraph is skipped for blank remarks, so a pending record with no
                // remark renders only its status line.
                if (!string.IsNullOrWhiteSpace(o.Remark))
                {
                    annexinfo.AppendFormat("<p>【审批意见】{0}</p>", o.Remark.LineToBR());
                }
            }
            else if (reqType == AppType.MoblieWebPage || reqType == AppType.WebApp)
            {
                string color = "";
                string iconfont = "";
                // CheckPass gets the agreed icon and CheckFailure the veto icon. CheckBefore and
                // any other state share the waiting icon.
                if (o.CheckState == CheckStateType.CheckPass)
                {
                    color = "color:#55b460;";
                    iconfont = "icon-tongyi";
                }
                else if (o.CheckState == CheckStateType.CheckFailure)
                {
                    color = "color:#dc4444;";
                    iconfont = "icon-jujue";
                }
                else
                {
                    color = "color:#a0a0a0;";
                    iconfont = "icon-dengdai";
                }
                annexinfo.Append("<div style=\"float:right;width:130px;\">");
                // The time cell is filled for any of the three known states when OperateTime has a
                // value, including pending records.
                if (o.CheckState == CheckStateType.CheckBefore || o.CheckState == CheckStateType.CheckFailure || o.CheckState == CheckStateType.CheckPass)
                {
                    if (o.OperateTime.HasValue)
                    {
                        annexinfo.Append("<div style=\"text-align:right;margin-right:10px;\">" + CRMBusinessUtil.ToCRMDateTime(o.OperateTime) + "</div>");
                    }
                }
                annexinfo.Append("</div>");

                annexinfo.Append("<div style=\"margin-right:130px;\">");
                annexinfo.Append("<i class=\"iconfont " + iconfont + "\" style=\"font-size:14px;" + color + ";\"></i>");
                // Same link layout as the FlowCoEmployeeInfo overload, read from this type's
                // EmplyeeTypeID and EmplyeeName properties.
                if (reqType == AppType.WebApp)
                {
                    annexinfo.Append("<span style=\"margin-left:5px;font-size:14px;\"><a style=\"text-decoration:none; color:#33569f;\" href=\"javascript:void(0)\" onclick=\"$.bootstrap.sysPanelShow('"
                        + JsAttrArg(o.EmplyeeTypeID) + "'," + ((int)objType).ToString() + ",'" + JsAttrArg(objTypeId) + "','" + JsAttrArg(creatorName) + "','" + JsAttrArg(createDate) + "','" + JsAttrArg(subject) + "');\">" + HttpUtility.HtmlEncode(o.EmplyeeName) + "</a></span>");
                }
                else if (reqType == AppType.MoblieWebPage)
                {
                    annexinfo.Append("<div style=\"margin-left:10px;font-size:14px;\">" + HttpUtility.HtmlEncode(o.EmplyeeName) + "</div>");
                }
                annexinfo.Append("</div>");

                annexinfo.Append("<div style=\"clear:both;\"></div>");
                // In the mobile layouts the remark div is always emitted, even for a blank remark,
                // unlike the browser branch above.
                annexinfo.Append("<div style=\"line-height:16px;\">" + o.Remark.LineToBR() + "</div>");
            }
            return annexinfo.ToString();
        }

        /// <summary>
        /// 根据制定的celInfo集合，构造审批意见的展示HTML----应用于JSP页面
        /// </summary>
        /// <param name="o">审批集合</param>
        /// <returns></returns>
        public static string GetCheckAnndxInfoFullTime(FlowCoEmployeeInfo o)
        {
            // Browser-only variant of GetCheckAnndxInfo with no AppType switch. It also normalizes
            // a blank Opinion to "Null" on the caller's object.
            StringBuilder annexinfo = new StringBuilder(256);//默认容量256            
            if (string.IsNullOrWhiteSpace(o.Opinion))
            {
                o.Opinion = "Null";
            }
            // Same label mapping as the browser branch: "Null" pending, "Yes" agreed, "Cancel"
            // ignored, everything else the red veto span.
            annexinfo.AppendFormat("<p>【审批状态】{0}</p>",
                o.Opinion == "Null" ? "待审" : (o.Opinion == "Yes" ? "同意" : (o.Opinion == "Cancel" ? "忽略" : "<span class=\"red\">否决</span>")));
            if (o.Opinion == "Yes" || o.Opinion == "No" || o.Opinion == "Cancel")
            {
                if (o.ModifyDate.HasValue)
                {
                    // The time uses the fixed pattern yyyy-MM-dd HH:mm: four-digit year, two-digit
                    // month and day, then 24-hour hour and minute with no seconds. It does not go
                    // through CRMBusinessUtil.ToCRMDateTime.
                    annexinfo.AppendFormat("<p>【审批时间】{0}</p>", o.ModifyDate.Value.ToString("yyyy-MM-dd HH:mm"));
                }
            }
            // The remark line is always written, even when Remark is blank.
            annexinfo.AppendFormat("<p>【审批意见】{0}</p>", o.Remark.LineToBR());
            return annexinfo.ToString();
        }

        /// <summary>
        /// 根据制定的CheckAndSign集合，构造审批意见的展示HTML----应用于JSP页面
        /// </summary>
        /// <param name="o">审批集合</param>
        /// <returns></returns>
        public static string GetSignAnnexInfo(FlowCoEmployeeInfo o, AppType reqType = AppType.BrowserHtml, CrmBizObjectType objType = CrmBizObjectType.None, string objTypeId = "", string creatorName = "", string createDate = "", string subject = "")
        {
            // Sign-off counterpart of GetCheckAnndxInfo for the same FlowCoEmployeeInfo record. It
            // differs only in labels and in which opinions count as acted on.
            StringBuilder annexinfo = new StringBuilder(256);
            // As with approvals, a blank Opinion is rewritten to "Null" on the caller's object
            // before any comparison.
            if (string.IsNullOrWhiteSpace(o.Opinion))
            {
                o.Opinion = "Null";
            }
            if (reqType == AppType.BrowserHtml)
            {
                // "Null" is pending and "Cancel" is ignored. Every other value, "Yes", "No" or
                // anything unexpected, is labelled as signed.
                annexinfo.AppendFormat("<p>【签收状态】{0}</p>",
                    o.Opinion == "Null" ? "待签" : (o.Opinion == "Cancel" ? "忽略" : "已签"));
                // The sign time appears only for "Yes" or "Cancel". A "No" opinion is labelled
                // signed but shows no time.
                if (o.Opinion == "Yes" || o.Opinion == "Cancel")
                {
                    if (o.ModifyDate.HasValue)
                    {
                        annexinfo.AppendFormat("<p>【签收时间】{0}</p>", CRMBusinessUtil.ToCRMDateTime(o.ModifyDate));
                    }
                }
                annexinfo.AppendFormat("<p>【签收意见】{0}</p>", o.Remark.LineToBR());
            }
            else if (reqType == AppType.MoblieWebPage || reqType == AppType.WebApp)
            {
                string color = "";
                string iconfont = "";
                // "Yes" gets the agreed icon and "Cancel" the ignore icon. "Null", "No" and
                // unknown values fall to the waiting icon, so the icon can disagree with the
                // signed label above.
                if (o.Opinion == "Yes")
                {
                    color = "color:#55b460;";
                    iconfont = "icon-tongyi";
                }
                else if (o.Opinion == "Cancel")
                {
                    color = "color:#dc4444;";
                    iconfont = "icon-hulue";
                }
                else
                {
                    color = "color:#a0a0a0;";
                    iconfont = "icon-dengdai";
                }
                annexinfo.Append("<div style=\"float:right;width:130px;\">");
                // The time cell follows the browser rule: only "Yes" or "Cancel" with a ModifyDate
                // present.
                if (o.Opinion == "Yes" || o.Opinion == "Cancel")
                {
                    if (o.ModifyDate.HasValue)
                    {
                        annexinfo.Append("<div style=\"text-align:right;margin-right:10px;\">" + CRMBusinessUtil.ToCRMDateTime(o.ModifyDate) + "</div>");
                    }
                }
                annexinfo.Append("</div>");

                annexinfo.Append("<div style=\"margin-right:130px;\">");
                annexinfo.Append("<i class=\"iconfont " + iconfont + "\" style=\"font-size:14px;" + color + ";\"></i>");
                if (reqType == AppType.WebApp)
                {
                    // Identical link construction to the approval overload; every string argument
                    // is encoded by JsAttrArg.
                    annexinfo.Append("<span style=\"margin-left:5px;font-size:14px;\"><a style=\"text-decoration:none; color:#33569f;\" href=\"javascript:void(0)\" onclick=\"$.bootstrap.sysPanelShow('"
                        + JsAttrArg(o.EmployeeTypeID) + "'," + ((int)objType).ToString() + ",'" + JsAttrArg(objTypeId) + "','" + JsAttrArg(creatorName) + "','" + JsAttrArg(createDate) + "','" + JsAttrArg(subject) + "');\">" + HttpUtility.HtmlEncode(o.EmployeeName) + "</a></span>");
                }
                else if (reqType == AppType.MoblieWebPage)
                {
                    annexinfo.Append("<div style=\"margin-left:10px;font-size:14px;\">" + HttpUtility.HtmlEncode(o.EmployeeName) + "</div>");
                }
                annexinfo.Append("</div>");

                annexinfo.Append("<div style=\"clear:both;\"></div>");
                annexinfo.Append("<div style=\"line-height:16px;\">" + o.Remark.LineToBR() + "</div>");
            }
            return annexinfo.ToString();
        }

        /// <summary>
        /// 根据制定的CheckAndSign集合，构造审批意见的展示HTML----应用于JSP页面
        /// </summary>
        /// <param name="o">审批集合</param>
        /// <returns></returns>
        public static string GetSignAnnexInfo(ZalvoLio.PubBusiness.CheckAndSign.CoSignInfo o, AppType reqType = AppType.BrowserHtml, CrmBizObjectType objType = CrmBizObjectType.None, string objTypeId = "", string creatorName = "", string createDate = "", string subject = "")
        {
            StringBuilder annexinfo = new StringBuilder(256);
            // A missing SignState defaults to NotSigned and is written back onto o.
            if (o.SignState == null)
            {
                o.SignState = SignActionType.NotSigned;
            }
            if (reqType == AppType.BrowserHtml)
            {
                // Only NotSigned reads as pending; every other SignState value is labelled signed.
                annexinfo.AppendFormat("<p>【签收状态】{0}</p>",
                      o.SignState == SignActionType.NotSigned ? "待签" : "已签");
                // The time is shown only for exactly Signed with an OperateTime present.
                if (o.SignState == SignActionType.Signed)
                {
                    if (o.OperateTime.HasValue)
                    {
                        annexinfo.AppendFormat("<p>【签收时间】{0}</p>", CRMBusinessUtil.ToCRMDateTime(o.OperateTime));
                    }
                }
                // Blank remarks are omitted in the browser layout but still emitted as an empty
                // div in the mobile layouts below.
                if (!string.IsNullOrWhiteSpace(o.Remark))
                {
                    annexinfo.AppendFormat("<p>【签收意见】{0}</p>", o.Remark.LineToBR());
                }
            }
            else if (reqType == AppType.MoblieWebPage || reqType == AppType.WebApp)
            {
                string color = "";
                string iconfont = "";
                // Signed gets the agreed icon; NotSigned and any other state get the waiting icon.
                if (o.SignState == SignActionType.Signed)
                {
                    color = "color:#55b460;";
                    iconfont = "icon-tongyi";
                }
                else
                {
                    color = "color:#a0a0a0;";
                    iconfont = "icon-dengdai";
                }
                annexinfo.Append("<div style=\"float:right;width:130px;\">");
                // The time cell is filled only for Signed records with an OperateTime present.
                if (o.SignState == SignActionType.Signed)
                {
                    if (o.OperateTime.HasValue)
                    {
                        annexinfo.Append("<div style=\"text-align:right;margin-right:10px;\">" + CRMBusinessUtil.ToCRMDateTime(o.OperateTime) + "</div>");
                    }
                }
                annexinfo.Append("</div>");

                annexinfo.Append("<div style=\"margin-right:130px;\">");
                annexinfo.Append("<i class=\"iconfont " + iconfont + "\" style=\"font-size:14px;" + color + ";\"></i>");
                if (reqType == AppType.WebApp)
                {
                    // Link arguments are built from this type's EmplyeeTypeID and EmplyeeName,
                    // each passed through JsAttrArg.
                    annexinfo.Append("<span style=\"margin-left:5px;font-size:14px;\"><a style=\"text-decoration:none; color:#33569f;\" href=\"javascript:void(0)\" onclick=\"$.bootstrap.sysPanelShow('"
                        + JsAttrArg(o.EmplyeeTypeID) + "'," + ((int)objType).ToString() + ",'" + JsAttrArg(objTypeId) + "','" + JsAttrArg(creatorName) + "','" + JsAttrArg(createDate) + "','" + JsAttrArg(subject) + "');\">" + HttpUtility.HtmlEncode(o.EmplyeeName) + "</a></span>");
                }
                else if (reqType == AppType.MoblieWebPage)
                {
                    annexinfo.Append("<div style=\"margin-left:10px;font-size:14px;\">" + HttpUtility.HtmlEncode(o.EmplyeeName) + "</div>");
                }
                annexinfo.Append("</div>");

                annexinfo.Append("<div style=\"clear:both;\"></div>");
                annexinfo.Append("<div style=\"line-height:16px;\">" + o.Remark.LineToBR() + "</div>");
            }
            return annexinfo.ToString();
        }

        /// <summary>
        /// 根据制定的celInfo集合，构造签收意见的展示HTML----应用于JSP页面
        /// </summary>
        /// <param name="o">审批集合</param>
        /// <returns></returns>
        public static string GetSignAnnexInfoFullTime(FlowCoEmployeeInfo o)
        {
            // Browser-only sign-off variant with the fixed yyyy-MM-dd HH:mm time format. It also
            // normalizes a blank Opinion on the caller's object.
            StringBuilder annexinfo = new StringBuilder(256);
            if (string.IsNullOrWhiteSpace(o.Opinion))
            {
                o.Opinion = "Null";
            }
            // Same mapping as GetSignAnnexInfo: "Null" pending, "Cancel" ignored, all else signed.
            annexinfo.AppendFormat("<p>【签收状态】{0}</p>",
                o.Opinion == "Null" ? "待签" : (o.Opinion == "Cancel" ? "忽略" : "已签"));
            // A time is printed only for "Yes" or "Cancel" with a ModifyDate present.
            if (o.Opinion == "Yes" || o.Opinion == "Cancel")
            {
                if (o.ModifyDate.HasValue)
                {
                    annexinfo.AppendFormat("<p>【签收时间】{0}</p>", o.ModifyDate.Value.ToString("yyyy-MM-dd HH:mm"));
                }
            }
            annexinfo.AppendFormat("<p>【签收意见】{0}</p>", o.Remark.LineToBR());
            return annexinfo.ToString();
        }

        /// <summary>
        /// 构造审批意见签收人名称HTML
        /// </summary>
        /// <param name="name">检查姓名</param>
        /// <param name="opinion">审批意见</param>
        /// <returns>根据审批意见，输出签收人名称HTML：同意为蓝色，不同意为红色，其它颜色为黑色</returns>
        public static string GetCoEmployeeNameString(string name, string opinion)
        {
            // A blank opinion returns the name untouched, with no span and no trailing space. The
            // name is never HTML-encoded in any branch.
            if (string.IsNullOrWhiteSpace(opinion))
            {
                return name;
            }
            // Matching is case-insensitive through ToLower, so "YES" and "yes" both get the
            // success class. Each wrapped result ends with a trailing space that the plain returns
            // lack.
            if (opinion.ToLower() == "yes")
            {
                return "<span class=\"checkOrSignSuccess\">" + name + "</span> ";
            }
            else if (opinion.ToLower() == "no")
            {
                return "<span class=\"checkOrSignFailed\">" + name + "</span> ";
            }
            else if (opinion.ToLower() == "cancel")
            {
                return "<span class=\"checkOrSignCancel\">" + name + "</span> ";
            }
            // Unrecognized opinions, such as "null", return the bare name just like a blank one.
            return name;
        }
        /// <summary>
        /// 构造审批意见签收人名称HTML
        /// </summary>
        /// <param name="name">检查姓名</param>
        /// <param name="status">审批意见</param>
        /// <returns>根据审批意见，输出签收人名称HTML：同意为蓝色，不同意为红色，其它颜色为黑色</returns>
        public static string GetCoEmployeeNameString(string name, bool? status)
        {
            // A null status means no decision and returns the bare name; this overload has no
            // cancel styling.
            if (status == null)
            {
                return name;
            }
            // true maps to the success class and false to the failed class, each followed by a
            // trailing space.
            if (status.Value == true)
            {
                return "<span class=\"checkOrSignSuccess\">" + name + "</span> ";
            }
            else if (status.Value == false)
            {
                return "<span class=\"checkOrSignFailed\">" + name + "</span> ";
            }
            return name;
        }
        /// <summary>
        /// 构造审批意见签收人名称HTML
        /// </summary>
        /// <param name="name">检查姓名</param>
        /// <param name="opinion">审批意见</param>
        /// <returns>根据审批意见，输出签收人名称HTML：同意为蓝色，不同意为红色，其它颜色为黑色</returns>
        public static string GetCoEmployeeNameStringByPic(string name, string opinion)
        {
            // Same opinion matching as GetCoEmployeeNameString, but an icon image is placed before
            // the name instead of a class on it.
            if (string.IsNullOrWhiteSpace(opinion))
            {
                return name;
            }
            if (opinion.ToLower() == "yes")
            {
                // The image path keeps a literal {theme} token and is resolved by
                // ResourceRef.ImageUrl. Each recognized opinion picks a different image, and the
                // name is wrapped in a plain span.
                return "<img src=\"" + ResourceRef.ImageUrl("imgs/{theme}/toolbaricon/shenhechenggong.gif") + "\" /><span>" + name + "</span> ";
            }
            else if (opinion.ToLower() == "no")
            {
                return "<img src=\"" + ResourceRef.ImageUrl("imgs/{theme}/toolbaricon/shenhejujue.gif") + "\" /><span>" + name + "</span> ";
            }
            else if (opinion.ToLower() == "cancel")
            {
                return "<img src=\"" + ResourceRef.ImageUrl("imgs/{theme}/toolbaricon/shenhecancel.png") + "\" /><span>" + name + "</span> ";
            }
            return name;
        }

        /// <summary>
        /// 将值编码为HTML属性内的JavaScript字符串参数
        /// </summary>
        private static string JsAttrArg(object value)
        {
            // The value is first escaped as JavaScript string content, so quotes and backslashes
            // become escape sequences valid inside the single-quoted literal. It is then
            // attribute-encoded so the result survives inside the double-quoted onclick attribute.
            // The browser decodes the attribute entities before running the script, so the order
            // matters. Convert.ToString turns null into an empty string.
            return HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(Convert.ToString(value)));
        }
        #endregion
        #region 任务接收人完成情况统计

        /// <summary>
        /// 构造任务执行人的任务完成情况
        /// </summary>
        /// <param name="o">任务接收关系对象</param>
        /// <param name="isAgainSubmit">是否重新指派---此时置空执行人的已读、已完成状态和时间信息</param>
        /// <returns>任务执行人的任务完成情况</returns>
        public static string GetMyTaskExectorAnnexInfo(ActionCoEmployeeInfo o, bool isAgainSubmit = false)
        {
            // Reassignment clears FinishDate and resets Status on o itself before rendering, so
            // the caller's object also ends up not completed.
            if (isAgainSubmit)
            {
                o.FinishDate = null;
                o.Status = TaskCompleteStateType.NotCompleted;
            }
            StringBuilder annexinfo = new StringBuilder(256);//默认容量256      
            // The read-state lines come first. Passing isAgainSubmit on also clears IsRead and
            // ReadDate on the same object.
            annexinfo.Append(GetMyTaskReceiverAnnexInfo(o, isAgainSubmit));
            // Only the executor, matched by TypeID against the current user, gets a clickable
            // toggle; everyone else sees static text.
            if (WebCurrentUserInfo.CurrentUserInfo.TypeID == o.EmployeeTypeID)
            {
                annexinfo.Append("<p>【完成状态】");
                // The link calls crm.Action.SetComplete with MyTaskTypeID and the target state. A
                // completed task offers '0' to mark it incomplete, and an incomplete one offers
                // '1' in red to mark it complete.
                annexinfo.AppendFormat((o.Status == TaskCompleteStateType.Completed) ?
                    "<a href=\"javascript:void(0)\" onclick=\"crm.Action.SetComplete('{0}','0')\" title=\"单击设为未完成\">已完成</a>" :
                    "<a href=\"javascript:void(0)\" onclick=\"crm.Action.SetComplete('{0}','1')\" class=\"red\" title=\"单击设为已完成\">未完成</a>",
                    o.MyTaskTypeID);
                annexinfo.Append("</p>");
            }
            else
            {
                annexinfo.AppendFormat("<p>【完成状态】{0}</p>",
                    (o.Status == TaskCompleteStateType.Completed) ?
                    "已完成" : "<span class=\"red\">未完成</span>");
            }
            // The completion time is shown only when Status is Completed and FinishDate is set.
            // After a reassignment both were just cleared, so it never appears then.
            if (o.Status == TaskCompleteStateType.Completed)
            {
                if (o.FinishDate != null)
                {
                    annexinfo.AppendFormat("<p>【完成时间】{0}</p>", CRMBusinessUtil.ToCRMDateTime(o.FinishDate));
                }
            }
            return annexinfo.ToString();
        }

        /// <summary>
        /// 构造任务接收人的阅读情况
        /// </summary>
        /// <param name="o">任务接收关系对象</param>
        /// <param name="isAgainSubmit">是否重新指派---此时置空执行人的已读、已完成状态和时间信息</param>
        /// <returns>任务接收人的阅读情况</returns>
        public static string GetMyTaskReceiverAnnexInfo(ActionCoEmployeeInfo o, bool isAgainSubmit = false)
        {
            // Clearing IsRead and ReadDate mutates the passed object, so a reassigned task renders
            // as unread.
            if (isAgainSubmit)
            {
                o.IsRead = false;
                o.ReadDate = null;
            }
            StringBuilder annexinfo = new StringBuilder(256);//默认容量256
            // The unread state is wrapped in a red span; the read state is plain text.
            annexinfo.AppendFormat("<p>【查阅状态】{0}</p>", o.IsRead ? "已读" : "<span class=\"red\">未读</span>");
            // The read time appears only when IsRead is true and ReadDate is present.
            if (o.IsRead)
            {
                if (o.ReadDate != null)
                {
                    annexinfo.AppendFormat("<p>【查阅时间】{0}</p>", CRMBusinessUtil.ToCRMDateTime(o.ReadDate));
                }
            }
            return annexinfo.ToString();
        }

        #endregion
        #region 公共控件
        #endregion
        #region 日程管理
        #endregion
        #region 日常提醒
        #endregion
        #region 构造权限设置按钮
        /// <summary>
        /// 构造权限设置栏位按钮组html
        /// </summary>
        /// <param name="module">权限模块</param>
        /// <param name="btnMap">按钮设置</param>        
        /// <param name="model">权限设置模型</param>
        /// <returns>权限设置栏位按钮组html</returns>
        public static string BuildViewRightSetButton(RightModuleViewType module, Dictionary<ViewRightType, string> btnMap, UserGroupRightConfigInfo model, bool isEssenceCRM)
        {
            // The 512 is only an initial capacity for the builder.
            StringBuilder buf = new StringBuilder(512);
            // index starts at 1 and combines with the module name to give each radio a unique id.
            // The name attribute is the module alone, so all radios of one module form a single
            // exclusive group. For module Customer, the second entry gets id Customer2 and name
            // Customer.
            int index = 1;
            foreach (KeyValuePair<ViewRightType, string> pair in btnMap)
            {
                // The value is the enum's numeric value via Convert.ToInt64. The slot after it
                // receives whatever attribute text GetRightButtonCheckState returns for this
                // module, right and saved setting. Buttons appear in the dictionary's enumeration
                // order.
                buf.AppendFormat("<input type=\"radio\" id=\"{0}{1}\" name=\"{0}\"  value=\"{2}\" class=\"input\" {3}/><label for=\"{0}{1}\" class=\"inputlabel\">{4}</label>",
                    module, index, Convert.ToInt64(pair.Key), GetRightButtonCheckState(module, pair.Key, model.RightSetting), pair.Value);
                // The more-departments link is added only after the Department radio and never for
                // the WorkFlow module.
                if (pair.Key == ViewRightType.Department && module != RightModuleViewType.WorkFlow)//查看更多部门
                {
                    //标准版,部门设置了“查看更多部门”则按模块显示查询到的更多部门,其他模块正常显示更多部门
                    if (!isEssenceCRM || module == RightModuleViewType.InterUnitView)
                    {
                        // Its id is the module name plus _moreDepartment. For an Essence CRM
                        // install it appears only for InterUnitView, and any extra attribute text
                        // comes from GetCustomerMoreDepartmentState.
                        buf.AppendFormat("<a href=\"javascript:void(0)\" id=\"" + module.ToString() + "_moreDepartment\" {0} >查看更多部门</a>",
                            GetCustomerMoreDepartmentState(module, pair.Key, model.RightSetting));
                    }
                }
                // Incremented for every entry, including ones that also emitted a link, so ids
                // stay consecutive.
                index++;
            }

            return buf.ToString();
        }
        /// <summary>
        /// 构造栏位按钮组html
        /// </summary>
        /// <param name="module">权限模块</param>
        /// <param name="btnMap">按钮设置</param>        
        /// <param name="model">权限设置模型</param>
        /// <returns>栏位按钮组html</returns>
        public static string BuildOperationRightSetButton(RightModuleOpType module, Dictionary<OperationRightType, string> btnMap, UserGroupRightConfigInfo model, int startIndex = 0)
        {
            // Checkboxes are used here, so several operation rights of one module can be selected
            // together; they still share the module as their name.
            StringBuilder buf = new StringBuilder(512);
            // startIndex defaults to 0, unlike the view-right builder's fixed 1. Rendering two
            // groups for one module with startIndex 0 and then 3 gives ids X0..X2 and X3..X4
            // without collisions.
            int index = startIndex;
            foreach (KeyValuePair<OperationRightType, string> pair in btnMap)
            {
                buf.AppendFormat("<input type=\"checkbox\" id=\"{0}{1}\" name=\"{0}\"  value=\"{2}\" class=\"input\" {3}/><label for=\"{0}{1}\" class=\"inputlabel\">{4}</label>",
                    module, index, Convert.ToInt64(pair.Key), GetRightButtonCheckState(module, pair.Key, model.RightSetting), pair.Value);
                index++;
            }
            return buf.ToString();
        }
        #endregion



        #region 通用方法

        /// <summary>
        /// 构造CRM对象关系页签，不允许关联自己的对象类型
        /// </summary>
        /// <param name="exceptionRightList"></param>
        /// <param name="coObjectTypes"></param>
        /// <returns></returns>
        public static string BuildCoObjectTABItems(List<ZalvoLio.Model.CrmBizObjectType> exceptionRightList = null, params CrmBizObjectType[] coObjectTypes)
        {
            // A null or empty list of related types yields an empty string, which the main-object
            // overloads then append or trim without harm.
            if (coObjectTypes == null || coObjectTypes.Length == 0)
            {
                return string.Empty;
            }
            StringBuilder buf = new StringBuilder(512);
            // nameDict maps enum member names to display names. Every lookup below falls back to
            // the raw member name when a type has no entry.
            Hashtable nameDict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));

            //为页签统一添加模块权限判断
            HashSet<SoftWareMoudle> hasRightSoftWareMoudleList = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.ModulesOfHasRight(WebCurrentUserInfo.CurrentUserInfo.TypeID);//当前用户有权限使用的软件模块列表
            bool scheduleRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ScheduleManage); // 日程模块
            bool priceRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.PriceManage); // 价格模块
            bool contractRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ContractManage); // 合同模块
            bool feeRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.FeeManage); // 费用支出模块
            bool serviceRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ServiceManage); // 服务管理模块
            bool activityRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ActivityManage); // 活动模块
            bool customerRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.CustomerManage); // 客户管理模块
            bool actionRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ActionManage); // 事务管理模块
            bool flowRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.Flow); // 流程审批模块
            bool bbsRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.BBS); // 论坛模块
            bool exchangeRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ExchangeManage); // 销售管理模块
            bool oaRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.OA); // 办公模块

            // Each type passes a chain of guards. A guard blocks a type only when its module flag
            // is false and the type belongs to that module, so types outside every group are
            // always emitted. A user without ContractManage loses the Contract tab but keeps
            // Customer if CustomerManage is licensed.
            foreach (CrmBizObjectType coObjectType in coObjectTypes)
            {
                if (scheduleRight || coObjectType != CrmBizObjectType.Schedule) // 如果日程模块没有权限，将日程页签不加载
                {
                    if (scheduleRight || coObjectType != CrmBizObjectType.Schedule)
                    {
                        if (priceRight || coObjectType != CrmBizObjectType.Price) // 如果价格模块没有权限，将价格页签不加载
                        {
                            if (contractRight || coObjectType != CrmBizObjectType.Contract) // 如果合同模块没有权限，将合同页签不加载
                            {
                                if (feeRight || coObjectType != CrmBizObjectType.Fee) // 如果费用模块没有权限，将费用支出页签不加载
                                {
                                    // && binds tighter than ||, so this reads serviceRight || (not
                                    // ServiceInfo and not ServiceInfoVisit and not
                                    // ServiceInfoDetail). All three service types are dropped
                                    // together.
                                    if (serviceRight || coObjectType != CrmBizObjectType.ServiceInfo && coObjectType != CrmBizObjectType.ServiceInfoVisit && coObjectType != CrmBizObjectType.ServiceInfoDetail) // 如果服务模块没有权限，将服务页签不加载
                                    {
                                        if (activityRight || coObjectType != CrmBizObjectType.Activity) // 如果活动模块没有权限，将活动页签不加载
                                        {
                                            if (customerRight || coObjectType != CrmBizObjectType.Customer && coObjectType != CrmBizObjectType.LinkMan && coObjectType != CrmBizObjectType.LinkManOpportunityChance) // 如果客户模块没有权限，将客户页签不加载
                                            {
                                                if (actionRight || coObjectType != CrmBizObjectType.MyTask) // 如果事务模块没有权限，将事务不加载
                                                {
                                                    if (flowRight || coObjectType != CrmBizObjectType.WF_WorkFlowInstance) // 如果流程审批模块没有权限，将流程审批不加载
                                                    {
                                                        if (bbsRight || coObjectType != CrmBizObjectType.BBS) // 如果论坛模块没有权限，将论坛不加载
                                                        {
                                                            // Five sales-related types are gated on the single
                                                            // ExchangeManage flag.
                                                            if (exchangeRight || (coObjectType != CrmBizObjectType.SaleDetails && coObjectType != CrmBizObjectType.SaleTaskExt && coObjectType != CrmBizObjectType.SaleLog && coObjectType != CrmBizObjectType.SalesLogExt && coObjectType != CrmBizObjectType.TasksFrom))  // 如果销售管理模块没有权限，将销售相关页签不加载
                                                            {
                                                                if (oaRight || (coObjectType != CrmBizObjectType.Meet && coObjectType != CrmBizObjectType.MeetRoom && coObjectType != CrmBizObjectType.OfficeProductsEntity))//办公模块没有权限，将会议、办公用品不加载
                                                                {
                                                                    // The enum member name doubles as the coObject value
                                                                    // and as part of the URL, so renaming an enum member
                                                                    // changes the client-side key and the route.
                                                                    string key = coObjectType.ToString();
                                                                    // Every tab object starts with a comma and doubled
                                                                    // braces become literal braces, giving
                                                                    // ",{...},{...}" for the caller to splice into a
                                                                    // JavaScript array. Url is the virtual path plus
                                                                    // Common/Co plus the key, so Customer gives
                                                                    // Common/CoCustomer/. isCheckRight is "false" only
                                                                    // for types listed in exceptionRightList.
                                                                    buf.AppendFormat(",{{closeable: false,tabText: '关联{0}', content: {{ t: crm.widgets.LayoutBase.ContentType.String, v: ''}},coObject:'{1}',Url:'{2}',isCheckRight:{3}}}", nameDict.ContainsKey(key) ? nameDict[key] : key, key, string.Format("{0}Common/Co{1}/", ResourceRef.GetVirualPath(), key), (exceptionRightList == null || !exceptionRightList.Exists(item => item == coObjectType)).ToString().ToLower());
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            return buf.ToString();
        }
        /// <summary>
        /// 构造CRM对象关系页签，不判断是否有权限，允许关联自己的对象类型
        /// 注：此方法适用的情况如：客户管理，在客户管理下，点击客户过关人的关系，是需要跳转至“客户关联的客户”类型页签，
        ///     也即：客户管理对应的页签所输出的模块内容，应是需要按客户上下文对象，显示不同的类型对象关系
        /// </summary>
        /// <param name="coObjectTypes"></param>
        /// <returns></returns>
        public static string BuildCoObjectTABItems(params CrmBizObjectType[] coObjectTypes)
        {
            // Like the first overload but with no exception list, so no isCheckRight field is
            // emitted. It also drops a fixed set of types on ECT SaaS installs.
            if (coObjectTypes == null || coObjectTypes.Length == 0)
            {
                return string.Empty;
            }
            StringBuilder buf = new StringBuilder(512);
            Hashtable nameDict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));

            //为页签统一添加模块权限判断
            HashSet<SoftWareMoudle> hasRightSoftWareMoudleList = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.ModulesOfHasRight(WebCurrentUserInfo.CurrentUserInfo.TypeID);//当前用户有权限使用的软件模块列表
            bool scheduleRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ScheduleManage); // 日程模块
            bool priceRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.PriceManage); // 价格模块
            bool contractRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ContractManage); // 合同模块
            bool feeRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.FeeManage); // 费用支出模块
            bool serviceRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ServiceManage); // 服务管理模块
            bool activityRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ActivityManage); // 活动模块
            bool customerRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.CustomerManage); // 客户管理模块
            bool actionRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ActionManage); // 事务管理模块
            bool flowRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.Flow); // 流程审批模块
            bool bbsRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.BBS); // 论坛模块
            bool exchangeRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ExchangeManage); // 销售管理模块
            bool oaRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.OA); // 办公模块

            // The SaaS flag is read once. When it is set, a fixed list of types is skipped before
            // any module-right check, whatever the user's licenses.
            bool IsECTSaaS = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsECTSaas;

            foreach (CrmBizObjectType coObjectType in coObjectTypes)
            {
                // The continue skips the type entirely, so on ECT SaaS a type such as Contract
                // never appears even when ContractManage is licensed.
                if (IsECTSaaS)
                {
                    if (coObjectType == CrmBizObjectType.SaleLog
                          || coObjectType == CrmBizObjectType.OpportunityNew
                          || coObjectType == CrmBizObjectType.GatheringObject
                          || coObjectType == CrmBizObjectType.FinanceRecord
                          || coObjectType == CrmBizObjectType.SalesTargetAssignment
                          || coObjectType == CrmBizObjectType.SalesTargetAssignmentAdjust
                          || coObjectType == CrmBizObjectType.ServiceInfo
                          || coObjectType == CrmBizObjectType.ServiceInfoDetail
                          || coObjectType == CrmBizObjectType.ServiceInfoVisit
                          || coObjectType == CrmBizObjectType.Contract
                          || coObjectType == CrmBizObjectType.WF_WorkFlowInstance
                          || coObjectType == CrmBizObjectType.Meet
                          || coObjectType == CrmBizObjectType.MeetRoom
                          || coObjectType == CrmBizObjectType.OfficeProductsEntity
                          || coObjectType == CrmBizObjectType.StorageInBill
                          || coObjectType == CrmBizObjectType.StorageOutBill
                          || coObjectType == CrmBizObjectType.Price
                          || coObjectType == CrmBizObjectType.PriceDetail
                          || coObjectType == CrmBizObjectType.BudgetAdjustRecord
                          ) continue;
                }
                // After the SaaS filter, the same module-right chain as the first overload
                // applies, in the same order.
                if (scheduleRight || coObjectType != CrmBizObjectType.Schedule) // 如果日程模块没有权限，将日程页签不加载
                {
                    if (priceRight || coObjectType != CrmBizObjectType.Price) // 如果价格模块没有权限，将价格页签不加载
                    {
                        if (contractRight || coObjectType != CrmBizObjectType.Contract) // 如果合同模块没有权限，将合同页签不加载
                        {
                            if (feeRight || coObjectType != CrmBizObjectType.Fee) // 如果费用模块没有权限，将费用支出页签不加载
                            {
                                if (serviceRight || coObjectType != CrmBizObjectType.ServiceInfo && coObjectType != CrmBizObjectType.ServiceInfoVisit && coObjectType != CrmBizObjectType.ServiceInfoDetail) // 如果服务模块没有权限，将服务页签不加载
                                {
                                    if (activityRight || coObjectType != CrmBizObjectType.Activity) // 如果活动模块没有权限，将活动页签不加载
                                    {
                                        if (customerRight || coObjectType != CrmBizObjectType.Customer && coObjectType != CrmBizObjectType.LinkMan && coObjectType != CrmBizObjectType.LinkManOpportunityChance) // 如果客户模块没有权限，将客户页签不加载
                                        {
                                            if (actionRight || coObjectType != CrmBizObjectType.MyTask) // 如果事务模块没有权限，将事务不加载
                                            {
                                                if (flowRight || coObjectType != CrmBizObjectType.WF_WorkFlowInstance) // 如果流程审批模块没有权限，将流程审批不加载
                                                {
                                                    if (bbsRight || coObjectType != CrmBizObjectType.BBS) // 如果论坛模块没有权限，将论坛不加载
                                                    {
                                                        if (exchangeRight || (coObjectType != CrmBizObjectType.SaleDetails && coObjectType != CrmBizObjectType.SaleTaskExt && coObjectType != CrmBizObjectType.SaleLog && coObjectType != CrmBizObjectType.SalesLogExt && coObjectType != CrmBizObjectType.TasksFrom))  // 如果销售管理模块没有权限，将销售相关页签不加载
                                                        {
                                                            if (oaRight || (coObjectType != CrmBizObjectType.Meet && coObjectType != CrmBizObjectType.MeetRoom && coObjectType != CrmBizObjectType.OfficeProductsEntity))//办公模块没有权限，将会议、办公用品不加载
                                                            {
                                                                string key = coObjectType.ToString();
                                                                // The entry format matches the first overload minus
                                                                // isCheckRight and keeps the leading comma for the
                                                                // main-object overload to splice.
                                                                buf.AppendFormat(",{{closeable: false,tabText: '关联{0}', content: {{ t: crm.widgets.LayoutBase.ContentType.String, v: ''}},coObject:'{1}',Url:'{2}'}}", nameDict.ContainsKey(key) ? nameDict[key] : key, key, string.Format("{0}Common/Co{1}/", ResourceRef.GetVirualPath(), key));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            return buf.ToString();
        }
        /// <summary>
        /// 构造CRM对象关系页签(含左侧主对象详情页)
        /// </summary>
        /// <param name="mainObject">主对象类型</param>
        /// <param name="coObjectTypes"></param>
        /// <returns></returns>
        public static string BuildCoObjectTABItems(CrmBizObjectType mainObject, List<ZalvoLio.Model.CrmBizObjectType> exceptionRightList, params CrmBizObjectType[] coObjectTypes)
        {
            // A detail tab is added in front only for object types with a detail path in
            // ObjectDetailUrlDICT; other types get the related tabs alone.
            if (ObjectDetailUrlDICT.ContainsKey(mainObject))
            {
                StringBuilder buf = new StringBuilder(512);
                Hashtable nameDict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));
                // The display name comes from the enum name dictionary and falls back to the
                // member name, as for the related tabs.
                string objectDisplayStr = nameDict.ContainsKey(mainObject.ToString()) ? nameDict[mainObject.ToString()].ToString() : mainObject.ToString();
                // This HTML uses only double quotes because it is placed inside the single-quoted
                // v and NoSelectedTip values of the tab object.
                string noSelectedTip = string.Format("<div class=\"details-notselected\">请先从列表中选择一个{0}。</div>", objectDisplayStr);
                // The detail tab is written without a leading comma. The related list that follows
                // starts with its own comma, so the whole string forms a valid list body.
                buf.AppendFormat("{{closeable: false,tabText: '{0}详情', content: {{ t: crm.widgets.LayoutBase.ContentType.String, v: '{1}'}},NoSelectedTip:'{1}',coObject:'Detail',Url:'{2}'}}",
                    objectDisplayStr, noSelectedTip, string.Format("{0}{1}", ResourceRef.GetVirualPath(), ObjectDetailUrlDICT[mainObject]));
                // This call passes exceptionRightList, so it binds to the overload that adds
                // isCheckRight and does not apply the ECT SaaS filter.
                buf.Append(BuildCoObjectTABItems(exceptionRightList, coObjectTypes));
                return buf.ToString();
            }
            else
            {
                // Without a detail tab the first related entry's leading comma is removed, so the
                // string never begins with a comma.
                return BuildCoObjectTABItems(exceptionRightList, coObjectTypes).TrimStart(new char[] { ',' });
            }
        }
        /// <summary>
        /// 构造CRM对象关系页签(含左侧主对象详情页)
        /// </summary>
        /// <param name="mainObject">主对象类型</param>
        /// <param name="coObjectTypes"></param>
        /// <returns></returns>
        public static string BuildCoObjectTABItems(CrmBizObjectType mainObject, params CrmBizObjectType[] coObjectTypes)
        {
            // Any call whose first argument is a CrmBizObjectType binds here rather than to the
            // params-only overload, because C# prefers the expanded form with more declared
            // parameters. A bare list of types has to be passed as an array to reach the
            // params-only overload.
            if (ObjectDetailUrlDICT.ContainsKey(mainObject))
            {
                StringBuilder buf = new StringBuilder(512);
                Hashtable nameDict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));
                string objectDisplayStr = nameDict.ContainsKey(mainObject.ToString()) ? nameDict[mainObject.ToString()].ToString() : mainObject.ToString();
                string noSelectedTip = string.Format("<div class=\"details-notselected\">请先从列表中选择一个{0}。</div>", objectDisplayStr);
                buf.AppendFormat("{{closeable: false,tabText: '{0}详情', content: {{ t: crm.widgets.LayoutBase.ContentType.String, v: '{1}'}},NoSelectedTip:'{1}',coObject:'Detail',Url:'{2}'}}",
                    objectDisplayStr, noSelectedTip, string.Format("{0}{1}", ResourceRef.GetVirualPath(), ObjectDetailUrlDICT[mainObject]));
                // Delegates to the params-only overload, so the related tabs get the ECT SaaS
                // filter and no isCheckRight field.
                buf.Append(BuildCoObjectTABItems(coObjectTypes));
                return buf.ToString();
            }
            else
            {
                return BuildCoObjectTABItems(coObjectTypes).TrimStart(new char[] { ',' });
            }
        }
        /// <summary>
        /// 构造CRM对象关系页签Select，，不允许关联自己的对象类型
        /// </summary>
        /// <param name="exceptionRightList"></param>
        /// <param name="coObjectTypes"></param>
        /// <returns></returns>
        public static string BuildCoObjectTABSelectHTML(bool showConfigButton, List<ZalvoLio.Model.CrmBizObjectType> exceptionRightList = null, params CrmBizObjectType[] coObjectTypes)
        {
            // Returns nothing for no types, so no empty select is rendered.
            if (coObjectTypes == null || coObjectTypes.Length == 0)
            {
                return string.Empty;
            }
            StringBuilder buf = new StringBuilder(512);
            Hashtable nameDict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));

            //为页签统一添加模块权限判断
            HashSet<SoftWareMoudle> hasRightSoftWareMoudleList = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.ModulesOfHasRight(WebCurrentUserInfo.CurrentUserInfo.TypeID);//当前用户有权限使用的软件模块列表
            bool scheduleRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ScheduleManage); // 日程模块
            bool priceRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.PriceManage); // 价格模块
            bool contractRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ContractManage); // 合同模块
            bool feeRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.FeeManage); // 费用支出模块
            bool serviceRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ServiceManage); // 服务管理模块
            bool activityRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ActivityManage); // 活动模块
            bool customerRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.CustomerManage); // 客户管理模块
            bool actionRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ActionManage); // 事务管理模块
            bool flowRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.Flow); // 流程审批模块
            bool bbsRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.BBS); // 论坛模块
            bool exchangeRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ExchangeManage); // 销售管理模块
            bool oaRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.OA); // 办公模块
            // Unlike the tab-object builder with an exception list, this select builder applies
            // both the ECT SaaS filter and the module-right chain.
            bool IsECTSaaS = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsECTSaas;

            // The select sits in a right-floated single-row table so the optional config button
            // can share its row.
            buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" style=\"margin:4px 4px 0 0;float:right;\"><tr><td>");
            buf.Append("<select id=\"sel_coobjecttabes\" name=\"sel_coobjecttabes\" style=\"width:110px;\">");
            // The first option has an empty value and serves as the prompt, so client code can
            // tell that nothing is chosen.
            buf.Append("<option value=\"\">----查看关联----</option>");
            foreach (CrmBizObjectType coObjectType in coObjectTypes)
            {
                if (IsECTSaaS)
                {
                    if (coObjectType == CrmBizObjectType.SaleLog
                          || coObjectType == CrmBizObjectType.OpportunityNew
                          || coObjectType == CrmBizObjectType.GatheringObject
                          || coObjectType == CrmBizObjectType.FinanceRecord
                          || coObjectType == CrmBizObjectType.SalesTargetAssignment
                          || coObjectType == CrmBizObjectType.SalesTargetAssignmentAdjust
                          || coObjectType == CrmBizObjectType.ServiceInfo
                          || coObjectType == CrmBizObjectType.ServiceInfoVisit
                          || coObjectType == CrmBizObjectType.ServiceInfoDetail
                          || coObjectType == CrmBizObjectType.Contract
                          || coObjectType == CrmBizObjectType.WF_WorkFlowInstance
                          || coObjectType == CrmBizObjectType.Meet
                          || coObjectType == CrmBizObjectType.MeetRoom
                          || coObjectType == CrmBizObjectType.OfficeProductsEntity
                          || coObjectType == CrmBizObjectType.StorageInBill
                          || coObjectType == CrmBizObjectType.StorageOutBill
                          || coObjectType == CrmBizObjectType.Price
                          || coObjectType == CrmBizObjectType.PriceDetail
                          || coObjectType == CrmBizObjectType.BudgetAdjustRecord
                          ) continue;
                }
                if (scheduleRight || coObjectType != CrmBizObjectType.Schedule) // 如果日程模块没有权限，将日程页签不加载
                {
                    if (scheduleRight || coObjectType != CrmBizObjectType.Schedule)
                    {
                        if (priceRight || coObjectType != CrmBizObjectType.Price) // 如果价格模块没有权限，将价格页签不加载
                        {
                            if (contractRight || coObjectType != CrmBizObjectType.Contract) // 如果合同模块没有权限，将合同页签不加载
                            {
                                if (feeRight || coObjectType != CrmBizObjectType.Fee) // 如果费用模块没有权限，将费用支出页签不加载
                                {
                                    if (serviceRight || coObjectType != CrmBizObjectType.ServiceInfo && coObjectType != CrmBizObjectType.ServiceInfoVisit && coObjectType != CrmBizObjectType.ServiceInfoDetail) // 如果服务模块没有权限，将服务页签不加载
                                    {
                                        if (activityRight || coObjectType != CrmBizObjectType.Activity) // 如果活动模块没有权限，将活动页签不加载
                                        {
                                            if (customerRight || coObjectType != CrmBizObjectType.Customer && coObjectType != CrmBizObjectType.LinkMan && coObjectType != CrmBizObjectType.LinkManOpportunityChance) // 如果客户模块没有权限，将客户页签不加载
                                            {
                                                if (actionRight || coObjectType != CrmBizObjectType.MyTask) // 如果事务模块没有权限，将事务不加载
                                                {
                                                    if (flowRight || coObjectType != CrmBizObjectType.WF_WorkFlowInstance) // 如果流程审批模块没有权限，将流程审批不加载
                                                    {
                                                        if (bbsRight || coObjectType != CrmBizObjectType.BBS) // 如果论坛模块没有权限，将论坛不加载
                                                        {
                                                            if (exchangeRight || (coObjectType != CrmBizObjectType.SaleDetails && coObjectType != CrmBizObjectType.SaleTaskExt && coObjectType != CrmBizObjectType.SaleLog && coObjectType != CrmBizObjectType.SalesLogExt && coObjectType != CrmBizObjectType.TasksFrom))  // 如果销售管理模块没有权限，将销售相关页签不加载
                                                            {
                                                                if (oaRight || (coObjectType != CrmBizObjectType.Meet && coObjectType != CrmBizObjectType.MeetRoom && coObjectType != CrmBizObjectType.OfficeProductsEntity))//办公模块没有权限，将会议、办公用品不加载
                                                                {
                                                                    string key = coObjectType.ToString();
                                                                    // The option value packs key, URL and isCheckRight
                                                                    // separated by pipes, for example
                                                                    // Customer|...Common/CoCustomer/|true, and the label
                                                                    // is the display name. Enum member names cannot
                                                                    // contain a pipe, so splitting on it yields exactly
                                                                    // three parts.
                                                                    buf.AppendFormat("<option value=\"{0}|{1}|{3}\">关联{2}</option>", key, string.Format("{0}Common/Co{1}/", ResourceRef.GetVirualPath(), key), nameDict.ContainsKey(key) ? nameDict[key] : key, (exceptionRightList == null || !exceptionRightList.Exists(item => item == coObjectType)).ToString().ToLower());
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            buf.Append("</select></td>");
            // The config icon cell is added only on request; the table row is closed either way.
            if (showConfigButton)
            {
                buf.Append("<td><a style=\"text-decoration:none;\" href=\"javascript:void(0)\" class=\"iconfont icon_zidingyiguanlian iconfont-color coobjectcfg\" id=\"coobjectconfigbtn\" title=\"自定义常用关联项\"></a></td>");
            }
            buf.Append("</tr></table>");
            return buf.ToString();
        }
        /// <summary>
        /// 构造CRM对象关系页签Select，不判断是否有权限，允许关联自己的对象类型
        /// 注：此方法适用的情况如：客户管理，在客户管理下，点击客户过关人的关系，是需要跳转至“客户关联的客户”类型页签，
        ///     也即：客户管理对应的页签所输出的模块内容，应是需要按客户上下文对象，显示不同的类型对象关系
        /// </summary>
        /// <param name="coObjectTypes"></param>
        /// <returns></returns>
        public static string BuildCoObjectTABSelectHTML(bool showConfigButton, params CrmBizObjectType[] coObjectTypes)
        {
            // Same as the previous select builder but without exception rights, so each option
            // value has only key and URL.
            if (coObjectTypes == null || coObjectTypes.Length == 0)
            {
                return string.Empty;
            }
            StringBuilder buf = new StringBuilder(512);
            Hashtable nameDict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));

            //为页签统一添加模块权限判断
            HashSet<SoftWareMoudle> hasRightSoftWareMoudleList = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.ModulesOfHasRight(WebCurrentUserInfo.CurrentUserInfo.TypeID);//当前用户有权限使用的软件模块列表
            bool scheduleRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ScheduleManage); // 日程模块
            bool priceRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.PriceManage); // 价格模块
            bool contractRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ContractManage); // 合同模块
            bool feeRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.FeeManage); // 费用支出模块
            bool serviceRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ServiceManage); // 服务管理模块
            bool activityRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ActivityManage); // 活动模块
            bool customerRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.CustomerManage); // 客户管理模块
            bool actionRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ActionManage); // 事务管理模块
            bool flowRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.Flow); // 流程审批模块
            bool bbsRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.BBS); // 论坛模块
            bool exchangeRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.ExchangeManage); // 销售管理模块
            bool oaRight = hasRightSoftWareMoudleList.Contains(SoftWareMoudle.OA); // 办公模块
            bool IsECTSaaS = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsECTSaas;

            buf.Append("<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" style=\"margin:4px 4px 0 0;float:right;\"><tr><td>");
            buf.Append("<select id=\"sel_coobjecttabes\" name=\"sel_coobjecttabes\" style=\"width:110px;\">");
            buf.Append("<option value=\"\">----查看关联----</option>");
            foreach (CrmBizObjectType coObjectType in coObjectTypes)
            {
                if (IsECTSaaS)
                {
                    if (coObjectType == CrmBizObjectType.SaleLog
                          || coObjectType == CrmBizObjectType.OpportunityNew
                          || coObjectType == CrmBizObjectType.GatheringObject
                          || coObjectType == CrmBizObjectType.FinanceRecord
                          || coObjectType == CrmBizObjectType.SalesTargetAssignment
                          || coObjectType == CrmBizObjectType.SalesTargetAssignmentAdjust
                          || coObjectType == CrmBizObjectType.ServiceInfo
                          || coObjectType == CrmBizObjectType.ServiceInfoDetail
                          || coObjectType == CrmBizObjectType.ServiceInfoVisit
                          || coObjectType == CrmBizObjectType.Contract
                          || coObjectType == CrmBizObjectType.WF_WorkFlowInstance
                          || coObjectType == CrmBizObjectType.Meet
                          || coObjectType == CrmBizObjectType.MeetRoom
                          || coObjectType == CrmBizObjectType.OfficeProductsEntity
                          || coObjectType == CrmBizObjectType.StorageInBill
                          || coObjectType == CrmBizObjectType.StorageOutBill
                          || coObjectType == CrmBizObjectType.Price
                          || coObjectType == CrmBizObjectType.PriceDetail
                          || coObjectType == CrmBizObjectType.BudgetAdjustRecord
                          ) continue;
                }
                if (scheduleRight || coObjectType != CrmBizObjectType.Schedule) // 如果日程模块没有权限，将日程页签不加载
                {
                    if (scheduleRight || coObjectType != CrmBizObjectType.Schedule)
                    {
                        if (priceRight || coObjectType != CrmBizObjectType.Price) // 如果价格模块没有权限，将价格页签不加载
                        {
                            if (contractRight || coObjectType != CrmBizObjectType.Contract) // 如果合同模块没有权限，将合同页签不加载
                            {
                                if (feeRight || coObjectType != CrmBizObjectType.Fee) // 如果费用模块没有权限，将费用支出页签不加载
                                {
                                    if (serviceRight || coObjectType != CrmBizObjectType.ServiceInfo && coObjectType != CrmBizObjectType.ServiceInfoVisit && coObjectType != CrmBizObjectType.ServiceInfoDetail) // 如果服务模块没有权限，将服务页签不加载
                                    {
                                        if (activityRight || coObjectType != CrmBizObjectType.Activity) // 如果活动模块没有权限，将活动页签不加载
                                        {
                                            if (customerRight || coObjectType != CrmBizObjectType.Customer && coObjectType != CrmBizObjectType.LinkMan && coObjectType != CrmBizObjectType.LinkManOpportunityChance) // 如果客户模块没有权限，将客户页签不加载
                                            {
                                                if (actionRight || coObjectType != CrmBizObjectType.MyTask) // 如果事务模块没有权限，将事务不加载
                                                {
                                                    if (flowRight || coObjectType != CrmBizObjectType.WF_WorkFlowInstance) // 如果流程审批模块没有权限，将流程审批不加载
                                                    {
                                                        if (bbsRight || coObjectType != CrmBizObjectType.BBS) // 如果论坛模块没有权限，将论坛不加载
                                                        {
                                                            if (exchangeRight || (coObjectType != CrmBizObjectType.SaleDetails && coObjectType != CrmBizObjectType.SaleTaskExt && coObjectType != CrmBizObjectType.SaleLog && coObjectType != CrmBizObjectType.SalesLogExt && coObjectType != CrmBizObjectType.TasksFrom))  // 如果销售管理模块没有权限，将销售相关页签不加载
                                                            {
                                                                if (oaRight || (coObjectType != CrmBizObjectType.Meet && coObjectType != CrmBizObjectType.MeetRoom && coObjectType != CrmBizObjectType.OfficeProductsEntity))//办公模块没有权限，将会议、办公用品不加载
                                                                {
                                                                    // For ServiceInfoVisit the display name in nameDict
                                                                    // is replaced with the value from
                                                                    // CrmBizObjectTypeDBMap.ToDisplayName, but only when
                                                                    // the dictionary already has that key.
                                                                    if (coObjectType == CrmBizObjectType.ServiceInfoVisit)
                                                                    {
                                                                        if (nameDict.ContainsKey(coObjectType.ToString()))
                                                                        {
                                                                            nameDict[coObjectType.ToString()] = CrmBizObjectTypeDBMap.ToDisplayName(coObjectType);
                                                                        }
                                                                    }
                                                                    string key = coObjectType.ToString();
                                                                    // The value holds two pipe-separated parts, key and
                                                                    // URL, so client code has to handle both this and
                                                                    // the three-part form.
                                                                    buf.AppendFormat("<option value=\"{0}|{1}\">关联{2}</option>", key,
                                                                        string.Format("{0}Common/Co{1}/", ResourceRef.GetVirualPath(), key),
                                                                        nameDict.ContainsKey(key) ? nameDict[key] : key);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            buf.Append("</select></td>");
            if (showConfigButton)
            {
                buf.Append("<td><a style=\"text-decoration:none;\" href=\"javascript:void(0)\" class=\"iconfont icon_zidingyiguanlian iconfont-color coobjectcfg\" id=\"coobjectconfigbtn\" title=\"自定义常用关联项\"></a></td>");
            }
            buf.Append("</tr></table>");
            return buf.ToString();
        }
        /// <summary>
        /// 构造评级控件生成脚本，注意：写在body里面，需要时手动添加调用的地方
        /// </summary>
        /// <param name="elID">评级容器id，为空时，返回空字符串。检查容器是否存在，可调用js函数$.isElementExists(elID)</param>
        /// <param name="starNum">星星默认数为</param>
        /// <param name="onClickFn">点击评级星形控件的事件名称，该函数必须带一个参数：要点选的评级值</param>
        /// <param name="isReadonly">是否只读，默认为false</param>
        /// <param name="isOutScriptTag">是否加入<![CDATA[<script></script>]]>标记，如果不想在body里面输出由顶部统一调用和统一千万不要重复调用，true调用</param>
        /// <param name="isDisplayHalf">是否支持半星，默认为true</param>
        /// <param name="numCount">支持几个星星,默认为5个星星</param>
        /// <param name="hintStr">单位的语言表达,比如1星2星或者1分2分</param>
        /// <returns>评级控件生成脚本，叢$(function ()中读取：如<![CDATA[$(function () {$('elID').raty({ halfShow: true});})]]></returns>
        public static string RatyControl(string elID, float starNum = 0, string onClickFn = "", bool isReadonly = false, bool isOutScriptTag = true, bool isDisplayHalf = true, int numCount = 5, string hintStr = "星")
        {
            // A blank container id returns an empty string so nothing is emitted for a missing
            // element.
            if (string.IsNullOrWhiteSpace(elID))
            {
                return "";
            }

            // Builds the hint list as ',' + number + unit for each star and then drops the first
            // comma. numCount 3 with unit 星 gives '1星','2星','3星'. A numCount below 1 leaves the
            // string empty, and the Substring below then throws ArgumentOutOfRangeException.
            string raty_hintList = string.Empty;
            for (int i = 1; i <= numCount; i++)//支持几个星星,如果大于就重复
            {
                raty_hintList += ",'" + i + hintStr + "'";
            }
            raty_hintList = raty_hintList.Substring(1, raty_hintList.Length - 1);

            // elID becomes a jQuery id selector after '#', so it must be a bare id. hintStr and
            // onClickFn are inserted into the script as given, so hintStr must not contain a
            // single quote, and onClickFn must be a function name or expression. The boolean
            // options are lowercased to give valid JavaScript literals.
            string scriptText = "$('#" + elID + @"').raty({
                path: globalConfig.staticResourceServer+'raty/img',
                hintList: [" + raty_hintList + @"],
                halfShow:true,
                half:" + isDisplayHalf.ToString().ToLower() + @",
                precision:false,
                number:" + numCount + @",
                hintStr:'" + hintStr + @"',
                round:{ down: .25, full: .6, up: .76 },
                readOnly:" + isReadonly.ToString().ToLower() + @",
                start: " + starNum + @",
                click: " + (string.IsNullOrWhiteSpace(onClickFn) ? "undefined" : onClickFn) + @"
            });";
            // With the tag option on, the script is wrapped in a script element and deferred to
            // jQuery's document-ready. Otherwise the bare statement is returned for the caller to
            // place inside its own ready handler.
            if (isOutScriptTag)
            {
                return "<script type=\"text/javascript\">" +
                    "$(function () {" + scriptText + "});</script>";
            }
            else
            {
                return scriptText;
            }
        }

        /// <summary>
        /// 构造赞控件生成脚本
        /// </summary>
        /// <param name="page">当前模块级页面视图，用于显示画出js</param>
        /// <param name="elID">赞容器id，为空时，返回空字符串。检查容器是否存在，可调用js函数$.isElementExists(elID)</param>
        /// <param name="objectTypeID">对象标识</param>
        /// <returns>评级控件生成脚本，叢$(function ()中读取：如<![CDATA[$(function () {$('elID').raty({ halfShow: true});})]]></returns>
        public static string EvaluateControl(System.Web.Mvc.WebViewPage page, string elID, CrmBizObjectType bizType, string objectTypeID)
        {
            // A blank container id returns an empty string, so no markup or script is produced.
            if (string.IsNullOrWhiteSpace(elID))
            {
                return "";
            }
            string employeeTypeID = WebCurrentUserInfo.CurrentUserInfo.TypeID;
            bool isPraised;
            bool isPoor;
            // Reads whether the current user has already praised this object. That sets the
            // initial icon, title and HasClick state of the markup below.
            EvaluateManager.Instance.GetEmployeeEvaluate(bizType, objectTypeID, employeeTypeID, out isPraised, out isPoor);

            int praiseCount;
            int poorCount;
            // Totals are loaded through out parameters; only praiseCount is rendered.
            EvaluateManager.Instance.GetEvaluateCount(bizType, objectTypeID, out praiseCount, out poorCount);

            // All element ids derive from this one: the link itself, span_ plus it for the
            // wrapper, and it plus _count for the counter.
            string elementId = "raise_" + elID;
            // For BBS objects no handler is registered here, and the markup carries IsBbs="true".
            // Other types get a body-level click handler appended to the page's script cache.
            if (bizType != CrmBizObjectType.BBS)
            {
                // The handler matches clicks by target id. Clicking the link posts the integer biz
                // type, the Praise type and the object id to SaveEvaluate, updates the counter
                // from res.value.PraiseEvaluateCount and flips HasClick, class and titles.
                // Clicking the counter opens the evaluation record dialog. Doubled braces are
                // literal braces in string.Format.
                ZalvoLio.Common.UIControls.CrmCommonWidgetsScriptCache.AppendScript(page,
                    string.Format(@"
                    $(document.body).click(function (e) {{
                        if (e.target.id === '{0}') {{
                            top.crm.widgets.MessageBox.waitBox('正在提交评价，请稍等...', 100000);
                            $.post(convertUrl('~/Common/SaveEvaluate/'), {{bizType:{1},evType:{2},objectTypeID:'{3}'}}, function (res) {{
                                top.crm.widgets.MessageBox.closeWaitbox();
                                if (res.error) 
                                    top.crm.widgets.MessageBox.error(res.error.message, '操作错误');
                                else{{
                                    $('#{0}_count').text(res.value.PraiseEvaluateCount);
                                    if($('#{0}').attr('HasClick') == 'true')
                                    {{
                                         $('#{0}').attr('HasClick','false');
                                         $('#{0}').attr('class','td-details-chat iconfont icon_zan');
                                         $('#span_{0}').attr('title','赞');
                                         $('#{0}').attr('title','赞');
}}
                                    else
                                    {{
                                         $('#{0}').attr('HasClick','true');
                                         $('#{0}').attr('class','td-details-chat iconfont icon_zanmove');
                                         $('#span_{0}').attr('title','取消赞');
                                         $('#{0}').attr('title','取消赞');
                                    }}
                                }}
                            }});                            
                        }}
                       else if(e.target.id === '{0}_count'){{
                            top.crm.widgets.Dialog.show({{
                                url: convertUrl('~/Common/ObjectEvaluateRecord/?objectType={1}&evType={2}&typeID={3}'),
                                titleCloseBtCallback: false, title: '评价记录', maximized: false, width: 600, height: 400,parent:window, callback: null
                            }});
                        }}
                    }});
                ", elementId, (int)bizType, (int)EvaluateType.Praise, objectTypeID), false);
            }
            // Only elementId and praiseCount are format arguments. objectTypeID and the titles are
            // concatenated into the format string itself, so objectTypeID must not contain braces.
            // The initial class, title and HasClick all follow isPraised, and the click script
            // above toggles them.
            return string.Format("<span id=\"span_{0}\" title=\"" + (isPraised ? "取消赞" : "赞") + "\"><a id=\"{0}\" title=\"" + (isPraised ? "取消赞" : "赞") + "\" href=\"javascript:void(0)\" class=\"td-details-chat iconfont " + (isPraised ? "icon_zanmove" : "icon_zan") + "\" ObjectTypeID=\"" + objectTypeID + "\" HasClick=\"" + (isPraised ? "true" : "false") + "\" IsBbs=\"" + (bizType == CrmBizObjectType.BBS ? "true" : "false") + "\"></a></span>(<span id=\"{0}_count\" title=\"点击查看评价记录\" style=\"cursor:pointer;\" ObjectTypeID=\"" + objectTypeID + "\" IsBbs=\"" + (bizType == CrmBizObjectType.BBS ? "true" : "false") + "\">{1}</span>)",
                elementId, praiseCount);
        }
        /// <summary>
        /// 标题自动截取
        /// </summary>
        /// <param name="s"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string BbsTitleSubstring(string s, int length = 20)
        {
            // Blank input returns an empty string rather than an ellipsis.
            if (string.IsNullOrWhiteSpace(s))
            {
                return "";
            }
            // Tags are stripped first so the length limit counts visible text rather than markup.
            s = StringExt.ClearHtml(s);
            // Length counts UTF-16 chars of the stripped text. With the default of 20, a 25-char
            // title becomes its first 20 chars plus "...", and a title of exactly 20 chars is
            // returned unchanged.
            return s.Length > length ? s.Substring(0, length) + "..." : s;
        }
        /// <summary>
        /// 全文检索，高亮文本
        /// </summary>
        /// <param name="s"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public static string FullIndexKeywords(string s, List<string> keywords)
        {
            // FullIndexTools.FullIndexKeywords runs first; its output is then marked up here.
            string tmp = FullIndexTools.FullIndexKeywords(s, keywords);
            // Each keyword is wrapped in a keywords span with case-sensitive replacement, in list
            // order, over text already marked by earlier keywords. A later keyword found in
            // earlier markup is wrapped again, and an empty keyword makes string.Replace throw.
            foreach (string key in keywords)
            {
                tmp = tmp.Replace(key, "<span class=\"keywords\">" + key + "</span>");
            }
            return tmp;
        }
        /// <summary>
        /// 为本地图片进行编码以使其可以作为内嵌图片访问
        /// </summary>
        /// <param name="htmlContent"></param>
        /// <returns></returns>
        public static string LocalImageEncode(string htmlContent)
        {
            // Pure pass-through to the UIControls helper so views can reach it through ViewHelper.
            return ZalvoLio.Common.UIControls.Helper.LocalImageEncode(htmlContent);
        }
        /// <summary>
        /// 编码图片可作为内嵌图片访问
        /// </summary>
        /// <param name="htmlContent"></param>
        /// <returns></returns>
        public static string LocalImageDecode(string htmlContent)
        {
            // Pure pass-through to the UIControls helper, paired with LocalImageEncode.
            return ZalvoLio.Common.UIControls.Helper.LocalImageDecode(htmlContent);
        }
        /// <summary>
        /// 获取详细信息的URL
        /// </summary>
        /// <param name="objectType">当前对象类型</param>
        /// <param name="typeID">与当前对象关联的对象编号</param>
        /// <returns></returns>
        public static string GetDetailURL(ZalvoLio.Model.CrmBizObjectType objectType, string typeID, string returnUrl = "", string returnPage = "", string toDoType = "", string IsOnlyIncludeNotReadMessage = "")
        {
            // Types with no case, and the explicit empty cases at the end, return an empty string,
            // so callers must check for "" before linking.
            string url = "";
            switch (objectType)
            {
                case CrmBizObjectType.Activity://活动
                    // The return-context parameters are appended after ResourceRef.Url and without
                    // URL encoding, so callers have to pass values that are already encoded.
                    url = ResourceRef.Url("~/m/Activity/ActivityDetail/?typeID=" + typeID) + "&returnUrl=" + returnUrl + "&returnPage=" + returnPage + "&toDoType=" + toDoType+"&IsOnlyIncludeNotReadMessage="+IsOnlyIncludeNotReadMessage;
                    break;
                case CrmBizObjectType.BBS://论坛
                    // News uses the id as a path segment rather than a query parameter, and no
                    // return context is added.
                    url = ResourceRef.Url("~/m/CompanyPlatform/ViewNewsDetail/" + typeID);
                    break;
                case CrmBizObjectType.Product://产品
                    // Only the error message is URL-encoded; the rest of the error URL is resolved
                    // by ResourceRef.Url.
                    url = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("手机版暂不支持产品功能");
                    break;
                case CrmBizObjectType.Contract://合同
                    url = ResourceRef.Url("~/m/Contract/ContractDetail/?typeID=" + typeID) + "&returnUrl=" + returnUrl + "&returnPage=" + returnPage + "&toDoType=" + toDoType+"&IsOnlyIncludeNotReadMessage="+IsOnlyIncludeNotReadMessage;
                    break;
                case CrmBizObjectType.Fee://费用支出
                    url = ResourceRef.Url("~/m/Fee/FeeDetail/?typeID=" + typeID) + "&returnUrl=" + returnUrl + "&returnPage=" + returnPage + "&toDoType=" + toDoType+"&IsOnlyIncludeNotReadMessage="+IsOnlyIncludeNotReadMessage;
                    break;
                case CrmBizObjectType.Customer://客户
                    url = ResourceRef.Url("~/m/Customer/ViewCustomersDetail/?typeID=" + typeID);
                    break;
                case CrmBizObjectType.MyTask://事务
                    // Tasks use taskTypeID as the parameter name, so each controller's parameter
                    // spelling has to be kept as is.
                    url = ResourceRef.Url("~/m/Task/PersonalTask/?taskTypeID=" + typeID);
                    break;
                case CrmBizObjectType.Price://价格
                    url = ResourceRef.Url("~/m/Price/PriceDetail/?typeID=" + typeID) + "&returnUrl=" + returnUrl + "&returnPage=" + returnPage + "&toDoType=" + toDoType+"&IsOnlyIncludeNotReadMessage="+IsOnlyIncludeNotReadMessage;
                    break;
                case CrmBizObjectType.SaleDetails://销售跟单
                    url = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("手机版暂不支持销售跟单功能");
                    break;
                case CrmBizObjectType.Schedule://日程
                    // Schedules pass the id as sid. Meet, StorageInBill and the car bills use
                    // typeId or typeid, each matching its own action.
                    url = ResourceRef.Url("~/m/Schedule/ViewScheduleDetail/?sid=" + typeID);
                    break;
                case CrmBizObjectType.ServiceInfo://服务
                    url = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("手机版暂不支持服务功能");
                    break;
                case CrmBizObjectType.WF_WorkFlowInstance://工作流审批
                    url = ResourceRef.Url("~/m/WorkFlow/WorkFlowDetail/?typeID=" + typeID) + "&returnUrl=" + returnUrl + "&returnPage=" + returnPage + "&toDoType=" + toDoType+"&IsOnlyIncludeNotReadMessage="+IsOnlyIncludeNotReadMessage;
                    break;
                case CrmBizObjectType.SaleLog://跟单记录
                    url = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("手机版暂不支持交易记录功能");
                    break;
                case CrmBizObjectType.Meet:
                    url = ResourceRef.Url("~/m/OA/MeetDetail/?typeId=" + typeID);
                    break;
                case CrmBizObjectType.MeetRoom:
                    url = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("手机版暂不支持会议室功能");
                    break;
                case CrmBizObjectType.StorageInBill:
                    url = ResourceRef.Url("~/m/OA/StorageInBillDetail/?typeid=" + typeID) + "&returnUrl=" + returnUrl + "&returnPage=" + returnPage + "&toDoType=" + toDoType + "&IsOnlyIncludeNotReadMessage=" + IsOnlyIncludeNotReadMessage;
                    break;
                case CrmBizObjectType.StorageOutBill:
                    url = ResourceRef.Url("~/m/OA/StorageOutBillDetail/?typeid=" + typeID) + "&returnUrl=" + returnUrl + "&returnPage=" + returnPage + "&toDoType=" + toDoType + "&IsOnlyIncludeNotReadMessage=" + IsOnlyIncludeNotReadMessage;
                    break;
                case CrmBizObjectType.Car:
                    url = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("手机版暂不支持车辆功能");
                    break;
                case CrmBizObjectType.CarUseApplyBill:
                    url = ResourceRef.Url("~/m/OA/CarUseApplyDetail/?typeId=" + typeID) + "&returnUrl=" + returnUrl + "&returnPage=" + returnPage + "&toDoType=" + toDoType + "&IsOnlyIncludeNotReadMessage=" + IsOnlyIncludeNotReadMessage;
                    break;
                case CrmBizObjectType.CarMaintainBill:
                    url = ResourceRef.Url("~/m/OA/CarMaintainDetail/?typeId=" + typeID) + "&returnUrl=" + returnUrl + "&returnPage=" + returnPage + "&toDoType=" + toDoType + "&IsOnlyIncludeNotReadMessage=" + IsOnlyIncludeNotReadMessage;
                    break;
                case CrmBizObjectType.CarYearDetectionRecord:
                    url = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("手机版暂不支持车辆年检记录功能");
                    break;
                case CrmBizObjectType.CarMaintainRecord:
                    url = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("手机版暂不支持车辆维修记录功能");
                    break;
                case CrmBizObjectType.CarUseRecord:
                    url = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("手机版暂不支持车辆使用记录功能");
                    break;
                case CrmBizObjectType.CarReserveRecord:
                    url = ResourceRef.Url("~/m/Error/?error=") + HttpUtility.UrlEncode("手机版暂不支持车辆预定记录功能");
                    break;
                // These four types are listed with no URL, so they return "" just like an unlisted
                // type.
                case CrmBizObjectType.Employee:
                    break;
                case CrmBizObjectType.PriceDetail:
                    break;
                case CrmBizObjectType.LinkMan:
                    break;
                case CrmBizObjectType.OfficeProductsEntity:
                    break;
            }
            return url;
        }


        /// <summary>
        /// 构造绑定评价信息到模型的参数
        /// </summary>
        /// <param name="bizType"></param>
        /// <param name="CoObjectTypeID"></param>
        /// <param name="showTitle"></param>
        /// <param name="showAddBtn"></param>
        /// <param name="WFNodeId"></param>
        /// <returns></returns>
        public static ViewDataDictionary BuildCommentViewBag(CrmBizObjectType bizType, string CoObjectTypeID, bool showTitle = true, bool showAddBtn = false, int WFNodeId = 0)
        {
            // The returned dictionary carries the comment context under fixed keys. Each key is
            // added once, so Add cannot hit a duplicate.
            ViewDataDictionary prms = new ViewDataDictionary();
            prms.Add("CoObjectType", bizType);
            prms.Add("CoObjectTypeID", CoObjectTypeID);
            prms.Add("showTitle", showTitle);
            prms.Add("WFNodeId", WFNodeId);
            prms.Add("showAddBtn", showAddBtn);
            return prms;
        }
        /// <summary>
        /// 构造路由参数
        /// </summary>
        /// <param name="bizType"></param>
        /// <param name="CoObjectTypeID"></param>
        /// <param name="WFNodeId"></param>
        /// <returns></returns>
        public static object BuildCommentRouteParams(CrmBizObjectType bizType, string CoObjectTypeID, int WFNodeId = 0)
        {
            // The anonymous object's property names become route value keys, so renaming a
            // property changes the parameter the target action receives.
            return new { CoObjectType = bizType, CoObjectTypeID = CoObjectTypeID, WFNodeId = WFNodeId };
        }
        /// <summary>
        /// 构造路由参数
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public static object BuildWorkFlowRouteParams(CrmBizObjectType objectType, string typeID, AppType requesttype = AppType.BrowserHtml)
        {
            // The workflow route values pass the object type, id and request type; the default is
            // the browser layout.
            return new { ObjectType = objectType, ObjectID = typeID, AppRequestType = requesttype };
        }
        /// <summary>
        /// 产品Logo链接
        /// </summary>
        /// <returns></returns>
        public static string ProductLogoUrl(LogoPosition posation)
        {
            // The doubled braces produce a literal {theme} token for ResourceRef.ImageUrl.
            // ProductType and position fill the file name, as in
            // imgs/{theme}/logo/<ProductType>_<position>_logo_new.png.
            return ResourceRef.ImageUrl(string.Format("imgs/{{theme}}/logo/{0}_{1}_logo_new.png", ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.ProductType, posation.ToString()));
        }
        /// <summary>
        /// 是否包含Html标签，通常用与区分内容为纯文本还是html，以便于选择进入相应的编辑器。
        /// </summary>
        /// <param name="str"></param>
        /// <returns>包含则返回true,反之false。</returns>
        public static bool hasHtmlTag(string str)
        {
            // Null or whitespace counts as plain text.
            if (string.IsNullOrWhiteSpace(str))
                return false;
            // Matches '<', an optional '/', at least one non-'>' char, then '>'. So "a < b > c"
            // counts as HTML while "<>" does not. The IgnoreCase and Multiline options do not
            // change the result, because the pattern has no letters or anchors.
            return Regex.IsMatch(str, @"<\/?[^>]+>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        }
        /// <summary>
        /// 是否需要打开附件的图片
        /// </summary>
        /// <param name="ExtName"></param>
        /// <returns></returns>
        public static bool hasOpenAnnexPicture(string ExtName)
        {
            // The extension must include its leading dot and is compared case-insensitively, so
            // ".JPG" matches while "jpg" and ".tif" do not. A null extension throws at ToLower.
            switch (ExtName.ToLower())
            {
                case ".bmp"://BMP图形--Widows操作系统位图
                case ".jpg"://联合照片专家组--图像压缩算法
                case ".gif"://图形交换--无损数据压缩算法
                case ".png"://便携式网络图形--开源无损数据压缩算法
                case ".ico"://程序图标文件--后缀名修改可节省下载流量
                case ".jif":
                case ".jpe":
                case ".jfif":
                case ".tiff":
                case ".jpeg":
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// 是否具有支持响应式的表格
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static bool isUseBootStrapResponsiveTable(string html)
        {
            // Delegates to BootsrapClientControlHelper so views can reach it through ViewHelper.
            return BootsrapClientControlHelper.isUseBootStrapResponsiveTable(html);
        }
        #region 导航菜单处理方法
        /// <summary>
        /// 创建二级菜单
        /// </summary>
        /// <param name="menuitem"></param>
        /// <returns></returns>
        private static string CreateMenuItem(MenuModel menuitem, string key)
        {
            // Renders one MenuModel as an li. A leaf becomes a span carrying its data attributes,
            // and a parent becomes a caption with an arrow plus a nested list built recursively.
            StringBuilder Html = new StringBuilder();
            // Leaf attributes: menu-url only when Url is non-empty, resolved by ResourceRef.Url,
            // and menu-click only when Click is non-blank. A null argument formats as empty.
            // menu-type holds MenuKey and menu-moudlename the top-level key, and Caption is
            // inserted unencoded.
            if (!menuitem.isParentMenu)
            {
                Html.AppendLine(string.Format("<li><div><span {0}{1} menu-type=\"{2}\" menu-moudlename=\"{4}\">{3}</span></div></li>",
                       string.IsNullOrEmpty(menuitem.Url) ? "" : " menu-url=\"" + ResourceRef.Url(menuitem.Url) + "\"",
                        string.IsNullOrWhiteSpace(menuitem.Click) ? null : " menu-click=\"" + menuitem.Click + "\"",
                        menuitem.MenuKey,
                        menuitem.Caption, key));
            }
            else
            {
                // The right-pointing arrow is absolutely positioned at the right edge to mark an
                // item that opens a submenu.
                Html.AppendLine(string.Format("<li><div><span>{0}</span><span style='position:absolute;right:2px;top:0'>▶</span></div>", menuitem.Caption));
                Html.Append("<ul class=\"common-use-menu\">");
                // Recursion depth follows Children, and each nested item receives the same
                // top-level key so every leaf reports the left menu it belongs to.
                foreach (MenuModel submenu in menuitem.Children)
                {
                    Html.Append(CreateMenuItem(submenu, key));
                }
                Html.Append("</ul>");
            }
            return Html.ToString();
        }
        /// <summary>
        /// 创建左侧菜单栏
        /// </summary>
        /// <param name="key"></param>
        /// <param name="MenBarFontClass"></param>
        /// <param name="MenBarCaptionClass"></param>
        /// <returns></returns>
        public static string CreateLeftMenu(Dictionary<string, MenuModel> data, string key, string MenBarFontClass, string MenBarCaptionClass, string Caption, int? MoreMeunWidth = null)
        {
            StringBuilder strb = new StringBuilder(512);
            // An unknown key yields an empty string, so a page without a matching menu renders
            // nothing.
            if (data.ContainsKey(key))
            {
                strb.AppendLine("<ul class=\"crmleft-menu mm-vertical\">");
                strb.AppendLine("<li>");
                strb.AppendLine("<div class=\"menubar\">");
                strb.AppendLine(string.Format("<span class=\"{0}\"></span>", MenBarFontClass));
                strb.AppendLine(string.Format("<span class=\"{0}\">{1}</span>", MenBarCaptionClass, Caption));
                strb.AppendLine("</div>");
                // Only the Children of the keyed model are rendered, under a header built from the
                // caption and CSS classes passed in.
                MenuModel model = data[key];
                strb.Append("<ul class=\"common-use-menu\">");
                foreach (MenuModel submenu in model.Children)
                {
                    strb.Append(CreateMenuItem(submenu, key));
                }
                strb.Append("</ul>");
                strb.AppendLine("</li>");
                strb.Append("</ul>");
            }
            return strb.ToString();
        }
        #endregion

        #region 流程相关处理方法
        /// <summary>
        /// 根据流程步骤信息，构造审批意见的展示HTML
        /// </summary>
        /// <param name="w">流程步骤</param>
        /// <returns></returns>
        public static string GetWorkFlowAnndxInfo(WorkFlowInstanceStepInfo w)
        {
            StringBuilder sb = new StringBuilder();
            string color = "";
            string iconfont = "";
            // The numeric Opinion picks the icon: 0 gives the waiting icon, 1 and 2 the veto icon,
            // and 4 and 8 the agreed icon. Any other value leaves both class and color empty.
            switch (w.Opinion)
            {
                case 0:
                    color = "color:#a0a0a0;";
                    iconfont = "icon-dengdai";
                    break;
                case 1:
                    color = "color:#dc4444;";
                    iconfont = "icon-jujue";
                    break;
                case 2:
                    color = "color:#dc4444;";
                    iconfont = "icon-jujue";
                    break;
                case 4:
                case 8:
                    color = "color:#55b460;";
                    iconfont = "icon-tongyi";
                    break;
                default:
                    break;
            }

            // The outer block is indented 50px with a bottom rule. Inside, a prefixed flexbox row
            // holds the icon, the encoded name and a flex:1 time cell, which pushes the time to
            // the right edge.
            sb.Append("<div style=\"margin-left:50px;border-bottom:1px solid #efefef;padding-bottom:6px;\">");
            sb.Append("<div class=\"checkorsign-master\" style=\"display:-ms-flexbox;display:-moz-box;display:-webkit-box;margin-left:5px;width:100%;margin:0;\">");
            sb.Append("<div style=\"margin-top:5px;\"><i class=\"iconfont " + iconfont + "\" style=\"font-size:18px;" + color + ";\"></i></div>");
            sb.Append("<div class=\"\" style=\"margin-left:10px;margin-top:10px;\"><span style=\"text-decoration:none;\">" + HttpUtility.HtmlEncode(w.EmployeeName) + "</span></div>");
            // The time is printed only for the five mapped Opinion values and only when ModifyDate
            // has a value.
            if (w.Opinion == 4 || w.Opinion == 8 || w.Opinion == 0 || w.Opinion == 2 || w.Opinion == 1)
            {
                if (w.ModifyDate.HasValue)
                {
                    sb.Append("<div class=\"\" style=\"-moz-box-flex:1;-webkit-box-flex:1;-ms-flex:1;text-align:right;margin-right:10px;margin-top:8px;\">" + CRMBusinessUtil.ToCRMDateTime(w.ModifyDate) + "</div>");
                }
            }
            sb.Append("</div>");
            // The remark goes through LineToBR without encoding and is emitted even when empty.
            sb.Append("<div>" + w.Remark.LineToBR() + "</div>");
            sb.Append("</div>");
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// CreateMenu
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private static PlugMenuInfo MakePlugMenu(IPlugin plugin, PluginMenuItem item, int level, PlugMenuInfo parent)
        {
            // An item the plugin hides for this user, judged by admin flag and TypeID, yields
            // null. Callers skip null results, and its submenus are never built.
            if (!plugin.MenuVisible(WebCurrentUserInfo.CurrentUserInfo.IsAdmin, WebCurrentUserInfo.CurrentUserInfo.TypeID, item))
            {
                return null;
            }
            PlugMenuInfo menu = null;
            // The entry controller name loses one leading "/" and, below, one trailing "/1". An
            // entry of /Plug/Home/1 gives baseurl Plug/Home.
            string baseurl = plugin.EntryControllerName.StartsWith("/") ? plugin.EntryControllerName.Substring("/".Length) : plugin.EntryControllerName;
            if (baseurl.EndsWith("/1"))
            {
                baseurl = baseurl.Remove(baseurl.Length - "/1".Length);
            }

            // An item with submenus becomes a container node without MenuScript; an item without
            // them becomes a leaf with a URL.
            if (item.SubMenu != null && item.SubMenu.Count > 0)
            {
                List<PlugMenuInfo> menuitem = new List<PlugMenuInfo>();
                menu = new PlugMenuInfo
                {
                    Caption = item.Caption,
                    MenuTopObject = item.MenuTopParent,
                    Offset = item.Offset,
                    PlugTag = plugin.EntryControllerName,
                    Level = level,
                    Parent = parent
                };

                // Visible children with their own submenus recurse at level+1 with this node as
                // parent. Leaf children are built inline with this node's level and without Parent
                // set.
                item.SubMenu.ForEach(subitem =>
                {
                    string url;
                    if (plugin.MenuVisible(WebCurrentUserInfo.CurrentUserInfo.IsAdmin, WebCurrentUserInfo.CurrentUserInfo.TypeID, subitem))
                    {
                        if (subitem.SubMenu != null && subitem.SubMenu.Count > 0)
                        {
                            // The visibility check just passed and an item with submenus always
                            // yields a node, so this result is non-null as long as MenuVisible
                            // answers the same way twice.
                            menuitem.Add(MakePlugMenu(plugin, subitem, level + 1, menu));
                        }
                        else
                        {
                            // "-" captions are dropped, so no node is created for them.
                            if (subitem.Caption != "-")
                            {
                                // A CRM action is an application path used as given minus one
                                // leading slash. Otherwise the action is joined to baseurl with
                                // exactly one slash, so baseurl Plug/Home and action List give
                                // Plug/Home/List.
                                if (subitem.CRMAction)//插件中做处理了
                                {
                                    url = subitem.Action.StartsWith("/") ? subitem.Action.Substring(1, subitem.Action.Length - 1) : subitem.Action;
                                }
                                else
                                {
                                    url = baseurl + (subitem.Action.StartsWith("/") ? subitem.Action : ("/" + subitem.Action));
                                }
                                // A trailing slash is added only when the URL has none and carries
                                // no query string. Plug/Home/List becomes ~/Plug/Home/List/, while
                                // List?x=1 is left as is.
                                if (!url.EndsWith("/") && url.IndexOf('?') == -1)
                                {
                                    url = url + "/";
                                }
                                menuitem.Add(new PlugMenuInfo
                                {
                                    Caption = subitem.Caption,
                                    MenuScript = "~/" + url,
                                    MenuTopObject = subitem.MenuTopParent,
                                    Offset = subitem.Offset,
                                    PlugTag = plugin.EntryControllerName,
                                    Level = level
                                });
                            }
                        }
                    }
                }
                );
                // The collected children replace SubMenu; invisible or separator children are
                // simply absent.
                menu.SubMenu = menuitem;
            }
            else
            {
                // A top-level "-" item yields null, so the caller drops it.
                if (item.Caption != "-")
                {
                    string url;
                    if (item.CRMAction)
                    {
                        url = item.Action.StartsWith("/") ? item.Action.Substring(1, item.Action.Length - 1) : item.Action;
                    }
                    else
                    {
                        url = baseurl + (item.Action.StartsWith("/") ? item.Action : ("/" + item.Action));
                    }
                    // For a top-level leaf the slash is appended whenever the URL lacks one, even
                    // when it has a query string.
                    if (!url.EndsWith("/"))
                    {
                        url = url + "/";
                    }
                    menu = new PlugMenuInfo
                    {
                        Caption = item.Caption,
                        MenuScript = "~/" + url,
                        MenuTopObject = item.MenuTopParent,
                        Offset = item.Offset,
                        PlugTag = plugin.EntryControllerName,
                        Level = level,
                        Parent = parent
                    };
                }
            }
            return menu;
        }

        /// <summary>
        /// Appends the leaves under menu to all, depth-first and in order, and drops the
        /// intermediate containers. A{B, C{D, E}} yields [B, D, E]. A null menu or SubMenu adds
        /// nothing, and a child with an empty SubMenu counts as a leaf.
        /// </summary>
        private static void MergeMenu(PlugMenuInfo menu, List<PlugMenuInfo> all)
        {
            if (menu == null) return;
            if (menu.SubMenu == null) return;
            menu.SubMenu.ForEach((item) =>
            {
                if (item.SubMenu == null || item.SubMenu.Count == 0)
                {
                    all.Add(item);
                }
                else
                {
                    MergeMenu(item, all);
                }
            }
            );
        }
        /// <summary>
        /// 验证插件授权是否通过
        /// </summary>
        /// <param name="pluginfo"></param>
        /// <returns></returns>
        private static bool PlugValiate(IPlugin pluginfo)
        {
            // Any exception, from file access, license parsing or the plugin's validator, is
            // logged without details and reported as false.
            try
            {
                // The license file is expected as <ProductTag>.sn in the Plugins folder under the
                // application's physical root.
                string snFile = ZalvoLio.Common.WebUtility.RootPhysicalDir + "Plugins\\" + pluginfo.ProductTag + ".sn";
                if (!File.Exists(snFile))
                {
                    CrmLogger.Write("插件授权文件不存在：" + snFile);
                    return false;
                }
                // The license text is read from the .sn file and handed unchanged to the plugin's
                // own validator.
                string licenseInfo = ZalvoLioLicense<PlugLicenseInfo>.GetLicenseInfo(snFile);
                // The fingerprint joins the hardware fingerprint and the hosting ApplicationID
                // with CRLF, so the same license gives a different fingerprint on another machine
                // or application.
                string fingerPrint = HardInfoUtility.GetFingerPrint() + "\r\n" + HostingEnvironment.ApplicationID;
                // The plugin's own PluginValidate object decides; only a Passed result counts as
                // valid.
                PluginValidateResult result = pluginfo.PluginValidate.Validate(fingerPrint, pluginfo.ProductTag, licenseInfo);
                if (result.PluginInvalidateType != PluginInvalidateType.Passed)
                {
                    CrmLogger.Write("插件授权未验证通过：" + snFile);
                    return false;
                }
                return result.PluginInvalidateType == PluginInvalidateType.Passed;
            }
            catch (Exception)
            {
                CrmLogger.Write("插件授权验证错误");
                return false;
            }
        }
        /// <summary>
        /// 对象详情页面Url
        /// </summary>
        public static Dictionary<CrmBizObjectType, string> ObjectDetailUrlDICT = new Dictionary<CrmBizObjectType, string>{
            {CrmBizObjectType.Employee,"SystemManage/GetEmployeeDetail/"},
            {CrmBizObjectType.Product,"SystemManage/GetProductDetailUI/"}, 
            {CrmBizObjectType.Activity,"Activity/GetActivityDetailsUI/"},
            {CrmBizObjectType.Fee,"Fee/GetFeeDetailsUI/"},
            {CrmBizObjectType.Price,"Price/GetPriceDetailsUI/"},
            {CrmBizObjectType.Contract,"Contract/GetContractDetailsUI/"},
            {CrmBizObjectType.ServiceInfo,"ServiceManage/GetServiceDetail/"},
            {CrmBizObjectType.SaleDetails,"SaleManage/GetSalesTaskDetail/"},
            {CrmBizObjectType.SaleLog,"ExchangeManage/GetSalesLogDetail/"},
            {CrmBizObjectType.Customer,"CustomerManage/GetCustomerDetail/"},
            {CrmBizObjectType.LinkMan,"CustomerManage/GetLinkManDetail/"},
            {CrmBizObjectType.MyTask,"ActionManage/Personal/GetTaskDetailsUI/"},
            {CrmBizObjectType.Schedule,"PersonalSchedule/ScheduleDetail/"},
            {CrmBizObjectType.Meet,"Meet/Details/"},
            {CrmBizObjectType.MeetRoom,"MeetRoom/Details/"},
            {CrmBizObjectType.StorageInBill,"OfficeProducts/StorageInBillDetail/"},
            {CrmBizObjectType.StorageOutBill,"OfficeProducts/StorageOutBillDetail/"},
            {CrmBizObjectType.Car,"Car/Details/"},
            {CrmBizObjectType.CarUseApplyBill,"Car/CarUseApplyBillDetail/"},
            {CrmBizObjectType.CarMaintainBill,"Car/CarMaintainBillDetail/"},        
            {CrmBizObjectType.SalesTargetAssignment,"SaleManage/GetSalesTargetDetails/"},
            {CrmBizObjectType.FinanceRecord,"Gather/Details/"},
            {CrmBizObjectType.GatheringObject,"Gather/Details/"},
            {CrmBizObjectType.SalesTargetAssignmentAdjust,"SaleManage/GetSalesTargetAdjustDetails/"},
            {CrmBizObjectType.Budget,"Budget/BudgetDetailsUI/"},  
            {CrmBizObjectType.BudgetAdjust,"Budget/BudgetAdjustDetailsUI/" },
            {CrmBizObjectType.ServiceInfoVisit,"ServiceFee/ServiceFeeDetail/" }
        };
        /// <summary>
        /// 将菜单转换为CRM菜单配置项
        /// </summary>
        /// <param name="plugmenuitem"></param>
        /// <returns></returns>
        private static MenuModel Translate(PlugMenuInfo plugmenuitem)
        {
            // A null node maps to null, which the recursive caller below uses to skip children.
            if (plugmenuitem == null)
                return null;

            // MenuKey is the MD5 of PlugTag, Caption and MenuScript concatenated without
            // separators. Two items with the same triple, or with splits like "ab"+"c" and
            // "a"+"bc", get the same key, and AddTopPlugMenu's Dictionary.Add then throws.
            MenuModel item = new MenuModel
            {
                MenuKey = StringExt.GetMd5HashCode(plugmenuitem.PlugTag + plugmenuitem.Caption + plugmenuitem.MenuScript),
                Caption = plugmenuitem.Caption,
                Url = plugmenuitem.MenuScript
            };
            // Children are translated recursively only when SubMenu is non-empty. Otherwise
            // Children is left as MenuModel initializes it.
            if (plugmenuitem.SubMenu != null && plugmenuitem.SubMenu.Count > 0)
            {
                item.Children = new List<MenuModel>();
                plugmenuitem.SubMenu.ForEach(subitem =>
                {
                    MenuModel submenu = Translate(subitem);
                    if (submenu != null)
                    {
                        item.Children.Add(submenu);
                    }
                }
                );
            }
            return item;
        }
        /// <summary>
        /// 添加菜单
        /// </summary>
        /// <param name="plugmenus"></param>
        public static void AddPlugMenu(List<PlugMenuInfo> plugmenus, List<MenuModel> crmmenu, MenuTopObject mt)
        {
            //变动 要移除 mainmenu当中的项目
            List<PlugMenuInfo> temp = new List<PlugMenuInfo>();
            // Only items aimed at the given top menu are moved. They are collected in temp because
            // removing from plugmenus while the Where query enumerates it would throw.
            foreach (PlugMenuInfo item in plugmenus.Where(item => item.MenuTopObject == mt))
            {
                temp.Add(item);
                MenuModel pitem = Translate(item);
                // An Offset past the end is rewritten to -1 on the item itself, meaning append. An
                // Offset equal to Count still inserts at the end through Insert.
                if (item.Offset > crmmenu.Count)
                {
                    item.Offset = -1;
                }
                // Offsets apply in list order, so each insert shifts later positions. Two items
                // both at offset 0 end with the second before the first. An Offset below -1 makes
                // Insert throw.
                if (item.Offset == -1)
                {
                    crmmenu.Add(pitem);
                }
                else
                {
                    //以下代码将在现有菜单中插入菜单项
                    crmmenu.Insert(item.Offset, pitem);
                }
            }
            // Moved items are removed from the shared list so later calls for other top menus do
            // not add them again.
            temp.ForEach(item => plugmenus.Remove(item));
        }
        /// <summary>
        /// 添加顶部菜单
        /// </summary>
        /// <param name="plugmenus"></param>
        /// <param name="crmmenu"></param>
        public static void AddTopPlugMenu(List<PlugMenuInfo> plugmenus, Dictionary<string, MenuModel> crmmenu)
        {
            //变动 要移除 mainmenu当中的项目
            List<PlugMenuInfo> temp = new List<PlugMenuInfo>();
            // MainMenu items become top-level entries keyed by their MD5 MenuKey, and a duplicate
            // key makes Dictionary.Add throw.
            foreach (PlugMenuInfo item in plugmenus.Where(item => item.MenuTopObject == MenuTopObject.MainMenu))
            {
                temp.Add(item);
                MenuModel pitem = Translate(item);
                crmmenu.Add(pitem.MenuKey, pitem);
            }
            // As in AddPlugMenu, consumed items leave plugmenus so the list ends holding only
            // items not yet placed.
            temp.ForEach(item => plugmenus.Remove(item));
        }
        /// <summary>
        /// 构造二级菜单列表
        /// </summary>
        /// <returns></returns>
        public static List<PlugMenuInfo> MakePlugMenu()
        {
            // Collects menu trees from every loaded plugin that
            // Manager.Instance.CheckPlugIsValidate accepts and that has menu items. Only
            // MenuShape.Item entries are used, and hidden or separator items are skipped.
            List<PlugMenuInfo> plugmenus = new List<PlugMenuInfo>();

            foreach (IPlugin p in PluginManager.Current.GetModules())
            {
                if (Manager.Instance.CheckPlugIsValidate(p) && p.Menu != null && p.Menu.Count > 0)
                {
                    foreach (PluginMenuItem menu in p.Menu)
                    {
                        if (menu.Shape == MenuShape.Item)
                        {
                            PlugMenuInfo submenu = MakePlugMenu(p, menu, 0, null);
                            if (submenu != null)
                            {
                                plugmenus.Add(submenu);
                            }
                        }
                    }
                }
            }
            //移除一级菜单的插入项目
            plugmenus.ForEach(top =>
            {
                // Non-main top menus are flattened so all leaves sit directly under the top node:
                // children X{Y, Z} and W become [Y, Z, W]. Main-menu tops keep one grouping level
                // and flatten each child's subtree instead.
                if (top.MenuTopObject != MenuTopObject.MainMenu)
                {
                    if (top.SubMenu != null && top.SubMenu.Count > 0)
                    {
                        List<PlugMenuInfo> all = new List<PlugMenuInfo>();
                        MergeMenu(top, all);
                        top.SubMenu = all;
                    }
                    // This return only ends the current lambda call; ForEach continues with the
                    // next top node.
                    return;
                }
                else
                {
                    if (top.SubMenu != null && top.SubMenu.Count > 0)
                    {
                        top.SubMenu.ForEach(submenu =>
                        {
                            List<PlugMenuInfo> all = new List<PlugMenuInfo>();
                            // Each second-level node keeps its own position and gets only its
                            // leaves. A leaf child ends with an empty SubMenu, because MergeMenu
                            // adds nothing for it.
                            MergeMenu(submenu, all);
                            submenu.SubMenu = all;
                        }
                        );
                    }
                }
            })
            ;
            return plugmenus;
        }
        /// <summary>
        /// 构造二级菜单列表
        /// </summary>
        /// <returns></returns>
        public static List<PlugMenuInfo> MakePlugMenu(IPlugin plugin)
        {
            // Same construction and flattening as the parameterless MakePlugMenu, but for one
            // plugin and without the CheckPlugIsValidate gate.
            List<PlugMenuInfo> menuitem = new List<PlugMenuInfo>();
            if (plugin.Menu != null && plugin.Menu.Count > 0)
            {
                foreach (PluginMenuItem menu in plugin.Menu)
                {
                    if (menu.Shape == MenuShape.Item)
                    {
                        PlugMenuInfo submenu = MakePlugMenu(plugin, menu, 0, null);
                        if (submenu != null)
                        {
                            menuitem.Add(submenu);
                        }
                    }
                }
            }
            //移除一级菜单的插入项目
            menuitem.ForEach(top =>
            {
                // Applies the same two flattening rules as the parameterless overload: full
                // flattening for non-main tops, per-child flattening for main-menu tops.
                if (top.MenuTopObject != MenuTopObject.MainMenu)
                {
                    if (top.SubMenu != null && top.SubMenu.Count > 0)
                    {
                        List<PlugMenuInfo> all = new List<PlugMenuInfo>();
                        MergeMenu(top, all);
                        top.SubMenu = all;
                    }
                    return;
                }
                else
                {
                    if (top.SubMenu != null && top.SubMenu.Count > 0)
                    {
                        top.SubMenu.ForEach(submenu =>
                        {
                            List<PlugMenuInfo> all = new List<PlugMenuInfo>();
                            MergeMenu(submenu, all);
                            submenu.SubMenu = all;
                        }
                        );
                    }
                }
            })
            ;
            return menuitem;
        }

        #endregion
    }
}
