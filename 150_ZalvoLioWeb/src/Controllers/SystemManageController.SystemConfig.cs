/*
 * Controller actions for system management: log analysis search and detail, the system settings
 * page and its save, and the data sync page. The GET pages read module rights for the current
 * user's type and settings loaded through ConfigBuilder, then pass them to their views. The
 * settings POST copies form fields onto freshly loaded SystemConfigInfo and writes it, then the
 * annex settings, through ConfigUpdater. JSON actions turn exceptions into a CrmJson response,
 * while the page actions redirect to the error page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Web.Models;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    ///     系统管理
    /// </summary>
    public partial class SystemManageController : CrmBaseController
    {
        /// <summary>
        ///     日志分析数据检索
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpGet]
        public ActionResult LogAnalyzer_Data(LogInfoAnalysis search, int? pageIndex, int? pageSize)
        {
            try
            {
                SetDefaultPageIndex_Size(ref pageIndex, ref pageSize);

                // Overwrites any bound value, so the search is always scoped to the current user's
                // type ID.
                search.szEmployeeTypeID = CurrentUserInfo.TypeID;
                // Null or empty keyword and department filters both reach the manager as an empty
                // string.
                if (string.IsNullOrEmpty(search.chvKeywords))
                    search.chvKeywords = "";
                if (string.IsNullOrEmpty(search.chvDepartment))
                    search.chvDepartment = "";

                return CrmJson(LogInfoManager.Singleton.LogInfoAnalysis(search, pageIndex.Value, pageSize.Value));
            }
            catch (Exception exp)
            {
                // Errors come back as JSON rather than as an error page, since the caller expects
                // data.
                return CrmJson(exp);
            }
        }



        /// <summary>
        ///     日志明细
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult LogDetail(int id)
        {
            try
            {
                // On failure this action also answers with JSON, not a view.
                return View(LogInfoManager.Singleton.LogInfoDetail(id));
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        /// <summary>
        ///     系统设置首页
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult SystemConfigIndex()
        {
            try
            {
                var modules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                // The search flag is true if the user's type has rights to either the help center
                // or the customer module.
                ViewBag.isValidSearch = (modules.Contains(SoftWareMoudle.HelpCenter) ||
                                         modules.Contains(SoftWareMoudle.CustomerModule));
                ViewBag.AnnexConfigInfo = ConfigBuilder.Create<AnnexConfigInfo>(true);
                var sysConfig = ConfigBuilder.Create<SystemConfigInfo>(true);
                return View(sysConfig);
            }
            catch (Exception exp)
            {
                return RedirectToErrorPage(exp.Message);
            }
        }

        /// <summary>
        /// 系统设置
        /// </summary>
        /// <param name="sm"></param>
        /// <param name="af"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SystemConfigIndex(SystemConfigModel sm, AnnexConfigInfo af)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // Stored settings are loaded first, so properties not copied from the form
                    // keep their saved values.
                    var systemConfigInfoTemp = ConfigBuilder.Create<SystemConfigInfo>(true);
                    systemConfigInfoTemp.CorpName = sm.CorpName;
                    systemConfigInfoTemp.CorpAddress = sm.CorpAddress;
                    systemConfigInfoTemp.CorpFax = sm.CorpFax;
                    systemConfigInfoTemp.CorpPhone = sm.CorpPhone;
                    systemConfigInfoTemp.CorpWebSiteHome = sm.CorpWebSiteHome;
                    systemConfigInfoTemp.Post = sm.Post;
                    systemConfigInfoTemp.GraspProductType = sm.GraspProductType;
                    systemConfigInfoTemp.IsLinkJXC = sm.IsLinkJXC;

                    systemConfigInfoTemp.LinkJXC = sm.LinkJXC;

                    systemConfigInfoTemp.LimitLoginIP = sm.LimitLoginIP;
                    systemConfigInfoTemp.FullIndexEnable = sm.FullIndexEnable;
                    systemConfigInfoTemp.AdminAccountIsBindIp = sm.AdminAccountIpBind;
                    systemConfigInfoTemp.AdminAccountIPBindAddress = sm.AdminAccountIPBindAddress;

                    systemConfigInfoTemp.CountdownEnabled = sm.EnabledCountdown;
                    systemConfigInfoTemp.CountdownTitle = sm.CountdownTitle;
                    systemConfigInfoTemp.CountdownTime = sm.CountdownTime;

                    // An empty export limit is saved as 0.
                    if (!sm.AllowExportMaxPageCount.HasValue)
                        sm.AllowExportMaxPageCount = 0;
                    systemConfigInfoTemp.AllowExportMaxPageCount = sm.AllowExportMaxPageCount.Value;

                    // System settings are written before the annex settings, so if the annex save
                    // throws, the system settings are already stored and the error is returned as
                    // JSON.
                    ConfigUpdater.SaveToDatabase(systemConfigInfoTemp);

                    // convert uplaodsize to byte size
                    af.UploadFileMaxSize = af.UploadFileMaxSize * 1024;
                    // For example, a form value of 10 is saved as 10240.
                    ConfigUpdater.SaveToDatabase(af);
                }
                else
                    ThrowModelError(ModelState);
                // "OK" is reached only after both saves, or if ThrowModelError returns without
                // throwing.
                return CrmJson("OK");
            }
            catch (Exception exp)
            {
                return CrmJson(exp);
            }
        }

        /// <summary>
        /// 数据同步
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult DataSynchrotronIndex()
        {
            try
            {
                // EnabledKH tells the view whether the customer module is valid for the current
                // user's type.
                ViewBag.EnabledKH = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.CustomerModule, CurrentUserInfo.TypeID);
                return View();
            }
            catch (Exception exp)
            {
                // Unlike the JSON actions, this page sends the exception message to the error
                // page.
                return RedirectToErrorPage(exp.Message);
            }
        }
    }
}
