/*
 * Serves the WeChat mobile pages for daily news posts, which are forum topics handled by
 * BBsTopicManager: an entry page, list and reply fragments that the page posts back for, and a
 * detail view. The detail action loads one topic and picks the URL to return to after a delete
 * from its query flags. It then decides whether the audit/sign toolbar applies, runs view-rights
 * checks and a topic password gate, and fills ViewBag with vote, annex, co-customer and
 * Word-rendering data. Exceptions inside each action are turned into an error page redirect.
 * GetBbsRelationCheckSign must run before the toolbar rights check, because that check reads the
 * ViewBag.IncludeCuruser value it sets.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Business.OA;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Business.UserHome;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.ERP;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.UserFavorite;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Web.Models;

namespace ZalvoLio.Web.Controllers
{
    public class WeiXinApp_DayNewsController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// Runs as the module gate for this controller; CurAction is compared to the lowercase
        /// "daynewsdetail", so only the detail page skips the base module check, while the version
        /// check below applies to every action and throws a BusinessException when the module is
        /// not valid for the current user's TypeID.
        /// </summary>
        protected override void CheckHasMoudle()
        {
            string actionName = CurAction;
            if (actionName != "daynewsdetail")
            {
                base.CheckHasMoudle();
            }

            if (PubBusiness.ProductModules.ModuleValidateManager.Instance.IsValid(Frame.Const.SoftWareMoudle.COVersion,
                    CurrentUserInfo.TypeID) == false)
            {
                throw new Common.Exception.BusinessException(Common.Resources.UILang.Base.CRMVersion_DisabledCompanyPlatformModule, null, -1);
            }
        }

        #region DayNews wap模式

        public ActionResult Index()
        {
            return Content(String.Empty);
        }

        [HttpGet]
        public ActionResult DayNews()
        {
            try
            {
                // When no user is found the action returns null, which MVC renders as an empty
                // result rather than a view.
                if (UserExists() == false)
                    return null;

                // These URLs go to the view for its add-news and detail links.
                ViewBag.AddBbsUrl = GetWeiXinUrl("AddNews");
                ViewBag.DayNewsDetailUrl = GetWeiXinUrl("DayNewsDetail");
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        public ActionResult DayNewsDataList(int pageIndex, int pageSize, DateTime beginTime, DateTime endTime)
        {
            try
            {
                ViewBag.PageIndex = pageIndex;
                ViewBag.PageSize = pageSize;
                ViewBag.IsCircle = false;
                    // pageIndex and pageSize are also copied to ViewBag so the partial view can
                    // render paging alongside the returned list.
                    return View(new PersonalManager(CurrentUserInfo).GetDayNewsToMobileList(CurrentUserInfo.TypeID, 0, beginTime, endTime, pageIndex, pageSize,false));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpPost]
        public ActionResult DayNewsRePlayDataList(string topicTypeId, int pageIndex, int pageSize,
         bool isDetailPageGetData, string creatorTypeId, string creatorName, string createDate, string subject,
         bool hasReplay)
        {
            try
            {
                ViewBag.PageIndex = pageIndex;
                ViewBag.PageSize = pageSize;
                ViewBag.TypeID = topicTypeId;
                ViewBag.CreatorTypeID = creatorTypeId;
                // Creator name, date and subject arrive URL-encoded from the page and are decoded
                // before reaching the view; the ids and flags are stored as received.
                ViewBag.CreatorName = Server.UrlDecode(creatorName);
                ViewBag.CreateDate = Server.UrlDecode(createDate);
                ViewBag.Subject = Server.UrlDecode(subject);
                ViewBag.HasReplay = hasReplay;
                ViewBag.IsDetailPageGetData = isDetailPageGetData;
                return View(new BBsTopicManager(CurrentUserInfo).GetTopicReplyInfo(topicTypeId, pageIndex, pageSize, false));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult AddNews()
        {
            try
            {
                // Adding news is handled by the company platform controller; this action only
                // forwards to it.
                return Redirect2Action("AddNews", "WeiXinApp_CompanyPlatform");
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult DayNewsDetail(string typeId, bool isDayNewIn = true, bool isCircle = false)
        {
            try
            {
                if (UserExists() == false)
                    return null;

                BBsTopicManager bll = new BBsTopicManager(CurrentUserInfo);

                // Requests page 1 of size 10 for this typeId; a null result, null list or empty
                // list sends the user to the error page, otherwise the topic is taken from the
                // list by exact TypeID match.
                ListAndTotalCount<BbsTopicInfo> searchResult = bll.GetTopicInfo(typeId, false, 1, 10);
                if (searchResult == null || searchResult.List == null || searchResult.List.Count == 0)
                {
                    return RedirectToErrorPage("没有找到对应文章，可能被删除。");
                }

                BbsTopicInfo model = searchResult.List.Find(p => p.TypeID == typeId);

                ViewBag.TopicInfo = model;
                    string style;
                    // The after-delete URL depends on the flags: isDayNewIn with isCircle goes to
                    // the community page with checkMoudle=false, isDayNewIn alone goes back to
                    // DayNews, and otherwise the "style" query value picks BbsColumnList (style
                    // kept) or, when blank, BbsSearch.
                    if (isDayNewIn)
                    {
                        if (isCircle)
                        {
                            ViewBag.DeleteGoUrl = GetWeiXinUrl("Community", "WeiXinApp_InterunitCircleInSide", new List<KeyValuePair<string, string>>() {
                              new KeyValuePair<string, string>("checkMoudle", "false")
                            });
                            DataTable columnTable = bll.GetCommunityColumnInfo(model.ColumnTypeID);
                            if (columnTable != null && columnTable.Rows.Count > 0)
                            {
                                // ReadOnly comes from the first row of the column table; a DBNull
                                // value or an empty or null table leaves it false.
                                model.ReadOnly = columnTable.Rows[0]["ReadOnly"] != DBNull.Value ? Convert.ToBoolean(columnTable.Rows[0]["ReadOnly"]) : false;
                            }
                            else
                            {
                                model.ReadOnly = false;
                            }
                        }
                        else
                        {
                            // The current time, formatted to the second, is appended as no_par, so
                            // the returned URL differs from one second to the next.
                            ViewBag.DeleteGoUrl = GetWeiXinUrl("DayNews", "WeiXinApp_DayNews", null) + "?no_par=" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); 
                        }
                    }
                    else
                    {
                        style = Request["style"] != null ? Request["style"].ToString() : "";
                        if (string.IsNullOrWhiteSpace(style))
                        {
                            ViewBag.DeleteGoUrl = GetWeiXinUrl("BbsSearch", "WeiXinApp_CompanyPlatform", null) + "?no_par=" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else
                        {
                            ViewBag.DeleteGoUrl = GetWeiXinUrl("BbsColumnList", "WeiXinApp_CompanyPlatform", null) + "?style=" + style;
                        }
                    }


                ViewBag.DayNewsDetailUrl = GetWeiXinUrl("DayNewsDetail");
                RightManager rightBll = new RightManager(CurrentUserInfo);
                // Defaults to true and is cleared only when the audit/sign toolbar applies.
                ViewBag.HasCheckSingOver = true;
                

                // The toolbar applies only to inside users, and only when the topic needs audit
                // and its Status is not the database string for CheckPass; outside users never get
                // it.
                bool showToolBar = CurrentUserInfo.IsInSide ? (model.NeedAudit && !model.Status.Equals(CheckStateTypeDBMap.ToDBString(CheckStateType.CheckPass))) : false;
                if (showToolBar)
                {
                    ViewBag.HasCheckSingOver = false;
                    // Must run before the rights check below, which reads ViewBag.IncludeCuruser
                    // set here.
                    GetBbsRelationCheckSign(model.TypeID, model);
                    int rightValue = 0;
                    string creatorTypeId = "";
                    rightBll.GetSingleRecordRight(CrmBizObjectType.BBS, RightModuleOpType.AuditEmployee,
                        RightModuleViewType.COView, typeId, out rightValue, out creatorTypeId);
                    // rightValue is read as a flags value: if it holds Audit but not SignPerson,
                    // isCheck is true and isSign false.
                    OperationRightType rowRight = (OperationRightType)rightValue;
                    ViewBag.isCheck = ((rowRight & OperationRightType.Audit) == OperationRightType.Audit);
                    ViewBag.isSign = ((rowRight & OperationRightType.SignPerson) == OperationRightType.SignPerson);
                }

                BbsRightType right = rightBll.GetBBSRight(model.ColumnTypeID);
                if (showToolBar)
                {
                    // In toolbar mode the user passes without the bit test if admin, creator,
                    // IsVisit is set, the topic is shared with them, or they appear in the topic's
                    // check/sign flow.
                    if (!CurrentUserInfo.IsAdmin && model.CreatorTypeID != CurrentUserInfo.TypeID
                       && !model.IsVisit && !rightBll.ObjectIsShare(CrmBizObjectType.BBS, typeId, CurrentUserInfo.TypeID)
                       && !ViewBag.IncludeCuruser)
                    {
                        // BitVector32's int indexer treats each enum value as a mask and is true
                        // only when all its bits are set; access needs EditTopic, or Manage, or
                        // both WriteNew and HandleWrite.
                        BitVector32 bit = new BitVector32((int)right);
                        if (!(bit[Convert.ToInt32(BbsOpType.EditTopic)] || bit[Convert.ToInt32(BbsRightType.Manage)] || (bit[Convert.ToInt32(BbsOpType.WriteNew)] && bit[Convert.ToInt32(BbsOpType.HandleWrite)])))
                        {
                            return RedirectToErrorPage("您无权限查看此文章。");
                        }
                    }
                }
                else
                {
                    // Without the toolbar, inside users face the same rule except that flow
                    // membership is replaced by NeedAudit plus GetCurrentUserIsCheckOrSignUser;
                    // outside users depend only on GetOutSideBbsRight.
                    if (CurrentUserInfo.IsInSide)
                    {
                        if (!CurrentUserInfo.IsAdmin && model.CreatorTypeID != CurrentUserInfo.TypeID
                            && !model.IsVisit && !rightBll.ObjectIsShare(CrmBizObjectType.BBS, typeId, CurrentUserInfo.TypeID)
                            && !(model.NeedAudit && bll.GetCurrentUserIsCheckOrSignUser(typeId)))
                        {
                            BitVector32 bit = new BitVector32((int)right);
                            if (!(bit[Convert.ToInt32(BbsOpType.EditTopic)] || bit[Convert.ToInt32(BbsRightType.Manage)] || (bit[Convert.ToInt32(BbsOpType.WriteNew)] && bit[Convert.ToInt32(BbsOpType.HandleWrite)])))
                            {
                                return RedirectToErrorPage("您无权限查看此文章。");
                            }
                        }
                    }
                    else
                    {
                        if (!bll.GetOutSideBbsRight(typeId))
                        {
                            return RedirectToErrorPage("您无权限查看此文章。");
                        }
                    }
                }

                ViewBag.BbsRight = right;

                // The password gate applies only outside toolbar mode, to non-admin inside users
                // who did not create the topic, when it is locked with a non-blank password; the
                // per-user stored password is compared ignoring case and surrounding spaces, and a
                // mismatch shows the password view instead of the topic.
                if (!showToolBar && !CurrentUserInfo.IsAdmin
                        && model.CreatorTypeID != CurrentUserInfo.TypeID//自动放行自己发表的
                        && model.Locked && !string.IsNullOrWhiteSpace(model.LockedPassword)
                        && CurrentUserInfo.IsInSide && !CompareStringIgnoreAlphabeticCaseAndWhiteSpace(new TopicPwdContainer(CurrentUserInfo.TypeID).Get(typeId), model.LockedPassword))
                {
                    return View("WeiXinTopicPwdValidate", model);
                }



                ViewBag.ColumnInfo = new BBsCategoryManager(CurrentUserInfo).GetCategoryInfo(model.ColumnTypeID);
                if (model.IsVote)
                {
                    bool hasVote = false;
                    // hasVote is filled by ref; results are viewable by an admin, the creator,
                    // anyone who has voted, or anyone at all when the vote info allows it.
                    ViewBag.IsCanVote = bll.IsExistVoteRecordAndHasVoteRight(model.TypeID, CurrentUserInfo.TypeID, ref hasVote);
                    ViewBag.VotoInfo = bll.GetTopicVotoInfo(model.TypeID);
                    ViewBag.IsViewResult = CurrentUserInfo.IsAdmin || CurrentUserInfo.TypeID == model.CreatorTypeID ||
                        hasVote ||
                       (
                           ViewBag.VotoInfo.AllowViewVoteResultForOtherMan
                       );
                }
                ViewBag.AnnexList = new AnnexManager(CurrentUserInfo).GetBbsAnnexList(typeId);
                ViewBag.CoCustomerList = bll.GetTopicCoInterunitList(model.TypeID);
                // Read state and click count are updated only when the toolbar is not shown, so
                // opening a topic that is awaiting the user's audit records neither.
                if (!showToolBar)
                {
                    new ObjectReadManager(CurrentUserInfo).UpdateObjectRead(CurrentUserInfo.TypeID, CrmBizObjectType.BBS, model.TypeID);
                    bll.UpdateClickCount(typeId);
                }
                if (model.UseOfficeControl)
                {

                    TypeTemplateManager ttm = new TypeTemplateManager(CurrentUserInfo);
                    string tmp = ttm.GetWordStreamInfo(CrmBizObjectType.BBS, model.TypeID);
                    // A blank stored name falls back to "tmpHtml"; the HTML file is generated only
                    // when it does not exist yet, from the OfficeFileData column of the first row
                    // read.
                    DocxHtmlToPage dhtp = new DocxHtmlToPage(string.IsNullOrWhiteSpace(tmp) ? "tmpHtml" : tmp);
                    if (!dhtp.HtmlFileExists())
                    {
                        IDataReader reader = null;
                        byte[] fileData = null;
                        reader = ttm.GetWordStream(CrmBizObjectType.BBS, model.TypeID);
                        if (reader.Read())
                        {

                            fileData = (byte[])reader["OfficeFileData"];

                        }
                        dhtp.StreamSaveToFile(fileData);
                    }
                }
                // Runs on every detail view that gets this far, toolbar mode included.
                UpdateMessageReadState(CrmBizObjectType.BBS, typeId);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Fills ViewBag with the topic's check/sign flow: checkId and signId come back through out
        /// parameters, and IncludeCuruser is true when any flow entry's EmployeeTypeID equals the
        /// current user's TypeID. Entries of type Sign go to checkList with GetCheckAnndxInfo, and
        /// AUDIT entries go to signList with GetSignAnnexInfo. Both build annex info from
        /// model.CreateDate.Value, so CreateDate must have a value.
        /// </summary>
        private void GetBbsRelationCheckSign(string typeId, BbsTopicInfo model)
        {
            int checkId = 0;
            int signId = 0;
            List<FlowCoEmployeeInfo> beFlows = new FlowCoEmployeeManager(CrmBizObjectType.BBS, CurrentUserInfo).GetCoCheckAndSignInfoForEmployee(typeId, CurrentUserInfo.TypeID, out checkId, out signId);
            ViewBag.IncludeCuruser = beFlows.FindIndex(p => p.EmployeeTypeID == this.CurrentUserInfo.TypeID) > -1;
            ViewBag.checkId = checkId;
            ViewBag.signId = signId;
            List<CheckSignModel> checkList = new List<CheckSignModel>();
            List<CheckSignModel> signList = new List<CheckSignModel>();
            foreach (var beFlow in beFlows)
            {
                if (beFlow.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                {
                    checkList.Add(new CheckSignModel()
                    {
                        TypeID = beFlow.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetCheckAnndxInfo(beFlow, this.AppName, CrmBizObjectType.BBS, model.TypeID, model.CreatorName, model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject)
                    });
                }
                if (beFlow.FlowCoEmployeeType == FlowCoEmployeeType.AUDIT)
                {
                    signList.Add(new CheckSignModel()
                    {
                        TypeID = beFlow.EmployeeTypeID,
                        AnnexInfo = ViewHelper.GetSignAnnexInfo(beFlow, this.AppName, CrmBizObjectType.BBS, model.TypeID, model.CreatorName, model.CreateDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), model.Subject)
                    });
                }

            }
            ViewBag.checkList = checkList;
            ViewBag.signList = signList;
        }



        /// <summary>
        /// Trims and lowercases only non-blank strings, so " Abc " equals "abc", while null and ""
        /// stay as they are and do not equal each other.
        /// </summary>
        bool CompareStringIgnoreAlphabeticCaseAndWhiteSpace(string s1, string s2)
        {
            if (!string.IsNullOrWhiteSpace(s1))
                s1 = s1.Trim().ToLower();
            if (!string.IsNullOrWhiteSpace(s2))
                s2 = s2.Trim().ToLower();

            return s1 == s2;
        }


        #endregion
    }
}
