/*
 * Runs a combined search: it fills in a default time range, reads three query-string flags that
 * choose which object kinds to search, and builds a quoted, comma-joined list of their type codes
 * on the filter. It then splits the keyword string into words and passes the filter to
 * FullQueryProvider, whose result becomes the view model. Any exception, including an empty
 * keyword string, is caught, and its message is shown through ViewBag.ErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using System.Web;
using System.Web.Security;
using System.Linq.Expressions;
using ZalvoLio.Comment;

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        public ActionResult FullSearchResultList(FullSearchFilter filter, string s)
        {
            try
            {
                if (filter.SearchTimeRange == null)
                {
                    filter.SearchTimeRange = BbsTopicSearchTimeRange.All;
                }
                ViewBag.SearchTimeRange = filter.SearchTimeRange;

                // A flag is true only when the query value equals "true" in any letter case; a
                // missing or different value gives false.
                ViewBag.SearchBBS = !string.IsNullOrWhiteSpace(Request.QueryString["bbs"]) && Request.QueryString["bbs"].ToLower() == "true";
                ViewBag.SearchInterunit = !string.IsNullOrWhiteSpace(Request.QueryString["interunit"]) && Request.QueryString["interunit"].ToLower() == "true";
                ViewBag.SearchLinkman = !string.IsNullOrWhiteSpace(Request.QueryString["linkman"]) && Request.QueryString["linkman"].ToLower() == "true";

                // If no flag is on, all three kinds are searched, so passing only bbs=false
                // behaves the same as passing nothing.
                if (!ViewBag.SearchBBS && !ViewBag.SearchInterunit && !ViewBag.SearchLinkman)
                {
                    //没有选中的，将全部设置为True
                    ViewBag.SearchBBS = true;
                    ViewBag.SearchInterunit = true;
                    ViewBag.SearchLinkman = true;
                }

                // This clears any bound value, and the empty checks below then decide whether a
                // comma prefix is needed; selecting bbs and linkman yields 'doc','contact' using
                // each type's DB string.
                filter.CobjectType = string.Empty;
                if (ViewBag.SearchBBS)
                {
                    if (filter.CobjectType == string.Empty) 
                    { filter.CobjectType = "'" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.文档) + "'"; }
                    else
                    { filter.CobjectType = filter.CobjectType + ",'" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.文档) + "'"; }
                }
                if (ViewBag.SearchInterunit)
                {
                    if (filter.CobjectType == string.Empty)
                    { filter.CobjectType = "'" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.客户) + "'"; }
                    else
                    { filter.CobjectType = filter.CobjectType + ",'" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.客户) + "'"; }
                }
                if (ViewBag.SearchLinkman)
                {
                    if (filter.CobjectType == string.Empty)
                    { filter.CobjectType = "'" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.联系人) + "'"; }
                    else
                    { filter.CobjectType = filter.CobjectType + ",'" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.联系人) + "'"; }
                }

                ViewBag.KeyWords = s;
                ViewBag.PageIndex = filter.PageIndex;

                if (!string.IsNullOrWhiteSpace(s))
                {
                    //分割关键字
                    List<string> strList = s.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    // The string is split on single spaces with empty entries dropped, so " a  b "
                    // becomes [a, b].
                    filter.KeyWords = strList;

                    ViewBag.KeywordsCollect = strList;
                }
                else
                {
                    // Null or whitespace-only input throws here, and the catch below turns this
                    // message into the page error.
                    throw new Exception("关键词为空，无法找到符合条件的结果。");
                }

                return View
                (
                    new FullQueryProvider().QueryAllResourceList(filter)
                );
            }
            catch (Exception exp)
            {
                ViewBag.ErrorMsg = exp.Message;
                // The view is rendered with no model in this case, so it must cope with a null
                // model when ErrorMsg is set.
                return View();
            }
        }
    }
}
