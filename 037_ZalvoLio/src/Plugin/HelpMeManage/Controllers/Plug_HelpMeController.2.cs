/*
 * Backs the HelpMe plugin's admin pages: BangWoBa settings, the CRM customer-type mapping,
 * service-staff records, a CRM employee lookup, and a one-off push of CRM customers to BangWoBa.
 * Each action hands its work to the shared HelpMeManager.Instance and keeps no state of its own.
 * POST actions catch any exception and return it through CrmJson. On success they answer "OK", or
 * the manager's data for the two list calls.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common.Web;
using ZalvoLio.Plugin.HelpMeManage;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Model;
using ZalvoLio.OutSide.BangWoBa;
using ZalvoLio.Model;
using System.Web.Mvc;

namespace ZalvoLio.Plugin.HelpMeManage.Controllers
{
    public class Plug_HelpMeController : CrmBaseController
    {
        #region 帮我吧设置
        /// <summary>
        /// 显示帮我吧参数设置
        /// </summary>
        /// <returns></returns>
        public ActionResult HelpMeSetting()
        {
            #region CASE 收费类型下拉列表数据

            // Options of enum type ServiceFee fill the fee-type dropdown; the view reads them from
            // ViewBag.ServiceFeeTypeList, not from the model.
            EnumManager enumManager = new EnumManager(EnumType.ServiceFee, CurrentUserInfo);
            var enumList = enumManager.GetList();

            ViewBag.ServiceFeeTypeList = enumList.List;

            #endregion

            // The stored settings object becomes the view model.
            HelpMeSettingInfo setting = HelpMeManager.Instance.GetSetting();
            return View(setting);
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult HelpMeSettingSave(HelpMeSettingInfo model)
        {
            try
            {
                HelpMeManager.Instance.SaveSetting(model);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 帮我吧客户类型与CRM客户类型对照

        /// <summary>
        /// 帮我吧客户类型与CRM客户类型对照
        /// </summary>
        /// <returns></returns>
        public ActionResult HelpMeInterunitStyleSetting()
        {
            List<HelpMeInterunitStyleInfo> list = HelpMeManager.Instance.GetInterunitStyle();

            return View(list);
        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult HelpMeInterunitStyleSettingSave(string styleTypeIdStr)
        {
            ///保存客户类型对应关系
            /// 格式如“0210003,0210001”
            try
            {
                // The comma-separated ID string goes on as received; the controller neither splits
                // nor checks it.
                HelpMeManager.Instance.SaveInterunitStyle(styleTypeIdStr);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 帮我吧推行信息,一次性主动推送客户信息功能
        [HttpPost]
        [CrmHandleError]
        public ActionResult HelpMeInterunitSync()
        {
            try
            {
                ///run:同步帮我吧客户信息

                FilterBaseWithPager filter = new FilterBaseWithPager();
                // The first request asks for page 1 of 10 rows with TotalCount cleared. The page
                // count is then read back from this same filter, so it relies on
                // GetSyncInterunitList(filter, true) filling in TotalCount.
                filter.PageIndex = 1;
                filter.PageSize = 10;
                filter.TotalCount = 0;

                var list = HelpMeManager.Instance.GetSyncInterunitList(filter, true);
                int totalCount = filter.TotalCount;
                // Ceiling division: 23 customers give 23 / 10 = 2 with remainder 3, so totalPage
                // becomes 3; exactly 20 gives 2, and 0 gives 0.
                int totalPage = totalCount / filter.PageSize;
                if ((totalCount % filter.PageSize) != 0)
                {
                    totalPage++;
                }
                // If the first page is null or empty, nothing is sent and the action still answers
                // OK, whatever TotalCount says.
                if (list != null && list.Count > 0)
                {
                    // Each page goes to BangWoBa with the vendor ID and auth code held by the
                    // manager. A nonzero errcode is thrown with errmsg, so the catch returns it as
                    // JSON and no later page is sent, while earlier pages have already gone out.
                    var result = BangWoBa.ImportClient2BWB(HelpMeManager.Instance.VendorId, HelpMeManager.Instance.AuthCode, list);
                    if (result.errcode != 0)
                    {
                        throw new Exception(result.errmsg);
                    }
                    if (totalPage > 1)
                    {
                        // Later pages are fetched with false as the second argument, reusing the
                        // filter with only PageIndex changed; with totalPage 3 this sends pages 2
                        // and 3.
                        for (int pageIndex = 2; pageIndex <= totalPage; pageIndex++)
                        {
                            filter.PageIndex = pageIndex;
                            var pageList = HelpMeManager.Instance.GetSyncInterunitList(filter, false);

                            result = BangWoBa.ImportClient2BWB(HelpMeManager.Instance.VendorId, HelpMeManager.Instance.AuthCode, pageList);
                            if (result.errcode != 0)
                            {
                                throw new Exception(result.errmsg);
                            }
                        }
                    }
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 帮我吧客服专员设置

        /// <summary>
        /// 显示帮我吧客服专员设置
        /// </summary>
        /// <returns></returns>
        public ActionResult HelpMeKFList()
        {
            #region CASE 收费类型下拉列表数据

            // Loads the same ServiceFee options and settings model as HelpMeSetting; no staff rows
            // are loaded here.
            EnumManager enumManager = new EnumManager(EnumType.ServiceFee, CurrentUserInfo);
            var enumList = enumManager.GetList();

            ViewBag.ServiceFeeTypeList = enumList.List;

            #endregion

            HelpMeSettingInfo setting = HelpMeManager.Instance.GetSetting();
            return View(setting);
        }

        /// <summary>
        /// 添加帮我吧客服专员快捷操作
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult HelpMeKfOperation(int? kfId)
        {
            try
            {
                HelpMeKfInfo model = new HelpMeKfInfo();
                // A null or non-positive kfId leaves a blank record for adding; a positive ID
                // loads the stored record for editing.
                if (kfId != null && kfId.Value > 0)
                {
                    model = HelpMeManager.Instance.GetKfDetail(kfId.Value);
                }

                return View(model);
            }
            catch (Exception ex)
            {
                // This GET action renders a view, so a failure redirects to the error page with
                // the message instead of returning JSON.
                return RedirectToErrorPage(ex.Message);
            }
        }

        [CrmHandleError]
        [HttpPost]
        /// <summary>
        /// 帮我吧客服专员保存
        /// </summary>
        /// <returns></returns>
        public ActionResult HelpMeKfSave(HelpMeKfInfo info)
        {
            try
            {
                // The bound record goes to the manager as is; the controller does not inspect Id
                // or any other field.
                HelpMeManager.Instance.SaveKfInfo(info);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [HttpPost]
        [CrmHandleError]
        /// <summary>
        /// 帮我吧客服专员删除
        /// </summary>
        /// <returns></returns>
        public ActionResult HelpMeKfRemove(int kfId)
        {
            try
            {
                // The ID is forwarded unchecked; zero or unknown IDs are left to the manager.
                HelpMeManager.Instance.RemoveKf(kfId);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        [CrmHandleError]
        [HttpPost]
        /// <summary>
        /// 帮我吧客服专员列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ActionResult HelpMeKFDataList(FilterBaseWithPager filter)
        {
            try
            {
                // The filter is bound from posted paging fields, and the manager's result is
                // returned as JSON unchanged.
                return CrmJson(HelpMeManager.Instance.GetKfList(filter));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion

        #region 获取CRM职员列表

        [CrmHandleError]
        [HttpPost]
        /// <summary>
        /// 获取系统职员列表
        /// </summary>
        /// <param name="bwbServiceNameStr"></param>
        /// <returns></returns>
        public ActionResult GetCRMEmployeeList(string bwbServiceNameStr)
        {
            try
            {
                // The posted name string is forwarded unchanged, and the resulting employee list
                // is returned as JSON.
                return CrmJson(HelpMeManager.Instance.GetCrmEmployeeList(bwbServiceNameStr));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        #endregion
    }
}
