/*
 * Serves the company forum area of the site. Index builds three category trees for the left menu
 * and remembers the chosen operation filter in a cookie across requests. TopicList works out the
 * current user's rights for one category and loads that category for its page. The other actions
 * pass the request data and the current user's TypeID to the topic manager and return the result
 * through CrmJson. Page actions redirect to the error page when anything throws, while the JSON
 * actions return the exception itself through CrmJson so that script callers get the error in the
 * response body.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using System.Data;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 企业平台
    /// </summary>
    public partial class CompanyPlatformController : CompanyPlatformBaseController
    {
        #region 主页

        /// <summary>
        /// 主页
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Index(BBsCategoryOptionType? operation)
        {
            try
            {

                #region 左侧列表操作参数处理

                //获取cookies中保存的bbsCategoryOptionType参数
                if (!string.IsNullOrWhiteSpace(Request.QueryString["isDefault"]))
                {
                    // An isDefault query value resets the filter. Any non-blank value clears both
                    // the stored cookie value and the current operation, so all three trees are
                    // built without a filter. The read branch below skips blank cookie values, so
                    // a cleared cookie is not parsed on later requests.
                    Response.Cookies["bbsCategory_operation"].Value = null;
                    operation = null;
                }
                else
                {
                    //更新cookies中保存的bbsCategoryOptionType参数
                    if (operation != null)
                    {
                        // Reuses a cookie already in the response if there is one; otherwise a new
                        // cookie is created further down with a far-future expiry, so the chosen
                        // filter survives browser restarts.
                        HttpCookie cookie = Response.Cookies.Get("bbsCategory_operation");
                        if (cookie == null)
                        {
                            cookie = new HttpCookie("bbsCategory_operation", operation.Value.ToString());
                            cookie.Expires = new DateTime(2100, 12, 31, 23, 59, 59);
                            Response.Cookies.Add(cookie);
                        }
                        else
                        {
                            cookie.Value = operation.Value.ToString();
                        }
                    }
                    else
                    {
                        //如果为空,则从cookies中获取
                        HttpCookie cookie = Request.Cookies.Get("bbsCategory_operation");
                        if (cookie != null && !string.IsNullOrWhiteSpace(cookie.Value))
                        {
                            // Enum.Parse throws on text that names no BBsCategoryOptionType
                            // member. The catch below turns that into a redirect to the error
                            // page.
                            operation = (BBsCategoryOptionType)Enum.Parse(typeof(BBsCategoryOptionType), cookie.Value);
                        }
                    }
                }

                #endregion

                #region 左侧菜单显示

                // Each tree is fetched with a code pattern plus the same operation filter. The
                // tree option's RootNodeParentValue matches that code, so rows whose ParentTypeID
                // is, for example, 001001 become the top level and are expanded two levels deep.
                BBsCategoryManager bbsCategoryManager = new BBsCategoryManager();

                //-- 左侧列表1 --
                DataTable dtCategory_col1 = bbsCategoryManager.GetCategoryList("001001%", operation);
                ViewData["bbsCategory-col1"] = ConvertDataTableToJsonTreeData(dtCategory_col1, new DataTableToJsonTreeOption { RootNodeParentValue = "001001", ParentFieldName = "ParentTypeID", ValueFieldName = "TypeID", TextFieldName = "Summary", StyleFieldName = "NodeStyle", IconClsFieldName= "NodeIcon", IsExpendFirstLevel = true, IsExpendSecondLevel = true });

                //-- 左侧列表2 --
                DataTable dtCategory_col2 = bbsCategoryManager.GetCategoryList("001002%", operation);
                // If the only row returned is the branch root itself (for example, a single row
                // with TypeId 001002), the table is emptied so the view gets an empty tree instead
                // of a lone root. The first list has no such check and always keeps its root.
                if (dtCategory_col2.Rows.Count == 1 && dtCategory_col2.Rows[0]["TypeId"].ToString() == "001002")
                    dtCategory_col2.Rows.Clear();//如果只有一个根节点,则清空
                ViewData["bbsCategory-col2"] = ConvertDataTableToJsonTreeData(dtCategory_col2, new DataTableToJsonTreeOption { RootNodeParentValue = "001002", ParentFieldName = "ParentTypeID", ValueFieldName = "TypeID", TextFieldName = "Summary", StyleFieldName = "NodeStyle", IconClsFieldName = "NodeIcon", IsExpendFirstLevel = true, IsExpendSecondLevel = true });

                //-- 左侧列表3 --
                DataTable dtCategory_col3 = bbsCategoryManager.GetCategoryList("001003%", operation);
                if (dtCategory_col3.Rows.Count == 1 && dtCategory_col3.Rows[0]["TypeId"].ToString() == "001003")
                    dtCategory_col3.Rows.Clear();//如果只有一个根节点,则清空
                ViewData["bbsCategory-col3"] = ConvertDataTableToJsonTreeData(dtCategory_col3, new DataTableToJsonTreeOption { RootNodeParentValue = "001003", ParentFieldName = "ParentTypeID", ValueFieldName = "TypeID", TextFieldName = "Summary", StyleFieldName = "NodeStyle", IconClsFieldName = "NodeIcon", IsExpendFirstLevel = true, IsExpendSecondLevel = true });

                #endregion

                return View();
            }
            catch (Exception ex)
            {
                // Only the exception message is passed on to the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion
         
        #region 企业社区的主题选择页面

        /// <summary>
        /// 显示业务群的主题选择页面
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoTopicSelectIndex(CrmBizObjectType coobjecttype, string coobjecttypeid)
        {
            // Exposed to the view under the names objectType and objectTypeId, which are the
            // parameter names CoTopicSelectIndex_DataList binds.
            ViewBag.objectType = coobjecttype;
            ViewBag.objectTypeId = coobjecttypeid;
            
            return View();
        }

        /// <summary>
        /// 获取业务群的可选话题数据
        /// </summary>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CoTopicSelectIndex_DataList(CrmBizObjectType objectType, string objectTypeId, BbsSearchFilter filter)
        {
            try
            {
                var result = new ListAndTotalCount<object>();
                // The current user's TypeID goes with the object type, its id and the filter, so
                // the manager can decide which topics this user may select.
                result.List = new BBsTopicManager().GetNoCoTopicList(objectType, objectTypeId, CurrentUserInfo.TypeID
                    , filter
                    );
                // TotalCount is the number of rows actually returned, not a separate count. If the
                // manager returns 20 rows, the total is 20.
                result.TotalCount = result.List.Count;

                return CrmJson(result);
            }
            catch (Exception ex)
            {
                // Errors come back as JSON instead of a redirect, because this action is called by
                // script, not loaded as a page.
                return CrmJson(ex);
            }
        }

        #endregion  

        #region 专题/分类详细

        /// <summary>
        /// 专题/分类详细
        /// </summary>
        /// <param name="id">分类ID</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult TopicList(string id)
        {
            try
            {
                #region 列表中需要的权限

                //当前用户是否是管理员
                bool isAdmin = CurrentUserInfo.IsAdmin;

                // The rights are a flag set; each ViewBag flag below is true for admins, for
                // Manage or CreateArticle holders, or for the one specific flag.
                BbsRightType bbsRight = new RightManager().GetBBSRight(id);//当前新闻分类下的权限

                //是否能创建话题
                ViewBag.BbsRight = bbsRight;

                // Holding Manage or CreateArticle implies every per-topic right here, so removing
                // those terms would hide actions from category managers.
                ViewBag.IsDisplayAuthor = isAdmin || (((bbsRight & BbsRightType.Manage) == BbsRightType.Manage) || ((bbsRight & BbsRightType.CreateArticle) == BbsRightType.CreateArticle) || ((bbsRight & BbsRightType.DisplayAuthor) == BbsRightType.DisplayAuthor));
                //是否能阅读话题'
                ViewBag.ReadRight = isAdmin || (((bbsRight & BbsRightType.Manage) == BbsRightType.Manage) || ((bbsRight & BbsRightType.CreateArticle) == BbsRightType.CreateArticle) || ((bbsRight & BbsRightType.Read) == BbsRightType.Read));
                //是否能删除话题
                ViewBag.RemoveRight = isAdmin || (((bbsRight & BbsRightType.Manage) == BbsRightType.Manage) || ((bbsRight & BbsRightType.CreateArticle) == BbsRightType.CreateArticle) || ((bbsRight & BbsRightType.Remove) == BbsRightType.Remove));
                //是否能编辑话题
                ViewBag.EditRight = isAdmin || (((bbsRight & BbsRightType.Manage) == BbsRightType.Manage) || ((bbsRight & BbsRightType.CreateArticle) == BbsRightType.CreateArticle) || ((bbsRight & BbsRightType.Edit) == BbsRightType.Edit));

                #endregion

                //话题分类
                ViewBag.ColumnTypeID = id;
                //获取系统配置参数
                ViewBag.SystemConfig = ConfigBuilder.Create<SystemConfigInfo>(true);
                //获取专题信息
                BbsCategoryInfo categoryInfo = new BBsCategoryManager().GetCategoryInfo(id);
                // Shortens the description to at most 100 characters before rendering; a
                // 250-character description keeps its first 100. A null category or description
                // throws here and ends on the error page.
                categoryInfo.Description = categoryInfo.Description.Length > 100 ? categoryInfo.Description.Substring(0, 100) : categoryInfo.Description;
                // The category info, with its shortened description, is the view's model. The
                // rights flags and config travel separately in the ViewBag.
                return View(categoryInfo);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion

        #region 首页代理方法
        /// <summary>
        /// 分类话题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [HttpGet]
        [CrmHandleError]
        public ActionResult TopicDataList(BbsSearchFilter filter)
        {
            try
            {

                // Because this is a GET action, the filter fields are bound from the query string
                // and passed to the manager unchanged.
                return CrmJson(new BBsTopicManager().GetTopicList(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 话题的浏览和搜索
       

        /// <summary>
        /// 话题的列表Json
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetTopicRelationInfo(string ids)
        {
            try
            {
                // The ids arrive as one string and are handed to the manager together with the
                // current user's TypeID. How the string is split and what it must contain are
                // decided there.
                return CrmJson(new BBsTopicManager().GetTopicRelationInfo(ids,CurrentUserInfo.TypeID));
            }
            catch (Exception ex)
            {
                // As with the other JSON actions, a failure is returned as the serialized
                // exception instead of being rethrown.
                return CrmJson(ex);
            }
        }

        #endregion  
    }
}
