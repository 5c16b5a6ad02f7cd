/*
 * Prepares the search-result page: it reads the current user's module rights and the system index
 * settings, turns the nullable query options into ViewBag flags with defaults, and renders the
 * default view. No search runs here, so the view gets only the keywords and these settings. Any
 * exception is caught, and its message goes to the same view.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using ZalvoLio.Common.Resources;
using System.Web;
using System.Web.Mvc;
using DoddleReport;
using DoddleReport.OpenXml;

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        public System.Web.Mvc.ActionResult SearchResultIndex(int tabindex, string s, BbsTopicSearchTimeRange? searchTimeRange,
            bool? searchBBS, bool? searchInterunit, bool? searchLinkMan, bool? searchTitle, bool? searchAuthor, bool? searchContent,
            bool? onlyEliteTopic, bool? onlyRecognitionTopic)
        {
            try
            {
                ViewBag.FullIndexSupported = true;
                HashSet<SoftWareMoudle> softModules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                ViewBag.InterunitEnabled = softModules.Contains(SoftWareMoudle.GroupService);
                ViewBag.BBSEnabled = softModules.Contains(SoftWareMoudle.BBS);
                // Full-index search counts as supported when the user's type has at least one of
                // the group-service or BBS modules, so this replaces the earlier true.
                ViewBag.FullIndexSupported = ViewBag.InterunitEnabled || ViewBag.BBSEnabled;

                // The index switch and first-build state come from system configuration, not from
                // the request.
                SystemConfigInfo sci = ConfigBuilder.Create<SystemConfigInfo>(false);
                ViewBag.FullIndexEnable = sci.FullIndexEnable;
                ViewBag.FirstBuildFullIndexState = sci.FirstBuildFullIndexState;

                //关键字
                ViewBag.KeyWords = s;
                // A missing time range means no time limit.
                if (searchTimeRange == null)
                    searchTimeRange = BbsTopicSearchTimeRange.All;
                ViewBag.SearchTimeRange = searchTimeRange;
                // Comparing with true turns both null and false into false.
                ViewBag.SearchBBS = searchBBS == true;
                ViewBag.SearchInterunit = searchInterunit == true;
                ViewBag.SearchLinkman = searchLinkMan == true;
                // If no source was chosen, all three are searched; for example, a request with
                // only s set searches BBS, interunit and linkman.
                if (!ViewBag.SearchBBS && !ViewBag.SearchInterunit && !ViewBag.SearchLinkman)
                    ViewBag.SearchBBS = ViewBag.SearchInterunit = ViewBag.SearchLinkman = true;

                //搜索范围
                ViewBag.SearchRange = BbsTopicSearchRange.Title;
                // Title is always searched; author and content are added as flags, e.g. both
                // checked gives Title | Author | Content.
                if (searchAuthor == true)
                    ViewBag.SearchRange |= BbsTopicSearchRange.Author;
                if (searchContent == true)
                    ViewBag.SearchRange |= BbsTopicSearchRange.Content;

                //贴选择
                ViewBag.OnlyEliteTopic = onlyEliteTopic == true;
                ViewBag.OnlyRecognitionTopic = onlyRecognitionTopic == true;

                return View();
            }
            catch (Exception ex)
            {
                // ViewBag values set before the failure stay, so the view may see partial
                // settings.
                ViewBag.ErrorMsg = ex.Message;
                return View();
            }
        }
    }
}
