/*
 * Serves the mobile article page and two POST actions, one that changes a topic setting and one
 * that posts a reply. ViewNewsDetail loads one page of replies and the main topic, then checks
 * access in turn: visibility, sharing and column rights first, then the lock password. It then
 * fills ViewBag with column, rights, favorite, attention, subscription, attachment and voting
 * data, records the read and click, and builds a pager whose links repeat the same query
 * parameters. ReplyNews saves a reply, updates the reply count and then awards forum points. Both
 * POST actions return exceptions as JSON rather than throwing.
 */
namespace ZalvoLio.Web.Controllers
{
    using ZalvoLio.BLL;
    using ZalvoLio.DAL;
    using ZalvoLio.Model;
    using ZalvoLio.Common.Resources;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using ZalvoLio.Web.Models;
    using System;
    using System.Collections.Specialized;
    using System.Web;
    using System.Web.Mvc;

    public partial class MobileController : MobileBaseController
    {
        public ActionResult ViewNewsDetail(string id, int? pageIndex, bool isLoadReply = false, string lockedPassword = "")
        {
            // The pager gets the same page size, so its page arithmetic matches the query.
            int pageSize = 10;
            // A missing page index becomes 1, so pageIndex.Value below cannot fail.
            pageIndex = pageIndex == null ? 1 : pageIndex;

            if (string.IsNullOrWhiteSpace(id)) {
                return RedirectToErrorPage(ZalvoLio.Common.Resources.UILang.CompanyPlatform.ARTICLE_NOTFIND);
            }

            ViewBag.LockedPassword = lockedPassword;
            ViewBag.TypeID = id;

            try
            {
                BBsTopicManager bll = new BBsTopicManager();

                // The first call returns one page of replies with their total count; the second
                // returns the main topic.
                ListAndTotalCount<BbsTopicInfo> reply = bll.GetTopicInfo(id, false, pageIndex.Value, pageSize);
                BbsTopicInfo main = bll.GetTopicInfo(id);

                RightManager rm = new RightManager();

                // Admins, the topic's creator and topics with IsVisit set skip this check.
                // Otherwise a share grants access. Failing that, Manage or Master rights on the
                // column grant it, and without those the user needs both ColumnVisible and Read.
                if (!CurrentUserInfo.IsAdmin && main.CreatorTypeId != CurrentUserInfo.TypeID && !main.IsVisit)
                {
                    if (!rm.ObjectIsShare(CrmBizObjectType.BBSTopic, id, CurrentUserInfo.TypeID))
                    {
                        // BitVector32's int indexer treats each BbsRightType value as a bit mask
                        // over the column's rights.
                        BitVector32 permission = new BitVector32((int)rm.GetBBSRight(main.ColumnTypeID));

                        if (!(permission[(int)BbsRightType.Manage] | permission[(int)BbsRightType.Master]))
                        {
                            if (!permission[(int)BbsRightType.ColumnVisible] || !permission[(int)BbsRightType.Read])
                            {
                                return RedirectToErrorPage("您无权限查看此文章。");
                            }
                        }
                    }
                }

                // A locked topic asks admins and the creator for no password. For anyone else, an
                // empty or wrong password shows the password form with the topic as its model.
                if (!CurrentUserInfo.IsAdmin && main.CreatorTypeId != CurrentUserInfo.TypeID && main.Locked)
                {
                    if (string.IsNullOrWhiteSpace(lockedPassword))
                    {
                        return View("TopicCheckPassword", main);
                    }
                    // The stored password is looked up per user and topic, and the match ignores
                    // case and outer whitespace, so " AbC " matches "abc".
                    if (!this.CompareStringIgnoreAlphabeticCaseAndWhiteSpace(new TopicPwdContainer(CurrentUserInfo.TypeID).Get(id), lockedPassword))
                    {
                        return View("TopicCheckPassword", main);
                    }
                }

                ViewBag.TopicInfo = main;
                string categoryId = main.ColumnTypeID;
                ViewBag.ColumnTypeID = categoryId;
                ViewBag.ColumnInfo = new BBsCategoryManager().GetCategoryInfo(categoryId);
                ViewBag.BbsRight = rm.GetBBSRight(categoryId);
                ViewBag.BBSRate = main.Rate;
                ViewBag.IsFavorite = new FavoriteManager().CheckFavoriteExists(FavoriteType.CompanyBulletinsite, id);
                ViewBag.IsAttention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.BBSTopic, id);
                ViewBag.IsSubscribe = bll.IsSubscribe(id);
                // The read and click counts are updated only after both checks pass, so rejected
                // or password-prompted visits are not counted.
                new ObjectReadManager().UpdateObjectRead(CurrentUserInfo.TypeID, CrmBizObjectType.BBSTopic, main.TypeID);
                bll.UpdateClickCount(id);

                ViewBag.AnnexList = new AnnexManager().GetBbsAnnexList(id);

                #region 是否符合投票条件
                if (main.IsVote)
                {
                    bool hasVoteRight = false;

                    // The return value becomes IsCanVote, and hasVoteRight is filled through the
                    // ref argument.
                    ViewBag.IsCanVote = bll.IsExistVoteRecordAndHasVoteRight(main.TypeID, CurrentUserInfo.TypeID, ref hasVoteRight);

                    ViewBag.VotoInfo = bll.GetTopicVotoInfo(main.TypeID);

                    // The creator, admins and users whose hasVoteRight came back true can see
                    // results, and so can everyone when the vote allows others to view them.
                    ViewBag.IsViewResult = CurrentUserInfo.IsAdmin || CurrentUserInfo.TypeID == main.CreatorTypeId ||
                        hasVoteRight || ViewBag.VotoInfo.AllowViewVoteResultForOtherMan;
                }
                #endregion

                ViewBag.IsLoadReply = isLoadReply;

                // Both links rebuild this route with pageIndex plus or minus one, so page 3 yields
                // links to pages 4 and 2.
                MobilePagerModel pagerModel = new MobilePagerModel()
                {
                    NextURL = ResourceRef.Url("~/m/CompanyPlatform/ViewNewsDetail/") + id + "/?pageIndex=" + (pageIndex + 1) + "&isLoadReply=" + isLoadReply + "&lockedPassword=" + lockedPassword,
                    PageIndex = pageIndex.Value,
                    PageSize = pageSize,
                    PreviousURL = ResourceRef.Url("~/m/CompanyPlatform/ViewNewsDetail/") + id + "/?pageIndex=" + (pageIndex - 1) + "&isLoadReply=" + isLoadReply + "&lockedPassword=" + lockedPassword,
                    isAjaxLink = false,
                    TotalCount = (int)reply.TotalCount
                };

                ViewBag.PagerModel = pagerModel;

                return View(reply);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Only non-blank strings are trimmed and lowercased; blank ones stay as they are, so two
        /// nulls compare equal but null and "" do not.
        /// </summary>
        private bool CompareStringIgnoreAlphabeticCaseAndWhiteSpace(string s1, string s2)
        {
            if (!string.IsNullOrWhiteSpace(s1))
            {
                s1 = s1.Trim().ToLower();
            }
            if (!string.IsNullOrWhiteSpace(s2))
            {
                s2 = s2.Trim().ToLower();
            }
            return s1 == s2;
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult TopicSetting(String typeId, Boolean isOp, BbsTopicOperationType toType)
        {
            try
            {
                // The toType and isOp values select the operation; success returns JSON true.
                new BBsTopicManager().TopicSetting(typeId, isOp, toType);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult ReplyNews(BbsTopicInfo newInfo, string TopicCreatorTypeID)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(newInfo.Description))
                {
                    // Only "\r\n" pairs become HTML breaks; a lone "\n" is left as it is.
                    newInfo.Description = newInfo.Description.Replace("\r\n", "<br />");
                }

                newInfo.CreatorIP = UserHelper.GetClientIP();

                BBsTopicManager bll = new BBsTopicManager();
                // The saved entity is reassigned, so the TypeID and parent IDs read below come
                // from it.
                newInfo = bll.Add(newInfo, null, null);
                bll.UpdateReplayCount(newInfo.ColumnTypeID, newInfo.ParentTypeID);

                // 回复成功，员工论坛积分统计
                string objectType = newInfo.ColumnTypeID;
                string objectId = newInfo.TypeID;
                string parentObjId = newInfo.ParentTypeID;
                // A reply is DataType TopicReply or the value 20.
                bool isReply = newInfo.DataType == (int)BbsTopicType.TopicReply || newInfo.DataType == 20;

                // Points are given only after the reply is saved and counted, using the creator ID
                // sent with the request.
                EmployeeIntegral(objectType, objectId, parentObjId, isReply, TopicCreatorTypeID);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }
    }
}
