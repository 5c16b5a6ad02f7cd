/*
 * Serves the forum administration pages: paged reply lists, topic removal and settings, forum
 * configuration, and category tree building, editing, moving, merging, sorting and permission
 * lists. TopicDetail_GetReplayList reads four session entries keyed by the topic id, and
 * ClearBBSDataCache removes the same four. Removal happens when the client reports loading is
 * complete or calls TopicDetail_ClearCache. Almost every action just calls a manager object. POST
 * actions return their result or the caught exception through CrmJson. Most GET views redirect to
 * the error page with the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.UI;

namespace ZalvoLio.Web.Controllers
{
    public partial class CompanyPlatformController : CompanyPlatformBaseController
    {
        /// <summary>
        /// Renders one further page of replies for a topic, using the view data cached in session
        /// under keys suffixed with topicTypeID. pageIndex defaults to 2 when the client omits it.
        /// </summary>
        [HttpPost]
        public ActionResult TopicDetail_GetReplayList(string topicTypeID, string columnTypeID, bool loadCompleted, int pageIndex = 2, int pageSize = 20)
        {
            try
            {
                // These entries may be null if the session was cleared or never filled for this
                // id; the view then receives null.
                ViewBag.BbsRight = Session["BbsRight_" + topicTypeID];
                ViewBag.TopicInfo = Session["TopicInfo_" + topicTypeID];
                ViewBag.ColumnInfo = Session["ColumnInfo_" + topicTypeID];
                ViewBag.AnnexList = Session["AnnexList_" + topicTypeID];

                ViewBag.IsShowIp = ConfigBuilder.Create<BbsConfigInfo>(true).IPShowInArtical;
                // The reply fragment always renders with subscription and voting turned off and no
                // customer or vote data.
                ViewBag.IsSubscribe = false;
                ViewBag.CoCustomerList = null;
                ViewBag.IsViewResult = false;
                ViewBag.IsCanVote = false;
                ViewBag.VotoInfo = null;

                ListAndTotalCount<BbsTopicInfo> result = new BBsTopicManager().GetTopicInfo(topicTypeID, false, pageIndex, pageSize);
                // Each returned item is flagged as a reply, so the shared item view can render it
                // accordingly.
                foreach (var item in result.List)
                {
                    item.IsReplayTopic = true;
                }

                // The cache is cleared after the query but before rendering. The ViewBag already
                // holds the values, so this last page still renders, but any later page request
                // for the topic sees nulls.
                if (loadCompleted)
                {
                    ClearBBSDataCache(topicTypeID);
                }

                ViewBag.pageIndex = pageIndex;
                ViewBag.pageSize = pageSize;

                return View("TopicDetail_ItemCollections", result.List);
            }
            catch (Exception ex)
            {
                // On failure the caller gets JSON instead of HTML, so the client must handle both
                // response kinds.
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// A blank id is ignored. A null action result makes MVC send an empty response.
        /// </summary>
        [HttpPost]
        public ActionResult TopicDetail_ClearCache(string topicTypeID)
        {
            if (!string.IsNullOrWhiteSpace(topicTypeID))
            {
                ClearBBSDataCache(topicTypeID);
            }
            return null;
        }

        /// <summary>
        /// Must remove exactly the keys read in TopicDetail_GetReplayList; a key added there has to
        /// be added here too. Any exception is swallowed, so clearing never fails the calling
        /// action.
        /// </summary>
        private void ClearBBSDataCache(string topicTypeID)
        {
            try
            {
                Session.Remove("BbsRight_" + topicTypeID);
                Session.Remove("TopicInfo_" + topicTypeID);
                Session.Remove("ColumnInfo_" + topicTypeID);
                Session.Remove("AnnexList_" + topicTypeID);
            }
            catch { }
        }

        /// <summary>
        /// Shows the full category list so a topic can be chosen a new destination.
        /// </summary>
        [HttpGet]
        public ActionResult TopicMove()
        {
            try
            {
                BBsCategoryManager mgr = new BBsCategoryManager();
                return View(mgr.GetCategoryList());
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Removal rules for replies and topics are left to the manager; isReplay is passed through
        /// unchanged.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult TopicRemove(string typeId, string parentTypeId, bool isReplay)
        {
            try
            {
                BBsTopicManager mgr = new BBsTopicManager();
                mgr.TopicRemove(typeId, parentTypeId, isReplay);
                return CrmJson("OK");
            }
            catch(Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Applies or reverts (isOp) the operation named by toType on the topic.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult TopicSetting(string typeId, bool isOp, BbsTopicOperationType toType)
        {
            try
            {
                new BBsTopicManager().TopicSetting(typeId, isOp, toType);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Loads the same BbsConfigInfo that TopicDetail_GetReplayList reads for its IP display
        /// flag.
        /// </summary>
        [HttpGet]
        public ActionResult ParameterSetting()
        {
            try
            {
                BbsConfigInfo model = ConfigBuilder.Create<BbsConfigInfo>(true);
                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// The posted model is saved to the database as bound, without further checks here.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult ParameterSetting(BbsConfigInfo configInfo)
        {
            try
            {
                ConfigUpdater.SaveToDatabase(configInfo);
                return CrmJson("OK");
            }
            catch(Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Builds three category trees, one per root id 001001, 001002 and 001003. Each is queried
        /// with its root plus a trailing %, and its rows are converted into JSON tree data for a
        /// separate view column.
        /// </summary>
        [HttpGet]
        public ActionResult CategoryManagerIndex()
        {
            try
            {
                BBsCategoryManager mgr = new BBsCategoryManager();
                DataTable result = mgr.GetCategoryList("001001%");
                // RootNodeParentValue equals the root id, so rows whose ParentTypeID is that root
                // become the top-level nodes. The first two levels are expanded.
                ViewData["bbsCategory-col1"] = ConvertDataTableToJsonTreeData(result, new DataTableToJsonTreeOption()
                {
                    RootNodeParentValue = "001001",
                    ParentFieldName = "ParentTypeID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Summary",
                    StyleFieldName = "NodeStyle",
                    IconClsFieldName="NodeIcon",
                    IsExpendFirstLevel=true,
                    IsExpendSecondLevel=true
                });

                // A null conversion result is replaced with an empty JSON array, so the view gets
                // valid JSON for this column.
                if (ViewData["bbsCategory-col1"] == null)
                {
                    ViewData["bbsCategory-col1"] = "[]";
                }

                DataTable result2 = mgr.GetCategoryList("001002%");
                ViewData["bbsCategory-col2"] = ConvertDataTableToJsonTreeData(result2, new DataTableToJsonTreeOption()
                {
                    RootNodeParentValue = "001002",
                    ParentFieldName = "ParentTypeID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Summary",
                    StyleFieldName = "NodeStyle",
                    IconClsFieldName = "NodeIcon",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true
                });

                DataTable result3 = mgr.GetCategoryList("001003%");
                ViewData["bbsCategory-col3"] = ConvertDataTableToJsonTreeData(result3, new DataTableToJsonTreeOption()
                {
                    RootNodeParentValue = "001003",
                    ParentFieldName = "ParentTypeID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Summary",
                    StyleFieldName = "NodeStyle",
                    IconClsFieldName = "NodeIcon",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true
                });

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Add mode is chosen when typeId is blank and parentTypeId is given. Otherwise, including
        /// when both are blank, the category is loaded by typeId for editing.
        /// </summary>
        [HttpGet]
        public ActionResult CategoryOperation(string typeId, string parentTypeId, string parentName)
        {
            try
            {
                BbsCategoryInfo model = new BbsCategoryInfo();
                // Only administrators get IsDisDes set to true.
                if (CurrentUserInfo.IsAdmin)
                    ViewBag.IsDisDes = true;
                else
                    ViewBag.IsDisDes = false;
                if (string.IsNullOrWhiteSpace(typeId) && !string.IsNullOrWhiteSpace(parentTypeId))
                {
                    // In add mode the view also receives the number of topics in the parent column
                    // across all time.
                    ViewBag.ArticleCount = new BBsTopicManager().GetTopicList(new BbsSearchFilter()
                    {
                        ColumnTypeID = parentTypeId,
                        SearchTimeRange = BbsTopicSearchTimeRange.All
                    }).TotalCount;

                    model.ParentTypeID = parentTypeId;
                    model.ParentName = parentName;
                    // New categories default to black text.
                    model.FontColor = "#000000";
                }
                else
                {
                    model = new BBsCategoryManager().GetCategoryInfo(typeId);
                }
                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Request validation is switched off, so posted fields containing markup reach the
        /// manager. A blank TypeID adds a new category; any other value edits that category.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        [CrmHandleError]
        public ActionResult CategoryOperation(BbsCategoryInfo cgi)
        {
            try
            {
                BBsCategoryManager mgr = new BBsCategoryManager();
                if (string.IsNullOrWhiteSpace(cgi.TypeID))
                {
                    mgr.Add(cgi);
                }
                else
                {
                    mgr.Edit(cgi);
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult CategoryMoveAndMerge()
        {
            try
            {
                BBsCategoryManager mgr = new BBsCategoryManager();
                return View(mgr.GetCategoryList());
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// The manager's return value is sent to the client as its string form; op is passed
        /// through uninterpreted.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CategoryMoveAndMerge(string targetTypeId, string sourceTypeId, string op)
        {
            try
            {
                BBsCategoryManager cgMgr = new BBsCategoryManager();
                string result = cgMgr.CategoryMoveAndMerge(targetTypeId, sourceTypeId, op).ToString();
                return CrmJson(result);
            }
            catch(Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult CategorySort(string columnTypeID)
        {
            try
            {
                // With no column given, sorting opens on the first root, 001001.
                if (string.IsNullOrWhiteSpace(columnTypeID))
                {
                    columnTypeID = "001001";
                }
                ViewBag.ColumnTypeID = columnTypeID;
                // The id is passed without a trailing %, unlike GetTreeCategory.
                var result = new BBsCategoryManager().GetCategoryList2(columnTypeID);
                return View(result);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult GetTreeCategory(string columnId)
        {
            try
            {
                // Appends % to the column id before querying, as CategoryManagerIndex does with
                // its roots.
                var result = new BBsCategoryManager().GetCategoryList2(columnId + "%");
                return CrmJson(result);
            }
            catch(Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// A GET action that answers with JSON rather than a view; columsTypeID is passed to the
        /// manager as given.
        /// </summary>
        [HttpGet]
        [CrmHandleError]
        public ActionResult CategoryDataList(string columsTypeID)
        {
            try
            {
                var result = new BBsCategoryManager().GetCategoryChildList(columsTypeID);
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult CategoryNodeSort(string orderSetting)
        {
            try
            {
                // The order string is passed unparsed to the manager. Success is reported as true
                // instead of "OK".
                new BBsCategoryManager().ModifyOrderSetting(orderSetting);
                return CrmJson(true);
            }
            catch(Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult CategoryRightSetting(string categoryid)
        {
            try
            {
                // The cast makes MVC pick the View(object model) overload; a plain string would be
                // taken as a view name.
                return View((object)categoryid);
            }
            catch(Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult CategoryRightSettingDataList(string module, string categoryid, int? rightindex, string DepartmentTypeID, string keywords)
        {
            try
            {
                RightManager mgr = new RightManager();
                // Only "Employee" lists employee rights filtered by department. Any other module,
                // null included, lists user-group rights, and DepartmentTypeID is then ignored.
                switch (module)
                {
                    case "Employee":  //员工
                        return CrmJson(mgr.GetEmployeeOfBBSRightSettings(categoryid, rightindex, DepartmentTypeID, keywords));
                    default:
                        return CrmJson(mgr.GetUserGroupOfBBSRightSettings(categoryid, rightindex, keywords));
                }
            }
            catch(Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
