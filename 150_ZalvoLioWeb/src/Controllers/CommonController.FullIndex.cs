/*
 * Provides two actions for managing full-text search. FullSearchIndex1 fills view flags from the
 * current user's module rights and the system config. FullIndexIni is a POST action. It checks
 * that SQL Server full-text is installed, then enables it and creates a catalog and a table index.
 * Next it turns on full-text indexing in the system config. On the first build it also queues a
 * background task to add the index table records.
 */
#region 命名空间

using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Web.Mvc;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.ProductModules;
using ZalvoLio.Frame.Const;
#endregion

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        /// <summary>
        /// 全文检索管理
        /// </summary>
        /// <returns></returns>
        public ActionResult FullSearchIndex1()
        {
            try
            {
                ViewBag.FullIndexSupported = true;
                //是否有CRM九度链接相关权限
                var modelsCanUse = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                ViewBag.InterunitEnabled = modelsCanUse.Contains(SoftWareMoudle.Interunit);

                ViewBag.BBSEnabled = modelsCanUse.Contains(SoftWareMoudle.BBS);
                // Support is on only when the user's type has the Interunit or the BBS module, so
                // this overwrites the unconditional true set above.
                ViewBag.FullIndexSupported = ViewBag.InterunitEnabled || ViewBag.BBSEnabled;

            var cfg = ConfigBuilder.Create<SystemConfigInfo>();
            ViewBag.FullIndexEnable = cfg.FullIndexEnable;
            ViewBag.FirstBuildFullIndexState = cfg.FirstBuildFullIndexState;

                return View();
            }
            catch (Exception ex)
            {
                // Any failure, such as a config or rights lookup error, sends the user to the
                // error page with the exception message.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 初始化启动全文索引
        /// </summary>
        /// <returns></returns>
        [CrmHandleError, HttpPost]
        public ActionResult FullIndexIni()
        {
            try
            {
                // The thrown BusinessException is caught below and returned as JSON, so nothing is
                // enabled without full-text installed.
                if (!FullIndexTools.SqlServerFullTextIsInstalled)
                    throw new BusinessException(UILang.CrmCommon.SqlServerFullTextIsInstalled);

                FullIndexTools.EnableSqlServerFullText();
                // The catalog must exist before the table index that references it.
                FullIndexTools.CreateSqlFullTextCatalog("FT_ZalvoLio");
                FullIndexTools.EnableTableFullText("CRM_FullIndexTables", "FT_ZalvoLio", "PK_CRM_FullIndexTables");

                var cfgInfo = ConfigBuilder.Create<SystemConfigInfo>();
                // The old state is captured before it is changed, because the task check below
                // must see the value from before the save.
                var firstBuildFullIndexState = cfgInfo.FirstBuildFullIndexState;
                if (firstBuildFullIndexState == FirstBuildFullIndexState.NotBuild)
                    cfgInfo.FirstBuildFullIndexState = FirstBuildFullIndexState.Building;
                cfgInfo.FullIndexEnable = true;
                ConfigUpdater.SaveToDatabase(cfgInfo);

                //如果之前未建立全文索引， 启用之后，需要先添加 FullIndexTable, 然后再执行索引刷新，刷新旧数据的索引。
                if (firstBuildFullIndexState == FirstBuildFullIndexState.NotBuild)
                {
                    new BehindTaskManager().Add(new BehindTaskInfo()
                    {
                        CreatorTypeID = CurrentUserInfo.TypeID,
                        TaskType = BehindTaskType.AddIniFullIndexTableRecord,
                        TaskState = BehindTaskStateType.Wait,
                        ErrorCount = 0,
                        CobjectTypeId = string.Empty,//写入一个空字符串，如果用 null, 实际上数据库存储的是字符串 "NULL"
                    });
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                // Returns every exception, including the install check, as a JSON error result.
                return CrmJson(ex);
            }
        }
    }
}
