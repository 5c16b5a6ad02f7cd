/*
 * Serves the mobile company-platform forum pages: a category listing, a paged topic list, a
 * date-stepped news view and the entry form for posting an article, plus a private helper that
 * awards integral points for topics and replies. Each action reads the current user and calls the
 * BLL managers for data and rights. Results pass to the views through the model and ViewBag. Any
 * exception an action hits is turned into a redirect to the error page with the exception message.
 */
using System;
using DoddleReport;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using ZalvoLio.Common;
using ZalvoLio.Model;
using System.Net.Mail;
using ZalvoLio.BLL;

using ZalvoLio.Common.Resources;
using ZalvoLio.Web.Models;
using Newtonsoft.Json;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 手机端控制器
    /// </summary>
    public partial class MobileController : MobileBaseController
    {
        #region 6.1企业平台

        /// <summary>
        /// （系统）企业平台/
        /// </summary>
        /// <param name="ColumnTypeID"></param>
        /// <param name="isAction"></param>
        /// <returns></returns>
        public ActionResult CompanyPlatform(string columnTypeID,bool isAction=false)
        {
            try
            {
                BBsCategoryManager manager = new BBsCategoryManager();
                // An empty or whitespace ID falls back to a fixed default column.
                columnTypeID = string.IsNullOrWhiteSpace(columnTypeID) ? "001001" : columnTypeID;
                var list = new List<BbsCategoryInfo>();
                // The trailing % wildcard makes the call receive a prefix pattern, so the column
                // and the categories under it can be returned.
                var clist = manager.GetCategoryList(columnTypeID + "%");
                BbsCategoryInfo bc = null;
                // A row is kept only when its parent category can be loaded; a null result or an
                // exception from that lookup skips the row without failing the page.
                foreach (DataRow item in clist.Rows)
                {
                    try
                    {
                        bc = manager.GetCategoryInfo(item["ParentTypeID"].ToString());
                        if (bc is null)
                        {
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }
                    list.Add(new BbsCategoryInfo(item));
                }
                // The view gets the resolved column ID, not the raw argument, so an empty request
                // still carries the default.
                ViewBag.IsAction = isAction;
                ViewBag.ColumnTypeID = columnTypeID;
                return View(list);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        /// <summary>
        /// 返回一个分页的主题列表
        /// </summary>
        /// <returns></returns>
        public ActionResult GetBbsInfoList(string columnTypeID, int? pageIndex)
        {
            try
            {
                // Admin status and the column's right flags together decide author visibility
                // below; the rights are also passed to the view whole.
                var admin = this.CurrentUserInfo.IsAdmin;
                var right = new RightManager().GetBBSRight(columnTypeID);
                ViewBag.BbsRight = right;
                // Authors are shown to admins or to holders of any of the Manage, Master or
                // DisplayAuthor flags; the flags are tested bitwise, so one set flag is enough.
                ViewBag.IsDisplayAuthor = admin || (right & BbsRightType.Manage) > 0 || (right & BbsRightType.Master) > 0 || (right & BbsRightType.DisplayAuthor) > 0;

                var pageSize = 10;
                // A missing page index means the first page.
                pageIndex = pageIndex == null ? 1 : pageIndex;

                // A column ID with no category gives null here, and the Name access then throws
                // into the catch below.
                var category = new BBsCategoryManager().GetCategoryInfo(columnTypeID);
                // Each single quote gets a backslash, so a name like O'Neil becomes O\'Neil.
                ViewBag.ColumnName = category.Name.Replace("'", @"\'");
                // Topics come newest first, ten per page, with no keyword filter and neither elite
                // nor recognition restriction.
                var searchFilter = new BbsSearchFilter()
                {
                    ColumnTypeID = columnTypeID,
                    SortField = " CreateDate DESC ",
                    PageIndex = pageIndex.Value,
                    PageSize = pageSize,
                    SearchRange = BbsTopicSearchRange.Title,
                    KeyWords = "",
                    OnlyEliteTopic = false,
                    OnlyRecognitionTopic = false,
                    SearchTimeRange = BbsTopicSearchTimeRange.Day
                };

                //获取帖子列表
                var list = new BBsTopicManager().GetTopicList(searchFilter);

                //分页
                var nextURL = ResourceRef.Url("~/m/CompanyPlatform/GetBbsInfoList/") + "?columnTypeID=" + columnTypeID + "&" + "pageIndex=" + (pageIndex + 1);
                // The pager links only step the index: on page 3 the next link asks for page 4 and
                // the previous one for page 2.
                var PreviousURL = ResourceRef.Url("~/m/CompanyPlatform/GetBbsInfoList/") + "?columnTypeID=" + columnTypeID + "&" + "pageIndex=" + (pageIndex - 1);
                var pagerModel = new MobilePagerModel();
                pagerModel.NextURL = nextURL;
                pagerModel.PageIndex = pageIndex.Value;
                pagerModel.PageSize = pageSize;
                pagerModel.PreviousURL = PreviousURL;
                // The list's total count is narrowed to int for the pager.
                pagerModel.TotalCount = (int)list.TotalCount;

                ViewBag.PagerModel = pagerModel;
                ViewBag.ColumnTypeID = columnTypeID;
                return View(list);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 如果配置规则[发表主题增加积分]=是,并且版块也开启了 则在此方法中进行发表主题,回帖的积分计算.
        /// </summary>
        /// <param name="typeID"></param>
        private void EmployeeIntegral(string ColumnTypeID, string typeID, string parentTypeID = "", bool isReplayTopic = false, string topicCreatorTypeID = "")
        {
            //添加登陆人的积分数量
            BBsCategoryManager categoryManager = new BBsCategoryManager();
            // Nothing is awarded unless the column's category has integral enabled.
            bool isCanIntegral = categoryManager.GetCategoryInfo(ColumnTypeID).isIntegral;
            if (!isCanIntegral)
            {
                return;
            }
            IntegralConfigInfo ConfigInfo = new IntegralConfigInfo();
            IntegralManager Manager = new IntegralManager();
            bool isExistIntegral = false;
            // A reply credits both the topic creator and the replier; a new topic credits only its
            // author.
            if (isReplayTopic)//回贴
            {
                // A user replying to their own topic earns nothing.
                if (this.CurrentUserInfo.TypeID != topicCreatorTypeID)//发贴人自已不可以积分
                {
                    // This looks for the record written at the first award below, keyed on the
                    // current user and the parent topic, so a user's replies to one topic pay out
                    // once.
                    isExistIntegral = Manager.IsExistRecord(this.CurrentUserInfo.TypeID, IntegralAction.回帖支持, CrmBizObjectType.论坛, parentTypeID);
                    if (!isExistIntegral)
                    {
                        // Both amounts are read from configuration as text and parsed, so a
                        // non-numeric value throws FormatException.
                        float postIntegral = float.Parse(ConfigInfo.ReplayTopicIntegral["PostIntegral"].ToString());
                        float replayIntegral = float.Parse(ConfigInfo.ReplayTopicIntegral["ReplayIntegral"].ToString());
                        // Both records are written under the current user's ID: the first against
                        // the parent topic with the creator's amount, the second against the reply
                        // with the replier's amount.
                        Manager.Add(topicCreatorTypeID, postIntegral); //创建者积分
                        Manager.IntegralRecordAdd(this.CurrentUserInfo.TypeID, IntegralAction.回帖支持, CrmBizObjectType.论坛, parentTypeID, 0, postIntegral);
                        Manager.Add(this.CurrentUserInfo.TypeID, replayIntegral);//评论人积分
                        Manager.IntegralRecordAdd(this.CurrentUserInfo.TypeID, IntegralAction.回帖支持, CrmBizObjectType.论坛, typeID, 0, replayIntegral);
                    }
                }
            }
            else//发表主题
            {
                // Topic posting has no duplicate check; each call adds the configured amount
                // again.
                Manager.Add(this.CurrentUserInfo.TypeID, ConfigInfo.AddTopicIntegral);
                Manager.IntegralRecordAdd(this.CurrentUserInfo.TypeID, IntegralAction.发布记录型活动, CrmBizObjectType.论坛, typeID, 0, ConfigInfo.AddTopicIntegral);
            }
        }




        #endregion

        /// <summary>
        /// 最新指取
        /// 默认是查看当天的news; 通过get的参数来区分是要查看左边的日期还是右边的日期
        /// </summary>
        /// <param name="days"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult News(string days, string newsDate)
        {
            try
            {
                // With no step given the date stays as it is.
                days = string.IsNullOrWhiteSpace(days) ? "0" : days;
                // With no date the view shows today and the step is ignored; otherwise the given
                // date moves by the step, so days = -1 gives the day before it. A date or step
                // that does not parse throws into the catch.
                newsDate = string.IsNullOrWhiteSpace(newsDate) ? DateTime.Now.ToString("yyyy-MM-dd") : DateTime.Parse(newsDate).AddDays(int.Parse(days)).ToString("yyyy-MM-dd");

                ViewBag.NewsDate = newsDate;

                // The date becomes a whole-day offset from today, so yesterday is -1 and today is
                // 0.
                var list = new PersonalManager().GetNewTopicList(this.CurrentUserInfo.TypeID, (DateTime.Parse(newsDate) - DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"))).Days, 0);
                return View(list.List);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 验证发表文章权限
        /// </summary>
        /// <param name="columnTypeID">栏目类型ID</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult AddNews(string columnTypeID)
        {
            try
            {
                bool admin = this.CurrentUserInfo.IsAdmin;
                BbsRightType right = new RightManager().GetBBSRight(columnTypeID);
                // Posting needs admin or any of Manage, Master or Add; others are sent to the
                // error page before the form is built.
                bool canAdd = admin || (right & BbsRightType.Manage) > 0 || (right & BbsRightType.Master) > 0 || (right & BbsRightType.Add) > 0;
                if (!canAdd)
                {
                    return RedirectToErrorPage("您没有此栏目发表文章的权限。");
                }
                // The form starts empty except for the column ID and its category's form ID; a
                // column ID without a category throws here and goes to the error page.
                var model = new BbsTopicInfo()
                {
                    TypeID = string.Empty,
                    Subject = string.Empty,
                    Description = string.Empty,
                    ColumnTypeID = columnTypeID,
                    FormId = new BBsCategoryManager().GetCategoryInfo(columnTypeID).FormId
                };

                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
