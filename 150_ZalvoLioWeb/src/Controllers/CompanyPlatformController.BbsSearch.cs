/*
 * Controller actions and helpers for the forum: they set the view flags for a topic's star rating,
 * save a category's description and master, run the forum quick search, and switch on SQL Server
 * full-text indexing. The full-text action checks the feature is installed, creates the catalog
 * and table index, updates the stored system configuration, and on first enablement queues a
 * background task to build the index. Each POST action that catches exceptions returns them
 * through CrmJson instead of throwing.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.IO;
using ZalvoLio.Common.Resources;
using System.Data.Common;
using System.Transactions;
using System.Data;

using ZalvoLio.Frame.BehindTask;

namespace ZalvoLio.Web.Controllers
{
    public partial class CompanyPlatformController : CompanyPlatformBaseController
    {

        /// <summary>
        /// 话题收藏Star操作
        /// </summary>
        /// <param name="topicID"></param>
        private void GetTopicStar(string topicID, string topicCreatorID)
        {
            // All three flags start false, so a user with no rating record who is not the creator
            // gets an editable star control.
            ViewBag.IsReadOnly = false;
            ViewBag.IsExists = false;
            ViewBag.IsOwner = false;
            IntegralManager manager = new IntegralManager();
            DataTable ds = manager.GetIntegralRecord(IntegralAction.SetScoreLevel, CrmBizObjectType.BbsTopic, topicID);//relationid
            // Single quotes in the user's TypeID are doubled so it stays one string literal inside
            // the DataTable.Select filter; a null TypeID is matched as an empty string.
            if (ds != null && ds.Rows.Count > 0 && ds.Select("EmployeeId = '" + (CurrentUserInfo.TypeID ?? string.Empty).Replace("'", "''") + "'").Length > 0)
            {
                // A record for this user under SetScoreLevel means the user has already rated the
                // topic, so the control becomes read-only.
                ViewBag.IsReadOnly = true;
                ViewBag.IsExists = true;
            }
            //是否为自己创建
            if (topicCreatorID == CurrentUserInfo.TypeID)
            {
                // Creators cannot rate their own topic; IsOwner lets the view tell this case apart
                // from an existing rating.
                ViewBag.IsReadOnly = true;
                ViewBag.IsOwner = true;
            }
        }

       

        /// <summary>
        /// 圈子描述保存描
        /// </summary>
        /// <param name="id"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        [CrmHandleError()]
        [HttpPost]
        public ActionResult SaveCategoryDescription(string id, string content)
        {
            try
            {
                // Null content is saved as empty, and longer text is cut to its first 100
                // characters, so 150 characters are stored as 100.
                content = content == null ? string.Empty : (content.Length > 100 ? content.Substring(0, 100) : content);
                new BBsCategoryManager().SetDescription(id, content);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
               return CrmJson(ex);
            }
        }


        /// <summary>
        /// 圈子主版块
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="masterTypeID"></param>
        /// <returns></returns>
        [CrmHandleError()]
        [HttpPost]
        public ActionResult SaveCategoryMaster(string categoryId, string masterTypeID)
        {
            try
            {
                
                new BBsCategoryManager().SetMaster(categoryId, masterTypeID);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        /// <summary>
        /// 设定版块主题
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult MasterSettings()
        {
            return View();
        }

        #region 全站搜索
        /// <summary>
        /// 搜索结果 Page
        /// </summary>
        public ActionResult BBSSearchResultList(BbsSearchFilter searchFilter, string s)
        {
            return View();
        }


        /// <summary>
        /// BBS全部搜索快速搜索
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult BBSFastSearch(BbsSearchFilter filter)
        {
            BBsTopicManager bbsManger = new BBsTopicManager();
            // The search is run with the current user's TypeID.
            return CrmJson(bbsManger.GetBBSFastSeachResult(CurrentUserInfo.TypeID, filter));
        }
        #endregion
        #region FullIndex   

        [HttpPost]
        [CrmHandleError]
        public ActionResult FullIndexIni()
        {
            try
            {
                // The BusinessException thrown here is caught below and returned as a JSON error,
                // so nothing is enabled.
                if (!FullIndexTools.SqlServerFullTextIsInstalled)
                {
                    throw new BusinessException(UILang.CrmCommon.SqlServerFullTextIsInstalled);
                }

                //安装全文索引，创建全文索引目录
                FullIndexTools.EnableSqlServerFullText();
                // The catalog name must match the one passed to EnableTableFullText on the next
                // line.
                FullIndexTools.CreateSqlFullTextCatalog("FT_ZalvoLio");

                FullIndexTools.EnableTableFullText("CRM_FullIndexTables", "FT_ZalvoLio", "PK_CRM_FullIndexTables");


                SystemConfigInfo cfg = ConfigBuilder.Create<SystemConfigInfo>(false);
                // The old state is read before the config is changed, so the second check further
                // down still sees NotBuild after the state is set to Building.
                var oldState = cfg.FirstBuildFullIndexState;
                if (oldState == FirstBuildFullIndexState.NotBuild)
                {//初始状态：开始建立索引。
                    cfg.FirstBuildFullIndexState = FirstBuildFullIndexState.Building;
                }


                cfg.FullIndexEnable = true;
                // The enable flag and any new Building state are saved together before the task is
                // queued.
                ConfigUpdater.SaveToDatabase<SystemConfigInfo>(cfg);

                if (oldState == FirstBuildFullIndexState.NotBuild)
                {//初始状态：开始建立索引。
                    //开通全文索引成功后，开始处理索引（推送消息建立索引）
                    BehindTaskManager behHindTaskManager = new BehindTaskManager();
                    // The task starts in Wait with zero errors and is queued only on the first
                    // enablement; later calls only re-save FullIndexEnable.
                    BehindTaskInfo behindTaskInfo = new BehindTaskInfo()
                    {
                        CreatorTypeID = CurrentUserInfo.TypeID,
                        TaskType = BehindTaskType.ProcessFullIndexAboutFreeTextIndex,
                        TaskState = BehindTaskStateType.Wait,
                        ErrorCount = 0,
                        CobjectTypeId = string.Empty
                    };
                    behHindTaskManager.Add(behindTaskInfo);
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }



        #endregion

        /// <summary>
        /// 比较字符串是否相同（不区分大小写，忽略首尾空白）
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        private bool CompareStringIgnoreAlphabeticCaseAndWhiteSpace(string s1,string s2)
        {

            // Null or whitespace-only values are not trimmed, so "  Abc " equals "abc", null
            // equals only null, and "  " does not equal "".
            if (!string.IsNullOrWhiteSpace(s1)) s1 = s1.Trim().ToLower();
            if (!string.IsNullOrWhiteSpace(s2)) s2 = s2.Trim().ToLower();
            
            return s1 == s2;
        }
    }

   
}
