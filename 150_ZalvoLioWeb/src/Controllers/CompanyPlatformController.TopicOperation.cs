/*
 * Serves the forum topic editor and the reply page of the company platform. The GET TopicOperation
 * fills ViewBag with the vote option limit, rights, attachments and vote data. It returns a topic
 * model that is either loaded by TypeID for editing or blank for the given column. The POST action
 * reads the same form back: form-based topics move field values out of Description into a
 * dictionary, and vote options are gathered from numbered inputs. The topic is then added or
 * edited through BBsTopicManager, after which attachments are uploaded and deleted.
 * ReplayTopicOperation prepares a reply subject and, when quoting, an HTML blockquote of the
 * original post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Controllers
{
    public partial class CompanyPlatformController : CompanyPlatformBaseController
    {
        [HttpGet]
        public ActionResult TopicOperation(string TypeID, string columnTypeID)
        {
            try
            {
                var rightManager = new RightManager();

                ViewBag.ColumnTypeID = columnTypeID;
                ViewBag.VoteOptionCount = ConfigBuilder.Create<BbsConfigInfo>(true).MaxVoteChooseSize;
                ViewBag.BbsRight = rightManager.GetBBSRight(columnTypeID);
                //投票权限
                var specialRight = rightManager.GetSpecialRight(RightModuleSpecialType.BBSVote);
                // CanVote is false only for NoAccess; every other special-right value allows
                // voting.
                ViewBag.CanVote = specialRight == SpecialRightType.NoAccess ? false : true;
                // A non-empty TypeID selects edit mode; a null or empty one builds a new topic for
                // columnTypeID.
                if (!string.IsNullOrEmpty(TypeID))
                {
                    ViewBag.IsEditMode = true;
                    //附件
                    ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.BbsTopic, CobjectTypeID = TypeID });
                    //投票信息
                    var votoInfo = new BBsTopicManager().GetTopicVotoInfo(TypeID);
                    // When the topic has no vote, IsViewVoteResult defaults to true, the same as
                    // for a new topic.
                    ViewBag.HasVote = votoInfo != null;
                    if (votoInfo != null)
                    {
                        ViewBag.IsViewVoteResult = votoInfo.AllowViewVoteResultForOtherMan;
                        ViewBag.VotoInfo = votoInfo;
                    }
                    else
                    {
                        ViewBag.IsViewVoteResult = true;
                    }
                    //主题信息
                    var topicInfo = new BBsTopicManager().GetTopicInfo(TypeID);
                    // A topic whose FormId is null or 0 and whose Description is blank takes the
                    // FormId of its column's category.
                    if ((!topicInfo.FormId.HasValue || topicInfo.FormId.Value == 0) && string.IsNullOrWhiteSpace(topicInfo.Description))
                    {
                        topicInfo.FormId = new BBsCategoryManager().GetCategoryInfo(topicInfo.ColumnTypeID).FormId;
                    }
                    return View(topicInfo);
                }
                else
                {
                    ViewBag.IsEditMode = false;
                    ViewBag.AnnexList = new List<AnnexInfo>();
                    ViewBag.HasVote = false;
                    ViewBag.IsViewVoteResult = true;
                    var topicInfo = new BbsTopicInfo()
                    {
                        TypeID = string.Empty,
                        Subject = string.Empty,
                        Description = string.Empty,
                        ColumnTypeID=columnTypeID,
                        FormId = new BBsCategoryManager().GetCategoryInfo(columnTypeID).FormId
                    };
                    return View(topicInfo);
                }
            }
            catch (Exception e)
            {
                // Any exception raised while loading the data redirects to the error page with the
                // exception message.
                return RedirectToErrorPage(e.Message);
            }
        }

        [HttpPost]
        [CrmHandleError]
        [ValidateInput(false)]
        public ActionResult TopicOperation(BbsTopicInfo content, BbsVotoInfo bbsVoto, string addAnnexLst, string deletedAnnexLst, string reciverlist,string detailFieldsStr="",string detailValueXML="")
        {
            try
            {
                content.CreatorIP = UserHelper.GetClientIP();
                // A posted TypeID means the topic is edited; without one it is added.
                bool isUpdate = !string.IsNullOrWhiteSpace(content.TypeID);
                var detailFieldsDic = new Dictionary<string, object>();
                string[] detailFieldsArray = new string[0];
                // For a form-based topic, Description holds a comma-separated list of field names.
                // Each name is read from the request, and its URL-decoded value is stored under
                // that name, so "f1,f2" yields keys f1 and f2. A repeated name makes
                // Dictionary.Add throw, which ends in the catch. Description is then cleared.
                if(content.FormId.HasValue && content.FormId.Value!=0){ 
                    string[] contentArray = string.IsNullOrWhiteSpace(content.Description) ? new string[0] : content.Description.Split(',');
                    if (!string.IsNullOrWhiteSpace(detailFieldsStr))
                    {
                        detailFieldsArray = detailFieldsStr.Split(',');
                    }
                    detailValueXML = Server.UrlDecode(detailValueXML);
                    foreach (var item in contentArray)
                    {
                        detailFieldsDic.Add(item, Server.UrlDecode(Request[item]));
                    }
                    content.Description = string.Empty;
                }
                else{
                    // Topics without a form keep Description as text, passed through
                    // LocalImageEncode before saving.
                    content.Description = ViewHelper.LocalImageEncode(content.Description);
                }
                //投票信息处理
                if (bbsVoto != null && !content.HasVote && content.IsVote)
                {
                    // VoteOptionCount is the number of txtVoteOption_N inputs, numbered from 1.
                    // Blank entries are skipped and the rest are trimmed, so a count of 3 with the
                    // second input empty gives two options. A missing field converts to 0 and
                    // leaves VoteOptions unset, while a non-numeric value throws.
                    var voteOptionCount = Convert.ToInt32(Request.Form["VoteOptionCount"]);
                    if (voteOptionCount > 0)
                    {
                        bbsVoto.VoteOptions = new List<BbsVoteOptionInfo>();
                        for (int i = 1; i <= voteOptionCount; i++)
                        {
                            var voteoption = Request.Form["txtVoteOption_" + i];
                            if (!string.IsNullOrWhiteSpace(voteoption))
                            {
                                bbsVoto.VoteOptions.Add(new BbsVoteOptionInfo()
                                {
                                    Content = voteoption.Trim()
                                });
                            }
                        }
                    }
                }

                if (!isUpdate)
                {
                    new BBsTopicManager().Add(content, bbsVoto, reciverlist,detailFieldsDic,detailFieldsArray,detailValueXML);
                    // Only newly added topics trigger EmployeeIntegral; edits do not.
                    this.EmployeeIntegral(content.ColumnTypeID, content.TypeID);
                }
                else
                {
                    new BBsTopicManager().Edit(content, bbsVoto,detailFieldsDic,detailFieldsArray,detailValueXML);
                }

                // Attachments are linked to content.TypeID after the save, so for a new topic this
                // uses the TypeID the content holds once Add has run.
                UploadAnnex(addAnnexLst, content.TypeID, CrmBizObjectType.BbsTopic);
                // 删除附件
                this.DeleteAnnex(deletedAnnexLst, CrmBizObjectType.BbsTopic);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                // Errors are returned through CrmJson with the exception, unlike the GET actions,
                // which redirect.
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 回复主题
        /// </summary>
        /// <param name="articleId">被回复主贴的编号</param>
        /// <param name="parentTypeId">被回复主贴的父文章的编号</param>
        [HttpGet]
        public ActionResult ReplayTopicOperation(string articleId, string parentTypeId, string columnTypeId, string topicCreatorTypeID, bool isQuote)
        {
            try
            {
                var sb = new StringBuilder();
                ViewBag.ParentTypeID = parentTypeId;
                ViewBag.ColumnTypeID = columnTypeId;
                ViewBag.TopicCreatorTypeID = topicCreatorTypeID;
                var article = new BBsTopicManager().GetTopicInfo(articleId);

                // With isQuote, the original Description is placed inside a styled blockquote. It
                // is headed by the HTML-encoded author name and the creation time, which is read
                // through CreateDate.Value.
                if (isQuote)
                {
                    sb.Append("<blockquote style=\"border: solid 1px #fcdf83;background: #ffffe2;padding:4px;clear:both;margin:0;padding:5px\">");
                    sb.AppendFormat("<p style=\"font-weight:bold;margin-bottom:1em;\">以下是引用“{0}”在{1}发表的文章</p>", HttpUtility.HtmlEncode(article.CreatorName), article.CreateDate.Value.ToString("yyy-MM-dd HH:mm:ss"));
                    sb.AppendFormat("{0}", article.Description);
                    sb.Append("</blockquote><p><br/></p>");
                }

                // The reply subject is the original subject prefixed with RE：, and without quoting
                // Content is an empty string.
                ViewBag.Subject = string.Format("RE：{0}", article.Subject);
                ViewBag.Content = sb.ToString();
                return View(article);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
    }
}
