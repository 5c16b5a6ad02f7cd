/*
 * Handles company-platform forum administration: removing or moving categories and topics, linking
 * customers and attachments to a topic, recording votes and star levels, checking a topic's view
 * password and listing department read status. Most actions build a new manager or DAL object per
 * request and hand it the raw request values. GET actions fill ViewBag and render a view, and on
 * any exception they redirect to an error page with the message. POST actions return CrmJson
 * holding either a success value or the caught exception. A private helper awards integral points
 * for new topics and replies when the topic's category has integral enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Web;
using System.Web.Mvc;
using ZalvoLio.CheckAndSign;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Resources;

using ZalvoLio.DAL;
using ZalvoLio.Frame.Const;

using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 公司平台板块
    /// </summary>
    public partial class CompanyPlatformController : CompanyPlatformBaseController
    {
        /// <summary>
        /// 打开栏目移除页
        /// </summary>
        /// <param name="id"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult RemoveCategoryConfirm(string id, string columnName)
        {
            try
            {
                // This manager is used only at the end, where every category from GetCategoryList
                // becomes the view's model.
                BBsCategoryManager BBsCategoryManager = new BBsCategoryManager();
                // Only TotalCount is kept: the number of topics whose ColumnTypeID equals id,
                // shown to the page before removal.
                ViewBag.ArticleCount = new BBsTopicManager().GetTopicList(new BbsSearchFilter() { ColumnTypeID = id }).TotalCount;

                ViewBag.ColumnName = columnName;

                ViewBag.TypeID = id;

                return View(BBsCategoryManager.GetCategoryList());
            }
            catch (Exception ex)
            {
                // GET failures leave the page through RedirectToErrorPage rather than returning
                // JSON, since the caller expects a rendered view.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 栏目移除
        /// </summary>
        /// <param name="targetTypeId">公告转移目标栏目，如果为空，那么表中栏目表示为空</param>
        /// <param name="typeId">被移除栏目ID</param>
        /// <param name="IsMove">是否转移公告，true：转移 false：删除</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult RemoveCategory(string targetTypeId, string typeId, bool? IsMove)
        {
            try
            {
                // The nullable IsMove flag and a possibly empty target ID are passed to Remove
                // unchanged, so the manager decides what a null flag means.
                new BBsCategoryManager().Remove(targetTypeId, typeId, IsMove);

                return CrmJson("OK");
            }

            catch (Exception exc)
            {
                // The exception becomes the JSON response instead of propagating, so the client
                // receives the failure as data.
                return CrmJson(exc);
            }

        }


        /// <summary>
        /// 公告移除
        /// </summary>
        /// <param name="typeID">被移除公告ID集</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult RemoveCoTopic(string typeID)
        {
            try
            {
                BasicObjectManagerDAL BasicObjectManagerDAL = new BasicObjectManagerDAL();
                // Only the co-object relations between the BbsTopic IDs in typeID and Task objects
                // are deleted, in both directions; the topics themselves are not removed here.
                BasicObjectManagerDAL.DeleteBatchCoObjectRelation(CrmBizObjectType.BbsTopic, typeID, CrmBizObjectType.Task, CoObjectDirection.Both);

                return CrmJson("OK");
            }

            catch (Exception exc)
            {
                return CrmJson(exc);
            }

        }

        /// <summary>
        /// 关联客户-客户界面
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult RelationCustomerAndAnnex(string typeId)
        {
            try
            {
                // EnabledKH is true when the Customer module is valid for the current user's
                // TypeID, and it decides whether the bound customers reach the view.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Customer, CurrentUserInfo.TypeID);

                //获取绑定的客户列表
                List<InterunitInfo> customerList = new BBsTopicManager().GetTopicCoInterunitList(typeId);
                // The customer list is serialized to a JSON string with Newtonsoft so the view can
                // embed it directly.
                StringWriter sw = new StringWriter();
                JsonSerializer ser = new JsonSerializer();
                ser.Serialize(sw, customerList);
                if (ViewBag.EnabledKH)
                {
                    // A blank serialization result falls back to "[]" so the view always receives
                    // a JSON array text.
                    ViewBag.CustomerList = string.IsNullOrWhiteSpace(sw.ToString()) ? "[]" : sw.ToString();
                }
                else
                {
                    // With the customer module disabled the view gets an empty array, even though
                    // the list was already loaded and serialized.
                    ViewBag.CustomerList = "[]";
                }


                //获取附件列表
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter()
                { CobjectType = CrmBizObjectType.BbsTopic, CobjectTypeID = typeId });

                // The view model is the topic's own info, while customers and attachments travel
                // through ViewBag.
                return View(new BBsTopicManager().GetTopicInfo(typeId));

            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 关联客户-保存客户
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult RelationCustomerAndAnnex(string articleId, string interunitLst,
            string addAnnexLst, string delAnnexIds)
        {
            try
            {

                //客户.  
                if (string.IsNullOrWhiteSpace(interunitLst))
                {
                    // A blank customer list is still sent as an empty list rather than skipping
                    // the call.
                    new BBsTopicManager().SetTopicCoInterunit(articleId, new List<string>());
                }
                else
                {
                    // IDs are comma separated and empty entries are dropped, so "a,,b," becomes
                    // ["a","b"].
                    new BBsTopicManager().SetTopicCoInterunit(articleId, interunitLst.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList());
                }

                //附件
                if (!string.IsNullOrWhiteSpace(addAnnexLst))
                {
                    // Attachment additions run before deletions, and each step runs only when its
                    // string is non-blank.
                    UploadAnnex(addAnnexLst, articleId, CrmBizObjectType.BbsTopic);
                }
                if (!string.IsNullOrWhiteSpace(delAnnexIds))
                {
                    DeleteAnnex(delAnnexIds, CrmBizObjectType.BbsTopic);
                }




                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }




        /// <summary>
        /// 投票操作
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult VoteOperation(int VoteId, string VoteResult)
        {
            try
            {
                // A blank VoteResult saves nothing but still returns true; otherwise the
                // comma-separated choices are saved under the current user's TypeID.
                if (!string.IsNullOrWhiteSpace(VoteResult))
                    new BBsTopicManager().SaveVoteResult(VoteId, VoteResult.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList(), CurrentUserInfo.TypeID);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }

        /// <summary>
        /// 公告移动
        /// </summary>
        /// <param name="targetColumnTypeId">目标类别id</param>
        /// <param name="typeId">被移动类型id</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult TopicMove(string targetColumnTypeId, string typeId)
        {
            try
            {
                // Moving a topic goes straight to the DAL with the target category ID and the
                // topic ID, with no manager layer in between.
                new BBsCategoryManagerDAL().TopicOperationSetting(targetColumnTypeId, typeId);

                return CrmJson(true);
            }

            catch (Exception exc)
            {
                return CrmJson(exc);
            }
        }

        /// <summary>
        /// 打开查看公告页
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult TopicViewDetail(string typeId, string columnTypeId)
        {
            try
            {
                // Department rows are linked by ParentID to TypeID and labelled by Summary, rooted
                // at the current user's department-tree RootID, with the first two levels
                // expanded.
                ViewBag.First = ConvertDataTableToJsonTreeData(new DepartmentManager().GetDepartments(false),
                    new DataTableToJsonTreeOption()
                    {
                        RootNodeParentValue = TreeCommonManager.GetTreeTypeInfo(CurrentUserInfo, TreeType.Department).RootID,
                        ParentFieldName = "ParentID",
                        ValueFieldName = "TypeID",
                        TextFieldName = "Summary",
                        IsExpendFirstLevel = true,
                        IsExpendSecondLevel = true,
                    });

                BBsTopicManager BBsTopicManager = new BBsTopicManager();
                // Page 1 with size 20 is requested, but only the first element is used; an empty
                // list throws here and ends on the error page.
                ListAndTotalCount<BbsTopicInfo> topicInfoListAndCount = BBsTopicManager.GetTopicInfo(typeId, true, 1, 20);

                // Each ' is escaped as \' before going into ViewBag, so "Bob's" becomes "Bob\'s";
                // a null Subject or CreatorName throws and is redirected.
                ViewBag.Subject = topicInfoListAndCount.List[0].Subject.Replace("'", "\\'");

                ViewBag.CreatorName = topicInfoListAndCount.List[0].CreatorName.Replace("'", "\\'");

                // CreateDate.Value throws when the date is null; otherwise it is formatted to the
                // minute on a 24-hour clock.
                ViewBag.CreateDate = topicInfoListAndCount.List[0].CreateDate.Value.ToString("yyyy-MM-dd HH:mm");

                ViewBag.TypeID = topicInfoListAndCount.List[0].TypeID;

                var category = new BBsCategoryManager().GetCategoryInfo(columnTypeId);
                ViewBag.CategoryName = category.Name.Replace("'", "\\'");

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        /// <summary>
        /// The POST overload returns per-department read records for one topic, used alongside the
        /// detail page's department tree.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult TopicViewDetail(string Department, string BBSTypeID, bool? includeSubDep)
        {
            try
            {
                // A missing includeSubDep defaults to true, so sub-departments are included unless
                // the caller sends false.
                if (!includeSubDep.HasValue)
                    includeSubDep = true;
                List<ObjectReadInfo> list = new ObjectReadManager().SelectDepObjectReadInfo(Department, CrmBizObjectType.BbsTopic, BBSTypeID, includeSubDep.Value, true);
                // A null or empty result is answered with an empty string, not an empty array.
                if (list != null && list.Count > 0)
                {
                    return CrmJson(list);
                }
                else
                {
                    return CrmJson("");
                }
            }
            catch (Exception e)
            {
                return CrmJson(e);
            }
        }

        /// <summary>
        /// 验证浏览密码
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult TopicPwdValidate(string typeId, string password)
        {
            try
            {
                Boolean tag = false;
                // The stored LockedPassword is compared with the submitted one by
                // CompareStringIgnoreAlphabeticCaseAndWhiteSpace.
                string pwd = new BBsTopicManager().GetTopicInfo(typeId).LockedPassword;

                if (CompareStringIgnoreAlphabeticCaseAndWhiteSpace(pwd, password))
                {
                    // On a match the submitted password is added to a container keyed by the
                    // current user's TypeID; a mismatch returns false, not an error.
                    TopicPwdContainer TopicPwdContainer = new TopicPwdContainer(CurrentUserInfo.TypeID);
                    TopicPwdContainer.Add(typeId, password);
                    tag = true;
                }

                return CrmJson(tag);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }


        /// <summary>
        /// 更改支持板块
        /// </summary>
        /// <param name="columnID">栏目类型ID。</param>
        /// <param name="columnMasterTypeID">master的TypeID。</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult UpdateColumnMaster(string columnID, string columnMasterTypeID)
        {
            try
            {
                BBsCategoryManager BBsCategoryManager = new BBsCategoryManager();
                // Both IDs are passed through unchanged to the category manager.
                BBsCategoryManager.UpdateColumnMaster(columnID, columnMasterTypeID);

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }



        /// <summary>
        /// 员工积分操作
        /// </summary>
        /// <param name="isReplayTopic">是否是回复贴子 false 不是</param>
        /// <param name="typeID">期间也</param>
        /// <param name="ColumnTypeID">栏目标识</param>
        /// <param name="parentTypeID">贴子标识</param>
        private void EmployeeIntegral(string ColumnTypeID, string typeID, string parentTypeID = "", Boolean isReplayTopic = false, string topicCreatorTypeID = "")
        {
            // Categories with isIntegral false award nothing, so the method returns before any
            // configuration is read.
            var categoryObj = new BBsCategoryManager().GetCategoryInfo(ColumnTypeID);
            if (!categoryObj.isIntegral)
                return;
            // Point values come from a newly constructed IntegralConfigInfo.
            IntegralConfigInfo integralConf = new IntegralConfigInfo();
            IntegralManager integralManager = new IntegralManager();
            // isExist matters only on the reply path, where it blocks repeat awards.
            Boolean isExist = false;

            // Replies award points only when the replier is not the topic creator and
            // IsExistRecord finds no BBS_ReplyTopic_Replyer record for this replier and parent
            // topic. New topics always award AddTopicIntegral with a BBS_AddTopic record, with no
            // duplicate check.
            if (isReplayTopic)
            {
                //是否存在( 如果已经存在，不添加积分)
                if (CurrentUserInfo.TypeID != topicCreatorTypeID)
                {
                    isExist = integralManager.IsExistRecord(CurrentUserInfo.TypeID, IntegralAction.BBS_ReplyTopic_Replyer, CrmBizObjectType.BbsTopic, parentTypeID);
                    if (!isExist)
                    {
                        // Both values are parsed with float.Parse, so a missing key or non-numeric
                        // entry throws. With PostIntegral 2 and ReplayIntegral 1, the creator
                        // gains 2 and the replier 1. Both records are stored under the replier's
                        // ID: the first against parentTypeID, which is what IsExistRecord matches
                        // next time, and the second against the reply's typeID.
                        float PostIntegral = float.Parse(integralConf.ReplayTopicIntegral["PostIntegral"].ToString());//被回复积分
                        float ReplayIntegral = float.Parse(integralConf.ReplayTopicIntegral["ReplayIntegral"].ToString());//自己回贴回复积分
                        //被回复的贴子积分加分 
                        integralManager.Add(topicCreatorTypeID, PostIntegral);
                        //插入一条自己回复 被回复的贴子待附值flota积分记录
                        integralManager.IntegralRecordAdd(CurrentUserInfo.TypeID, IntegralAction.BBS_ReplyTopic_Replyer, CrmBizObjectType.BbsTopic, parentTypeID, 0, PostIntegral);//主贴
                        //自己回复积分加分
                        integralManager.Add(CurrentUserInfo.TypeID, ReplayIntegral);
                        //插入一条自己回复的贴子待附值flota积分记录
                        integralManager.IntegralRecordAdd(CurrentUserInfo.TypeID, IntegralAction.BBS_ReplyTopic_Replyer, CrmBizObjectType.BbsTopic, typeID, 0, ReplayIntegral);//回复
                    }
                }
            }
            else
            {
                //自己发贴积分加分
                integralManager.Add(CurrentUserInfo.TypeID, integralConf.AddTopicIntegral);
                //插入一条自己发贴积分记录
                integralManager.IntegralRecordAdd(CurrentUserInfo.TypeID, IntegralAction.BBS_AddTopic, CrmBizObjectType.BbsTopic, typeID, 0, integralConf.AddTopicIntegral);
            }

        }



        /// <summary>
        /// 设置贴子星星数
        /// </summary>
        /// <param name="topicId">贴子标识</param>
        /// <param name="starNum">星数</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SetStarLevel(string topicId, float starNum)
        {
            try
            {
                // starNum is forwarded as given; any range rule is left to SetStarLevel.
                new BBsTopicManager().SetStarLevel(topicId, starNum);

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
