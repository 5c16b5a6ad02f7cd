/*
 * Serves the sub-pages that list one car's use records, annual inspection records and maintenance
 * records, plus two JSON actions that read and save the commission level table of a sales scheme
 * type. Each car page asks RightManager for the current user's rights on one module and turns the
 * EditAll and DelAll bits into ViewBag flags for the view. It then builds a bill filter keyed by
 * the car ID parsed from mainObjectId and passes the manager's list to the view. The two
 * commission actions return either their data or the caught exception through CrmJson.
 */
using ZalvoLio.BLL;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using ZalvoLio.OA;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;


namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {

        /// <summary>
        /// 主要对象的汽车用车记录子页面。
        /// </summary>
        /// <param name="mainObjectType">主对象类型。</param>
        /// <param name="mainObjectId">主对象的ID。</param>
        /// <param name="pageIndex">当前页码。</param>
        /// <param name="pageSize">每页记录数。</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoCarUseRecord(CrmBizObjectType mainObjectType, string mainObjectId, int? pageIndex, int? pageSize)
        {
            // The try covers the rights lookup and the ID check as well, so a missing mainObjectId
            // or an ID that is not a number both end on the error page.
            try
            {
                RightManager rightManager = new RightManager();
                OperationRightType optRight = rightManager.GetOperationRight(RightModuleOpType.Car, "");
                // The mask test is true only when every bit of EditAll is present in optRight, not
                // just some of them; Delete is worked out the same way from DelAll.
                ViewBag.Add = (optRight & OperationRightType.EditAll) == OperationRightType.EditAll;
                ViewBag.Delete = (optRight & OperationRightType.DelAll) == OperationRightType.DelAll;

                if (string.IsNullOrWhiteSpace(mainObjectId)) throw new BusinessException("缺少主对象标标参数“mainObjectId”。");

                // When the query string omits paging, the page defaults to the first page with 30
                // rows.
                if (!pageIndex.HasValue) pageIndex = 1;
                if (!pageSize.HasValue) pageSize = 30;
                CarUseApplyBillFilter_ForSign filter = new CarUseApplyBillFilter_ForSign();
                // Convert.ToInt32 throws a FormatException for text such as "abc", which the catch
                // below turns into an error page.
                filter.CarID = Convert.ToInt32(mainObjectId);
                filter.PageIndex = pageIndex.Value;
                filter.PageSize = pageSize.Value;
                // TotalCount counts all matching bills, while List holds only the requested page,
                // so the view can build its pager from RowCount, PageIndex and PageSize.
                ListAndTotalCount<CarUseApplyBill> result = new CarUseManager().GetBillList(ListDataRange.All, filter, CurrentUserInfo.TypeID);


                ViewBag.RowCount = result.TotalCount;
                // The defaulted values are passed on, so the view sees page 1 and size 30 even
                // when the request sent neither.
                ViewBag.PageIndex = pageIndex;
                ViewBag.PageSize = pageSize;
                ViewBag.CarId = Convert.ToInt32(mainObjectId);
                ViewBag.UserId = CurrentUserInfo.TypeID;
                ViewBag.IsAdmin = CurrentUserInfo.IsAdmin;
                return View(result.List);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }


        /// <summary>
        /// 主要对象的汽车年检记录子页面。
        /// </summary>
        /// <param name="mainObjectType">主对象类型。</param>
        /// <param name="mainObjectId">主对象的ID。</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoCarYearDetectionRecord(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            // These steps run before the try block, so an exception from the rights lookup, the ID
            // check or the ID conversion leaves the action rather than reaching
            // RedirectToErrorPage.
            RightManager rightManager = new RightManager();
            OperationRightType optRight = rightManager.GetOperationRight(RightModuleOpType.CarAnnualReview, "");
            ViewBag.Add = (optRight & OperationRightType.EditAll) == OperationRightType.EditAll;
            ViewBag.Delete = (optRight & OperationRightType.DelAll) == OperationRightType.DelAll;

            if (string.IsNullOrWhiteSpace(mainObjectId)) throw new BusinessException("缺少主对象标标参数“mainObjectId”。");

            CarMaintainBillFilter_ForSign filter = new CarMaintainBillFilter_ForSign();
            filter.CarID = Convert.ToInt32(mainObjectId);
            // Annual inspections and maintenance bills come from the same manager, and only
            // MaintainType tells them apart.
            filter.MaintainType = CarMaintainType.YearDetection;
            filter.PageIndex = 1;
            // A page size of 10000000 on page 1 returns every matching record in one page, so
            // RowCount matches the list length whenever fewer than that many exist.
            filter.PageSize = 10000000;
            try
            {
                ListAndTotalCount<CarMaintainBill> result = new CarMaintainManager().GetBillList(ListDataRange.All, filter, CurrentUserInfo.TypeID);
                ViewBag.RowCount = result.TotalCount;
                ViewBag.CarId = Convert.ToInt32(mainObjectId);
                ViewBag.UserId = CurrentUserInfo.TypeID;
                ViewBag.IsAdmin = CurrentUserInfo.IsAdmin;
                return View(result.List);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


        /// <summary>
        /// 主要对象的汽车保养记录子页面。
        /// </summary>
        /// <param name="mainObjectType">主对象类型。</param>
        /// <param name="mainObjectId">主对象的ID。</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoCarMaintainRecord(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            RightManager rightManager = new RightManager();
            // Rights are taken from the CarAnnualReview module, the same module the annual
            // inspection page checks.
            OperationRightType optRight = rightManager.GetOperationRight(RightModuleOpType.CarAnnualReview, "");
            ViewBag.Add = (optRight & OperationRightType.EditAll) == OperationRightType.EditAll;
            ViewBag.Delete = (optRight & OperationRightType.DelAll) == OperationRightType.DelAll;

            if (string.IsNullOrWhiteSpace(mainObjectId)) throw new BusinessException("缺少主对象标标参数“mainObjectId”。");

            CarMaintainBillFilter_ForSign filter = new CarMaintainBillFilter_ForSign();
            filter.CarID = Convert.ToInt32(mainObjectId);
            filter.MaintainType = CarMaintainType.Maintain;
            filter.PageIndex = 1;
            filter.PageSize = 10000000;
            try
            {
                ListAndTotalCount<CarMaintainBill> result = new CarMaintainManager().GetBillList(ListDataRange.All, filter, CurrentUserInfo.TypeID);
                ViewBag.RowCount = result.TotalCount;
                ViewBag.CarId = Convert.ToInt32(mainObjectId);
                ViewBag.UserId = CurrentUserInfo.TypeID;
                ViewBag.IsAdmin = CurrentUserInfo.IsAdmin;
                return View(result.List);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 显示提成分段表。
        /// </summary>
        /// <param name="salesTaskStyleTypeID">销售方案类型ID。</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetSaleTaskLevelList(string salesTaskStyleTypeID)
        {
            try
            {
                List<SaleTaskLevelInfo> levelInfos = new SelectSaleTaskLevelManager().GetSaleTaskLevelList(salesTaskStyleTypeID, false);
                return CrmJson(levelInfos);
            }
            catch (Exception ex)
            {
                // On failure, the exception itself is sent back through CrmJson instead of the
                // level list.
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 提成段配置的保存。
        /// </summary>
        /// <param name="form">配置参数page.Form。</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SaveSaleTaskLevelConfig(FormCollection form)
        {
            try
            {
                List<SaleTaskLevelInfo> list = new List<SaleTaskLevelInfo>();
                // The ids field is a comma-separated list of row IDs, so "1,,3," splits into empty
                // entries that the check below skips; if the field is absent, Split fails on null
                // and the error is returned as JSON.
                string[] ids = form["ids"].Split(',');
                foreach (string id in ids)
                {
                    // Each row's inputs carry its ID as a suffix, so ID 5 reads saletaskstage_5,
                    // evaluateratio_5 and so on. IsDeleted is true when any isuse_ value is posted
                    // for the row. IsAlert is true only for the row whose ID equals rid_notice. A
                    // non-numeric ID, stage or ratio makes Parse throw.
                    if (!string.IsNullOrWhiteSpace(id))
                        list.Add(new SaleTaskLevelInfo()
                        {
                            ID = int.Parse(id),
                            Bonus = decimal.Parse(form["saletaskstage_" + id]),
                            Coef = decimal.Parse(form["evaluateratio_" + id]),
                            Description = form["description_" + id],
                            AlertDate = form["noticeday_" + id],
                            IsDeleted = !string.IsNullOrWhiteSpace(form["isuse_" + id]),
                            IsAlert = form["rid_notice"] == id,
                            IsShowInReport = !string.IsNullOrWhiteSpace(
                                    form["reportshow_" + id])
                        });
                }

                // Save runs only after every row has parsed, so one bad field means nothing from
                // this request is saved.
                new SelectSaleTaskLevelManager().Save(form["selSaleTaskStyleTypeID"], list);

                // The plain string "OK" is the success reply the caller receives.
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
