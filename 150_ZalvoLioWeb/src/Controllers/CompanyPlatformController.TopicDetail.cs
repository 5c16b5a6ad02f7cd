/*
 * Serves a forum topic's detail page. It loads the topic and its posts, then checks whether the
 * current user may read the topic and asks for a password when the topic is locked. After that it
 * fills ViewBag with rights, column, vote, attachment and favorite data. Several results are also
 * stored in Session under keys that end with the topic id. The read record and click count are
 * updated last, and any exception becomes an error page.
 */
using ZalvoLio.BLL;
using ZalvoLio.CheckAndSign;
using ZalvoLio.DAL;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;

namespace ZalvoLio.Web.Controllers
{
    public partial class CompanyPlatformController : CompanyPlatformBaseController
    {
        #region 公司论坛主题

        [HttpGet]
        public ActionResult TopicDetail(string id, string dlgUID = "")
        {
            // A blank id goes straight to the not-found error page, before any data access.
            if (string.IsNullOrWhiteSpace(id))
            {
                return RedirectToErrorPage(UILang.CompanyPlatform.ARTICLE_NOTFIND);
            }

            ViewBag.TypeID = id;

            try
            {
                ViewBag.EnableKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID);

                BBsTopicManager manager = new BBsTopicManager();

                ListAndTotalCount<BbsTopicInfo> article = manager.GetTopicInfo(id, false, 1, 10);

                ViewBag.TotalCount = article.TotalCount;

                // The topic is picked out of the returned list by its id. If nothing matches, obj
                // is null and the next line throws, which the catch turns into an error page.
                BbsTopicInfo obj = article.List.Find(p => p.TypeID == id);
                ViewBag.TopicInfo = obj;

                ViewBag.ColumnisIntegral = new BBsCategoryManager().GetCategoryInfo(obj.ColumnTypeID).isIntegral;

                Session["TopicInfo_" + id] = obj;

                RightManager manageRight = new RightManager();

                //增加权限判断用户是否可查看主题
                if (!CurrentUserInfo.IsAdmin
                    && obj.CreatorTypeId != CurrentUserInfo.TypeID
                    && !obj.IsVisit
                    && !manageRight.ObjectIsShare(CrmBizObjectType.BBSTopic, id, CurrentUserInfo.TypeID))
                {
                    // BitVector32's int indexer treats each BbsRightType value as a bit mask and
                    // is true only when every bit of that mask is set.
                    BitVector32 right = new BitVector32((int)manageRight.GetBBSRight(obj.ColumnTypeID));
                    // Manage or Master grants reading outright. Otherwise the user needs both
                    // ColumnVisible and Read, so Read without ColumnVisible is still refused.
                    if (!right[(int)BbsRightType.Manage] && !right[(int)BbsRightType.Master])
                    {
                        if (!right[(int)BbsRightType.ColumnVisible] || !right[(int)BbsRightType.Read])
                        {
                            return RedirectToErrorPage("您无权限查看此文章。");
                        }
                    }
                }

                // The password check skips admins and the creator, and applies only when the topic
                // is locked with a non-blank password.
                if (!CurrentUserInfo.IsAdmin && obj.CreatorTypeId != CurrentUserInfo.TypeID && obj.Locked && !string.IsNullOrWhiteSpace(obj.LockedPassword))
                {
                    string curr = new TopicPwdContainer(CurrentUserInfo.TypeID).Get(id);

                    // The stored entry must match the topic password, ignoring letter case and
                    // whitespace. On a mismatch, the password form is shown with the topic instead
                    // of the page.
                    if (!this.CompareStringIgnoreAlphabeticCaseAndWhiteSpace(curr, obj.LockedPassword))
                    {
                        return View("TopicPwdValidate", obj);
                    }
                }

                // The page renders in dialog mode whenever a non-blank dlgUID is passed.
                ViewBag.IsDlg = !string.IsNullOrWhiteSpace(dlgUID);

                string columnTypeId = obj.ColumnTypeID;
                ViewBag.ColumnTypeID = columnTypeId;
                ViewBag.IsShowIp = ConfigBuilder.Create<BbsConfigInfo>(true).IPShowInArtical;
                ViewBag.BbsRight = new RightManager().GetBBSRight(columnTypeId);
                Session["BbsRight_" + id] = ViewBag.BbsRight;
                ViewBag.ColumnInfo = new BBsCategoryManager().GetCategoryInfo(columnTypeId);
                Session["ColumnInfo_" + id] = ViewBag.ColumnInfo;
                ViewBag.BBSRate = obj.Rate;
                ViewBag.IsFavorite = new FavoriteManager().CheckFavoriteExists(FavoriteType.Bbs, id);
                ViewBag.IsAttention = new BasicObjectManagerDAL().IsConcern(CrmBizObjectType.BBSTopic, id);

                ViewBag.IsSubscribe = manager.IsSubscribe(id);

                if (obj.IsVote)
                {
                    bool isHasRight = false;
                    // The return value says whether the user can vote, while isHasRight comes back
                    // through ref with the user's vote right.
                    ViewBag.IsCanVote = manager.IsExistVoteRecordAndHasVoteRight(obj.TypeID, CurrentUserInfo.TypeID, ref isHasRight);
                    ViewBag.VotoInfo = manager.GetTopicVotoInfo(obj.TypeID);
                    if (ViewBag.VotoInfo.AllowViewVoteResultForOtherMan)
                    {
                        // When others may view results, admins and the creator always can, and
                        // everyone else needs the vote right.
                        ViewBag.IsViewResult = (CurrentUserInfo.IsAdmin || CurrentUserInfo.TypeID == obj.CreatorTypeId) ? true : isHasRight;
                    }
                    else
                    {
                        // Otherwise only the creator sees results, not even admins.
                        ViewBag.IsViewResult = CurrentUserInfo.TypeID == obj.CreatorTypeId;
                    }
                }

                ViewBag.AnnexList = new AnnexManager().GetBbsAnnexList(id);
                Session["AnnexList_" + id] = ViewBag.AnnexList;

                ViewBag.CoCustomerList = manager.GetTopicCoInterunitList(obj.TypeID);

                //人气值处理
                GetTopicStar(id, obj.CreatorTypeId);

                //更新阅读记录
                ObjectReadManager objectReadManager = new ObjectReadManager();
                // This runs only after the access and password checks pass, so refused or
                // password-prompted requests record no read and add no click.
                objectReadManager.UpdateObjectRead(
                    CurrentUserInfo.TypeID,
                    ZalvoLio.Model.CrmBizObjectType.BBSTopic,
                    obj.TypeID);

                //更新主题的浏览次数
                manager.UpdateClickCount(id);

                return View(article.List);
            }
            catch (Exception ex)
            {
                // The exception's message is shown as the error text.
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion
    }
}
